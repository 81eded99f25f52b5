/*
 * Hosts the web content in a hybrid web view, placed behind whatever the page's XAML layout
 * already holds in Container. When the page first appears, it creates the web view from Source and
 * fades out and removes the last container child after the first navigation. It also registers the
 * JavaScript integrations on the web view. Source can be set before the web view exists and is
 * applied when the web view is built. The hardware back button walks the web history before
 * leaving the page.
 */
using Serilog;
using System;
using System.ComponentModel;
using System.Linq;
using WebWrapper.Effects;
using WebWrapper.HybridWebView;
using WebWrapper.Integrations;
using WebWrapper.PushNotification;
using WebWrapper.QrScanner;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace WebWrapper
{
    [DesignTimeVisible(false)]
    public partial class MainPage : ContentPage
    {
        Uri _source;
        /// <summary>
        /// Stored as well as forwarded, because App sets it before OnAppearing has created the web
        /// view.
        /// </summary>
        public Uri Source
        {
            get => _source;
            set
            {
                _source = value;
                if (WebView != null)
                    WebView.Source = value;
            }
        }

        HybridWebView.HybridWebView WebView
        {
            // Finds the web view among Container's children, or returns null before OnAppearing
            // has created it.
            get => Container.Children.OfType<HybridWebView.HybridWebView>().FirstOrDefault();
            set
            {
                HybridWebView.HybridWebView webView;

                // Removes every existing web view from its parent grid, so the container never
                // holds two of them.
                while ((webView = WebView) != null)
                    ((Grid)webView.Parent).Children.Remove(webView);

                // Index 0 puts the web view first in the grid, so children added later, such as
                // the one OnNavigated fades out, draw on top of it.
                Container.Children.Insert(0, value);
            }
        }

        public MainPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Ensures the web view and its integrations are built only on the first appearance,
            // not on later ones.
            if (WebView != null)
                return;

            HybridWebView.HybridWebView webView = new HybridWebView.HybridWebView { Uri = Source.ToString() };
            WebView = webView;
            RegisterIntegrations(webView);

            async void OnNavigated(object sender, WebNavigatedEventArgs e)
            {
                // Fades the topmost container child over 250 ms and then removes it. The handler
                // unsubscribes itself, so this happens only after the first navigation.
                View view = Container.Children.Last();
                await view.FadeTo(0, 250).ConfigureAwait(true);
                Container.Children.Remove(view);
                webView.Navigated -= OnNavigated;
            }

            webView.Navigated += OnNavigated;
        }

        /// <summary>
        /// Creates the integrations afresh with their bridges on this web view, lets the page's
        /// script call them, and tells the page their methods after every navigation.
        /// </summary>
        void RegisterIntegrations(HybridWebView.HybridWebView webView)
        {
            Func<IIntegration, IJavascriptEvaluator, object> getBridge = (integration, evaluator) => new IntegrationBridge(integration, evaluator);
            var pushNotification = new PushNotificationIntegration(getBridge);
            var qrScanner = new QrScannerIntegration(getBridge);

            // Clears earlier instances so that only the ones bound to this web view remain
            // registered.
            IntegrationManager.Instance.RemoveAllIntegrations();
            foreach (IIntegration integration in new IIntegration[] { new AppIntegration(getBridge), new CalendarIntegration(getBridge), new GeofenceIntegration(getBridge), pushNotification, qrScanner })
            {
                IntegrationManager.Instance.AddIntegration(integration);
                integration.GetBridge(webView);
            }
            // Hands these two instances to the process-wide services, so incoming notifications
            // and scan results reach this page's integrations.
            FirebasePushNotification.Instance.PushNotificationIntegration = pushNotification;
            QrScannerService.Instance.QrScannerIntegration = qrScanner;

            // Every call from the page's script is routed through IntegrationBridge.Dispatch
            // together with this web view.
            webView.RegisterAction((call, arguments) => IntegrationBridge.Dispatch(webView, call, arguments));
            webView.Navigated += (sender, e) => IntegrationManager.Instance.ForAllIntegrations(
                integration => ((IntegrationBridge)integration.GetBridge(webView)).Register());
        }

        protected override bool OnBackButtonPressed()
        {
            HybridWebView.HybridWebView webView = Container.Children.OfType<HybridWebView.HybridWebView>().FirstOrDefault();

            // Returning false lets the platform handle the back press itself, which it does when
            // there is no web history left.
            if (webView == null || !webView.CanGoBack)
                return false;

            webView.GoBack();
            return true;
        }
    }
}
