using System.Reflection;
using System.Threading.Tasks;
using FieldServiceMobile.Services.Interfaces;

namespace FieldServiceMobile.Droid.Implementations
{
    /// <summary>
    /// The installed version comes from the app's assembly; the store side is the version issue's.
    /// </summary>
    public class LatestVersionImplementation : ILatestVersion
    {
        public string InstalledVersionNumber
        {
            get { return typeof(LatestVersionImplementation).Assembly.GetName().Version.ToString(3); }
        }

        public string VersionPlayStore { get; private set; }

        public async Task<bool> IsUsingLatestVersion()
        {
            throw new LatestVersionException("La tienda de aplicaciones no está disponible");
        }

        public Task<string> GetLatestVersionNumber()
        {
            return GetLatestVersionNumber(Android.App.Application.Context.ToString());
        }

        public async Task<string> GetLatestVersionNumber(string appName)
        {
            throw new LatestVersionException("La tienda de aplicaciones no está disponible");
        }

        public Task OpenAppInStore()
        {
            return OpenAppInStore(null);
        }

        public async Task OpenAppInStore(string appName)
        {
            throw new LatestVersionException("La tienda de aplicaciones no está disponible");
        }
    }
}
