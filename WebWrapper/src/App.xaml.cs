/*
 * Boots the app once per process and points its single page at a start address. The first App
 * constructor loads settings from the embedded App.config, creates or reads a persistent
 * installation id, builds the global Serilog logger, and sets up push notification and geofence
 * services. Later constructors skip that work. Lifecycle overrides track whether the app is in the
 * foreground. A link that activated the app takes precedence over the remembered or configured
 * address that OnStart would otherwise load.
 */
using System;
using System.Diagnostics;
using System.Threading;
using PCLAppConfig;
using Serilog;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Core.Enrichers;
using Serilog.Debugging;
using Serilog.Sinks.Humio;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;
using static System.Reflection.IntrospectionExtensions;
using AppCenterAnalytics = Microsoft.AppCenter.Analytics.Analytics;
using Application = Xamarin.Forms.Application;
using Holion.Xam;
using WebWrapper.Integrations;
using WebWrapper.PushNotification;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]
namespace WebWrapper
{
    public partial class App : Application
    {
        /// <summary>
        /// Set from 0 to 1 atomically by the first App instance, so the one-time setup never runs
        /// twice, even if constructors race.
        /// </summary>
        static int _isInitialized;
        /// <summary>
        /// Set by an incoming app link so that OnStart does not overwrite the link's address with
        /// the remembered one.
        /// </summary>
        bool _activatedFromLink;

        /// <summary>
        /// Set to true on start and resume, and to false on sleep, so other code can read it
        /// without a reference to the App.
        /// </summary>
        public static bool IsInForeground { get; set; }

        /// <summary>
        /// Shadows the base property with the concrete page type, so callers can reach Source
        /// without casting.
        /// </summary>
        MainPage MainPage
        {
            get => (MainPage)base.MainPage;
            set => base.MainPage = value;
        }

        /// <summary>
        /// Uses a platform initializer that does nothing, for hosts that have no platform-specific
        /// setup.
        /// </summary>
        public App() : this(NullPlatformInitializer.Instance) { }

        public App(IPlatformInitializer platformInitializer)
        {
            // Must run before anything reads ConfigurationManager.AppSettings or Log.Logger, since
            // it loads both.
            RunAppOneTimeInitializationAsync(platformInitializer);
            InitializeComponent();

            Xamarin.Forms.Application.Current.On<Android>().UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Resize);

            MainPage = new MainPage();
        }

        protected override void OnAppLinkRequestReceived(Uri uri)
        {
            _activatedFromLink = true;
            AppCenterAnalytics.TrackEvent("UriReceived");
            // The page forwards this to its web view if one exists; otherwise the address is held
            // until the web view is created.
            MainPage.Source = uri;

            // Persisting happens only when the setting parses as true. A missing or malformed
            // value counts as false, so the next cold start uses the remembered address instead.
            if (
                bool.TryParse(ConfigurationManager.AppSettings["RememberReceivedUri"], out bool rememberReceivedUri) &&
                rememberReceivedUri)
                Preferences.Set("Url", uri.ToString());

            Log.Logger.Information("Navigated to received URI '{Uri}'.", uri);
        }

        protected override void OnResume()
        {
            Log.Logger.Information("Application resumed");
            IsInForeground = true;
        }

        protected override void OnSleep()
        {
            Log.Logger.Information("Application sent to bagground");
            IsInForeground = false;
        }

        protected override void OnStart()
        {
            Log.Logger.Information("Application started");
            IsInForeground = true;

            if (_activatedFromLink)
                return;

            Uri GetUri()
            {
                // Prefers the address saved under "Url" and falls back to the configured one when
                // none is saved. For example, a stored "not a uri" fails the absolute parse and
                // the configured default is used.
                if (Uri.TryCreate(Preferences.Get("Url", ConfigurationManager.AppSettings["Url"]), UriKind.Absolute, out Uri uri))
                    return uri;
                //Corrupted Uri stored in perferences try again with default
                return new Uri(ConfigurationManager.AppSettings["Url"]);
            }

            Uri uri = GetUri();

            MainPage.Source = uri;

            Log.Logger.Information("Navigated to remembered URI '{Uri}'.", uri);
        }

        static void ConfigureLogging(IPlatformInitializer platformInitializer, string installId)
        {
            LoggerConfiguration configuration = new LoggerConfiguration();

            // With a debugger attached, every level down to Verbose is logged. Serilog's internal
            // diagnostics are switched on with a handler that discards them.
            if (Debugger.IsAttached)
            {
                SelfLog.Enable(msg => { });
                configuration = configuration.MinimumLevel.Verbose();
            }

            // The platform hook may return a replaced configuration. A null hook or a null result
            // keeps the current one.
            configuration = platformInitializer?.ConfigureLogging?.Invoke(configuration) ?? configuration;

            // These properties are attached to every event, so logs from one device can be grouped
            // by installation id and build.
            configuration = configuration.Enrich.With
            (
                new PropertyEnricher("InstallationId", installId),
                new PropertyEnricher("AppName", AppInfo.PackageName),
                new PropertyEnricher("Platform", $"{DeviceInfo.Name} {DeviceInfo.Version}"),
                new PropertyEnricher("Version", VersionTracking.CurrentVersion ?? ""),
                new PropertyEnricher("InformationalVersion", Build.InformationalVersion ?? "")
            );

            string humioIngestToken = ConfigurationManager.AppSettings["HumioIngestToken"];

            // The Humio sink is added only when a non-blank ingest token is configured. Otherwise
            // events go only to the sinks the platform hook added.
            if (humioIngestToken != null && !string.IsNullOrWhiteSpace(humioIngestToken))
            {
                configuration = configuration
                    .WriteTo
                    .HumioSink(new HumioSinkConfiguration
                    {
                        IngestToken = humioIngestToken,
                        Tags = new[] { new System.Collections.Generic.KeyValuePair<string, string>("system", "timeplan") }
                    });
            }

            Log.Logger = configuration.CreateLogger();
        }

        static void RunAppOneTimeInitializationAsync(IPlatformInitializer platformInitializer)
        {
            // CompareExchange returns the previous value, so any caller after the first sees 1 and
            // returns.
            if (Interlocked.CompareExchange(ref _isInitialized, 1, 0) != 0)
                return;

            // Settings come from the App.config embedded as a manifest resource. This must happen
            // before ConfigureLogging reads the ingest token.
            ConfigurationManager.Initialise(typeof(App).GetTypeInfo().Assembly.GetManifestResourceStream(@"WebWrapper.App.config"));

            // A new GUID is generated only when none is stored, so the id stays the same across
            // launches until the preferences are cleared.
            if (Preferences.Get("installationId", "") == "")
                Preferences.Set("installationId", Guid.NewGuid().ToString());

            string installId = Preferences.Get("installationId", "");

            ConfigureLogging(platformInitializer, installId);

            LocalPushNotification.LocalPushNotificationHandlers();
            // Created now, so a notification that launched the app is held until the page's
            // integration is set.
            _ = FirebasePushNotification.Instance;
            // Registered so that callers resolving IGeofenceStateService through DependencyService
            // receive a GeofenceStateService.
            DependencyService.Register<IGeofenceStateService, GeofenceStateService>();
        }
    }
}
