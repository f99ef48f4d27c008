/*
 * Creates a SQLite connection for a given address string.
 */
using SQLite;

namespace Cirrious.MvvmCross.Plugins.Sqlite.Unity
{
    public interface ISQLiteConnectionFactory
    {
        ISQLiteConnection Create(string address);
    }

}
