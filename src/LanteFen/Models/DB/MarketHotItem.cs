/*
 * Maps one row of the market_hot_item table to an object, both through SQLite attributes on its
 * properties and through the IDataSetter methods, which a loader calls one value at a time with a
 * property name and a typed value. Each typed setter recognises only the properties of its own
 * type: eight int properties, two float properties and one string, while every other typed setter
 * has an empty body. A name that no case matches, or a value passed through the setter of the
 * wrong type, is dropped without an error, so the property keeps its default.
 */
namespace LanteFen.Models.DB
{
	using global::EvdaFen.Data;
	using global::SQLite;
	using System;

	[Table("market_hot_item")]
	public class MarketHotItem : IDataAccessObject, IDataSetter
	{
        /// <summary>
        /// SQLite-net fills this key in on insert because of AutoIncrement, and SetInt can also
        /// overwrite it directly, so a loader can restore the stored id.
        /// </summary>
        [Column("market_hot_item_id"), PrimaryKey, AutoIncrement]
		public int MarketHotItemId { get; set; }

        /// <summary>
        /// Indexed so lookups by item id can use the index; the index is not unique, so the same
        /// item id may appear in several rows.
        /// </summary>
        [Column("item_id"), Indexed]
        public int ItemId { get; set; }

        [Column("period")]
        public int Period { get; set; }

        [Column("unlock_level")]
        public int UnlockLevel { get; set; }

        [Column("min_period")]
        public int MinPeriod { get; set; }

        [Column("max_period")]
        public int MaxPeriod { get; set; }

        [Column("advertisement_min_period")]
        public int AdvertisementMinPeriod { get; set; }

        [Column("advertisement_max_period")]
        public int AdvertisementMaxPeriod { get; set; }

        [Column("hot_item_description")]
        public string HotItemDescription { get; set; }

        [Column("xp_multiplier")]
        public float XpMultiplier { get; set; }

        [Column("coin_multiplier")]
        public float CoinMultiplier { get; set; }

        public virtual void SetInt(string columnName, int value)
		{
            // Cases match the C# property name, not the snake_case name in the Column attributes,
            // so SetInt("item_id", 5) changes nothing while SetInt("ItemId", 5) sets ItemId to 5.
            switch(columnName)
            {
                case "MarketHotItemId":
                    this.MarketHotItemId = (int)value;
                    break;
                case "ItemId":
                    this.ItemId = (int)value;
                    break;
                case "Period":
                    this.Period = (int)value;
                    break;
                case "UnlockLevel":
                    this.UnlockLevel = (int)value;
                    break;
                case "MinPeriod":
                    this.MinPeriod = (int)value;
                    break;
                case "MaxPeriod":
                    this.MaxPeriod = (int)value;
                    break;
                case "AdvertisementMinPeriod":
                    this.AdvertisementMinPeriod = (int)value;
                    break;
                case "AdvertisementMaxPeriod":
                    this.AdvertisementMaxPeriod = (int)value;
                    break;
            }
		}
        public virtual void SetFloat(string columnName, float value)
        {
            // The two multipliers can only be set here; SetInt("XpMultiplier", 2) or
            // SetDouble("XpMultiplier", 2.0) reach setters that ignore the name, so the multiplier
            // stays at 0.
            switch (columnName)
            {
                case "XpMultiplier":
                    this.XpMultiplier = (float)value;
                    break;
                case "CoinMultiplier":
                    this.CoinMultiplier = (float)value;
                    break;
            }
        }
        public virtual void SetDouble(string columnName, double value) { }
        public virtual void SetBool(string columnName, bool value) { }
        public virtual void SetString(string columnName, string value)
        {
            switch (columnName)
            {
                case "HotItemDescription":
                    this.HotItemDescription = (string)value;
                    break;
            }
        }
        public virtual void SetDateTime(string columnName, DateTime value) { }
        public virtual void SetByte(string columnName, byte value) { }
        public virtual void SetSByte(string columnName, sbyte value) { }
        public virtual void SetInt16(string columnName, short value) { }
        public virtual void SetUInt16(string columnName, ushort value) { }
        public virtual void SetUInt32(string columnName, uint value) { }
        public virtual void SetLong(string columnName, long value) { }
        public virtual void SetDecimal(string columnName, decimal value) { }
        public virtual void SetByteArray(string columnName, byte[] value) { }
    }
}
