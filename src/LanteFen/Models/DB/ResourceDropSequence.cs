/*
 * Maps a resource_drop_sequence row holding one item id; by its summary, the rows together form
 * the sequence of item ids used for resource drops. No column stores a position, so any order
 * among the rows must come from the key or from the query that reads them. Values are loaded by
 * property name through SetInt, and the other setters are empty.
 */
using System;
using EvdaFen.Data;
using SQLite;

namespace LanteFen.Models.DB
{
	/// <summary>
    /// Stores one entry of the sequence of item ids used for resource drops.
	/// </summary>
    [Table("resource_drop_sequence")]
    public class ResourceDropSequence : IDataAccessObject, IDataSetter
    {
        #region Properties
        /// <summary>
        /// SQLite assigns increasing values to an AutoIncrement key, so this key follows insertion
        /// order.
        /// </summary>
        [PrimaryKey, AutoIncrement, Column("resource_drop_sequence_id")]
        public int ResourceDropSequenceId { get; set; }

        /// <summary>
        /// Indexed but not unique, so the same item id may appear more than once in the sequence.
        /// </summary>
        [Indexed, Column("item_id")]
        public int ItemId { get; set; }
        #endregion

        #region Constructors
        public ResourceDropSequence()
        {
        }
        #endregion

        #region Methods
        public virtual void SetInt(string columnName, int value)
        {
            // Only the two property names are matched; anything else is ignored.
            switch (columnName)
            {
                case ("ResourceDropSequenceId"):
                    this.ResourceDropSequenceId = value;
                    break;
                case ("ItemId"):
                    this.ItemId = value;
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
