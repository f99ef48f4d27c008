/*
 * Creates the content and starting-save databases from the app.sql and user.sql scripts in a fresh
 * temporary folder. It opens the save with sqlite-net, attaches the content database under the
 * schema name app, and reads through the mapped tables: the first player row, level 1's rewards, a
 * rating with a resource path for every starting structure, and item 201.
 */
using System;
using System.IO;
using System.Linq;
using LanteFen.Models.DB;
using Microsoft.Data.Sqlite;
using SQLite;
using Xunit;

namespace Tests.Models
{
    public class ContentDatabaseTests
    {

        [Fact]
        public void StartingSaveReadsLevelOneStructuresAndItemsFromTheContent()
        {
            string dir = Path.Combine(Path.GetTempPath(), "content-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            ContentFiles.Load(Path.Combine(dir, "app.db"), "app.sql");
            ContentFiles.Load(Path.Combine(dir, "user.db"), "user.sql");

            using (var db = new SQLiteConnection(Path.Combine(dir, "user.db"), SQLiteOpenFlags.ReadWrite))
            {
                // ATTACH makes the content database's tables visible on this connection under the
                // schema name app. The file path is bound as a parameter rather than spliced into
                // the SQL.
                db.Execute("ATTACH DATABASE ? AS \"app\"", Path.Combine(dir, "app.db"));

                UserData userData = db.Table<UserData>().First();
                Assert.False(userData.Inited);
                Assert.Equal(1, userData.UserLevel);
                Assert.Equal(string.Empty, userData.LaunchVersion);

                LevelConfig level1 = db.Table<LevelConfig>().Where(x => x.UserLevel == 1).First();
                Assert.True(level1.RewardCoin > 0 && level1.RewardGem > 0);

                var ratings = db.Table<StructureRating>().ToList();
                var startingStructures = db.Table<UserStructure>().ToList();
                Assert.NotEmpty(startingStructures);
                foreach (var userStructure in startingStructures)
                {
                    // Single throws unless exactly one rating matches both the structure id and
                    // the rating, so a missing or duplicated rating fails the test here.
                    StructureRating rating = ratings.Single(x => x.StructureId == userStructure.StructureId && x.Rating == userStructure.Rating);
                    Assert.False(string.IsNullOrEmpty(rating.ResourcePath));
                }

                Item juice = db.Table<Item>().Where(x => x.ItemId == 201).First();
                Assert.Equal("crafted", juice.ItemType);
                Assert.True(juice.ItemOrderCoin > 0);
            }
            // Releases connections pooled by Microsoft.Data.Sqlite, which could otherwise keep the
            // database files open and make the folder deletion fail.
            SqliteConnection.ClearAllPools();
            Directory.Delete(dir, true);
        }
    }
}
