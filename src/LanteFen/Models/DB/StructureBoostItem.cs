/*
 * Maps one row of the structure_boost_item table, an item and quantity tied to a boost rating, to
 * a plain object. All four columns are ints, so SetInt is the only setter that stores anything.
 * The rest accept and discard their input.
 */
namespace LanteFen.Models.DB
{
    using System;

    /// <summary>
    /// An item needed to buy the boost step with this BoostRating.
    /// </summary>
    [global::SQLite.Table("structure_boost_item")]
    public class StructureBoostItem : global::EvdaFen.Data.IDataAccessObject, global::SQLite.IDataSetter
    {
        public StructureBoostItem()
        {
        }

        public virtual void SetInt(string columnName, int value)
        {
            // The cases are property names, so a snake_case column name, or a name in another
            // letter case, matches nothing and its value is lost without error.
            switch (columnName)
            {
                case "StructureBoostItemId":
                    StructureBoostItemId = value;
                    break;
                case "BoostRating":
                    BoostRating = value;
                    break;
                case "ItemId":
                    ItemId = value;
                    break;
                case "ItemQuantity":
                    ItemQuantity = value;
                    break;
            }
        }

        public virtual void SetFloat(string columnName, float value)
        {
        }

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
        /// SQLite assigns this key on insert.
        /// </summary>
        [global::SQLite.PrimaryKey]
        [global::SQLite.AutoIncrement]
        [global::SQLite.Column("structure_boost_item_id")]
        public int StructureBoostItemId { get; set; }

        /// <summary>
        /// This is the only indexed column. The row has no StructureId or StructureBoostId field,
        /// so among its fields only BoostRating ties it to a boost step.
        /// </summary>
        [global::SQLite.Column("boost_rating")]
        [global::SQLite.Indexed]
        public int BoostRating { get; set; }

        [global::SQLite.Column("item_id")]
        public int ItemId { get; set; }

        /// <summary>
        /// There is no range check, so a quantity of 0 or below is stored as read.
        /// </summary>
        [global::SQLite.Column("item_quantity")]
        public int ItemQuantity { get; set; }
    }
}
