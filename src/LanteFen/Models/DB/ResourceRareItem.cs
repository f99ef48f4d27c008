/*
 * Maps a resource_rare_item row: for one structure, an item id, a quantity and a float chance for
 * that item. Loading is split by type: the ids and the quantity go through SetInt and the chance
 * goes through SetFloat, each matched by property name. The other typed setters store nothing.
 */
using System;
using EvdaFen.Data;
using SQLite;

namespace LanteFen.Models.DB
{
    /// <summary>
    /// Resource rare item.  
    /// This stores items that are farmed with lower chances.  
    /// </summary>
    [Table("resource_rare_item")]
    public class ResourceRareItem : IDataAccessObject, IDataSetter
    {
        #region Properties
        [PrimaryKey, AutoIncrement, Column("resource_rare_item_id")]
        public int ResourceRareItemId { get; set; }

        [Indexed, Column("structure_id")]
        public int StructureId { get; set; }

        [Column("item_id"), Indexed]
        public int ItemId { get; set; }

        [Column("quantity")]
        public int Quantity { get; set; }

        /// <summary>
        /// Stored as a float with no range check, so its scale is set by the data and by the code
        /// that reads it, not by this class.
        /// </summary>
        [Column("chance")]
        public float Chance { get; set; }
        #endregion

        #region Constructor
        public ResourceRareItem()
        {
        }
        #endregion

        #region Methods
        public virtual void SetInt(string columnName, int value)
        {
            // Chance has no case here; a value for it delivered to this method is ignored.
            switch (columnName)
            {
                case ("ResourceRareItemId"):
                    this.ResourceRareItemId = value;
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
            // Only the name "Chance" is matched; any other float column name leaves the object
            // unchanged.
            switch (columnName)
            {
                case ("Chance"):
                    this.Chance = value;
                    break;
            }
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
    } // class ResourceRareItem
}
