/*
 * Maps a quest_read_requirement row: a quest id plus free text for a task, filled by name through
 * the setter methods. Integer fields arrive through SetInt and the text through SetString, while
 * the remaining typed setters drop their input. One quest may own several rows, each with its own
 * TaskText.
 */
using System;
using EvdaFen.Data;
using SQLite;

namespace LanteFen.Models.DB
{
    /// <summary>
	/// Stores quest read requirements.  
	/// </summary>
    [Table("quest_read_requirement")]
    public class QuestReadRequirement : IDataAccessObject, IDataSetter
    {
        #region Properties
        [AutoIncrement, Column("quest_read_requirement_id"), PrimaryKey]
        public int QuestReadRequirementId { get; set; }

        [Column("quest_id"), Indexed]
        public int QuestId { get; set; }

        /// <summary>
        /// Not indexed, unlike QuestId; an object not yet filled holds null here, because a string
        /// property defaults to null.
        /// </summary>
        [Column("task_text")]
        public string TaskText { get; set; }
        #endregion

        #region Constructor
        public QuestReadRequirement()
        {
        }
        #endregion

        #region Methods
        public virtual void SetInt(string columnName, int value)
        {
            // Only the two int properties are matched here; a "TaskText" name sent to this method
            // is ignored, so a loader must send each column to the setter for its own type.
            switch (columnName)
            {
                case ("QuestReadRequirementId"):
                    this.QuestReadRequirementId = value;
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
            // The value is stored exactly as given, including null or an empty string.
            switch (columnName)
            {
                case ("TaskText"):
                    this.TaskText = value;
                    break;
            }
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
