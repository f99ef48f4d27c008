/*
 * Maps a row of the order_boat table, whose eleven properties are all ints, so SetInt is the only
 * setter that stores anything and every other typed setter discards its input. A loader supplies
 * each value with the C# property name, and SetInt assigns it to the property of that name,
 * leaving the object unchanged for any name it does not list. UnlockLevel is indexed, so queries
 * that filter on it can use that index.
 */
namespace LanteFen.Models.DB
{
	using global::EvdaFen.Data;
	using global::SQLite;
	using System;

	[Table("order_boat")]
	public class OrderBoat : IDataAccessObject, IDataSetter
	{
        [Column("order_boat_id"), PrimaryKey, AutoIncrement]
		public int OrderBoatId { get; set; }

        [Column("unlock_level"), Indexed]
        public int UnlockLevel { get; set; }

        /// <summary>
        /// BoatMinTime and BoatMaxTime are stored independently, and nothing here checks that the
        /// minimum does not exceed the maximum, so a row with 300 and 100 loads as given.
        /// </summary>
        [Column("boat_min_time")]
        public int BoatMinTime { get; set; }

        [Column("boat_max_time")]
        public int BoatMaxTime { get; set; }

        /// <summary>
        /// The raw and craft groups each have the same three int columns (effort value, max
        /// quantity and cart), kept as separate properties rather than a shared type.
        /// </summary>
        [Column("boat_raw_item_effort_value")]
        public int BoatRawItemEffortValue { get; set; }

        [Column("boat_raw_item_max_quantity")]
        public int BoatRawItemMaxQuantity { get; set; }

        [Column("boat_raw_item_cart")]
        public int BoatRawItemCart { get; set; }

        [Column("boat_craft_item_effort_value")]
        public int BoatCraftItemEffortValue { get; set; }

        [Column("boat_craft_item_max_quantity")]
        public int BoatCraftItemMaxQuantity { get; set; }

        [Column("boat_craft_item_cart")]
        public int BoatCraftItemCart { get; set; }

        /// <summary>
        /// BoatSessionResetTime is a plain int, and this class does not fix its unit.
        /// </summary>
        [Column("boat_session_reset_time")]
        public int BoatSessionResetTime { get; set; }

        public virtual void SetInt(string columnName, int value)
		{
            // There are eleven cases, one per property; a misspelled name in the data, for example
            // BoatRawItemCarts, leaves BoatRawItemCart at 0 with no error.
            switch(columnName)
            {
                case "OrderBoatId":
                    this.OrderBoatId = (int)value;
                    break;
                case "UnlockLevel":
                    this.UnlockLevel = (int)value;
                    break;
                case "BoatMinTime":
                    this.BoatMinTime = (int)value;
                    break;
                case "BoatMaxTime":
                    this.BoatMaxTime = (int)value;
                    break;
                case "BoatRawItemEffortValue":
                    this.BoatRawItemEffortValue = (int)value;
                    break;
                case "BoatRawItemMaxQuantity":
                    this.BoatRawItemMaxQuantity = (int)value;
                    break;
                case "BoatRawItemCart":
                    this.BoatRawItemCart = (int)value;
                    break;
                case "BoatCraftItemEffortValue":
                    this.BoatCraftItemEffortValue = (int)value;
                    break;
                case "BoatCraftItemMaxQuantity":
                    this.BoatCraftItemMaxQuantity = (int)value;
                    break;
                case "BoatCraftItemCart":
                    this.BoatCraftItemCart = (int)value;
                    break;
                case "BoatSessionResetTime":
                    this.BoatSessionResetTime = (int)value;
                    break;
            }
		}
        public virtual void SetFloat(string columnName, float value) { }
        public virtual void SetDouble(string columnName, double value) { }
        public virtual void SetBool(string columnName, bool value) { }
        public virtual void SetString(string columnName, string value) { }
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
