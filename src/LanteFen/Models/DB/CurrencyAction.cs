/*
 * Lower-case snake_case strings that name what a currency spend is for.
 */
namespace LanteFen.Models.DB
{
	public static class CurrencyAction
	{
		public const string Build = "build";
		/// <summary>
		/// Seven constants here start with rush_: build, upgrade, event, search, interaction,
		/// order-board order and generic.
		/// </summary>
		public const string RushBuild = "rush_build";
		public const string Upgrade = "upgrade";
		public const string RushUpgrade = "rush_upgrade";
		public const string RushEvent = "rush_event";
		public const string RushSearch = "rush_search";
		public const string RushInteraction = "rush_interaction";
		public const string UpgradeStorage = "upgrade_storage";
		public const string BuyOneItem = "buy_one_item";
		public const string BuyAllItem = "buy_all_item";
		public const string RestockGuest = "restock_guest";
		public const string RushOrderBoardOrder = "rush_order_board_order";
		public const string BuySlot = "buy_slot";
		public const string BuyLand = "buy_land";
		public const string RushGeneric = "rush_generic";
		public const string CurrencyTask = "currency_task";
	}
}
