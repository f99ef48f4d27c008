/*
 * Maps one row of the quest_prerequisite table, linking a quest to one quest it requires, and lets
 * a loader fill that row by property name. Each prerequisite is its own row, so a quest that needs
 * several earlier quests has several rows sharing the same QuestId. SetInt is the only setter that
 * stores anything; every other typed setter ignores its arguments.
 */
using System;
using EvdaFen.Data;
using SQLite;

namespace LanteFen.Models.DB
{
    /// <summary>
	/// Stores the prerequisite quest identifiers needed to unlock a target quest.
	/// </summary>
    [Table("quest_prerequisite")]
    public class QuestPrerequisite : IDataAccessObject, IDataSetter
    {
        #region Properties
        /// <summary>
        /// Surrogate key that SQLite assigns on insert because of AutoIncrement; an object that has
        /// not been saved still holds the int default 0.
        /// </summary>
        [AutoIncrement, Column("quest_prerequisite_id"), PrimaryKey]
        public int QuestPrerequisiteId { get; set; }

        /// <summary>
        /// QuestId and RequiredQuestId each get their own index, so rows can be found quickly from
        /// either quest id.
        /// </summary>
        [Column("quest_id"), Indexed]
        public int QuestId { get; set; }

        [Column("required_quest_id"), Indexed]
        public int RequiredQuestId { get; set; }
        #endregion

        #region Constructor
        /// <summary>
        /// sqlite-net needs a public parameterless constructor to build objects when it reads rows.
        /// </summary>
        public QuestPrerequisite()
        {
        }
        #endregion
        #region Methods
        public virtual void SetInt(string columnName, int value)
        {
            // Cases match C# property names such as "QuestId", not the snake_case column names; an
            // unknown name, or null, falls through and changes nothing.
            switch (columnName)
            {
                case ("QuestPrerequisiteId"):
                    this.QuestPrerequisiteId = value;
                    break;
                case ("QuestId"):
                    this.QuestId = value;
                    break;
                case ("RequiredQuestId"):
                    this.RequiredQuestId = value;
                    break;
            }
        }
        /// <summary>
        /// There is no float column here, so the value is dropped; the same holds for each empty
        /// setter that follows.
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
        #endregion
    } // class QuestPrerequisite
} // namespace LanteFen.Models.DB
