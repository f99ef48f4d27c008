/*
 * Maps a row of the market_slot table. When a loader passes a property name and value, SetInt
 * fills the four int properties and SetString fills SlotType, while every other typed setter
 * discards its input, as does any unmatched name.
 */
namespace LanteFen.Models.DB
{
	using global::EvdaFen.Data;
	using global::SQLite;
	using System;

	[Table("market_slot")]
	public class MarketSlot : IDataAccessObject, IDataSetter
	{
        [PrimaryKey, AutoIncrement, Column("market_slot_id")]
        public int MarketSlotId { get; set; }

        /// <summary>
        /// StructureId and Slot are indexed separately rather than as one composite index, and
        /// nothing here stops two rows from sharing the same pair.
        /// </summary>
        [Column("structure_id"), Indexed]
        public int StructureId { get; set; }

        [Indexed, Column("slot")]
        public int Slot { get; set; }

        [Column("buy_gem")]
        public int BuyGem { get; set; }

        [Column("slot_type")]
        public string SlotType { get; set; }

        public virtual void SetInt(string columnName, int value)
		{
            // Labels are property names compared with exact, case-sensitive string matching, so
            // "slot" or "SLOT" leaves Slot unchanged.
            switch(columnName)
            {
                case "MarketSlotId":
                    this.MarketSlotId = (int)value;
                    break;
                case "StructureId":
                    this.StructureId = (int)value;
                    break;
                case "Slot":
                    this.Slot = (int)value;
                    break;
                case "BuyGem":
                    this.BuyGem = (int)value;
                    break;
            }
		}
        public virtual void SetFloat(string columnName, float value) { }
        public virtual void SetDouble(string columnName, double value) { }
        public virtual void SetBool(string columnName, bool value) { }
        /// <summary>
        /// SlotType is stored as free text, and a null value is assigned as is, because the cast to
        /// string performs no check.
        /// </summary>
        public virtual void SetString(string columnName, string value)
        {
            switch (columnName)
            {
                case "SlotType":
                    this.SlotType = (string)value;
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
