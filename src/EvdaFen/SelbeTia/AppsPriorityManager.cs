using System.Linq;

using SQLite;
using SelbeTia;
using SelbeTia.Models.DB;

namespace EvdaFen.SelbeTia
{
    /// <summary>
    /// Looks up the cross-promoted apps stored in the SelbeTia database.
    /// </summary>
    public class AppsPriorityManager
    {
        private static AppsPriorityManager instance;

        public static AppsPriorityManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new AppsPriorityManager();
                }
                return instance;
            }
        }

        /// <summary>
        /// The app of that name, null when none is stored.
        /// </summary>
        public NewAppsPriority GetAppsInfoByName(string appName)
        {
            ISQLiteConnection connection = GlobalData.Connection;
            if (connection == null)
            {
                return null;
            }
            return connection.Table<NewAppsPriority>().Where(x => x.AppName == appName).FirstOrDefault();
        }
    }
}
