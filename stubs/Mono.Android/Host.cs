// Stand-in for the Android host (Mono.Android): not the real platform. It does the host's part so
// the app's own code runs here: one main looper thread, activities, services, broadcasts and jobs,
// with what a device would draw written to standard output.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;

namespace Android.OS
{
    /// <summary>The main looper: one thread that runs posted work in order, as Android's UI thread does.</summary>
    public sealed class Looper
    {
        static readonly Lazy<Looper> main = new Lazy<Looper>(() => new Looper());
        public static Looper MainLooper => main.Value;

        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly Thread thread;
        int pending;

        Looper()
        {
            thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        public bool IsCurrentThread => Thread.CurrentThread == thread;

        public void Post(Action action)
        {
            Interlocked.Increment(ref pending);
            queue.Add(action);
        }

        /// <summary>Waits until the queue has been empty for a short while (tests and the start command use it).</summary>
        public bool WaitIdle(TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            int quiet = 0;
            while (DateTime.UtcNow < end)
            {
                quiet = Volatile.Read(ref pending) == 0 ? quiet + 1 : 0;
                if (quiet >= 5) return true;
                Thread.Sleep(20);
            }
            return false;
        }

        void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(this));
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try { action(); }
                catch (Exception ex) { Console.WriteLine("[crash] " + ex); }
                finally { Interlocked.Decrement(ref pending); }
            }
        }

        sealed class LooperSynchronizationContext : SynchronizationContext
        {
            readonly Looper looper;
            public LooperSynchronizationContext(Looper looper) { this.looper = looper; }
            public override void Post(SendOrPostCallback d, object state) => looper.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state)
            {
                if (looper.IsCurrentThread) { d(state); return; }
                using (var done = new ManualResetEventSlim())
                {
                    looper.Post(() => { try { d(state); } finally { done.Set(); } });
                    done.Wait();
                }
            }
            public override SynchronizationContext CreateCopy() => this;
        }
    }
}

namespace Android.Runtime
{
    /// <summary>
    /// What the Android system does for an installed app: starts its launcher activity, creates
    /// components for intents, keeps registered receivers and scheduled jobs.
    /// </summary>
    public static class AndroidHost
    {
        static readonly object gate = new object();
        static readonly Dictionary<Type, Service> services = new Dictionary<Type, Service>();
        static readonly List<(BroadcastReceiver receiver, IntentFilter filter)> receivers = new List<(BroadcastReceiver, IntentFilter)>();
        static readonly List<Timer> jobTimers = new List<Timer>();
        static Assembly appAssembly;
        static int startId;

        /// <summary>The app's private files folder: FIELDSERVICE_DATA_DIR, else ~/.fieldservicemobile.</summary>
        public static string DataDirectory
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("FIELDSERVICE_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".fieldservicemobile");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        /// <summary>Starts the activity marked MainLauncher = true, as the launcher does.</summary>
        public static void Launch(Assembly app)
        {
            appAssembly = app;
            var launcher = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            StartActivity(new Intent(Android.App.Application.Context, launcher));
        }

        /// <summary>The app's manifest (src/AndroidManifest.xml, copied beside the app).</summary>
        internal static System.Xml.Linq.XElement Manifest =>
            System.Xml.Linq.XElement.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml"));

        /// <summary>The dialog on screen, until one of its buttons is tapped.</summary>
        internal static Android.App.Dialog Shown;

        /// <summary>Taps the button of the dialog on screen; false when no dialog shows that button.</summary>
        public static bool TapDialogButton(string text)
        {
            var dialog = Shown;
            if (dialog == null || !string.Equals(dialog.PositiveText, text, StringComparison.OrdinalIgnoreCase)) return false;
            Shown = null;
            dialog.Positive?.Invoke(dialog, new DialogClickEventArgs());
            return true;
        }

        internal static void StartActivity(Intent intent)
        {
            if (intent.ComponentType == null)
            {
                // An intent for another app (the store, a browser): the system hands it over.
                Console.WriteLine("[intent] " + intent.Action + " " + intent.Data);
                return;
            }
            Looper.MainLooper.Post(() =>
            {
                var activity = (Activity)Activator.CreateInstance(intent.ComponentType);
                activity.Intent = intent;
                Console.WriteLine("[activity] " + intent.ComponentType.Name);
                activity.PerformCreate();
                activity.PerformResume();
            });
        }

        internal static void StartService(Intent intent)
        {
            Looper.MainLooper.Post(() =>
            {
                Service service;
                bool created = false;
                lock (gate)
                {
                    if (!services.TryGetValue(intent.ComponentType, out service))
                    {
                        service = (Service)Activator.CreateInstance(intent.ComponentType);
                        services[intent.ComponentType] = service;
                        created = true;
                    }
                }
                if (created) service.OnCreate();
                service.OnStartCommand(intent, 0, Interlocked.Increment(ref startId));
            });
        }

        internal static void RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (gate) receivers.Add((receiver, filter));
        }

        internal static void SendBroadcast(Context context, Intent intent)
        {
            List<BroadcastReceiver> targets;
            lock (gate) targets = receivers.Where(r => r.filter.HasAction(intent.Action)).Select(r => r.receiver).ToList();
            foreach (var type in ManifestReceivers(intent.Action))
                targets.Add((BroadcastReceiver)Activator.CreateInstance(type));
            foreach (var receiver in targets)
                Looper.MainLooper.Post(() => receiver.OnReceive(context, intent));
        }

        /// <summary>A system broadcast, such as android.location.PROVIDERS_CHANGED when the GPS setting changes.</summary>
        public static void SendSystemBroadcast(string action) => SendBroadcast(Android.App.Application.Context, new Intent(action));

        static IEnumerable<Type> ManifestReceivers(string action)
        {
            if (appAssembly == null || action == null) return Enumerable.Empty<Type>();
            return appAssembly.GetTypes().Where(t => typeof(BroadcastReceiver).IsAssignableFrom(t)
                && t.GetCustomAttribute<BroadcastReceiverAttribute>() != null
                && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(action)));
        }

        static readonly List<Action> jobs = new List<Action>();

        /// <summary>Runs every scheduled job now, as a developer forces them on a device (adb shell cmd jobscheduler run).</summary>
        public static void RunJobs()
        {
            lock (gate) foreach (var run in jobs) Looper.MainLooper.Post(run);
        }

        internal static void Schedule(Android.App.Job.JobInfo job)
        {
            var type = job.Service.Class.Type;
            var parameters = new Android.App.Job.JobParameters(job.Id);
            Action run = () =>
            {
                var service = (Android.App.Job.JobService)Activator.CreateInstance(type);
                service.OnCreate();
                service.OnStartJob(parameters);
            };
            Looper.MainLooper.Post(run);
            lock (gate) jobs.Add(run);
            if (job.IntervalMillis > 0)
                lock (gate) jobTimers.Add(new Timer(_ => Looper.MainLooper.Post(run), null, job.IntervalMillis, job.IntervalMillis));
        }
    }

    /// <summary>Called by the generated Resource class; ids here are already final.</summary>
    public static class ResourceIdManager
    {
        public static void UpdateIdValues() { }
    }

    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName) { FullName = fullName; }
        public string FullName { get; }
        public bool IsApplication { get; set; }
    }
}
