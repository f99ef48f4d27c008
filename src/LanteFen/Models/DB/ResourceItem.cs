/*
 * Maps a resource_item row: for one structure, an item id and the quantity of that item the player
 * can get. A structure with several items has several rows that share the same StructureId. All
 * four columns are ints filled through SetInt by property name, and the remaining typed setters
 * ignore their arguments.
 */
using System;
using EvdaFen.Data;
using SQLite;

namespace LanteFen.Models.DB
{
    /// <summary>
    /// Stores a set of item id and the quantity the player can get from the structure.  
    /// </summary>
    [Table("resource_item")]
    public class ResourceItem : IDataAccessObject, IDataSetter
    {
        #region Properties
        [Column("resource_item_id"), PrimaryKey, AutoIncrement]
        public int ResourceItemId { get; set; }

        /// <summary>
        /// StructureId and ItemId are indexed separately, so items can be found by structure and
        /// structures can be found by item.
        /// </summary>
        [Indexed, Column("structure_id")]
        public int StructureId { get; set; }

        [Indexed, Column("item_id")]
        public int ItemId { get; set; }

        /// <summary>
        /// Stored without validation, so 0 or a negative quantity is kept as loaded.
        /// </summary>
        [Column("quantity")]
        public int Quantity { get; set; }
        #endregion

        #region Constructor
        public ResourceItem()
        {
        }
        #endregion

        #region Methods
        public virtual void SetInt(string columnName, int value)
        {
            // Each call sets one field: on a fresh object, SetInt("ItemId", 12) leaves StructureId
            // and Quantity at 0 until their own calls arrive, so a loader must call once per
            // column.
            switch (columnName)
            {
                case ("ResourceItemId"):
                    this.ResourceItemId = value;
                    break;
                case ("StructureId"):
                    this.StructureId = value;
                    break;
                case ("ItemId"):
                    this.ItemId = value;
                    break;
                case ("Quantity"):
                    this.Quantity = value; 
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
        #endregion
    }
}
