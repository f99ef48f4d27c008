/*
 * Maps one row of the user_dynamic_quest table to an object that a loader can fill column by
 * column through the typed setters. Each setter switches on a property name and writes the
 * matching auto-property. A name it does not know, or a value sent to the setter for the wrong
 * type, is dropped without error. The template, level, reward item and quantity are ints, the
 * quest type and state are strings, three flags are bools, and the start and end game times are
 * floats.
 */
namespace LanteFen.Models.DB
{
    using System;

    /// <summary>
    /// A quest generated from a dynamic quest template for the player's level.
    /// </summary>
    [global::SQLite.Table("user_dynamic_quest")]
    public class UserDynamicQuest : global::EvdaFen.Data.IDataAccessObject, global::SQLite.IDataSetter, ICustomUserQuest
    {
        public UserDynamicQuest()
        {
        }

        /// <summary>
        /// Matches columnName against the C# property names, not the snake_case names in the Column
        /// attributes, so "UserLevel" sets UserLevel while "user_level" falls through and is
        /// ignored; the string switch is also case-sensitive.
        /// </summary>
        public virtual void SetInt(string columnName, int value)
        {
            switch (columnName)
            {
                case "UserDynamicQuestId":
                    UserDynamicQuestId = value;
                    break;
                case "DynamicQuestTemplateId":
                    DynamicQuestTemplateId = value;
                    break;
                case "UserLevel":
                    UserLevel = value;
                    break;
                case "ItemId":
                    ItemId = value;
                    break;
                case "Quantity":
                    Quantity = value;
                    break;
            }
        }

        /// <summary>
        /// Only the two game-time columns are floats; any other name passed here leaves the object
        /// unchanged.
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

        /// <summary>
        /// No column of this class is a double, so this setter and the other empty ones below
        /// ignore every call; a game time passed as a double instead of a float is lost.
        /// </summary>
        public virtual void SetDouble(string columnName, double value)
        {
        }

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

        /// <summary>
        /// QuestType and State are plain strings, and a null value is assigned as given.
        /// </summary>
        public virtual void SetString(string columnName, string value)
        {
            switch (columnName)
            {
                case "QuestType":
                    QuestType = value;
                    break;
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
        /// With PrimaryKey and AutoIncrement, SQLite assigns this id when the row is inserted, so a
        /// new quest can be inserted while it still holds the default 0.
        /// </summary>
        [global::SQLite.PrimaryKey]
        [global::SQLite.AutoIncrement]
        [global::SQLite.Column("user_dynamic_quest_id")]
        public int UserDynamicQuestId { get; set; }

        [global::SQLite.Column("dynamic_quest_template_id")]
        public int DynamicQuestTemplateId { get; set; }

        [global::SQLite.Column("quest_type")]
        public string QuestType { get; set; }

        [global::SQLite.Column("user_level")]
        public int UserLevel { get; set; }

        [global::SQLite.Column("item_id")]
        public int ItemId { get; set; }

        [global::SQLite.Column("quantity")]
        public int Quantity { get; set; }

        [global::SQLite.Column("state")]
        public string State { get; set; }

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
