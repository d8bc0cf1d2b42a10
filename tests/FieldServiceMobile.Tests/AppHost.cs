using System;
using System.IO;
using System.Linq;
using System.Threading;
using Android.OS;
using Android.Runtime;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FieldServiceMobile.Tests
{
    /// <summary>
    /// Starts the app once, as the start command does (launcher activity on the host stand-in),
    /// with its data folder in a fresh temporary directory, and keeps what it writes to standard output.
    /// </summary>
    public static class AppHost
    {
        static readonly object gate = new object();
        static readonly StringWriter output = new StringWriter();
        static bool started;

        public static string Output { get { lock (output) return output.ToString(); } }

        public static void Start()
        {
            lock (gate)
            {
                if (started) return;
                started = true;
                var data = Path.Combine(Path.GetTempPath(), "fsm-tests-" + Guid.NewGuid().ToString("N"));
                Environment.SetEnvironmentVariable("FIELDSERVICE_DATA_DIR", data);
                Console.SetOut(new Tee(Console.Out, output));
                AndroidHost.Launch(typeof(FieldServiceMobile.Droid.SplashScreen).Assembly);
                WaitFor(() => Application.Current?.MainPage != null, TimeSpan.FromSeconds(30));
                Looper.MainLooper.WaitIdle(TimeSpan.FromSeconds(10));
            }
        }

        public static Page CurrentPage =>
            Application.Current.MainPage is NavigationPage nav ? nav.CurrentPage : Application.Current.MainPage;

        public static bool WaitFor(Func<bool> condition, TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            while (DateTime.UtcNow < end)
            {
                if (condition()) return true;
                Thread.Sleep(50);
            }
            return condition();
        }

        sealed class Tee : TextWriter
        {
            readonly TextWriter first;
            readonly StringWriter second;
            public Tee(TextWriter first, StringWriter second) { this.first = first; this.second = second; }
            public override System.Text.Encoding Encoding => first.Encoding;
            public override void Write(char value) { first.Write(value); lock (second) second.Write(value); }
            public override void WriteLine(string value) { first.WriteLine(value); lock (second) second.WriteLine(value); }
        }
    }
}
