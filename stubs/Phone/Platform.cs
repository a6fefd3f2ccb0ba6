// Stands in for the phone (Android) that hosts the app: what Xamarin.Forms' Android platform
// provides (platform services, screen, system resources, animation ticker, the window's modal
// stack) and the phone's main thread with its message loop.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace AndroidPhone
{
    /// <summary>The main (UI) thread: one thread running the posted work in order.</summary>
    sealed class MainThread : SynchronizationContext
    {
        readonly BlockingCollection<(SendOrPostCallback, object)> queue = new();
        public readonly Thread Thread;

        public MainThread()
        {
            Thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            Thread.Start();
        }

        void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var (callback, state) in queue.GetConsumingEnumerable())
            {
                // An exception is recorded and the loop goes on, where on Android an unhandled
                // exception on the main thread ends the app.
                try { callback(state); }
                catch (Exception e) { Phone.Crash(e); }
            }
        }

        public override void Post(SendOrPostCallback d, object state) => queue.Add((d, state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread == Thread) { d(state); return; }
            using var done = new ManualResetEventSlim();
            ExceptionDispatchInfo error = null;
            Post(_ => { try { d(state); } catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); } finally { done.Set(); } }, null);
            done.Wait();
            error?.Throw();
        }

        public override SynchronizationContext CreateCopy() => this;
    }

    /// <summary>Xamarin.Forms' Device.PlatformServices as Forms.Init sets them on Android.</summary>
    sealed class PlatformServices : IPlatformServices
    {
        static readonly HttpClient http = new();

        public bool IsInvokeRequired => !Phone.IsMainThread;
        /// <summary>
        /// Always Light here, while Android's services follow the phone's dark mode setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public string RuntimePlatform => Device.Android;
        public void BeginInvokeOnMainThread(Action action) => Phone.Post(action);
        public Ticker CreateTicker() => new PhoneTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
        public string GetMD5Hash(string input) => GetHash(input);
        /// <summary>
        /// Every name gives Color.Default here, while Android's services give platform colours for
        /// the names they know.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => http.GetStreamAsync(uri, cancellationToken);
        public IIsolatedStorageFile GetUserStoreForApplication() => new AppFiles();
        /// <summary>
        /// The URI is only recorded here, while Android's services start an activity to open it.
        /// </summary>
        public void OpenUriAction(Uri uri) => Phone.Opened(uri);
        public void QuitApplication() { }
        /// <summary>
        /// Always -1 by -1 here, while on Android the view's renderer measures the native control.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new(new Size(-1, -1));

        // Device.StartTimer: the callback runs on the main thread until it returns false.
        public void StartTimer(TimeSpan interval, Func<bool> callback) =>
            Phone.Post(async () => { do await Task.Delay(interval); while (callback()); });

        // Android's sizes (sp) for Device.GetNamedSize / FontSize="Medium".
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10, NamedSize.Small => 14, NamedSize.Medium => 17, NamedSize.Large => 22,
            NamedSize.Body => 16, NamedSize.Caption => 12, NamedSize.Header => 14, NamedSize.Title => 24, NamedSize.Subtitle => 16,
            _ => typeof(InputView).IsAssignableFrom(targetElementType) ? 18 : 14,
        };
    }

    /// <summary>The app's private files folder, where UriImageSource keeps its image cache.</summary>
    sealed class AppFiles : IIsolatedStorageFile
    {
        static readonly string root = Path.Combine(Path.GetTempPath(), "AndroidPhone", "files");

        static string Full(string path) => Path.Combine(root, path);
        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
            Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }

    /// <summary>The screen: a 1080x1920 phone at 3x, held upright.</summary>
    sealed class PhoneInfo : DeviceInfo
    {
        public PhoneInfo() { CurrentOrientation = DeviceOrientation.Portrait; }
        public override Size PixelScreenSize => new(1080, 1920);
        public override Size ScaledScreenSize => new(360, 640);
        public override double ScalingFactor => 3;
    }

    /// <summary>The system's resources (Application's constructor asks DependencyService for them).</summary>
    sealed class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>The display's frame clock: about 60 frames a second, each handled on the main thread.</summary>
    sealed class PhoneTicker : Ticker
    {
        Timer timer;
        protected override void EnableTimer() => timer ??= new Timer(_ => Phone.Post(() => SendSignals()), null, 16, 16);
        protected override void DisableTimer() { timer?.Dispose(); timer = null; }
    }

    /// <summary>The window's navigation (the Application's NavigationProxy.Inner): the modal stack.
    /// Like Android's, it has no navigation stack of its own: PushAsync needs a NavigationPage.</summary>
    sealed class PhoneNavigation : INavigation
    {
        internal readonly List<Page> Modals = new();

        public IReadOnlyList<Page> ModalStack => Modals;
        public IReadOnlyList<Page> NavigationStack => Array.Empty<Page>();

        public Task PushModalAsync(Page modal) => PushModalAsync(modal, true);
        public Task PushModalAsync(Page modal, bool animated)
        {
            // The animated argument is ignored, and the returned task is already complete when the
            // page is added.
            Modals.Add(modal);
            Phone.Refresh();
            return Task.CompletedTask;
        }

        public Task<Page> PopModalAsync() => PopModalAsync(true);
        public Task<Page> PopModalAsync(bool animated)
        {
            if (Modals.Count == 0) throw new InvalidOperationException("PopModalAsync with an empty modal stack");
            var page = Modals[^1];
            Modals.RemoveAt(Modals.Count - 1);
            Phone.Refresh();
            return Task.FromResult(page);
        }

        static Exception NoGlobal() => new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");
        public Task PushAsync(Page page) => throw NoGlobal();
        public Task PushAsync(Page page, bool animated) => throw NoGlobal();
        public Task<Page> PopAsync() => throw NoGlobal();
        public Task<Page> PopAsync(bool animated) => throw NoGlobal();
        public Task PopToRootAsync() => throw NoGlobal();
        public Task PopToRootAsync(bool animated) => throw NoGlobal();
        public void InsertPageBefore(Page page, Page before) => throw NoGlobal();
        public void RemovePage(Page page) => throw NoGlobal();
    }
}
