/*
 * Holds one row of item_craft_material, pairing an item (ItemId) with a material item
 * (MaterialItemId) and a Quantity, mapped through sqlite-net attributes. Only SetInt stores
 * anything, since all four properties are ints; every other typed setter ignores its input.
 */
namespace LanteFen.Models.DB
{
    using System;

    [global::SQLite.Table("item_craft_material")]
    public class ItemCraftMaterial : global::EvdaFen.Data.IDataAccessObject, global::SQLite.IDataSetter
    {
        public ItemCraftMaterial()
        {
        }

        /// <summary>
        /// Keys are property names compared case-sensitively: SetInt("MaterialItemId", 12) sets
        /// MaterialItemId to 12, while "material_item_id" is ignored. Unknown or null names leave
        /// the object unchanged.
        /// </summary>
        public virtual void SetInt(string columnName, int value)
        {
            switch (columnName)
            {
                case "ItemCraftMaterialId":
                    ItemCraftMaterialId = value;
                    break;
                case "ItemId":
                    ItemId = value;
                    break;
                case "MaterialItemId":
                    MaterialItemId = value;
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
        /// A database-generated surrogate key, so nothing here stops several rows from sharing the
        /// same ItemId and MaterialItemId pair.
        /// </summary>
        [global::SQLite.AutoIncrement]
        [global::SQLite.Column("item_craft_material_id")]
        [global::SQLite.PrimaryKey]
        public int ItemCraftMaterialId { get; set; }

        /// <summary>
        /// ItemId and MaterialItemId are both indexed, so lookups by either side of the pair can
        /// use an index.
        /// </summary>
        [global::SQLite.Indexed]
        [global::SQLite.Column("item_id")]
        public int ItemId { get; set; }

        [global::SQLite.Indexed]
        [global::SQLite.Column("material_item_id")]
        public int MaterialItemId { get; set; }

        /// <summary>
        /// Any int is accepted, including zero or a negative number; nothing here checks the range.
        /// </summary>
        [global::SQLite.Column("quantity")]
        public int Quantity { get; set; }
    }
}
