/*
 * Declares the statistics calls the game makes: session and ads, counters and A/B tests, purchases
 * and currencies, progress, storage, structures, quests and orders. In StatisticsService most
 * calls become one named event for the event logger, while LogIAP and LogLevelUp go to the
 * statistics collectables instead. The ticks and the ad check read one play-time clock, which
 * InitSessionStart restarts and SessionPause stops.
 */
using System.Collections.Generic;
using EvdaFen.Diagnostics;

namespace LanteFen.Services
{
	/// <summary>
	/// The game's statistics: what the player does, earns and spends, the session and the load
	/// steps. Each call is logged as one event.
	/// </summary>
	public interface IStatisticsService
	{
		void InitSessionStart();
		void SessionPause();
		void LogAppLaunchResume();
		/// <summary>
		/// Can be called often; StatisticsService logs at most once per 300 seconds of session
		/// time, and TickAds at most once per 60.
		/// </summary>
		void TickSession();
		void TickAds();
		/// <summary>
		/// Pairs with ResetTimer, which is called when an ad shows; CanShowAds then stays false for
		/// the next 60 seconds of session time.
		/// </summary>
		bool CanShowAds();
		void ResetTimer();
		/// <summary>
		/// Call before the first IncrementCounter; otherwise the next save replaces the stored
		/// counts with a fresh table.
		/// </summary>
		void InitCounterDatabase();
		void IncrementCounter(string counterName, int amount = 1);
		/// <summary>
		/// Returns "A" or "B", fixed for each device and test name, and logs the answer on every
		/// call.
		/// </summary>
		string ABTestGroup(string testName);

		/// <summary>
		/// Forwarded with its receipt to each statistics collectable, not logged as an event.
		/// </summary>
		void LogIAP(string sku, IapState state, IapType type, Dictionary<string, object> param = null, string receipt = "");
		void LogLevelUp(int level, Dictionary<string, object> param = null);
		void LogIapPackage(float purchaseCost, string orderId, string sku);
		void LogIapActionSequence(string currency, int step, string action, int amount, string detail = "");

		/// <summary>
		/// A null process stands for the whole load and is logged as "all".
		/// </summary>
		void LogLoadComplete(string process = null);
		void LogTutorialComplete(int tutorialId, string detail);
		void LogFinishTutorial();
		void LogBreadCrumb(string crumb);
		void LogBuggedStateFound(string description);
		void LogDisableVoiceOver();
		/// <summary>
		/// Logs the level last given to LogLevelUp, LogQuestStart or LogQuestComplete, or 0 before
		/// any of them.
		/// </summary>
		void LogUserLevel();

		void LogEarnCoin(int amount, string system, string orderId);
		void LogEarnGem(int amount, string system, string orderId);
		void LogSpendCoin(int amount, string system);
		void LogSpendGem(int amount, string system);
		void LogIncorrectGem(string direction, int amount);
		void LogGemUse(StatisticsService.GemAction action, int gem, string target = "", int rating = 0, string item = "", string detail = "");
		void LogCoinUse(StatisticsService.CoinAction action, int coin, string target = "", int rating = 0, string item = "", string detail = "");
		void LogExpense(string system, string action, string currency, int amount);
		void LogIncomeAction(string type, string actionType, int amount);
		/// <summary>
		/// Reports the LogStorageFull counts gathered since the last call, then clears them.
		/// </summary>
		void LogStorageAmount();
		void LogStorageFull(string type, int count);
		void LogDiscard(string itemName, int quantity);
		void LogItemIconClicked(string itemName);
		void LogExpansionDrop(string itemName, string source);

		void LogStructureBuilt(string structureName, int earnXp);
		void LogStructureUpgraded(string structureName, int earnXp);
		void LogStructureBoost(int boostRating, int structureId, string boostType);
		void LogRemoveObstacle(string structureName);
		void LogUnlockLand(int tileGroupId);
		void LogFacilityEvent(int unlockLevel, int rating, int period, int structureId, int step, string eventName, string structureName);

		void LogQuestStart(int questId, string questTitle, int coin, int gem, int level);
		void LogQuestComplete(int questId, string questTitle, int coin, int gem, int level);
		void LogTaskComplete(StatisticsService.TaskType taskType, int questId, string target, int rating, string item);

		void LogActionOnRawOrder(StatisticsService.OrderAction action);
		void LogActionOnCraftedOrder(StatisticsService.OrderAction action);
		void LogGuestInteraction(string interactText, bool success, int earnXp, int earnCoin);
		void LogGuestOutsideFactory(StatisticsService.GuestOutsideFactoryAction action, string structureName, string itemName, int tier);
		void LogMarketAction(int itemId, string itemName, int amount, StatisticsService.MarketAction action);
		void LogPierAction(StatisticsService.PierAction action);
		void LogOrderBoardButtonTap();
		void LogOrderBoardButtonExit();
		void LogOrderBoardAction(StatisticsService.OrderBoardAction action, int coin, int xp, string item1, int quantity1, string item2, int quantity2, string item3, int quantity3, string item4, int quantity4);
		void LogTimeLimitedOrder(bool countdownStarted, bool sold, int coin, int xp, string item1, int quantity1, string item2, int quantity2, string item3, int quantity3, string item4, int quantity4);
		void LogOrderBoatAction(StatisticsService.OrderBoatAction action, int itemId, string name, int amount, int extra = 0);
		void LogAdColonyButton(StatisticsService.AdColonyButtonAction action, int gem);
		void LogSlotMachineRecord(string slot, string betType, int betAmount, string resultType, int resultAmount);
		void LogSlotMachineExitRecord(float selfBoatDistance, float enemyBoatDistance, int leftCount, int centerCount, int rightCount);
		void LogLevelBundleExitGame(int level);
	}
}
