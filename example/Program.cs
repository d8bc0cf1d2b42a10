// Starts the app as Android would: the servers' and the store's addresses come from settings (the app's own
// Constants are static fields), then the activity marked MainLauncher = true is launched and the
// main looper keeps running.
using System;
using System.Threading;
using Android.Runtime;
using FieldServiceMobile;
using FieldServiceMobile.Droid.Implementations;

static class Program
{
    static void Main()
    {
        Constants.UrlSSO = Environment.GetEnvironmentVariable("FIELDSERVICE_URL_SSO") ?? Constants.UrlSSO;
        Constants.UrlFieldService = Environment.GetEnvironmentVariable("FIELDSERVICE_URL_API") ?? Constants.UrlFieldService;
        LatestVersionImplementation.UrlStore = Environment.GetEnvironmentVariable("FIELDSERVICE_URL_STORE") ?? LatestVersionImplementation.UrlStore;
        AndroidHost.Launch(typeof(FieldServiceMobile.Droid.SplashScreen).Assembly);
        Thread.Sleep(Timeout.Infinite);
    }
}
