/*
 * Maps one row of item_requirement, linking a StructureId and a Rating to an ItemId and a
 * Quantity, all ints. Only SetInt assigns properties; every other typed setter accepts its value
 * and discards it.
 */
namespace LanteFen.Models.DB
{
    using System;

    [global::SQLite.Table("item_requirement")]
    public class ItemRequirement : global::EvdaFen.Data.IDataAccessObject, global::SQLite.IDataSetter
    {
        public ItemRequirement()
        {
        }

        /// <summary>
        /// Matches on property names, not Column names: SetInt("Rating", 3) sets Rating to 3, while
        /// SetInt("rating", 3) changes nothing because string switch cases are case-sensitive. Null
        /// or unknown names are ignored without an exception.
        /// </summary>
        public virtual void SetInt(string columnName, int value)
        {
            switch (columnName)
            {
                case "ItemRequirementId":
                    ItemRequirementId = value;
                    break;
                case "StructureId":
                    StructureId = value;
                    break;
                case "Rating":
                    Rating = value;
                    break;
                case "ItemId":
                    ItemId = value;
                    break;
                case "Quantity":
                    Quantity = value;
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
        /// SQLite generates this key on insert, so several rows can share the same StructureId,
        /// Rating and ItemId; nothing here makes that combination unique.
        /// </summary>
        [global::SQLite.Column("item_requirement_id")]
        [global::SQLite.AutoIncrement]
        [global::SQLite.PrimaryKey]
        public int ItemRequirementId { get; set; }

        /// <summary>
        /// StructureId and ItemId each carry an index, so rows can be looked up by structure or by
        /// item; Rating has no index.
        /// </summary>
        [global::SQLite.Indexed]
        [global::SQLite.Column("structure_id")]
        public int StructureId { get; set; }

        [global::SQLite.Column("rating")]
        public int Rating { get; set; }

        [global::SQLite.Indexed]
        [global::SQLite.Column("item_id")]
        public int ItemId { get; set; }

        /// <summary>
        /// Stored as given; a zero or negative count is not rejected here.
        /// </summary>
        [global::SQLite.Column("quantity")]
        public int Quantity { get; set; }
    }
}
