/*
 * Maps one row of level_config per UserLevel. It holds twenty-one int settings, such as RequireXp,
 * MaxEnergy, rewards, guest tier portions and order-board values, plus six float chances. SetInt
 * assigns the int properties and SetFloat the float ones, each by matching a property name; every
 * other typed setter stores nothing. A value must arrive through the setter that matches its
 * property's type, so a chance sent through SetDouble, or a count sent through SetLong, is
 * silently lost.
 */
namespace LanteFen.Models.DB
{
    using System;

    [global::SQLite.Table("level_config")]
    public class LevelConfig : global::EvdaFen.Data.IDataAccessObject, global::SQLite.IDataSetter
    {
        public LevelConfig()
        {
        }

        /// <summary>
        /// Switches on property names with ordinal, case-sensitive comparison. For example,
        /// SetInt("Tier3GuestPortion", 25) sets Tier3GuestPortion to 25, whereas
        /// SetInt("tier_3_guest_portion", 25) matches no case and the object stays as it was. Null
        /// and unknown names are ignored, and a repeated name keeps the last value.
        /// </summary>
        public virtual void SetInt(string columnName, int value)
        {
            switch (columnName)
            {
                case "UserLevel":
                    UserLevel = value;
                    break;
                case "RequireXp":
                    RequireXp = value;
                    break;
                case "MaxEnergy":
                    MaxEnergy = value;
                    break;
                case "RewardCoin":
                    RewardCoin = value;
                    break;
                case "RewardGem":
                    RewardGem = value;
                    break;
                case "GuestPerBoat":
                    GuestPerBoat = value;
                    break;
                case "DynamicQuestCount":
                    DynamicQuestCount = value;
                    break;
                // The five tier portions are independent ints; nothing here requires them to add
                // up to any total or checks them for negative values.
                case "Tier1GuestPortion":
                    Tier1GuestPortion = value;
                    break;
                case "Tier2GuestPortion":
                    Tier2GuestPortion = value;
                    break;
                case "Tier3GuestPortion":
                    Tier3GuestPortion = value;
                    break;
                case "Tier4GuestPortion":
                    Tier4GuestPortion = value;
                    break;
                case "Tier5GuestPortion":
                    Tier5GuestPortion = value;
                    break;
                case "OrderBoardRechargePeriod":
                    OrderBoardRechargePeriod = value;
                    break;
                case "OrderBoardRushGem":
                    OrderBoardRushGem = value;
                    break;
                case "OrderBoardMaxItem":
                    OrderBoardMaxItem = value;
                    break;
                case "CompleteOrderCount":
                    CompleteOrderCount = value;
                    break;
                case "PartialCompleteOrderCount":
                    PartialCompleteOrderCount = value;
                    break;
                case "FarFromCompleteOrderCount":
                    FarFromCompleteOrderCount = value;
                    break;
                case "TimeLimitOrdersCount":
                    TimeLimitOrdersCount = value;
                    break;
                case "ResortCapacity":
                    ResortCapacity = value;
                    break;
                case "GuestInteractionRechargePeriod":
                    GuestInteractionRechargePeriod = value;
                    break;
            }
        }

        /// <summary>
        /// Only the six chance properties are floats; a name that belongs to an int property, such
        /// as "MaxEnergy", is not matched here and is ignored.
        /// </summary>
        public virtual void SetFloat(string columnName, float value)
        {
            switch (columnName)
            {
                // Any float is stored as given, including values outside 0 to 1, NaN or infinity;
                // this setter does no clamping.
                case "UniqueGuestChance":
                    UniqueGuestChance = value;
                    break;
                case "GuestItemOrderChance":
                    GuestItemOrderChance = value;
                    break;
                case "StorageRawItemChance":
                    StorageRawItemChance = value;
                    break;
                case "StorageCraftItemChance":
                    StorageCraftItemChance = value;
                    break;
                case "StorageIngredientsItemChance":
                    StorageIngredientsItemChance = value;
                    break;
                case "StorageRandomItemChance":
                    StorageRandomItemChance = value;
                    break;
            }
        }

        /// <summary>
        /// Empty because the class has no double property; the float chances cannot be set through
        /// this method.
        /// </summary>
        public virtual void SetDouble(string columnName, double value)
        {
        }

        /// <summary>
        /// There are no bool columns either, so SetBool, like the other empty setters, accepts the
        /// call and returns without effect.
        /// </summary>
        public virtual void SetBool(string columnName, bool value)
        {
        }

        /// <summary>
        /// level_config has no string columns, so every call here is discarded.
        /// </summary>
        public virtual void SetString(string columnName, string value)
        {
        }

