// Stand-in for Xamarin.Forms.Platform.Android: not the real renderer. Forms.Init gives Xamarin.Forms
// the platform services it asks for (main looper, timers, the properties store, system resources);
// LoadApplication writes the page shown to standard output and sends it Appearing, as a renderer
// would, but draws nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Newtonsoft.Json;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }
        public static void Init(Context activity, Bundle bundle)
        {
            if (IsInitialized)
            {
                // On a device the activity is created once per process: a second start is a new
                // process, which holds none of the last one's message subscriptions.
                typeof(MessagingCenter).GetMethod("ClearSubscribers", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)?.Invoke(null, null);
                return;
            }
            Device.PlatformServices = new Platform.Android.AndroidPlatformServices();
            // The idiom is always Phone here, while Xamarin.Forms on Android picks Tablet on large
            // screens.
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, Platform.Android.SystemResourcesProvider>();
            DependencyService.Register<IDeserializer, Platform.Android.PropertiesDeserializer>();
            IsInitialized = true;
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        /// <summary>
        /// Nothing reads these in this stub; the real activity inflates its tab bar and toolbar
        /// layouts from them.
        /// </summary>
        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        protected void LoadApplication(Application application)
        {
            Application.Current = application;
            new PageWatcher(application);
            Screen.Start(application);
        }
    }

    /// <summary>Writes the page shown to standard output and sends Appearing/Disappearing, as a renderer would.</summary>
    sealed class PageWatcher
    {
        readonly Application app;
        Page shown;

        public PageWatcher(Application app)
        {
            this.app = app;
            app.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(Application.MainPage)) Attach(app.MainPage); };
            Attach(app.MainPage);
        }

        void Attach(Page page)
        {
            if (page is NavigationPage nav)
            {
                nav.Pushed += (s, e) => Show();
                nav.Popped += (s, e) => Show();
                nav.PoppedToRoot += (s, e) => Show();
            }
            Show();
        }

        void Show()
        {
            var page = app.MainPage is NavigationPage nav ? nav.CurrentPage : app.MainPage;
            if (page == null || page == shown) return;
            if (shown != null) Send(shown, false);
            shown = page;
            Console.WriteLine("[page] " + page.GetType().Name);
            Send(page, true);
        }

        static void Send(Page page, bool appearing)
        {
            if (appearing) ((IPageController)page).SendAppearing(); else ((IPageController)page).SendDisappearing();
            if (page is MasterDetailPage md)
            {
                if (md.Master != null) Send(md.Master, appearing);
                if (md.Detail != null) Send(md.Detail, appearing);
            }
        }
    }

    sealed class AndroidPlatformServices : IPlatformServices
    {
        static readonly HttpClient http = new HttpClient();

        public bool IsInvokeRequired => !Looper.MainLooper.IsCurrentThread;
        public string RuntimePlatform => Device.Android;
        /// <summary>
        /// Always Light here, while Xamarin.Forms on Android follows the device's night mode.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => Looper.MainLooper.Post(action);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Looper.MainLooper.Post(() =>
            {
                if (callback()) timer.Change(interval, Timeout.InfiniteTimeSpan);
                else timer.Dispose();
            }), null, interval, Timeout.InfiniteTimeSpan);
        }

        public Ticker CreateTicker() => new LooperTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) =>
            string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Large: return 22;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Header: return 96;
                default: return 14;
            }
        }

        /// <summary>
        /// Every name gives Color.Default here, where the real service looks the name up among
        /// Android's system colors.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => http.GetStreamAsync(uri, cancellationToken);
        /// <summary>
        /// Throws here, while the real service returns the app's isolated storage.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        /// <summary>
        /// Only printed in this stub; the real service starts an activity to open the link.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine("[open] " + uri);
        public void QuitApplication() => Environment.Exit(0);
        /// <summary>
        /// Always 0 by 0 here, while the real renderer measures the native view.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(0, 0));

        sealed class LooperTicker : Ticker
        {
            Timer timer;
            protected override void EnableTimer() => timer = new Timer(_ => Looper.MainLooper.Post(() => SendSignals()), null, 16, 16);
            protected override void DisableTimer() { timer?.Dispose(); timer = null; }
        }
    }

    public sealed class SystemResourcesProvider : ISystemResourcesProvider
    {
        /// <summary>
        /// An empty dictionary here, so none of the system styles that the real provider supplies
        /// can be resolved.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>Application.Current.Properties, kept in a file of the app's data folder so they survive a restart.</summary>
    public sealed class PropertiesDeserializer : IDeserializer
    {
        static string FilePath => Path.Combine(AndroidHost.DataDirectory, "PropertyStore.json");

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            IDictionary<string, object> result = File.Exists(FilePath)
                ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath))
                : null;
            return Task.FromResult(result);
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(properties));
            return Task.CompletedTask;
        }
    }
}
