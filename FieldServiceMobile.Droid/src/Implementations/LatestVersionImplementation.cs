/*
 * Compares the installed app version with the one shown on the store page, and opens the store
 * listing. GetLatestVersionNumber downloads the page over a shared HttpClient and pulls the
 * version out with a regex. IsUsingLatestVersion parses both texts as System.Version. The
 * parameterless overloads use this app's own package name.
 */
using System;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.Content;
using FieldServiceMobile.Services.Interfaces;

namespace FieldServiceMobile.Droid.Implementations
{
    /// <summary>
    /// The installed version is the package's versionName; the latest is read from the store's
    /// page of the package (UrlStore + package name), and OpenAppInStore opens that package in
    /// the store. A store that cannot be read ends in LatestVersionException.
    /// </summary>
    public class LatestVersionImplementation : ILatestVersion
    {
        public static string UrlStore = "https://play.google.com/store/apps/details?id=";

        /// <summary>
        /// Shared by every instance, so a page that takes longer than 30 seconds fails and ends in
        /// LatestVersionException.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        Context context = Android.App.Application.Context;

        public string InstalledVersionNumber
        {
            get { return context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName; }
        }

        public string VersionPlayStore { get; private set; }

        public async Task<bool> IsUsingLatestVersion()
        {
            // True when the store's version is not newer. For example, store 2.3.0 and installed
            // 2.3.1 give true, and store 2.4 and installed 2.3.1 give false. Text that is not a
            // dotted number makes Version.Parse throw.
            return Version.Parse(await GetLatestVersionNumber()) <= Version.Parse(InstalledVersionNumber);
        }

        public Task<string> GetLatestVersionNumber()
        {
            return GetLatestVersionNumber(context.PackageName);
        }

        public async Task<string> GetLatestVersionNumber(string appName)
        {
            string page;
            try
            {
                page = await client.GetStringAsync(UrlStore + appName);
            }
            catch (Exception ex)
            {
                // Network errors and timeouts are wrapped here, and the cause is kept as the inner
                // exception.
                throw new LatestVersionException("La tienda de aplicaciones no está disponible", ex);
            }
            // Takes the first run of characters with no space or '<' after the softwareVersion
            // marker, with the whitespace around it dropped.
            var version = Regex.Match(page, "itemprop=\"softwareVersion\">\\s*([^<\\s]+)\\s*<");
            if (!version.Success)
            {
                throw new LatestVersionException("La tienda no indica la versión de " + appName);
            }
            // Also kept in VersionPlayStore for later reads, which changes only on a successful
            // read.
            return VersionPlayStore = version.Groups[1].Value;
        }

        public Task OpenAppInStore()
        {
            return OpenAppInStore(context.PackageName);
        }

        public Task OpenAppInStore(string appName)
        {
            // Opens the listing with the market scheme rather than UrlStore, and the returned task
            // is already complete.
            context.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + appName)));
            return Task.CompletedTask;
        }
    }
}
