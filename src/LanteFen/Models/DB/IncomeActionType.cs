/*
 * Lower-case snake_case strings that name the source of an income, from collecting structures and
 * serving guests to purchases, watched videos, quests, polls and daily bonuses.
 */
namespace LanteFen.Models.DB
{
	public static class IncomeActionType
	{
		public const string CollectStructure = "collect_structure";

		public const string LevelUp = "level_up";

		public const string ServeGuest = "serve_guest";

		public const string GuestTips = "guest_tips";

		public const string QuestReward = "quest_reward";

		public const string MarketSellItem = "market_sell_item";

		public const string OrderBoardSellItem = "order_board_sell_item";

		public const string PollReward = "poll_reward";

		public const string SlotMachine = "slot_machine";

		/// <summary>
		/// The value here is "iap", which shares no spelling with the capitalised "Ad" in
		/// IapProductType.
		/// </summary>
		public const string IAP = "iap";

		public const string WatchVideo = "watch_video";

		public const string SearchStructure = "search_structure";

		public const string BuildStructure = "build_structure";

		public const string UpgradeStructure = "upgrade_structure";

		public const string Craft = "craft";

		public const string FacilityEvent = "facility_event";

		public const string RemoveObstacle = "remove_obstacle";

		public const string DailyBonus = "daily_bonus";

		public const string GuestInteraction = "guest_interaction";

		public const string TimeLimitedOrder = "time_limited_order";

		/// <summary>
		/// Order-boat rewards have one constant for each income kind, coin, gem and xp, matching
		/// the three IncomeType values.
		/// </summary>
		public const string OrderBoatCoinReward = "order_boat_coin_reward";

		public const string OrderBoatGemReward = "order_boat_gem_reward";

		public const string OrderBoatXPReward = "order_boat_xp_reward";
	}
}
