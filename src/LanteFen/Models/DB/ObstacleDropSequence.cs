/*
 * Maps a row of the obstacle_drop_sequence table. The table holds only an auto-incremented id and
 * an item id, and SetInt fills both by property name, while every other typed setter ignores its
 * input.
 */
namespace LanteFen.Models.DB
{
	using global::EvdaFen.Data;
	using global::SQLite;
	using System;

	[Table("obstacle_drop_sequence")]
	public class ObstacleDropSequence : IDataAccessObject, IDataSetter
	{
        /// <summary>
        /// SQLite-net assigns this value on insert; loading through
        /// SetInt("ObstacleDropSequenceId", n) sets it directly instead.
        /// </summary>
        [Column("obstacle_drop_sequence_id"), PrimaryKey, AutoIncrement]
        public int ObstacleDropSequenceId { get; set; }

        /// <summary>
        /// The index is not unique, so the same item id may be stored in more than one row.
        /// </summary>
        [Column("item_id"), Indexed]
        public int ItemId { get; set; }

        public virtual void SetInt(string columnName, int value)
		{
            // Unknown names, including the snake_case column names, fall through without any
            // effect.
            switch(columnName)
            {
                case "ObstacleDropSequenceId":
                    this.ObstacleDropSequenceId = (int)value;
                    break;
                case "ItemId":
                    this.ItemId = (int)value;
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
