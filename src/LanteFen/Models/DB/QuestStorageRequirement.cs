/*
 * Maps a quest_storage_requirement row that holds, for one quest, a storage count, which by its
 * summary is the number of storage buildings needed. All three fields are ints written through
 * SetInt by property name. Every other setter does nothing, so a count delivered as another
 * numeric type would be lost.
 */
using System;
using EvdaFen.Data;
using SQLite;

namespace LanteFen.Models.DB
{
    /// <summary>
	/// Stores the information how many storage buildings are needed for the target quest.
	/// </summary>
    [Table("quest_storage_requirement")]
    public class QuestStorageRequirement : IDataAccessObject, IDataSetter
    {
        #region Properties
        [PrimaryKey, AutoIncrement, Column("quest_storage_requirement_id")]
        public int QuestStorageRequirementId { get; set; }

        [Column("quest_id"), Indexed]
        public int QuestId { get; set; }

        /// <summary>
        /// A plain count that is neither indexed nor range-checked, so a row loaded with 0 or a
        /// negative number keeps that value.
        /// </summary>
        [Column("storage_count")]
        public int StorageCount { get; set; }
        #endregion

        #region Constructor
        public QuestStorageRequirement()
        {
        }
        #endregion

        #region Methods
        public virtual void SetInt(string columnName, int value)
        {
            // Each case is a plain assignment, so if a loader calls this twice with the same name,
            // the later value wins.
            switch (columnName)
            {
                case ("QuestStorageRequirementId"):
                    this.QuestStorageRequirementId = value;
                    break;
                case ("QuestId"):
                    this.QuestId = value;
                    break;
                case ("StorageCount"):
                    this.StorageCount = value;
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
