// Stand-in for the phone's platform layer (the Xamarin.Forms renderers and the UI thread): Xamarin.Forms runs headless on
// .NET, on one UI thread of its own, with running timers, and the visible page is sent Appearing and Disappearing as a
// phone's renderer would send them. Nothing is drawn.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Fenlerel.Host
{
    public sealed class HeadlessPlatform : IPlatformServices, ISystemResourcesProvider
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly HashSet<Page> watched = new HashSet<Page>();
        readonly Thread thread;
        Application application;
        Page shownMain, shownLeaf;
        bool refreshQueued;

        HeadlessPlatform()
        {
            thread = new Thread(Run) { IsBackground = true, Name = "UI" };
            thread.Start();
        }

        /// <summary>
        /// Starts the UI thread and hands Xamarin.Forms its platform services, as Forms.Init does on a phone.
        /// </summary>
        public static HeadlessPlatform Start()
        {
            var platform = new HeadlessPlatform();
            Device.PlatformServices = platform;
            Device.Info = new HeadlessDeviceInfo();
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(platform);
            return platform;
        }

        void Run()
        {
            SynchronizationContext.SetSynchronizationContext(new UiSynchronizationContext(this));
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Console.WriteLine("UI thread: " + e);
                }
            }
        }

        /// <summary>
        /// Runs the function on the UI thread and waits for the task it returns.
        /// </summary>
        public Task<T> InvokeAsync<T>(Func<Task<T>> function)
        {
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    done.SetResult(await function());
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            return done.Task;
        }

        public Task<T> InvokeAsync<T>(Func<T> function) => InvokeAsync(() => Task.FromResult(function()));

        /// <summary>
        /// Watches the application's pages, so that the page that becomes visible is sent Appearing.
        /// </summary>
        public void Attach(Application app)
        {
            application = app;
            app.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(Application.MainPage)) QueueRefresh(); };
            QueueRefresh();
        }

        /// <summary>
        /// Takes the application off the screen, as closing the app on a phone does: the page shown is sent Disappearing.
        /// </summary>
        public void Detach()
        {
            application = null;
            Refresh();
        }

        void QueueRefresh()
        {
            if (refreshQueued)
                return;
            refreshQueued = true;
            BeginInvokeOnMainThread(Refresh);
        }

        /// <summary>
        /// Finds the page now on screen (the main page, its selected tab, that tab's top page) and, when it changed, sends
        /// Disappearing to the one that left and Appearing to the one shown.
        /// </summary>
        void Refresh()
        {
            refreshQueued = false;
            var main = application?.MainPage;
            Watch(main);
            if (main != shownMain)
            {
                shownLeaf?.SendDisappearing();
                shownMain?.SendDisappearing();
                shownMain = main;
                shownLeaf = null;
                main?.SendAppearing();
            }
            var leaf = main;
            while (leaf is IPageContainer<Page> container && container.CurrentPage != null)
                leaf = container.CurrentPage;
            if (leaf != shownLeaf)
            {
                shownLeaf?.SendDisappearing();
                shownLeaf = leaf;
                leaf?.SendAppearing();
            }
        }

        void Watch(Page page)
        {
            if (page == null || !watched.Add(page))
                return;
            if (page is NavigationPage navigation)
            {
                navigation.Pushed += (s, e) => QueueRefresh();
                navigation.Popped += (s, e) => QueueRefresh();
                navigation.PoppedToRoot += (s, e) => QueueRefresh();
            }
            if (page is MultiPage<Page> tabs)
            {
                tabs.CurrentPageChanged += (s, e) => QueueRefresh();
                tabs.PagesChanged += (s, e) => { foreach (var child in tabs.Children) Watch(child); QueueRefresh(); };
                foreach (var child in tabs.Children)
                    Watch(child);
            }
        }

        public Page ShownPage => shownLeaf;

        // IPlatformServices
        public bool IsInvokeRequired => Thread.CurrentThread != thread;

        public void BeginInvokeOnMainThread(Action action) => queue.Add(action);

        public Ticker CreateTicker() => new HeadlessTicker(this);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) =>
            string.Concat(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));

        /// <summary>
        /// Fixed sizes here that ignore targetElementType and useOldSizes, unlike the phone
        /// platforms, whose named sizes also depend on the element type and the OS.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Large: return 20;
                case NamedSize.Title: return 28;
                default: return 16;
            }
        }

        /// <summary>
        /// Every name gives Color.Default in this stub, while the phone platforms map some names to
        /// their system colors.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>
        /// Always Light here, whereas a phone reports the theme the OS is set to.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri, cancellationToken);

        public IIsolatedStorageFile GetUserStoreForApplication() => new HeadlessStorage();

        /// <summary>
        /// The URI is only written to the console here; on a phone it is handed to the OS to open.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine("Open URI: " + uri);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => BeginInvokeOnMainThread(() =>
            {
                if (!callback())
                    timer.Dispose();
            }), null, interval, interval);
        }

        /// <summary>
        /// Reports iOS on whatever host runs it, so app code that branches on
        /// Device.RuntimePlatform takes its iOS paths.
        /// </summary>
        public string RuntimePlatform => Device.iOS;

        public void QuitApplication() { }

        /// <summary>
        /// Every view measures 100 by 40 here, whatever the view and the constraints, whereas a
        /// renderer measures its native control.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 40));

        // ISystemResourcesProvider
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();

        sealed class UiSynchronizationContext : SynchronizationContext
        {
            readonly HeadlessPlatform platform;

            public UiSynchronizationContext(HeadlessPlatform platform) => this.platform = platform;

            public override void Post(SendOrPostCallback d, object state) => platform.BeginInvokeOnMainThread(() => d(state));

            public override SynchronizationContext CreateCopy() => this;
        }

        sealed class HeadlessTicker : Ticker
        {
            readonly HeadlessPlatform platform;
            Timer timer;

            public HeadlessTicker(HeadlessPlatform platform) => this.platform = platform;

            protected override void EnableTimer() =>
                timer = new Timer(_ => platform.BeginInvokeOnMainThread(() => SendSignals()), null, 16, 16);

            protected override void DisableTimer() => timer?.Dispose();
        }

        /// <summary>
        /// The app's own storage (Xamarin.Forms caches downloaded images there): a folder in the data folder.
        /// </summary>
        sealed class HeadlessStorage : IIsolatedStorageFile
        {
            static string Full(string path) => Path.Combine(Environment.GetEnvironmentVariable("STUB_DATA_DIR")
                ?? Path.Combine(Path.GetTempPath(), "fenlerel-data"), "store", path);

            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
                Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }

        sealed class HeadlessDeviceInfo : DeviceInfo
        {
            /// <summary>
            /// A fixed screen of 360 by 640 at scale 3 here, where a phone reports its own screen.
            /// </summary>
            public override Size PixelScreenSize => new Size(1080, 1920);
            public override Size ScaledScreenSize => new Size(360, 640);
            public override double ScalingFactor => 3;
        }
    }
}
