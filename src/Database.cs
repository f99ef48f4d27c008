#define EVDAFEN_DEBUG_TRACE

using System.Collections.Generic;
using System.Linq;
using Cirrious.CrossCore;
using LanteFen;
using LanteFen.Models.DB;
using UnityEngine;
using EvdaFen.Data;
using SQLite;

public class Database : SQLiteDatabaseManager
{
	protected override ISQLiteConnection CreateConnection(string path)
	{
		SQLiteConnection connection = new SQLiteConnection(
			path,
			SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex
		);

#if EVDAFEN_DEBUG_TRACE
		var compileOptions = connection.Query("PRAGMA compile_options");
		var synchronous = connection.Query("PRAGMA synchronous");
		var readUncommitted = connection.Query("PRAGMA read_uncommitted");
		var journalMode = connection.Query("PRAGMA journal_mode");

		Mvx.TaggedTrace(GetType().Name, "PRAGMA compile_options = " + string.Join(", ", compileOptions.Select(x => (string)x[0]).ToArray()));
		Mvx.TaggedTrace(GetType().Name, "PRAGMA synchronous = " + (int)synchronous.FirstOrDefault()[0]);
		Mvx.TaggedTrace(GetType().Name, "PRAGMA read_uncommitted = " + (int)readUncommitted.FirstOrDefault()[0]);
		Mvx.TaggedTrace(GetType().Name, "PRAGMA journal_mode = " + (string)journalMode.FirstOrDefault()[0]);
#endif
		
		return connection;
	}

