/*
 * Links a character to an item with a float Chance in the guest_expansion_item table. CharacterId
 * and ItemId are both indexed, so rows can be found from either side, and neither is marked
 * unique. SetInt fills the id and the two links, SetFloat fills Chance, and the remaining setters
 * ignore their input.
 */
using System;
using EvdaFen.Data;
using LanteFen.Models;
using SQLite;

namespace LanteFen.Models.DB
{
    [Table("guest_expansion_item")]
    public class GuestExpansionItem : IDataAccessObject, IDataSetter
    {
        [Column("guest_expansion_item_id"), AutoIncrement, PrimaryKey]
        public int GuestExpansionItemId { get; set; }

        [Indexed, Column("character_id")]
        public int CharacterId { get; set; }

        [Column("item_id"), Indexed]
        public int ItemId { get; set; }

        /// <summary>
        /// A float, so it reaches the object only through SetFloat under the name "Chance".
        /// </summary>
        [Column("chance")]
        public float Chance { get; set; }
        
        /// <summary>
        /// Matches exact property names. With an unknown name, nothing is assigned and no error is
        /// raised.
        /// </summary>
        public virtual void SetInt(string columnName, int value)
        {
            switch (columnName)
            {
                case "GuestExpansionItemId":
                    this.GuestExpansionItemId = value;
                    break;
                case "CharacterId":
                    this.CharacterId = value;
                    break;
                case "ItemId":
                    this.ItemId = value;
                    break;
            }
        }

        public virtual void SetFloat(string columnName, float value)
        {
            switch (columnName)
            {
                case "Chance":
                    this.Chance = value;
                    break;
            }
        }

        /// <summary>
        /// No properties of this or the following value types exist on this class, so these setters
        /// do nothing.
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
    }
}
