/*
 * Maps a quest_requirement row pairing a quest with one structure id, with no count or rating;
 * several rows list several structures for one quest. Fields are filled by property name through
 * SetInt, and the other typed setters discard what they are given.
 */
using System;
using EvdaFen.Data;
using SQLite;

namespace LanteFen.Models.DB
{
    /// <summary>
	/// Stores structures required for the target quest.
	/// </summary>
    [Table("quest_requirement")]
    public class QuestRequirement : IDataAccessObject, IDataSetter
    {
        #region Properties
        /// <summary>
        /// The attributes are listed in a different order than in the sibling tables, but that
        /// order has no effect on the mapping.
        /// </summary>
        [Column("quest_requirement_id"), PrimaryKey, AutoIncrement]
        public int QuestRequirementId { get; set; }

        /// <summary>
        /// Both id columns are indexed separately, so rows can be looked up by structure or by
        /// quest.
        /// </summary>
        [Column("structure_id"), Indexed]
        public int StructureId { get; set; }

        [Column("quest_id"), Indexed]
        public int QuestId { get; set; }
        #endregion

        #region Constructor
        /// <summary>
        /// sqlite-net requires this public parameterless constructor to create objects when it
        /// reads rows.
        /// </summary>
        public QuestRequirement()
        {
        }
        #endregion

        #region Methods
        public virtual void SetInt(string columnName, int value)
        {
            // Case order does not matter in a string switch; a name that matches no case leaves
            // the object unchanged.
            switch (columnName)
            {
                case ("QuestRequirementId"):
                    this.QuestRequirementId = value;
                    break;
                case ("StructureId"):
                    this.StructureId = value;
                    break;
                case ("QuestId"):
                    this.QuestId = value;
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
