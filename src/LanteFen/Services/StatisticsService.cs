/*
 * Implements the statistics calls by turning each into a named event, built by Log from
 * alternating key and value arguments and handed to the event logger. A Stopwatch measures session
 * play time. It is restarted on session start, stopped on pause and resumed on launch or resume,
 * and the session ticks, ad ticks, ad check and load times all read it. Counters persist in
 * Preferences under one key, and storage-full counts are gathered between reports. The last known
 * level is kept for LogUserLevel. Purchase, launch, session and level-up calls go to every
 * statistics collectable; this class is itself a collectable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using EvdaFen;
using EvdaFen.Diagnostics;
using EvdaFen.IO;

namespace LanteFen.Services
{
	/// <summary>
	/// Turns the game's statistics calls into named events with their values and hands them to
	/// the event logging service; the launch, session, level-up and purchase records go to the
	/// statistics collectables as well. Counters are kept in the preferences.
	/// </summary>
	public class StatisticsService : IStatisticsService, IStatisticsCollectable
	{
		/// <summary>
		/// Enum values are logged by name through ToString, so renaming a member changes the logged
		/// text; for example, GemAction.rushBoat is logged as "rushBoat".
		/// </summary>
		public enum GemAction { buyAll, buyAllBoost, buyFactorySlot, buyFromCell, buyMarketSlot, buyOne, restock, rush, rushBoat, rushOrderBoard, rushOrderBoat, rushSearch, spinSlots }
		public enum CoinAction { buildStructure, spinSlots, upgradeStorage, upgradeStructure }
		public enum OrderAction { init, reject, serve, skip }
		public enum AdColonyButtonAction { tapVideoButton, finishVideoReward }
		public enum GuestOutsideFactoryAction { tapGuest, send }
		public enum MarketAction { Sell, Collect }
		public enum OrderBoardAction { sell, reject }
		public enum OrderBoatAction { load, send, rush, buyAll, collect, payout }
		public enum PierAction { tapStructure, tapUpgradeButton, tapRushButton }
		public enum TaskType { structure, item, remove, land, storage }

		/// <summary>
		/// Preferences key under which the counter table is stored and loaded.
		/// </summary>
		private const string CountersKey = "statistics_counters";

		/// <summary>
		/// Seconds of play between two session ticks and between two ad ticks that are logged.
		/// </summary>
		private const double SessionTickSeconds = 300;
		/// <summary>
		/// Also the least session time between two ads, as used by CanShowAds and ResetTimer.
		/// </summary>
		private const double AdsTickSeconds = 60;

		/// <summary>
		/// Copied from the constructor argument, so later changes to the passed sequence are not
		/// seen.
		/// </summary>
		private readonly List<IStatisticsCollectable> statisticsCollectables;
		private readonly IEventLoggable eventLogger;
		/// <summary>
		/// Counts only while running, so time between SessionPause and LogAppLaunchResume is not
		/// counted.
		/// </summary>
		private readonly Stopwatch session = new Stopwatch();
		/// <summary>
		/// Session seconds at the last logged session tick; InitSessionStart resets it to 0, and
		/// adsTickLogged works the same way for ad ticks.
		/// </summary>
		private double sessionTickLogged;
		private double adsTickLogged;
		/// <summary>
		/// Session seconds when the last ad was shown; negative infinity lets the first ad show at
		/// once.
		/// </summary>
		private double adShown = double.NegativeInfinity;
		/// <summary>
		/// Replaced by the stored table in InitCounterDatabase; values are read back through
		/// Convert.ToInt32.
		/// </summary>
		private Hashtable counters = new Hashtable();
		/// <summary>
		/// Latest count per storage type since the last LogStorageAmount; locked because two
		/// methods read and write it.
		/// </summary>
		private readonly Dictionary<string, int> storageFull = new Dictionary<string, int>();
		/// <summary>
		/// Last level seen from LogLevelUp or a quest call; 0 until then.
		/// </summary>
		private int level;

		public StatisticsService(IEnumerable<IStatisticsCollectable> statisticsCollectables, IEventLoggable eventLogger)
		{
			this.statisticsCollectables = new List<IStatisticsCollectable>(statisticsCollectables);
			this.eventLogger = eventLogger;
		}

		/// <summary>
		/// Builds the parameters from pairs. An even position holds a key cast to string and the
		/// next position its value, so ("amount", 5, "system", "shop") gives amount=5 and
		/// system=shop.
		/// </summary>
		private void Log(string eventName, params object[] keysAndValues)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			// The loop stops before an unpaired last element, so an odd count drops it; a key
			// given twice keeps its later value.
			for (int i = 0; i + 1 < keysAndValues.Length; i += 2)
			{
				// A non-string key throws on the cast, and a null key throws on the dictionary
				// index.
				parameters[(string)keysAndValues[i]] = keysAndValues[i + 1];
			}
			// Sent even with no pairs, so every caller produces one event, possibly with empty
			// parameters.
			eventLogger.LogEvent(eventName, parameters);
		}

		#region Session

		public void InitSessionStart()
		{
			// Restart zeroes the clock and starts it, so both tick marks are zeroed too; otherwise
			// the first ticks after a restart would wait for the old marks.
			session.Restart();
			sessionTickLogged = 0;
			adsTickLogged = 0;
			Log("session_start");
		}

		public void SessionPause()
		{
			// The seconds are read before Stop; each collectable then records the session.
			Log("session_pause", "seconds", (int)session.Elapsed.TotalSeconds);
			session.Stop();
			foreach (IStatisticsCollectable collectable in statisticsCollectables)
			{
				collectable.LogSession();
			}
		}

		public void LogAppLaunchResume()
		{
			// Start resumes from the time kept at pause, so the logged seconds cover the whole
			// session, not only the time since resume; on a running clock Start has no effect.
			session.Start();
			Log("app_launch_resume", "seconds", (int)session.Elapsed.TotalSeconds);
		}

		public void TickSession()
		{
			double seconds = session.Elapsed.TotalSeconds;
			// Logs once at least 300 seconds have passed since the last logged tick. With the mark
			// at 300 and the clock at 610, the gap is 310, so the tick is logged and the mark
			// moves to 610; at 850 the gap is 240 and nothing is logged.
			if (seconds - sessionTickLogged >= SessionTickSeconds)
			{
				sessionTickLogged = seconds;
				Log("session_tick", "seconds", (int)seconds);
			}
		}

		public void TickAds()
		{
			double seconds = session.Elapsed.TotalSeconds;
			// Same test with the 60-second interval and its own mark, so the first ads_tick comes
			// 60 seconds after session start.
			if (seconds - adsTickLogged >= AdsTickSeconds)
			{
				adsTickLogged = seconds;
				Log("ads_tick", "seconds", (int)seconds);
			}
		}

		/// <summary>
		/// An interstitial may show once the ad interval has passed since the last one.
		/// </summary>
		public bool CanShowAds()
		{
			// While adShown is negative infinity the difference is infinite, so this is true until
			// the first ResetTimer; after ResetTimer at 100 seconds it turns true again at 160.
			return session.Elapsed.TotalSeconds - adShown >= AdsTickSeconds;
		}

		public void ResetTimer()
		{
			// Records, in session seconds, when the ad was shown.
			adShown = session.Elapsed.TotalSeconds;
		}

		#endregion

		#region Counters and tests

		public void InitCounterDatabase()
		{
			// Falls back to an empty table when nothing is stored, and replaces any counts held so
			// far.
			counters = Preferences.Instance.GetHashtable(CountersKey) ?? new Hashtable();
		}

		public void IncrementCounter(string counterName, int amount = 1)
		{
			int count;
			lock (counters)
			{
				// A missing counter counts as 0; a stored 4 with amount 2 gives 6.
				count = (counters[counterName] == null ? 0 : Convert.ToInt32(counters[counterName])) + amount;
				counters[counterName] = count;
			}
			// The whole table is saved on every increment, outside the lock.
			Preferences.Instance.SetHashtable(CountersKey, counters);
			Log("counter", "name", counterName, "count", count);
		}

		/// <summary>
		/// Splits the devices in two fixed halves per test, "A" and "B": the same device always
		/// falls in the same group of a test. Each ask is logged with the group given.
		/// </summary>
		public string ABTestGroup(string testName)
		{
			// String hash with multiplier 31 over the device id followed by the test name, so each
			// test splits devices independently. For the text "ab", 17 becomes 17*31+97=624, then
			// 624*31+98=19442.
			int hash = 17;
			foreach (char c in EvdaFen.SystemInfo.DeviceUniqueIdentifier + testName)
			{
				// unchecked lets the hash wrap on overflow instead of throwing in a checked build.
				hash = unchecked(hash * 31 + c);
			}
			// Only the lowest bit decides: 19442 is even, so that text gives "A"; a negative
			// wrapped hash is split the same way.
			string group = (hash & 1) == 0 ? "A" : "B";
			Log("ab_test", "test", testName, "group", group);
			return group;
		}

		#endregion

		#region IStatisticsCollectable

		/// <summary>
		/// Purchases go only to the collectables; no event is sent through the event logger.
		/// </summary>
		public void LogIAP(string sku, IapState state, IapType type, Dictionary<string, object> param = null, string receipt = "")
		{
			foreach (IStatisticsCollectable collectable in statisticsCollectables)
			{
				collectable.LogIAP(sku, state, type, param, receipt);
			}
		}

		public void LogApplicationLaunched(Dictionary<string, object> param = null, Action<string, bool> callback = null)
		{
			// Restarts the session clock and logs session_start before the collectables hear of
			// the launch.
			InitSessionStart();
			foreach (IStatisticsCollectable collectable in statisticsCollectables)
			{
				collectable.LogApplicationLaunched(param, callback);
			}
		}

		/// <summary>
		/// Only forwards; unlike SessionPause, it neither logs an event nor stops the clock.
		/// </summary>
		public void LogSession()
		{
			foreach (IStatisticsCollectable collectable in statisticsCollectables)
			{
				collectable.LogSession();
			}
		}

		public void LogLevelUp(int level, Dictionary<string, object> param = null)
		{
			// Kept for LogUserLevel; the level-up itself is not logged as an event here.
			this.level = level;
			foreach (IStatisticsCollectable collectable in statisticsCollectables)
			{
				collectable.LogLevelUp(level, param);
			}
		}

		#endregion

		#region Purchases and currencies

		public void LogIapPackage(float purchaseCost, string orderId, string sku)
		{
			Log("iap_package", "cost", purchaseCost, "order_id", orderId, "sku", sku);
		}

		public void LogIapActionSequence(string currency, int step, string action, int amount, string detail = "")
		{
			Log("iap_action_sequence", "currency", currency, "step", step, "action", action, "amount", amount, "detail", detail);
		}

		public void LogEarnCoin(int amount, string system, string orderId)
		{
			Log("earn_coin", "amount", amount, "system", system, "order_id", orderId);
		}

		public void LogEarnGem(int amount, string system, string orderId)
		{
			Log("earn_gem", "amount", amount, "system", system, "order_id", orderId);
		}

		public void LogSpendCoin(int amount, string system)
		{
			Log("spend_coin", "amount", amount, "system", system);
		}

		public void LogSpendGem(int amount, string system)
		{
			Log("spend_gem", "amount", amount, "system", system);
		}

		public void LogIncorrectGem(string direction, int amount)
		{
			Log("incorrect_gem", "direction", direction, "amount", amount);
		}

		/// <summary>
		/// Optional values left out are logged as empty text or 0.
		/// </summary>
		public void LogGemUse(GemAction action, int gem, string target = "", int rating = 0, string item = "", string detail = "")
		{
			Log("gem_use", "action", action.ToString(), "gem", gem, "target", target, "rating", rating, "item", item, "detail", detail);
		}

		public void LogCoinUse(CoinAction action, int coin, string target = "", int rating = 0, string item = "", string detail = "")
		{
			Log("coin_use", "action", action.ToString(), "coin", coin, "target", target, "rating", rating, "item", item, "detail", detail);
		}

		public void LogExpense(string system, string action, string currency, int amount)
		{
			Log("expense", "system", system, "action", action, "currency", currency, "amount", amount);
		}

		public void LogIncomeAction(string type, string actionType, int amount)
		{
			Log("income_action", "type", type, "action_type", actionType, "amount", amount);
		}

		#endregion

		#region Progress

		/// <summary>
		/// A load step done, with the seconds since the session started; without a step, the
		/// whole load.
		/// </summary>
		public void LogLoadComplete(string process = null)
		{
			// Uses session play time, so a load that spans a pause does not count the paused time.
			Log("load_complete", "process", process ?? "all", "seconds", (int)session.Elapsed.TotalSeconds);
		}

		public void LogTutorialComplete(int tutorialId, string detail)
		{
			Log("tutorial_complete", "tutorial_id", tutorialId, "detail", detail);
		}

		public void LogFinishTutorial()
		{
			Log("finish_tutorial");
		}

		public void LogBreadCrumb(string crumb)
		{
			Log("bread_crumb", "crumb", crumb);
		}

		public void LogBuggedStateFound(string description)
		{
			Log("bugged_state_found", "description", description);
		}

		public void LogDisableVoiceOver()
		{
			Log("disable_voice_over");
		}

		/// <summary>
		/// The level last reported to LogLevelUp or with a quest.
		/// </summary>
		public void LogUserLevel()
		{
			Log("user_level", "level", level);
		}

		public void LogQuestStart(int questId, string questTitle, int coin, int gem, int level)
		{
			// The quest calls also update the level that LogUserLevel reports.
			this.level = level;
			Log("quest_start", "quest_id", questId, "title", questTitle, "coin", coin, "gem", gem, "level", level);
		}

		public void LogQuestComplete(int questId, string questTitle, int coin, int gem, int level)
		{
			this.level = level;
			Log("quest_complete", "quest_id", questId, "title", questTitle, "coin", coin, "gem", gem, "level", level);
		}

		public void LogTaskComplete(TaskType taskType, int questId, string target, int rating, string item)
		{
			Log("task_complete", "type", taskType.ToString(), "quest_id", questId, "target", target, "rating", rating, "item", item);
		}

		public void LogLevelBundleExitGame(int level)
		{
			Log("level_bundle_exit_game", "level", level);
		}

		#endregion

		#region Storage and items

		/// <summary>
		/// The storage-full counts reported since the last call, then starts counting again.
		/// </summary>
		public void LogStorageAmount()
		{
			// Flat list of storage type and count pairs, in the form Log expects.
			List<object> keysAndValues = new List<object>();
			// The snapshot and the clear share one lock, so a count stored by LogStorageFull
			// cannot slip in between them and be lost.
			lock (storageFull)
			{
				foreach (KeyValuePair<string, int> entry in storageFull)
				{
					keysAndValues.Add(entry.Key);
					keysAndValues.Add(entry.Value);
				}
				storageFull.Clear();
			}
			// Logged outside the lock; when nothing was gathered, the event has no parameters.
			Log("storage_amount", keysAndValues.ToArray());
		}

		public void LogStorageFull(string type, int count)
		{
			lock (storageFull)
			{
				// Keeps only the latest count per type; 40 then 50 for one type reports 50.
				storageFull[type] = count;
			}
			Log("storage_full", "type", type, "count", count);
		}

		public void LogDiscard(string itemName, int quantity)
		{
			Log("discard", "item", itemName, "quantity", quantity);
		}

		public void LogItemIconClicked(string itemName)
		{
			Log("item_icon_clicked", "item", itemName);
		}

		public void LogExpansionDrop(string itemName, string source)
		{
			Log("expansion_drop", "item", itemName, "source", source);
		}

		#endregion

		#region Structures

		public void LogStructureBuilt(string structureName, int earnXp)
		{
			Log("structure_built", "structure", structureName, "xp", earnXp);
		}

		public void LogStructureUpgraded(string structureName, int earnXp)
		{
			Log("structure_upgraded", "structure", structureName, "xp", earnXp);
		}

		public void LogStructureBoost(int boostRating, int structureId, string boostType)
		{
			Log("structure_boost", "rating", boostRating, "structure_id", structureId, "type", boostType);
		}

		public void LogRemoveObstacle(string structureName)
		{
			Log("remove_obstacle", "structure", structureName);
		}

		public void LogUnlockLand(int tileGroupId)
		{
			Log("unlock_land", "tile_group_id", tileGroupId);
		}

		public void LogFacilityEvent(int unlockLevel, int rating, int period, int structureId, int step, string eventName, string structureName)
		{
			Log("facility_event", "unlock_level", unlockLevel, "rating", rating, "period", period, "structure_id", structureId, "step", step, "event", eventName, "structure", structureName);
		}

		#endregion

		#region Guests and orders

		public void LogActionOnRawOrder(OrderAction action)
		{
			Log("raw_order", "action", action.ToString());
		}

		public void LogActionOnCraftedOrder(OrderAction action)
		{
			Log("crafted_order", "action", action.ToString());
		}

		public void LogGuestInteraction(string interactText, bool success, int earnXp, int earnCoin)
		{
			Log("guest_interaction", "text", interactText, "success", success, "xp", earnXp, "coin", earnCoin);
		}

		public void LogGuestOutsideFactory(GuestOutsideFactoryAction action, string structureName, string itemName, int tier)
		{
			Log("guest_outside_factory", "action", action.ToString(), "structure", structureName, "item", itemName, "tier", tier);
		}

		public void LogMarketAction(int itemId, string itemName, int amount, MarketAction action)
		{
			Log("market", "action", action.ToString(), "item_id", itemId, "item", itemName, "amount", amount);
		}

		public void LogPierAction(PierAction action)
		{
			Log("pier", "action", action.ToString());
		}

		public void LogOrderBoardButtonTap()
		{
			Log("order_board_button_tap");
		}

		public void LogOrderBoardButtonExit()
		{
			Log("order_board_button_exit");
		}

		public void LogOrderBoardAction(OrderBoardAction action, int coin, int xp, string item1, int quantity1, string item2, int quantity2, string item3, int quantity3, string item4, int quantity4)
		{
			// All four item slots are logged as passed, whether filled or not.
			Log("order_board", "action", action.ToString(), "coin", coin, "xp", xp,
				"item1", item1, "quantity1", quantity1, "item2", item2, "quantity2", quantity2,
				"item3", item3, "quantity3", quantity3, "item4", item4, "quantity4", quantity4);
		}

		public void LogTimeLimitedOrder(bool countdownStarted, bool sold, int coin, int xp, string item1, int quantity1, string item2, int quantity2, string item3, int quantity3, string item4, int quantity4)
		{
			Log("time_limited_order", "countdown_started", countdownStarted, "sold", sold, "coin", coin, "xp", xp,
				"item1", item1, "quantity1", quantity1, "item2", item2, "quantity2", quantity2,
				"item3", item3, "quantity3", quantity3, "item4", item4, "quantity4", quantity4);
		}

		public void LogOrderBoatAction(OrderBoatAction action, int itemId, string name, int amount, int extra = 0)
		{
			// extra is 0 when the caller passes nothing more.
			Log("order_boat", "action", action.ToString(), "item_id", itemId, "name", name, "amount", amount, "extra", extra);
		}

		public void LogAdColonyButton(AdColonyButtonAction action, int gem)
		{
			Log("adcolony_button", "action", action.ToString(), "gem", gem);
		}

		public void LogSlotMachineRecord(string slot, string betType, int betAmount, string resultType, int resultAmount)
		{
			Log("slot_machine", "slot", slot, "bet_type", betType, "bet_amount", betAmount, "result_type", resultType, "result_amount", resultAmount);
		}

		public void LogSlotMachineExitRecord(float selfBoatDistance, float enemyBoatDistance, int leftCount, int centerCount, int rightCount)
		{
			Log("slot_machine_exit", "self_boat_distance", selfBoatDistance, "enemy_boat_distance", enemyBoatDistance, "left", leftCount, "center", centerCount, "right", rightCount);
		}

		#endregion
	}
}
