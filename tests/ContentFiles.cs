/*
 * Finds the content folder from this source file's location and runs one SQL script into a SQLite
 * file inside a transaction.
 */
using System.IO;
using System.Runtime.CompilerServices;
using Microsoft.Data.Sqlite;

namespace Tests
{
    /// <summary>
    /// The content SQL of src/LanteFen/Content, loaded into a database file as the tests need it.
    /// </summary>
    public static class ContentFiles
    {
        public static string PathOf(string name)
        {
            return Path.Combine(Folder(), name);
        }

        /// <summary>
        /// CallerFilePath fills in this file's path at compile time, so the folder resolves to
        /// ../src/LanteFen/Content next to the tests folder, whatever the working directory.
        /// </summary>
        static string Folder([CallerFilePath] string thisFile = "")
        {
            return Path.Combine(Path.GetDirectoryName(thisFile), "..", "src", "LanteFen", "Content");
        }

        public static void Load(string dbPath, string sqlName)
        {
            using (var c = new SqliteConnection("Data Source=" + dbPath))
            {
                c.Open();
                using (var transaction = c.BeginTransaction())
                {
                    var cmd = c.CreateCommand();
                    cmd.Transaction = transaction;
                    cmd.CommandText = File.ReadAllText(PathOf(sqlName));
                    cmd.ExecuteNonQuery();
                    transaction.Commit();
                }
            }
            // Drops pooled connections so the database file is not left open after Load returns.
            SqliteConnection.ClearAllPools();
        }
    }
}
