using System.Threading.Tasks;
using Xamarin.Forms;

namespace FieldServiceMobile.Services.Interfaces
{
    /// <summary>
    /// Store version check: compare InstalledVersionNumber with the store's latest to decide
    /// whether the installed app is current.
    /// </summary>
    public interface ILatestVersion
    {
        /// <summary>
        /// Propiedad que define la version actual de la app
        /// </summary>
        string InstalledVersionNumber { get; }

        /// <summary>
        /// Propiedad que define ultima version en el Play Store
        /// </summary>
        string VersionPlayStore { get; }
        
        /// <summary>
        /// Determina si posee la ultima version
        /// </summary>
        Task<bool> IsUsingLatestVersion();
        
        /// Task For Getting Latest Version Number 
        Task<string> GetLatestVersionNumber();

        /// <summary>
        /// Overloads taking appName get the app name from the caller; the parameterless ones must
        /// work it out themselves.
        /// </summary>
        Task<string> GetLatestVersionNumber(string appName);

        /// Task to launch app on PlayStore In Android
        Task OpenAppInStore();

        /// Task to launch app on PlayStore In Android
        Task OpenAppInStore(string appName);

    }
}
