// Stand-in for Microsoft.AppCenter (Analytics, Crashes): a reporting service. Nothing is sent; the
// events are written to standard output.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services) { }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null) => Console.WriteLine("[analytics] " + name);
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class Crashes { }
}
