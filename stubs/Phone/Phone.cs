// The phone stand-in: does for the app what Android and Forms' platform do on a device, and takes the
// user's commands. See README.md.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Holion.Xam;
using Newtonsoft.Json;
using Plugin.FirebasePushNotification;
using Plugin.LocalNotification;
using Serilog;
using WebWrapper.Calendar;
using WebWrapper.Integrations;
using WebWrapper.Interfaces;
using WebWrapper.PushNotification;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using ZXing;
using ZXing.Common;
using ZXing.Net.Mobile.Forms;
using ZXing.QrCode;

namespace WebWrapper.Phone
{
    /// <summary>
    /// Hosts the app: the platform, the device services, the pages shown and the user's commands.
    /// </summary>
    public class Phone : IPlatformInitializer
    {
        readonly TextWriter _output;
        readonly MainLoop _loop;
        readonly PhoneGeofencing _geofencing;
        HybridWebView.HybridWebView _webView;
        NotificationRequest _lastNotification;

        public Phone(TextWriter output)
        {
            _output = output;
            _loop = new MainLoop(Print);
            Device.PlatformServices = new PhonePlatform(_loop, Print);
            DependencyService.Register<ISystemResourcesProvider, PhoneResources>();
            Registrar.ExtraAssemblies = new[] { typeof(Xamarin.Forms.Xaml.Extensions).Assembly };
            Registrar.RegisterAll(new Type[0]);

            _geofencing = new PhoneGeofencing(Print);
            DependencyService.RegisterSingleton<ICalendar>(new PhoneCalendar());
            DependencyService.RegisterSingleton<IGeofencing>(_geofencing);
            DependencyService.RegisterSingleton<IApp>(new PhoneApp(Path.Combine(Path.GetTempPath(), "webwrapper-phone", "Downloads"), Print));
            DependencyService.RegisterSingleton<IPushNotification>(new PhonePushNotification());
            NotificationCenter.Current.NotificationReceived += args => _lastNotification = args.Request;
        }

        /// <summary>
        /// Every script the app ran in the page, in order.
        /// </summary>
        public List<string> Scripts { get; } = new List<string>();

        public App App { get; private set; }

        /// <summary>
        /// The platform's part in the app's logging: a console sink.
        /// </summary>
        public Func<LoggerConfiguration, LoggerConfiguration> ConfigureLogging =>
            configuration => configuration.WriteTo.Console(outputTemplate: "[{Level:u3}] {Message:lj} {Properties}{NewLine}{Exception}");

        /// <summary>
        /// Creates and starts the app; the launch commands run before the start, as a link or a
        /// notification tap that launched it.
        /// </summary>
        public void Start(IEnumerable<string> launchCommands)
        {
            App = new App(this);
            App.ModalPushed += (sender, e) => e.Modal.SendAppearing();
            App.ModalPopped += (sender, e) => e.Modal.SendDisappearing();
            App.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                {
                    Show(App.MainPage);
                }
            };
            foreach (string command in launchCommands)
            {
                Run(command);
            }
            App.SendStart();
            Show(App.MainPage);
            _loop.Settle();
        }

        /// <summary>
        /// Runs one command of the user, then lets the app finish what it started.
        /// </summary>
        public void Run(string line)
        {
            string[] parts = line.Trim().Split(new[] { ' ' }, 2);
            string command = parts[0];
            string argument = parts.Length > 1 ? parts[1].Trim() : "";
            switch (command)
            {
                case "":
                    return;
                case "link":
                    App.SendOnAppLinkRequestReceived(new Uri(argument));
                    break;
                case "sleep":
                    App.SendSleep();
                    break;
                case "resume":
                    App.SendResume();
                    break;
                case "back":
                    Back();
                    break;
                case "wait":
                    _loop.Pump(TimeSpan.FromSeconds(double.Parse(argument, System.Globalization.CultureInfo.InvariantCulture)), () => false);
                    break;
                case "push":
                    CrossFirebasePushNotification.Current.Receive(JsonConvert.DeserializeObject<Dictionary<string, object>>(argument));
                    break;
                case "open":
                    CrossFirebasePushNotification.Current.Open(JsonConvert.DeserializeObject<Dictionary<string, object>>(argument));
                    break;
                case "deny":
                    Xamarin.Essentials.Permissions.NextAnswer = Xamarin.Essentials.PermissionStatus.Denied;
                    break;
                case "scan":
                    Scan(argument);
                    break;
                case "enter":
                    _geofencing.Enter(argument);
                    break;
                case "tap":
                    if (_lastNotification == null)
                    {
                        Print("tap: no notification was shown");
                        break;
                    }
                    NotificationCenter.Current.Tap(_lastNotification);
                    break;
                default:
                    if (!command.Contains('.') || _webView == null)
                    {
                        Print($"unknown command: {command}");
                        break;
                    }
                    CallNative(command, argument);
                    break;
            }
            _loop.Settle();
        }

        public void Print(string line)
        {
            lock (_output)
            {
                _output.WriteLine(line);
            }
        }

        internal void PageGot(string script)
        {
            Scripts.Add(script);
            Print($"page: {script}");
        }

        /// <summary>
        /// The page's script calls native; the phone waits for the page to get the answer.
        /// </summary>
        void CallNative(string call, string arguments)
        {
            string quoted = JsonConvert.ToString(call);
            int seen = Scripts.Count;
            _webView.InvokeAction(call, arguments);
            if (!_loop.Pump(TimeSpan.FromSeconds(10), () => Scripts.Skip(seen).Any(
                script => script.StartsWith($"webWrapper.onResult({quoted}") || script.StartsWith($"webWrapper.onError({quoted}"))))
            {
                Print($"{call}: no answer");
            }
        }

        /// <summary>
        /// Shows a main page the app set; its web view gets the phone's renderer.
        /// </summary>
        void Show(Page page)
        {
            page.DescendantAdded += (sender, e) =>
            {
                if (e.Element is HybridWebView.HybridWebView webView)
                {
                    _webView = webView;
                    new PhoneWebView(webView, this);
                }
            };
            page.SendAppearing();
        }

        /// <summary>
        /// Presses back on the top modal page, if any, else on the main page.
        /// </summary>
        void Back()
        {
            Page top = App.MainPage.Navigation.ModalStack.LastOrDefault() ?? App.MainPage;
            if (!top.SendBackButtonPressed())
            {
                Print("back: left to the platform");
            }
        }

        /// <summary>
        /// The camera of the open scan page sees a QR code holding the text.
        /// </summary>
        void Scan(string text)
        {
            ZXingScannerView camera = ((App.MainPage.Navigation.ModalStack.LastOrDefault() as ContentPage)?.Content as Layout<View>)?
                .Children.OfType<ZXingScannerView>().FirstOrDefault();
            if (camera == null)
            {
                Print("scan: no camera is open");
                return;
            }
            const int size = 240;
            BitMatrix code = new QRCodeWriter().encode(text, BarcodeFormat.QR_CODE, size, size);
            var pixels = new byte[size * size];
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = code[i % size, i / size] ? (byte)0 : (byte)255;
            }
            camera.AnalyzeFrame(new RGBLuminanceSource(pixels, size, size, RGBLuminanceSource.BitmapFormat.Gray8));
        }
    }
}
