/*
 * Maps one row of tile_group_item_requirement: a required Quantity of one ItemId, linked to a tile
 * group by TileGroupId. Several rows can share a TileGroupId, one per item, and that column is
 * indexed so rows can be looked up by group. SetInt is the only typed setter that stores a value;
 * the rest discard theirs.
 */
namespace LanteFen.Models.DB
{
    using System;

    /// <summary>
    /// An item needed to unlock a tile group.
    /// </summary>
    [global::SQLite.Table("tile_group_item_requirement")]
    public class TileGroupItemRequirement : global::EvdaFen.Data.IDataAccessObject, global::SQLite.IDataSetter
    {
        /// <summary>
        /// Leaves all four ints at 0 until values are assigned.
        /// </summary>
        public TileGroupItemRequirement()
        {
        }

        /// <summary>
        /// Assigns by property name. "TileGroupId" sets the link to the owning group, while the
        /// column spelling "tile_group_id" matches no case and is ignored.
        /// </summary>
        public virtual void SetInt(string columnName, int value)
        {
            switch (columnName)
            {
                case "TileGroupItemRequirementId":
                    TileGroupItemRequirementId = value;
                    break;
                case "TileGroupId":
                    TileGroupId = value;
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

        [global::SQLite.PrimaryKey]
        [global::SQLite.AutoIncrement]
        [global::SQLite.Column("tile_group_item_requirement_id")]
        public int TileGroupItemRequirementId { get; set; }

        /// <summary>
        /// This column is not unique: every requirement row of one group carries the same value. It
        /// is indexed so that queries filtering on it need not scan the whole table.
        /// </summary>
        [global::SQLite.Column("tile_group_id")]
        [global::SQLite.Indexed]
        public int TileGroupId { get; set; }

        [global::SQLite.Column("item_id")]
        public int ItemId { get; set; }

        /// <summary>
        /// Count of ItemId needed; nothing here bounds it, so zero or negative values are stored as
        /// given.
        /// </summary>
        [global::SQLite.Column("quantity")]
        public int Quantity { get; set; }
    }
}
