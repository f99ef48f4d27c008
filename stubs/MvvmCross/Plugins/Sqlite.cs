// Stand-in for the MvvmCross Sqlite plugin: registers the connection factory over the sqlite-net stand-in.
using Cirrious.CrossCore;
using Cirrious.CrossCore.Plugins;
using Cirrious.MvvmCross.Plugins.Sqlite.Unity;
using SQLite;

namespace Cirrious.MvvmCross.Plugins.Sqlite
{
    public class PluginLoader : IMvxPluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();

        public void EnsureLoaded()
        {
            Mvx.Resolve<IMvxPluginManager>().EnsurePlatformAdaptionLoaded<PluginLoader>();
        }
    }
}

namespace Cirrious.MvvmCross.Plugins.Sqlite.Unity
{
    public class MvxUnitySQLiteConnectionFactory : ISQLiteConnectionFactory
    {
        public ISQLiteConnection Create(string address)
        {
            // The address is used as the path exactly as given; the plugin's platform factories
            // first join it to a personal folder.
            return new SQLiteConnection(address, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create);
        }
    }

    public class Plugin : IMvxPlugin
    {
        public void Load()
        {
            Mvx.RegisterSingleton<ISQLiteConnectionFactory>(new MvxUnitySQLiteConnectionFactory());
        }
    }
}
