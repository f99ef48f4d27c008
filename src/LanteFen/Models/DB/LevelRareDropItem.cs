/*
 * Maps one row of level_rare_drop_item onto an object, the SQLite attributes giving table and
 * column names. A reader fills it through IDataSetter by property name; all five values are ints,
 * so SetInt alone writes a property and each other setter throws its value away.
 */
namespace LanteFen.Models.DB
{
    using System;

    /// <summary>
    /// A rare item handed out to players reaching a level.
    /// </summary>
    [global::SQLite.Table("level_rare_drop_item")]
    public class LevelRareDropItem : global::EvdaFen.Data.IDataAccessObject, global::SQLite.IDataSetter
    {
        public LevelRareDropItem()
        {
        }

        public virtual void SetInt(string columnName, int value)
        {
            // The switch compares exact property names: SetInt("ItemXp", 20) sets ItemXp to 20,
            // whereas "item_xp", the column name, matches no case and leaves the object as it was.
            switch (columnName)
            {
                case "LevelRareDropItemId":
                    LevelRareDropItemId = value;
                    break;
                case "UserLevel":
                    UserLevel = value;
                    break;
                case "ItemId":
                    ItemId = value;
                    break;
                case "ItemXp":
                    ItemXp = value;
                    break;
                case "ItemQuantity":
                    ItemQuantity = value;
                    break;
            }
        }

        public virtual void SetFloat(string columnName, float value)
        {
        }

        /// <summary>
        /// Empty since no property here is a double; being virtual, it and the other setters can be
        /// overridden by a subclass that has more columns.
        /// </summary>
        public virtual void SetDouble(string columnName, double value)
        {
        }

        public virtual void SetBool(string columnName, bool value)
        {
        }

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
        /// Primary key with AutoIncrement: SQLite numbers each inserted row above any key it has
        /// handed out before.
        /// </summary>
        [global::SQLite.PrimaryKey]
        [global::SQLite.AutoIncrement]
        [global::SQLite.Column("level_rare_drop_item_id")]
        public int LevelRareDropItemId { get; set; }

        /// <summary>
        /// Indexed for finding the rare drop items of one level without a full table scan.
        /// </summary>
        [global::SQLite.Column("user_level")]
        [global::SQLite.Indexed]
        public int UserLevel { get; set; }

        [global::SQLite.Column("item_id")]
        public int ItemId { get; set; }

        [global::SQLite.Column("item_xp")]
        public int ItemXp { get; set; }

        [global::SQLite.Column("item_quantity")]
        public int ItemQuantity { get; set; }
    }
}
