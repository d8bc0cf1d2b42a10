// Stand-in for the Android host (Mono.Android): Android.App, Android.Content and Android.App.Job,
// with only the members the app calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.Content
{
    public class Context
    {
        public const string JobSchedulerService = "jobscheduler";
        public const string LocationService = "location";

        public virtual Context BaseContext => this;
        public virtual Java.IO.File FilesDir => new Java.IO.File(AndroidHost.DataDirectory);

        public virtual object GetSystemService(string name)
        {
            switch (name)
            {
                case JobSchedulerService: return Android.App.Job.JobScheduler.Instance;
                case LocationService: return new Android.Locations.LocationManager();
                default: return null;
            }
        }

        public virtual void StartActivity(Intent intent) => AndroidHost.StartActivity(intent);
        /// <summary>The package and version of src/AndroidManifest.xml, which ships beside the app.</summary>
        public virtual string PackageName => AndroidHost.Manifest.Attribute("package").Value;
        public virtual Android.Content.PM.PackageManager PackageManager => new Android.Content.PM.PackageManager();
        /// <summary>
        /// Always returns null and only hands the intent to AndroidHost, whereas Android returns
        /// the ComponentName of the service being started.
        /// </summary>
        public virtual ComponentName StartService(Intent service) { AndroidHost.StartService(service); return null; }
        public virtual void SendBroadcast(Intent intent) => AndroidHost.SendBroadcast(this, intent);
        /// <summary>
        /// Always returns null here, whereas Android returns the first sticky broadcast that
        /// matches the filter when there is one.
        /// </summary>
        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            AndroidHost.RegisterReceiver(receiver, filter);
            return null;
        }
    }

    public class ContextWrapper : Context { }

    public class Intent
    {
        readonly Dictionary<string, string> extras = new Dictionary<string, string>();

        public const string ActionView = "android.intent.action.VIEW";

        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        public Android.Net.Uri Data { get; }
        /// <summary>
        /// The context is ignored and Action stays null, whereas Android's constructor sets the
        /// intent's component from the context's package and the class.
        /// </summary>
        public Intent(Context packageContext, Type type) { ComponentType = type; }

        public string Action { get; set; }
        public Type ComponentType { get; }

        public Intent PutExtra(string name, string value) { extras[name] = value; return this; }
        public string GetStringExtra(string name) => extras.TryGetValue(name, out var v) ? v : null;
    }

    public class IntentFilter
    {
        readonly List<string> actions = new List<string>();
        public IntentFilter() { }
        public IntentFilter(string action) { actions.Add(action); }
        public void AddAction(string action) => actions.Add(action);
        public bool HasAction(string action) => actions.Contains(action);
    }

    public abstract class BroadcastReceiver
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public class ComponentName
    {
        public ComponentName(Context context, Java.Lang.Class cls) { Class = cls; }
        public Java.Lang.Class Class { get; }
    }

    public class OperationApplicationException : Exception
    {
        public OperationApplicationException() { }
        public OperationApplicationException(string message) : base(message) { }
    }

    public class DialogClickEventArgs : EventArgs { }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { Orientation = 128, ScreenSize = 1024 }

    public class PackageInfo
    {
        public string VersionName { get; set; }
    }

    public class PackageManager
    {
        public PackageInfo GetPackageInfo(string packageName, int flags)
        {
            var android = (System.Xml.Linq.XNamespace)"http://schemas.android.com/apk/res/android";
            // An unknown package throws ArgumentException here, where Android throws
            // PackageManager.NameNotFoundException, and the flags argument is ignored.
            if (packageName != Android.App.Application.Context.PackageName) throw new ArgumentException("Package not installed: " + packageName);
            return new PackageInfo { VersionName = AndroidHost.Manifest.Attribute(android + "versionName").Value };
        }
    }
}

namespace Android.Net
{
    public class Uri
    {
        readonly string text;
        Uri(string text) { this.text = text; }
        public static Uri Parse(string uriString) => new Uri(uriString);
        public override string ToString() => text;
    }
}

namespace Android.App
{
    using Android.Content;

    /// <summary>Application.Context: the app's context.</summary>
    public class Application : ContextWrapper
    {
        public static Context Context { get; } = new Application();
    }

    public class Activity : ContextWrapper
    {
        readonly Dictionary<int, View> views = new Dictionary<int, View>();

        public Intent Intent { get; set; }
        public Window Window { get; } = new Window();

        internal void PerformCreate() => OnCreate(null);
        internal void PerformResume() => OnResume();

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnResume() { }

        /// <summary>
        /// Only forgets the views found so far, whereas Android inflates the layout resource into
        /// the activity.
        /// </summary>
        public void SetContentView(int layoutResID) => views.Clear();

        /// <summary>The view with that id in the content view (the stand-in draws nothing, so it only keeps the object).</summary>
        public T FindViewById<T>(int id) where T : View, new()
        {
            if (!views.TryGetValue(id, out var view))
                views[id] = view = new T { Id = id };
            return view as T;
        }

        /// <summary>
        /// Does nothing, whereas Android applies the given enter and exit animations to the next
        /// activity switch.
        /// </summary>
        public void OverridePendingTransition(int enterAnim, int exitAnim) { }

        /// <summary>Closes the activity; the stand-in keeps no back stack, so there is nothing more to remove.</summary>
        public void Finish() { }

        /// <summary>
        /// Always posts to the main looper, even when already on the UI thread, whereas Android
        /// runs the action at once in that case.
        /// </summary>
        public void RunOnUiThread(Action action) => Looper.MainLooper.Post(action);
    }

    public abstract class Service : ContextWrapper
    {
        public virtual void OnCreate() { }
        public abstract IBinder OnBind(Intent intent);
        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;
        public virtual void OnDestroy() { }
    }

