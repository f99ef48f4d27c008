/*
 * Counts the structures one player has removed towards a single quest remove requirement, in
 * user_quest_remove_requirement. SetInt routes the key, the requirement id and Quantity by
 * property name, and SetBool routes Complete. The remaining typed setters ignore their input.
 * Quantity and Complete are independent columns, so reaching a target Quantity does not by itself
 * change Complete here.
 */
namespace LanteFen.Models.DB
{
    using System;

    /// <summary>
    /// How many structures the player has removed towards one remove requirement of a quest.
    /// </summary>
    [global::SQLite.Table("user_quest_remove_requirement")]
    public class UserQuestRemoveRequirement : global::EvdaFen.Data.IDataAccessObject, global::SQLite.IDataSetter
    {
        /// <summary>
        /// Parameterless so generic code constrained to new() can create an instance before
        /// assigning columns.
        /// </summary>
        public UserQuestRemoveRequirement()
        {
        }

        public virtual void SetInt(string columnName, int value)
        {
            // Values replace rather than add. Calling SetInt("Quantity", 2) and then
            // SetInt("Quantity", 3) leaves Quantity at 3.
            switch (columnName)
            {
                case "UserQuestRemoveRequirementId":
                    UserQuestRemoveRequirementId = value;
                    break;
                case "QuestRemoveRequirementId":
                    QuestRemoveRequirementId = value;
                    break;
                case "Quantity":
                    Quantity = value;
                    break;
            }
        }

        /// <summary>
        /// No column here is a float, so this setter and those below store nothing.
        /// </summary>
        public virtual void SetFloat(string columnName, float value)
        {
        }

        public virtual void SetDouble(string columnName, double value)
        {
        }

        public virtual void SetBool(string columnName, bool value)
        {
            switch (columnName)
            {
                case "Complete":
                    Complete = value;
                    break;
            }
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

        /// <summary>
        /// SQLite assigns the key on insert; a new instance holds 0 until then.
        /// </summary>
        [global::SQLite.PrimaryKey]
        [global::SQLite.AutoIncrement]
        [global::SQLite.Column("user_quest_remove_requirement_id")]
        public int UserQuestRemoveRequirementId { get; set; }

        /// <summary>
        /// Indexed, so sqlite-net creates an index on this column with the table.
        /// </summary>
        [global::SQLite.Column("quest_remove_requirement_id")]
        [global::SQLite.Indexed]
        public int QuestRemoveRequirementId { get; set; }

        [global::SQLite.Column("quantity")]
        public int Quantity { get; set; }

        [global::SQLite.Column("complete")]
        public bool Complete { get; set; }
    }
}
