/*
 * Supplies SQLite.Net with a database directory and platform implementation.
 */
using SQLite.Net.Interop;

namespace FieldServiceMobile.Services.Interfaces
{
    public interface IConfig
    {
        string DirectoryDB { get; }

        ISQLitePlatform Platform { get; }
    }
}
