// Starts the app as Android would: the servers' addresses come from settings (the app's own
// Constants are static fields), then the activity marked MainLauncher = true is launched and the
// main looper keeps running.
using System;
using System.Threading;
using Android.Runtime;
using FieldServiceMobile;

static class Program
{
    static void Main()
    {
        Constants.UrlSSO = Environment.GetEnvironmentVariable("FIELDSERVICE_URL_SSO") ?? Constants.UrlSSO;
        Constants.UrlFieldService = Environment.GetEnvironmentVariable("FIELDSERVICE_URL_API") ?? Constants.UrlFieldService;
        AndroidHost.Launch(typeof(FieldServiceMobile.Droid.SplashScreen).Assembly);
        Thread.Sleep(Timeout.Infinite);
    }
}