	public override void Upgrade(IList<int> previousVersion)
	{
		UnityEngine.Debug.Log("Database upgrading database");
		Mvx.TaggedTrace(GetType().Name, "Upgrade");

		// Start transaction
		Connection.BeginTransaction();

		try
		{
			Connection.CreateTable<UserResourceDropChanceZone>();
			Connection.CreateTable<UserGuestDropChanceZone>();
			Connection.CreateTable<UserUniqueGuestDropChanceZone>();

			var quantityLessZeroUserItems = Connection.Table<UserItem>().Where(x => x.Quantity < 0).ToArray();
			foreach (var quantityLessZeroUserItem in quantityLessZeroUserItems)
			{
				quantityLessZeroUserItem.Quantity = 0;
				Connection.Update(quantityLessZeroUserItem);
			}

			Connection.CreateTable<UserQuestStructureRequirement>();
			Connection.CreateTable<UserQuestItemRequirement>();
			Connection.CreateTable<UserQuestRemoveRequirement>();
			Connection.CreateTable<UserQuestCurrencyRequirement>();
			Connection.CreateTable<UserQuestEventRequirement>();

			Connection.CreateTable<UserQuestReadRequirement>();
			Connection.CreateTable<UserStructure>();
			Connection.CreateTable<UserStructureSpot>();
			Connection.CreateTable<UserCharacter>();
			Connection.CreateTable<UserFactorySlot>();
			Connection.CreateTable<UserFactoryItem>();
			Connection.CreateTable<UserMarketSlot>();
			Connection.CreateTable<UserFacilityEvent>();
			Connection.CreateTable<UserItemOrder>();
			Connection.CreateTable<UserBoardOrder>();
			Connection.CreateTable<UserQuest>();
			Connection.CreateTable<UserDynamicQuest>();
			Connection.CreateTable<UserTutorial>();

			var tutorialIds = System.Enum.GetValues(typeof(TutorialId)).Cast<int>();
			var emptyNameTutorials = Connection.Table<UserTutorial>().ToArray()
				.Where(x => string.IsNullOrEmpty(x.TutorialId))
				.Where(x => tutorialIds.Contains(x.UserTutorialId));

			foreach (var userTutorial in emptyNameTutorials)
			{                
				userTutorial.TutorialId = System.Enum.GetName(typeof(TutorialId), userTutorial.UserTutorialId);
				Connection.Update(userTutorial);
			}

			Connection.CreateTable<UserObstacleDropChanceZone>();
			Connection.CreateTable<UserData>();
			Connection.CreateTable<UserIncomeRecord>();
			Connection.CreateTable<UserStorageRecord>();
			Connection.CreateTable<UserRareItemReward>();
			Connection.CreateTable<UserExpansionItemReward>();
			Connection.CreateTable<UserBoardOrder>();
			Connection.CreateTable<UserFetcher>();
			Connection.CreateTable<UserFetcherSlot>();
			Connection.CreateTable<UserStructureSession>();
			Connection.CreateTable<UserStructureBoost>();

			Connection.CreateTable<UserKeyValue>();

			previousVersion = UpdateDatabaseVersionNumber(previousVersion);

			UserData[] arrayUserData = Connection.Table<UserData>().ToArray();
			UserData original = arrayUserData.FirstOrDefault();

			if (original != null)
			{
				if (original.StorageCount == 0)
				{
					original.StorageCount = Connection.Table<StorageCapacityRating>().ToList().OrderBy(x => x.Capacity).First().Capacity;
					Connection.Update(original);
				}

				if (previousVersion[0] == 1 && previousVersion[1] <= 25)
				{
					Connection.CreateTable<UserResourceDropChanceZone>();
					Connection.Execute("DROP TABLE user_decoration_drop_chance_zone");
					Connection.Execute("UPDATE \"user_data\" SET \"resource_drop_sequence_count\" = \"decoration_drop_sequence_count\"");
				}

				int userLevel = Connection.Table<UserData>().First().UserLevel;

				UserItemOrder[] userItemOrders = Connection.Table<UserItemOrder>().ToArray();
				Item[] items = Connection.Table<Item>().ToArray();                    
				Item[] rawItems = items.Where(x => x.ItemType == "raw" && x.UnlockLevel <= userLevel).ToArray();
				System.Random rnd = new System.Random();

				foreach (var userItemOrder in userItemOrders)
				{
					if (items.Count(x => x.ItemId == userItemOrder.ItemId) == 0)
					{
						var randomItem = rawItems[rnd.Next(0, rawItems.Count())];
						userItemOrder.ItemId = randomItem.ItemId;
						userItemOrder.EarnCoin = randomItem.ItemOrderCoin;
						userItemOrder.EarnGem = randomItem.ItemOrderGem;
						userItemOrder.EarnXp = randomItem.ItemOrderXp;
						Connection.Update(userItemOrder);
					}
				}

				UserItem[] userItems = Connection.Table<UserItem>().ToArray();
				UserFactoryItem[] userFactoryItems = Connection.Table<UserFactoryItem>().ToArray();
				Item[] itemsForCheck = Connection.Table<Item>().ToArray();
				foreach (var userItem in userItems)
				{
					if (itemsForCheck.Count(x => x.ItemId == userItem.ItemId) == 0)
						Connection.Delete(userItem);
				}

				foreach (var userFactoryItem in userFactoryItems)
				{
					if (itemsForCheck.Count(x => x.ItemId == userFactoryItem.ItemId) == 0)
						Connection.Delete(userFactoryItem);
				}

				UserFactorySlot[] userFactorySlots = Connection.Table<UserFactorySlot>().ToArray();
				FactorySlot[] factorySlotsForCheck = Connection.Table<FactorySlot>().ToArray();
				foreach (var userFactorySlot in userFactorySlots)
				{
					if (factorySlotsForCheck.Count(x => x.StructureId == userFactorySlot.StructureId && x.Slot == userFactorySlot.Slot) == 0)
						Connection.Delete(userFactorySlot);
				}

				Character[] charactersForCheck = Connection.Table<Character>().ToArray();
				UserCharacter[] userCharacters = Connection.Table<UserCharacter>().ToArray();
				foreach (var userCharacter in userCharacters)
				{
					if (charactersForCheck.Count(x => x.CharacterId == userCharacter.CharacterId) == 0)
						Connection.Delete(userCharacter);
				}

				UserBoardOrder[] userBoardOrders = Connection.Table<UserBoardOrder>().ToArray();
				foreach (var userBoardOrder in userBoardOrders)
				{
					if (userBoardOrder == null || userBoardOrder.CharacterId == 0 || string.IsNullOrEmpty(userBoardOrder.UserBoardOrderName))
						Connection.Delete(userBoardOrder);
				}

				if (previousVersion[0] == 1 &&
					previousVersion[1] <= 44)
				{
					Connection.Execute("DROP TABLE user_order_boat");
					Connection.Execute("DROP TABLE user_order_boat_character");
					Connection.Execute("DROP TABLE user_order_boat_item");
				}

				if (previousVersion[0] == 1 &&
					previousVersion[1] <= 48)
				{
					var userTutorials = Connection.Table<UserTutorial>().ToList();
					var oldEnd = userTutorials.
						Where(x => x.TutorialId == TutorialId.GuestItemOrderDesire.ToString()).
						FirstOrDefault();
					var newEnd = userTutorials.
						Where(x => x.TutorialId == TutorialId.BuildRecource.ToString()).
						FirstOrDefault();

					if (oldEnd != null &&
						oldEnd.State == "finished" &&
						newEnd == null)
					{
						Debug.LogError(string.Format("Inserting {0}, New End = {1}", TutorialId.GuestItemOrderDesire, newEnd != null ? "New End found" : "Empty"));
						Connection.Insert(new UserTutorial
						{
							UserTutorialId = userTutorials.Count(),
							State = "finished",
							TutorialId = TutorialId.BuildRecource.ToString()
						});
					}
				}

			}

			// Commit transaction
			Connection.Commit();
		}
		catch (System.Exception e)
		{
			Mvx.TaggedError(GetType().Name, "Upgrade error: {0}", e.Message, e);

			// Error - rollback transaction
			Connection.Rollback();
			throw;
		}
	}

	private IList<int> UpdateDatabaseVersionNumber(IList<int> previousVersion)
	{
		UserKeyValue version = Connection.Table<UserKeyValue>().Where(x => x.Key == "version").FirstOrDefault();

		if (version != null)
		{
			previousVersion = EvdaFen.ApplicationDetails.GetApplicationVersion(version.Value);
			version = new UserKeyValue() { Key = "version", Value = EvdaFen.ApplicationDetails.CurrentDetails.ApplicationVersion };
			Connection.Update(version);
		}
		else
		{
			version = new UserKeyValue() { Key = "version", Value = EvdaFen.ApplicationDetails.CurrentDetails.ApplicationVersion };
			Connection.Insert(version);
		}

		return previousVersion;
	}
}
