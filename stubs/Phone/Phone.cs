// Stands in for the phone (Android) that hosts the app: starts it, runs it on the main thread, and
// tells its pages when they come to the top of the screen or leave it, as Android's renderers do.
// The Program and the tests start the app through Phone.Start.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Belvotix.Mobile.Services;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace AndroidPhone
{
    public static class Phone
    {
        static readonly object initLock = new();
        static MainThread main;
        static Application app;
        static PhoneNavigation window;
        static readonly List<Page> shown = new();
        static readonly ConditionalWeakTable<Page, object> watched = new();
        static bool refreshing;
        static readonly ConcurrentQueue<Uri> uris = new();
        static readonly ConcurrentQueue<string> deviceActions = new();
        static readonly ConcurrentQueue<Exception> errors = new();

        /// <summary>Starts the app as the phone does: platform set up once, then (on the main thread)
        /// a fresh <c>new App(intent)</c> whose main page appears. What a previous start left
        /// (its popups, recorded URIs, device actions, errors) is cleared first.</summary>
        public static Belvotix.Mobile.App Start(string intent = "")
        {
            Init();
            return Invoke(() =>
            {
                app = null;
                window = null;
                while (PopupNavigation.Instance.PopupStack.Count > 0) PopupNavigation.Instance.PopAsync(false);
                Refresh();
                uris.Clear(); deviceActions.Clear(); errors.Clear();

                var started = new Belvotix.Mobile.App(intent ?? "");
                window = new PhoneNavigation();
                started.NavigationProxy.Inner = window;
                started.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName != nameof(Application.MainPage) || s != app) return;
                    window.Modals.Clear(); // a new root page replaces the whole window, as on Android
                    Refresh();
                };
                app = started;
                started.SendStart();
                Refresh();
                return started;
            });
        }

        static void Init()
        {
            lock (initLock)
            {
                if (main != null) return;
                Device.PlatformServices = new PlatformServices();
                Device.Info = new PhoneInfo();
                Device.SetIdiom(TargetIdiom.Phone);
                Device.SetFlags(Array.Empty<string>());
                DependencyService.Register<ISystemResourcesProvider, SystemResources>();
                DependencyService.Register<IDeviceState, DeviceState>();
                DependencyService.Register<IPhotoPickerService, PhotoPicker>();
                PopupNavigation.Instance.Pushed += (s, e) => Refresh();
                PopupNavigation.Instance.Popped += (s, e) => Refresh();
                main = new MainThread();
            }
        }

        /// <summary>The running app (null before Start).</summary>
        public static Application App => app;

        // ---- the main thread ----

        public static bool IsMainThread => main != null && Thread.CurrentThread == main.Thread;

        /// <summary>Queues work on the main thread (Device.BeginInvokeOnMainThread).</summary>
        public static void Post(Action action)
        {
            Init();
            main.Post(_ => action(), null);
        }

        /// <summary>Runs a function on the main thread and returns its result (exceptions rethrown).</summary>
        public static T Invoke<T>(Func<T> func)
        {
            Init();
            if (IsMainThread) return func();
            T result = default;
            main.Send(_ => result = func(), null);
            return result;
        }

        public static void Invoke(Action action) => Invoke(() => { action(); return 0; });

        /// <summary>Runs async code on the main thread (its awaits continue there) and completes with it.</summary>
        public static Task<T> RunAsync<T>(Func<Task<T>> func) => Invoke(func);

        public static Task RunAsync(Func<Task> func) => Invoke(func);

        /// <summary>Polls the condition on the main thread every 20 ms until true (true) or the time is up (false).
        /// Not to be called on the main thread.</summary>
        public static bool WaitFor(Func<bool> condition, int timeoutMs = 10000)
        {
            if (IsMainThread) throw new InvalidOperationException("WaitFor would block the main thread");
            var deadline = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (true)
            {
                if (Invoke(condition)) return true;
                if (DateTime.UtcNow > deadline) return false;
                Thread.Sleep(20);
            }
        }

        /// <summary>Waits until the page on top is a T, and returns it; TimeoutException otherwise.</summary>
        public static T WaitForPage<T>(int timeoutMs = 10000) where T : Page => WaitForTop(() => Top() as T, timeoutMs, typeof(T));

        /// <summary>Waits until the popup on top is a T, and returns it; TimeoutException otherwise.</summary>
        public static T WaitForPopup<T>(int timeoutMs = 10000) where T : PopupPage => WaitForTop(() => TopPopupOf() as T, timeoutMs, typeof(T));

        static T WaitForTop<T>(Func<T> find, int timeoutMs, Type type) where T : class
        {
            T found = null;
            if (WaitFor(() => (found = find()) != null, timeoutMs)) return found;
            throw new TimeoutException($"no {type.Name} after {timeoutMs} ms; {Describe()}");
        }

        // ---- what the phone shows ----

        /// <summary>The page on top: the top modal page (else the main page), through Detail and CurrentPage.</summary>
        public static Page TopPage => Invoke(Top);

        /// <summary>The popup on top, or null.</summary>
        public static PopupPage TopPopup => Invoke(TopPopupOf);

        public static IReadOnlyList<PopupPage> Popups => Invoke(() => PopupNavigation.Instance.PopupStack.ToArray());

        /// <summary>The window's modal stack (bottom first).</summary>
        public static IReadOnlyList<Page> ModalStack => Invoke(() => window?.Modals.ToArray() ?? Array.Empty<Page>());

        /// <summary>"Page: Login" and, when one is up, "; Popup: MyAlertsForm".</summary>
        public static string Describe() => Invoke(() =>
            "Page: " + (Top()?.GetType().Name ?? "none") + (TopPopupOf() is PopupPage p ? "; Popup: " + p.GetType().Name : ""));

        /// <summary>Every URI the app opened through Device.OpenUri since Start, in order.</summary>
        public static IReadOnlyList<Uri> OpenedUris => uris.ToArray();

        /// <summary>What the app asked of the device since Start: "TurnOnWiFi", "TurnOnMobileData".</summary>
        public static IReadOnlyList<string> DeviceActions => deviceActions.ToArray();

        /// <summary>Exceptions that would have crashed the app on a phone (unhandled on the main thread) since Start.</summary>
        public static IReadOnlyList<Exception> Errors => errors.ToArray();

        /// <summary>The back button: closes the top popup, else the root (top modal or main page)
        /// handles it (a NavigationPage pops, a modal page pops itself). False: the app would close.</summary>
        public static bool PressBack() => Invoke(() =>
        {
            if (TopPopupOf() is PopupPage popup)
            {
                if (!popup.SendBackButtonPressed()) PopupNavigation.Instance.PopAsync();
                return true;
            }
            var root = window?.Modals.LastOrDefault() ?? app?.MainPage;
            return root != null && root.SendBackButtonPressed();
        });

        static Page Top()
        {
            Page page = window?.Modals.LastOrDefault() ?? app?.MainPage;
            while (true)
            {
                if (page is FlyoutPage flyout && flyout.Detail != null) page = flyout.Detail;
                else if (page is IPageContainer<Page> container && container.CurrentPage != null) page = container.CurrentPage;
                else return page;
            }
        }

        static PopupPage TopPopupOf() => PopupNavigation.Instance.PopupStack.LastOrDefault();

        // ---- appearing and disappearing ----

        // Brings Appearing/Disappearing up to date with what is on screen: the top modal page (else
        // the main page), its Flyout and Detail, a NavigationPage's CurrentPage, the popups over them.
        // Leaving pages go first (innermost first), then arriving ones (outermost first).
        internal static void Refresh()
        {
            if (!IsMainThread) { Post(Refresh); return; }
            if (refreshing) return; // the running loop below looks again after each step
            refreshing = true;
            try
            {
                while (true)
                {
                    var visible = Visible();
                    var leaving = shown.LastOrDefault(p => !visible.Contains(p));
                    if (leaving != null) { shown.Remove(leaving); Send(leaving.SendDisappearing); continue; }
                    var coming = visible.FirstOrDefault(p => !shown.Contains(p));
                    if (coming == null) break;
                    shown.Add(coming);
                    Send(coming.SendAppearing);
                }
            }
            finally { refreshing = false; }
        }

        static void Send(Action send)
        {
            try { send(); }
            catch (Exception e) { Crash(e); }
        }

        static List<Page> Visible()
        {
            var list = new List<Page>();
            if (app == null) return list;
            Add(window.Modals.LastOrDefault() ?? app.MainPage, list);
            foreach (var popup in PopupNavigation.Instance.PopupStack) Add(popup, list);
            return list;
        }

        static void Add(Page page, List<Page> list)
        {
            if (page == null || list.Contains(page)) return;
            list.Add(page);
            if (!watched.TryGetValue(page, out _))
            {
                watched.Add(page, null);
                page.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName is "CurrentPage" or "Detail" or "Flyout" or "Master") Refresh();
                };
            }
            if (page is FlyoutPage flyout) { Add(flyout.Flyout, list); Add(flyout.Detail, list); }
            else if (page is IPageContainer<Page> container) Add(container.CurrentPage, list);
        }

        // ---- records ----

        internal static void Opened(Uri uri) => uris.Enqueue(uri);
        internal static void DeviceAction(string what) => deviceActions.Enqueue(what);

        internal static void Crash(Exception e)
        {
            errors.Enqueue(e);
            Console.Error.WriteLine("Phone: unhandled exception on the main thread: " + e);
        }
    }
}
