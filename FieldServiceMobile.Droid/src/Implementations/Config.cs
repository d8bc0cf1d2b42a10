/*
 * Android side of IConfig, registered with the Xamarin.Forms DependencyService by the assembly
 * attribute below. DirectoryDB gives the folder for the SQLite file, and Platform gives the
 * Android SQLite.Net platform that the database connection needs.
 */
using FieldServiceMobile.Services.Interfaces;
using SQLite.Net.Interop;
using SQLite.Net.Platform.XamarinAndroid;

[assembly: Xamarin.Forms.Dependency(typeof(FieldServiceMobile.Droid.Implementations.Config))]

namespace FieldServiceMobile.Droid.Implementations
{
    /// <summary>
    /// The database lives in the app's private files folder.
    /// </summary>
    public class Config : IConfig
    {
        private ISQLitePlatform platform;

        public string DirectoryDB
        {
            get { return Android.App.Application.Context.FilesDir.AbsolutePath; }
        }

        public ISQLitePlatform Platform
        {
            get
            {
                // Built on the first read and kept, so every later read of this instance returns
                // the same platform object.
                if (platform == null)
                {
                    platform = new SQLitePlatformAndroid();
                }
                return platform;
            }
        }
    }
}