    public enum StartCommandResult { NotSticky = 2, Sticky = 1, RedeliverIntent = 3 }

    [Flags]
    public enum StartCommandFlags { Redelivery = 1, Retry = 2 }

    /// <summary>Shown, it is written out with its button; the touch screen taps the button (AndroidHost.TapDialogButton).</summary>
    public class Dialog
    {
        internal string Title, Message, PositiveText;
        internal EventHandler<DialogClickEventArgs> Positive;
        public void Show()
        {
            // Writes the dialog to the console instead of drawing a window.
            Console.WriteLine("[dialog] " + Title + ": " + Message + (PositiveText == null ? "" : " [" + PositiveText + "]"));
            AndroidHost.Shown = this;
        }
    }

    public class AlertDialog : Dialog
    {
        public class Builder
        {
            readonly AlertDialog dialog = new AlertDialog();
            public Builder(Context context) { }
            public Builder SetTitle(string title) { dialog.Title = title; return this; }
            public Builder SetMessage(string message) { dialog.Message = message; return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.PositiveText = text;
                dialog.Positive = handler;
                return this;
            }
            /// <summary>
            /// Returns the same dialog on every call, whereas Android's builder makes a new dialog
            /// each time Create is called.
            /// </summary>
            public AlertDialog Create() => dialog;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public bool Enabled { get; set; }
        public bool Exported { get; set; }
        public string Name { get; set; }
        public string Permission { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }
        public bool Exported { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
    }
}

namespace Android.App.Job
{
    using Android.Content;

    public class JobScheduler
    {
        internal static readonly JobScheduler Instance = new JobScheduler();
        public const int ResultSuccess = 1;
        /// <summary>
        /// Every job is accepted here, whereas Android can return a failure result when the job is
        /// refused.
        /// </summary>
        public int Schedule(JobInfo job) { AndroidHost.Schedule(job); return ResultSuccess; }
    }

    public class JobInfo
    {
        public int Id { get; private set; }
        public ComponentName Service { get; private set; }
        public long IntervalMillis { get; private set; }

        public class Builder
        {
            readonly JobInfo info = new JobInfo();
            public Builder(int jobId, ComponentName jobService) { info.Id = jobId; info.Service = jobService; }
            public Builder SetPeriodic(long intervalMillis) { info.IntervalMillis = intervalMillis; return this; }
            public JobInfo Build() => info;
        }
    }

    public class JobParameters
    {
        public JobParameters(int jobId) { JobId = jobId; }
        public int JobId { get; }
    }

    public abstract class JobService : Service
    {
        public override IBinder OnBind(Intent intent) => null;
        public abstract bool OnStartJob(JobParameters @params);
        public abstract bool OnStopJob(JobParameters @params);
        /// <summary>
        /// Does nothing, whereas Android tells the system the job is over and schedules it again
        /// when wantsReschedule is true.
        /// </summary>
        public void JobFinished(JobParameters @params, bool wantsReschedule) { }
    }
}

namespace Android.OS
{
    public class Bundle { }
    public interface IBinder { }

    public abstract class AsyncTask<TParams, TProgress, TResult>
    {
        protected abstract TResult RunInBackground(params TParams[] @params);
        protected virtual void OnPostExecute(TResult result) { }
    }
}

namespace Android.Views
{
    public class View
    {
        public int Id { get; set; }
        public Android.Views.Animations.Animation Animation { get; set; }
    }

    public class Window
    {
        public Android.Graphics.Color StatusBarColor { get; private set; }
        public void SetStatusBarColor(Android.Graphics.Color color) => StatusBarColor = color;
    }
}

namespace Android.Views.Animations
{
    public class Animation
    {
        public bool FillAfter { get; set; }
        public long Duration { get; set; }
    }

    public class ScaleAnimation : Animation
    {
        /// <summary>
        /// All arguments are ignored, so the animation holds no scale or pivot.
        /// </summary>
        public ScaleAnimation(float fromX, float toX, float fromY, float toY, float pivotX, float pivotY) { }
    }
}

namespace Android.Widget
{
    public class LinearLayout : Android.Views.View { }
    public class ImageView : Android.Views.View { }
}

namespace Android.Graphics
{
    public struct Color
    {
        public byte R, G, B;
        public static Color Rgb(int r, int g, int b) => new Color { R = (byte)r, G = (byte)g, B = (byte)b };
    }
}

namespace Android.Util { internal static class Placeholder { } }
namespace Android.Hardware { internal static class Placeholder { } }
namespace Android.Support.V4.Widget { internal static class Placeholder { } }

namespace Java.IO
{
    public class File
    {
        public File(string path) { AbsolutePath = path; }
        public string AbsolutePath { get; }
    }
}

namespace Android.Locations
{
    /// <summary>The GPS provider's state comes from the FIELDSERVICE_GPS setting ("off" turns it off).</summary>
    public class LocationManager
    {
        public const string GpsProvider = "gps";
        public static bool GpsEnabled => !string.Equals(Environment.GetEnvironmentVariable("FIELDSERVICE_GPS"), "off", StringComparison.OrdinalIgnoreCase);
        /// <summary>
        /// Only the gps provider can report enabled here, whereas Android also answers for other
        /// providers such as network.
        /// </summary>
        public bool IsProviderEnabled(string provider) => provider == GpsProvider && GpsEnabled;
    }
}

namespace Java.Lang
{
    public static class Thread
    {
        public static void Sleep(long millis) => System.Threading.Thread.Sleep((int)millis);
    }

    public class Class
    {
        Class(Type type) { Type = type; }
        public Type Type { get; }
        public static Class FromType(Type type) => new Class(type);
    }

    public sealed class Void { }
}
