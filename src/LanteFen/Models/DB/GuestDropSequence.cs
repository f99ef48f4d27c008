/*
 * Represents one entry of guest_drop_sequence: an auto-incremented id plus an indexed ItemId, both
 * ints. Only SetInt assigns anything, matching "GuestDropSequenceId" or "ItemId". Every other
 * typed setter accepts its value and drops it.
 */
using System;
using EvdaFen.Data;
using LanteFen.Models;
using SQLite;

namespace LanteFen.Models.DB
{
    [Table("guest_drop_sequence")]
    public class GuestDropSequence : IDataAccessObject, IDataSetter
    {
        [AutoIncrement, Column("guest_drop_sequence_id"), PrimaryKey]
        public int GuestDropSequenceId { get; set; }

        /// <summary>
        /// Indexed but not unique, so the same item id can appear in several entries.
        /// </summary>
        [Indexed, Column("item_id")]
        public int ItemId { get; set; }
        
        /// <summary>
        /// Unknown names fall through. SetInt("ItemId", 7) sets ItemId to 7, while
        /// SetInt("item_id", 7) leaves it unchanged.
        /// </summary>
        public virtual void SetInt(string columnName, int value)
        {
            switch (columnName)
            {
                case "GuestDropSequenceId":
                    this.GuestDropSequenceId = value;
                    break;
                case "ItemId":
                    this.ItemId = value;
                    break;
            }
        }

        /// <summary>
        /// This class has no float or other non-int properties, so this setter and the rest below
        /// are no-ops.
        /// </summary>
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
    }
}
