/*
 * Exposes app-level operations to the web page: restarting into a stored address, saving or
 * clearing that address, opening links externally, and forwarding version, download and
 * storage-permission calls to the platform IApp service. SetAppUrl and ResetAppUrl only change the
 * stored "Url" preference, and the change takes effect when RestartApp next builds a page.
 */
using System;
using System.Threading.Tasks;
using Serilog;
using WebWrapper.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace WebWrapper.Integrations
{
    public class AppIntegration : IntegrationBase
    {
        public EventHandler<string> AppInForeground;

        public AppIntegration(Func<IIntegration, IJavascriptEvaluator, object> getBridge) : base(getBridge)
        {
        }

        public void WebAppIsReady()
        {
        }

        public void AppIsInForeground()
        {
            // Raised with an empty string as its payload, so subscribers get only the signal.
            AppInForeground?.Invoke(this, "");
        }

        /// <summary>
        /// Builds a new main page from the saved address, falling back to the default when none is
        /// saved or it is not absolute.
        /// </summary>
        public void RestartApp()
        {
            // Runs on the main thread because it replaces Application.Current.MainPage.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                Log.Logger.Information("Restarting app");
                var mainPage = new MainPage();
                var url = Preferences.Get("Url", "https://app.webapp.example");
                // A saved value such as "home/index" is not absolute, so TryCreate fails and the
                // default address is used.
                mainPage.Source = Uri.TryCreate(url, UriKind.Absolute, out Uri uri) ? uri : new Uri("https://app.webapp.example");
                Xamarin.Forms.Application.Current.MainPage = mainPage;
            });
        }

        public void SetAppUrl(string url)
        {
            Log.Logger?.Information("Saving app url to prefs: {0}", url);
            // Stored under the same key that RestartApp reads, and nothing reloads until
            // RestartApp runs.
            Preferences.Set("Url", url.ToString());
        }

        public void ResetAppUrl()
        {
            Log.Logger?.Information("Resetting app url");
            Preferences.Remove("Url");
        }

        public string Version()
        {
            return DependencyService.Get<IApp>(DependencyFetchTarget.GlobalInstance).Version;
        }

        public void OpenExternalBrowser(string url)
        {
            Log.Logger.Information("Opening url: {0} in external browser", url);
            // The returned task is discarded, so the call returns before the browser opens and
            // failures are not reported back.
            _ = Browser.OpenAsync(url, BrowserLaunchMode.External);
        }

        public void Download(string url, string fileName)
        {
            DependencyService.Get<IApp>(DependencyFetchTarget.GlobalInstance).Download(url, fileName);
        }

        public async Task<bool> IsStorageAccessGranted()
        {
            return await DependencyService.Get<IApp>(DependencyFetchTarget.GlobalInstance).IsStorageAccessGranted();
        }

        public async Task<bool> RequestStorageAccess()
        {
            return await DependencyService.Get<IApp>(DependencyFetchTarget.GlobalInstance).RequestStorageAccessGranted();
        }
    }
}
