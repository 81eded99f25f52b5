// Part of the phone stand-in: the UI thread and the platform services that Forms asks of a device.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace WebWrapper.Phone
{
    /// <summary>
    /// The phone's UI thread: the thread that creates it runs the posted work, in order, while it pumps.
    /// </summary>
    public class MainLoop : SynchronizationContext
    {
        readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        readonly Thread _thread = Thread.CurrentThread;
        readonly Stopwatch _sinceWork = Stopwatch.StartNew();
        readonly Action<string> _print;

        public MainLoop(Action<string> print)
        {
            _print = print;
            SetSynchronizationContext(this);
        }

        public bool IsCurrent => Thread.CurrentThread == _thread;

        public override void Post(SendOrPostCallback callback, object state)
        {
            _queue.Add(() => callback(state));
        }

        /// <summary>
        /// Runs posted work until the condition holds; false when the time ran out first.
        /// </summary>
        public bool Pump(TimeSpan timeout, Func<bool> until)
        {
            var clock = Stopwatch.StartNew();
            while (!until())
            {
                TimeSpan left = timeout - clock.Elapsed;
                if (left <= TimeSpan.Zero)
                {
                    return false;
                }
                if (_queue.TryTake(out Action work, left < TimeSpan.FromMilliseconds(10) ? left : TimeSpan.FromMilliseconds(10)))
                {
                    try
                    {
                        work();
                    }
                    catch (Exception e)
                    {
                        _print($"crash: {e}");
                    }
                    _sinceWork.Restart();
                }
            }
            return true;
        }

        /// <summary>
        /// Runs posted work until no animation runs and no work has come for a moment.
        /// </summary>
        public void Settle()
        {
            _sinceWork.Restart();
            Pump(TimeSpan.FromSeconds(30), () => _sinceWork.ElapsedMilliseconds > 60 && !PhoneTicker.IsRunning);
        }
    }

    /// <summary>
    /// What Forms' Android platform gives the app: the UI thread, timers, a ticker for animations.
    /// </summary>
    class PhonePlatform : IPlatformServices
    {
        readonly MainLoop _loop;
        readonly Action<string> _print;

        public PhonePlatform(MainLoop loop, Action<string> print)
        {
            _loop = loop;
            _print = print;
        }

        public bool IsInvokeRequired => !_loop.IsCurrent;

        public string RuntimePlatform => Device.Android;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action)
        {
            _loop.Post(_ => action(), null);
        }

        public Ticker CreateTicker()
        {
            return new PhoneTicker();
        }

        public System.Reflection.Assembly[] GetAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies();
        }

        public string GetHash(string input)
        {
            return GetMD5Hash(input);
        }

        public string GetMD5Hash(string input)
        {
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            return 14;
        }

        public Color GetNamedColor(string name)
        {
            return Color.Default;
        }

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            return new HttpClient().GetStreamAsync(uri, cancellationToken);
        }

        public IIsolatedStorageFile GetUserStoreForApplication()
        {
            return new PhoneStorage(Path.Combine(Path.GetTempPath(), "webwrapper-phone", "Storage"));
        }

        public void OpenUriAction(Uri uri)
        {
            _print($"open: {uri}");
        }

        /// <summary>
        /// Calls back on the UI thread each interval until the callback answers false.
        /// </summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => BeginInvokeOnMainThread(() =>
            {
                if (!callback())
                {
                    timer.Dispose();
                }
            }), null, interval, interval);
        }

        public void QuitApplication()
        {
            _print("quit");
        }

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            return new SizeRequest(new Size(0, 0));
        }
    }

    /// <summary>
    /// Sends the animation frames on the UI thread of the phone that is running, about 60 a second.
    /// </summary>
    class PhoneTicker : Ticker
    {
        static Timer _timer;

        public static bool IsRunning => _timer != null;

        protected override void EnableTimer()
        {
            _timer = new Timer(_ => Device.BeginInvokeOnMainThread(() => SendSignals()), null, 0, 16);
        }

        protected override void DisableTimer()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }

    /// <summary>
    /// The app's own storage: a folder of this machine.
    /// </summary>
    class PhoneStorage : IIsolatedStorageFile
    {
        readonly string _root;

        public PhoneStorage(string root)
        {
            _root = root;
        }

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Path.Combine(_root, path)));

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Path.Combine(_root, path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Path.Combine(_root, path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Path.Combine(_root, path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.None);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
            Task.FromResult<Stream>(new FileStream(Path.Combine(_root, path), mode, access, share));
    }

    /// <summary>
    /// The system resources of the platform; the phone has none.
    /// </summary>
    class PhoneResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            return new ResourceDictionary();
        }
    }
}
