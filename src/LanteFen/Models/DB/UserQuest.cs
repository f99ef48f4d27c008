/*
 * Maps one row of user_quest, the player's state of one quest, to an object that also implements
 * IUserQuest and ICustomUserQuest. Values arrive by property name through the IDataSetter methods:
 * SetInt fills QuestId, SetFloat the two game times, SetBool the three flags and SetString the
 * State. The remaining setters ignore every call. QuestId is the primary key without
 * AutoIncrement, so the caller chooses it and each quest can have only one row.
 */
namespace LanteFen.Models.DB
{
    using System;

    /// <summary>
    /// The player's state of one quest.
    /// </summary>
    [global::SQLite.Table("user_quest")]
    public class UserQuest : global::EvdaFen.Data.IDataAccessObject, global::SQLite.IDataSetter, global::EvdaFen.Quest.IUserQuest, ICustomUserQuest
    {
        public UserQuest()
        {
        }

        /// <summary>
        /// Only QuestId is an int; any other name, or a different casing, is ignored.
        /// </summary>
        public virtual void SetInt(string columnName, int value)
        {
            switch (columnName)
            {
                case "QuestId":
                    QuestId = value;
                    break;
            }
        }

        /// <summary>
        /// Both game times are floats, so they keep about seven significant digits. They are set
        /// independently, and nothing here checks that the end time follows the start time.
        /// </summary>
        public virtual void SetFloat(string columnName, float value)
        {
            switch (columnName)
            {
                case "QuestStartGameTime":
                    QuestStartGameTime = value;
                    break;
                case "QuestEndGameTime":
                    QuestEndGameTime = value;
                    break;
            }
        }

        public virtual void SetDouble(string columnName, double value)
        {
        }

        /// <summary>
        /// Three flags share this switch; an unmatched name, or one with different casing, leaves
        /// all three unchanged.
        /// </summary>
        public virtual void SetBool(string columnName, bool value)
        {
            switch (columnName)
            {
                case "NewQuest":
                    NewQuest = value;
                    break;
                case "IsProgressed":
                    IsProgressed = value;
                    break;
                case "TimeLimited":
                    TimeLimited = value;
                    break;
            }
        }

        public virtual void SetString(string columnName, string value)
        {
            switch (columnName)
            {
                // Any string is accepted for State here, including one outside the names its
                // comment lists.
                case "State":
                    State = value;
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

        /// <summary>
        /// One row per quest, so the quest id is the key.
        /// </summary>
        [global::SQLite.PrimaryKey]
        [global::SQLite.Column("quest_id")]
        public int QuestId { get; set; }

        /// <summary>
        /// A QuestState name: "started", "finished" or "rewarded".
        /// </summary>
        [global::SQLite.Column("state")]
        public string State { get; set; }

        /// <summary>
        /// A new object starts with all three flags false and both times at 0 until a row or a
        /// caller sets them.
        /// </summary>
        [global::SQLite.Column("new_quest")]
        public bool NewQuest { get; set; }

        [global::SQLite.Column("is_progressed")]
        public bool IsProgressed { get; set; }

        [global::SQLite.Column("time_limited")]
        public bool TimeLimited { get; set; }

        [global::SQLite.Column("quest_start_game_time")]
        public float QuestStartGameTime { get; set; }

        [global::SQLite.Column("quest_end_game_time")]
        public float QuestEndGameTime { get; set; }
    }
}