        public virtual void SetDateTime(string columnName, DateTime value)
        {
        }

        public virtual void SetByte(string columnName, byte value)
        {
        }

        public virtual void SetSByte(string columnName, sbyte value)
        {
        }

        public virtual void SetInt16(string columnName, short value)
        {
        }

        public virtual void SetUInt16(string columnName, ushort value)
        {
        }

        public virtual void SetUInt32(string columnName, uint value)
        {
        }

        public virtual void SetLong(string columnName, long value)
        {
        }

        public virtual void SetDecimal(string columnName, decimal value)
        {
        }

        public virtual void SetByteArray(string columnName, byte[] value)
        {
        }

        /// <summary>
        /// The primary key is marked AutoIncrement, so SQLite generates the value when a row is
        /// inserted; rows read back carry the stored level.
        /// </summary>
        [global::SQLite.Column("user_level")]
        [global::SQLite.PrimaryKey]
        [global::SQLite.AutoIncrement]
        public int UserLevel { get; set; }

        [global::SQLite.Column("require_xp")]
        public int RequireXp { get; set; }

        [global::SQLite.Column("max_energy")]
        public int MaxEnergy { get; set; }

        [global::SQLite.Column("reward_coin")]
        public int RewardCoin { get; set; }

        [global::SQLite.Column("reward_gem")]
        public int RewardGem { get; set; }

        [global::SQLite.Column("guest_per_boat")]
        public int GuestPerBoat { get; set; }

        [global::SQLite.Column("dynamic_quest_count")]
        public int DynamicQuestCount { get; set; }

        /// <summary>
        /// The chances are single-precision floats, so a value such as 0.1 read from the database
        /// is held as the nearest float, not exactly.
        /// </summary>
        [global::SQLite.Column("unique_guest_chance")]
        public float UniqueGuestChance { get; set; }

        [global::SQLite.Column("tier_1_guest_portion")]
        public int Tier1GuestPortion { get; set; }

        [global::SQLite.Column("tier_2_guest_portion")]
        public int Tier2GuestPortion { get; set; }

        [global::SQLite.Column("tier_3_guest_portion")]
        public int Tier3GuestPortion { get; set; }

        [global::SQLite.Column("tier_4_guest_portion")]
        public int Tier4GuestPortion { get; set; }

        [global::SQLite.Column("tier_5_guest_portion")]
        public int Tier5GuestPortion { get; set; }

        [global::SQLite.Column("guest_item_order_chance")]
        public float GuestItemOrderChance { get; set; }

        /// <summary>
        /// OrderBoardRechargePeriod and GuestInteractionRechargePeriod are plain ints; this class
        /// attaches no unit and no limit to them.
        /// </summary>
        [global::SQLite.Column("order_board_recharge_period")]
        public int OrderBoardRechargePeriod { get; set; }

        [global::SQLite.Column("order_board_rush_gem")]
        public int OrderBoardRushGem { get; set; }

        [global::SQLite.Column("order_board_max_item")]
        public int OrderBoardMaxItem { get; set; }

        /// <summary>
        /// CompleteOrderCount, PartialCompleteOrderCount, FarFromCompleteOrderCount and
        /// TimeLimitOrdersCount are separate columns; no relation between them, or to
        /// OrderBoardMaxItem, is enforced here.
        /// </summary>
        [global::SQLite.Column("complete_order_count")]
        public int CompleteOrderCount { get; set; }

        [global::SQLite.Column("partial_complete_order_count")]
        public int PartialCompleteOrderCount { get; set; }

        [global::SQLite.Column("far_from_complete_order_count")]
        public int FarFromCompleteOrderCount { get; set; }

        [global::SQLite.Column("time_limit_orders_count")]
        public int TimeLimitOrdersCount { get; set; }

        /// <summary>
        /// A plain int with no index; lookups in this table go through the UserLevel key.
        /// </summary>
        [global::SQLite.Column("resort_capacity")]
        public int ResortCapacity { get; set; }

        /// <summary>
        /// The four storage chances are independent floats; nothing here makes them add up to 1.
        /// </summary>
        [global::SQLite.Column("storage_raw_item_chance")]
        public float StorageRawItemChance { get; set; }

        [global::SQLite.Column("storage_craft_item_chance")]
        public float StorageCraftItemChance { get; set; }

        [global::SQLite.Column("storage_ingredients_item_chance")]
        public float StorageIngredientsItemChance { get; set; }

        [global::SQLite.Column("storage_random_item_chance")]
        public float StorageRandomItemChance { get; set; }

        [global::SQLite.Column("guest_interaction_recharge_period")]
        public int GuestInteractionRechargePeriod { get; set; }
    }
}
