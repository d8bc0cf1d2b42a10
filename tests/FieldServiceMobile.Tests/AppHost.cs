using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Android.OS;
using Android.Runtime;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FieldServiceMobile.Tests
{
    /// <summary>
    /// Starts the API replacement on a free loopback port and the app once, as the start command
    /// does (Constants pointed at the replacement, then the launcher activity on the host
    /// stand-in), with its data folder in a fresh temporary directory; keeps what it writes to
    /// standard output.
    /// </summary>
    public static class AppHost
    {
        static readonly object gate = new object();
        static readonly StringWriter output = new StringWriter();
        static bool started;
        static Microsoft.AspNetCore.Builder.WebApplication api;

        public static string ApiUrl { get; private set; }

        /// <summary>What the replacement holds.</summary>
        public static FieldServiceApi.State Api => (FieldServiceApi.State)api.Services.GetService(typeof(FieldServiceApi.State));

        public static string Output { get { lock (output) return output.ToString(); } }

        public static void Start()
        {
            lock (gate)
            {
                if (started) return;
                started = true;
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                ApiUrl = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
                Reset();

                var data = Path.Combine(Path.GetTempPath(), "fsm-tests-" + Guid.NewGuid().ToString("N"));
                Environment.SetEnvironmentVariable("FIELDSERVICE_DATA_DIR", data);
                Console.SetOut(new Tee(Console.Out, output));
                AndroidHost.Launch(typeof(FieldServiceMobile.Droid.SplashScreen).Assembly);
                WaitFor(() => Application.Current?.MainPage != null, TimeSpan.FromSeconds(30));
                Looper.MainLooper.WaitIdle(TimeSpan.FromSeconds(10));
            }
        }

        /// <summary>A new replacement from seed.json, which knows none of the tokens issued before (sign in again); the app's servers are it.</summary>
        public static void Reset()
        {
            api?.StopAsync().Wait();
            api = FieldServiceApi.Server.Create(ApiUrl, Path.Combine(AppContext.BaseDirectory, "seed.json"),
                Path.Combine(Path.GetTempPath(), "fsm-tokens-" + Guid.NewGuid().ToString("N") + ".json"));
            api.StartAsync().Wait();
            Online();
        }

        /// <summary>The app's servers are the replacement.</summary>
        public static void Online()
        {
            Constants.UrlSSO = ApiUrl + "/api/AccountApi";
            Constants.UrlFieldService = ApiUrl;
            FieldServiceMobile.Droid.Implementations.LatestVersionImplementation.UrlStore = ApiUrl + "/store/apps/details?id=";
        }

        /// <summary>The app's servers do not answer (nothing listens on port 9 here).</summary>
        public static void Offline()
        {
            Constants.UrlSSO = "http://127.0.0.1:9/api/AccountApi";
            Constants.UrlFieldService = "http://127.0.0.1:9";
        }

        public static Page CurrentPage =>
            Application.Current.MainPage is NavigationPage nav ? nav.CurrentPage : Application.Current.MainPage;

        /// <summary>Runs the action on the main looper and waits for it, as a tap would.</summary>
        public static void OnMain(Action action)
        {
            using (var done = new ManualResetEventSlim())
            {
                Exception error = null;
                Looper.MainLooper.Post(() => { try { action(); } catch (Exception ex) { error = ex; } finally { done.Set(); } });
                Assert.True(done.Wait(TimeSpan.FromSeconds(30)), "main looper did not run the action");
                if (error != null) throw error;
            }
        }

        /// <summary>Waits until the text is written to standard output after the mark.</summary>
        public static bool WaitForOutput(int mark, string text) =>
            WaitFor(() => Output.IndexOf(text, mark, StringComparison.Ordinal) >= 0, TimeSpan.FromSeconds(20));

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
