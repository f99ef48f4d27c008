/*
 * Runs Database against SQLite files written into a temporary data folder. The constructor points
 * LANTEFEN_DATA at that folder, makes sure app details are registered, sets up StoragePath and
 * writes app.db holding one item. Each test then writes its own rows, connects or upgrades, and
 * checks the resulting tables. Dispose disconnects, restores the variable and deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EvdaFen;
using EvdaFen.Data;
using EvdaFen.IO;
using LanteFen.Models.DB;
using SQLite;
using Xunit;

namespace Tests.Data
{
	/// <summary>
	/// Tests in this collection run one at a time because they change the process-wide environment
	/// variable and static state such as StoragePath and UnitOfWork.
	/// </summary>
	[CollectionDefinition("DataFolder", DisableParallelization = true)]
	public class DataFolderCollection
	{
	}

	/// <summary>
	/// Runs Database itself on a saved user.db with an app.db holding one item, in a fresh data folder.
	/// </summary>
	[Collection("DataFolder")]
	public class DatabaseTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so every test gets its own folder, named with
		/// a GUID's 32 hex digits.
		/// </summary>
		readonly string folder = Path.Combine(Path.GetTempPath(), "data-tests-" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// Kept so Dispose can put it back; if it was null, setting it back to null removes the
		/// variable.
		/// </summary>
		readonly string previousFolder = Environment.GetEnvironmentVariable("LANTEFEN_DATA");
		readonly Database database = new Database
		{
			From = LoadDatabaseFrom.StreamingAssets,
			Name = "user.db",
			AttachmentNames = new string[] { "app.db" },
		};
		readonly Item tomato = new Item { ItemName = "Tomato", ItemType = "raw", UnlockLevel = 1 };

		public DatabaseTests()
		{
			Environment.SetEnvironmentVariable("LANTEFEN_DATA", folder);
			// The details registry is static and outlives each instance, so it is only filled when
			// empty.
			if (!ApplicationDetails.Has(ApplicationDetails.CurrentSkin))
			{
				ApplicationDetails.Add(ApplicationDetails.CurrentSkin, new ApplicationDetails { ApplicationVersion = "1.60" });
			}
			// Must run before Save, which resolves both file paths through StoragePath.Instance.
			StoragePath.Instantiate(ApplicationDetails.CurrentDetails);
			Save("app.db", tomato);
		}

		public void Dispose()
		{
			// Disconnect comes first so the database files are released before the folder is
			// deleted.
			database.Disconnect();
			Environment.SetEnvironmentVariable("LANTEFEN_DATA", previousFolder);
			Directory.Delete(folder, true);
		}

		/// <summary>
		/// Writes rows straight into user.db or app.db before the game connects.
		/// </summary>
		static void Save<T>(string name, params T[] rows)
		{
			string path = name == "app.db" ? Path.Combine(StoragePath.Instance.GetStreamingAssetsPath(), name) : StoragePath.Instance.GetSecureDocumentPath(name);
			// Create makes the file if it is absent, and the using block closes it before the game
			// connects.
			using (var connection = new SQLiteConnection(path, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create))
			{
				// The table is created even with no rows, so Save<FactorySlot>("app.db") leaves an
				// empty table.
				connection.CreateTable<T>();
				foreach (var row in rows)
				{
					connection.Insert(row);
				}
			}
		}

		void ConnectAndUpgrade()
		{
			database.Connect();
			database.Upgrade(new List<int> { 1, 60 });
		}

		[Fact]
		public void UpgradeOfASaveWithAppDbAttachedCreatesUserTablesAndZeroesNegativeQuantities()
		{
			// The tomato's -4 is expected to become 0, while item 2 keeps its 6.
			Save("user.db", new UserItem { ItemId = tomato.ItemId, Quantity = -4 }, new UserItem { ItemId = 2, Quantity = 6 });
			ISQLiteConnection connected = null;
			// Records the connection passed to the Connected event so the test can check it is the
			// same object as database.Connection.
			database.Connected += connection => connected = connection;

			ConnectAndUpgrade();

			var db = database.Connection;
			Assert.Same(db, connected);
			Assert.Equal("Tomato", db.Table<Item>().Where(x => x.ItemId == tomato.ItemId).First().ItemName);
			var quantities = db.Table<UserItem>().ToList().ToDictionary(x => x.ItemId, x => x.Quantity);
			Assert.Equal(0, quantities[tomato.ItemId]);
			Assert.Equal(6, quantities[2]);
			Assert.Equal(ApplicationDetails.CurrentDetails.ApplicationVersion, db.Table<UserKeyValue>().Where(x => x.Key == "version").First().Value);
		}

		[Fact]
		public void UpgradeOfAPlayerFillsStorageCountAndDropsItemsGoneFromAppDb()
		{
			// With user level 2, the expected StorageCount is 30, the second rating saved. Item
			// 999 is expected to be dropped because app.db has no such item.
			Save("app.db", new StorageCapacityRating { Capacity = 50 }, new StorageCapacityRating { Capacity = 30 });
			Save<FactorySlot>("app.db");
			Save<Character>("app.db");
			Save("user.db", new UserData { UserLevel = 2 });
			Save("user.db", new UserItem { ItemId = tomato.ItemId, Quantity = 1 }, new UserItem { ItemId = 999, Quantity = 1 });

			ConnectAndUpgrade();

			var db = database.Connection;
			Assert.Equal(30, db.Table<UserData>().First().StorageCount);
			Assert.Equal(new[] { tomato.ItemId }, db.Table<UserItem>().ToList().Select(x => x.ItemId));
		}

		[Fact]
		public void UpgradeRollsBackEverythingWhenARuleFails()
		{
			// A player is saved but app.db has no storage capacity ratings, so the storage rule
			// throws after the quantities were fixed, and the caller is told.
			Save("user.db", new UserData { UserLevel = 3 });
			Save("user.db", new UserItem { ItemId = 1, Quantity = -4 });

			// After the failure there should be no open transaction, the -4 quantity should be
			// unchanged and no user_key_value table should exist.
			Assert.ThrowsAny<Exception>(ConnectAndUpgrade);

			var db = database.Connection;
			Assert.False(db.IsInTransaction);
			Assert.Equal(-4, db.Table<UserItem>().First().Quantity);
			Assert.Equal(0, db.ExecuteScalar<int>("SELECT count(*) FROM sqlite_master WHERE name = 'user_key_value'"));
		}

		[Fact]
		public void ResetAndConnectStartsAnEmptyUserDbAndKeepsAppDb()
		{
			Save("user.db", new UserItem { ItemId = 1, Quantity = 2 });

			database.Connect();
			database.Disconnect();
			database.ResetAndConnect();

			var db = database.Connection;
			// main.sqlite_master lists only user.db's schema, not the attached app.db.
			Assert.Equal(0, db.ExecuteScalar<int>("SELECT count(*) FROM main.sqlite_master WHERE name = 'user_item'"));
			Assert.Equal("Tomato", db.Table<Item>().First().ItemName);
		}

		[Fact]
		public void SaveOnlyQueuesInTheUnitOfWorkUntilCreateCommitsIt()
		{
			Save("user.db", new UserItem { ItemId = 1, Quantity = 2 });
			database.Connect();
			var db = database.Connection;
			var unitOfWork = new UnitOfWork { Connection = db };
			// The static unit of work is cleared in the finally block so later tests do not pick
			// it up.
			IDataAccessObjectExtensionMethods.UnitOfWork = unitOfWork;
			try
			{
				UserItem item = db.Table<UserItem>().First();
				item.Quantity = 7;
				item.Save();
				Assert.Equal(2, db.Table<UserItem>().First().Quantity);

				// Create commits the queued Save too, so both quantities, 7 and 1, appear.
				new UserItem { ItemId = 2, Quantity = 1 }.Create();
				Assert.Equal(new[] { 7, 1 }, db.Table<UserItem>().ToList().Select(x => x.Quantity));
			}
			finally
			{
				IDataAccessObjectExtensionMethods.UnitOfWork = null;
				GC.KeepAlive(unitOfWork);
			}
		}
	}
}
