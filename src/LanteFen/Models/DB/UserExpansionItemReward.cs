/*
 * Maps a row of user_expansion_item_reward, pairing a level and an XP value with an item id and
 * quantity, plus a Dropped counter kept as an int. SetInt is the only typed setter with cases
 * because every column is an int; the other setters accept and discard their input.
 */
namespace LanteFen.Models.DB
{
    using System;

    /// <summary>
    /// An expansion item the player is due at a level and XP, and whether it has dropped (1) yet.
    /// </summary>
    [global::SQLite.Table("user_expansion_item_reward")]
    public class UserExpansionItemReward : global::EvdaFen.Data.IDataAccessObject, global::SQLite.IDataSetter
    {
        public UserExpansionItemReward()
        {
        }

        /// <summary>
        /// Keys are property names such as "Xp", not column names such as "xp". An unknown key
        /// leaves the row unchanged, and a repeated key overwrites the earlier value.
        /// </summary>
        public virtual void SetInt(string columnName, int value)
        {
            switch (columnName)
            {
                case "UserExpansionItemRewardId":
                    UserExpansionItemRewardId = value;
                    break;
                case "Level":
                    Level = value;
                    break;
                case "Xp":
                    Xp = value;
                    break;
                case "ItemId":
                    ItemId = value;
                    break;
                case "Quantity":
                    Quantity = value;
                    break;
                case "Dropped":
                    Dropped = value;
                    break;
            }
        }

        /// <summary>
        /// No column here is a float, so this setter and every one after it does nothing.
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

        /// <summary>
        /// SQLite fills this autoincrement key on insert, and it is the only identity of a reward
        /// row because no other column here is indexed or unique.
        /// </summary>
        [global::SQLite.PrimaryKey]
        [global::SQLite.AutoIncrement]
        [global::SQLite.Column("user_expansion_item_reward_id")]
        public int UserExpansionItemRewardId { get; set; }

        [global::SQLite.Column("level")]
        public int Level { get; set; }

        [global::SQLite.Column("xp")]
        public int Xp { get; set; }

        [global::SQLite.Column("item_id")]
        public int ItemId { get; set; }

        [global::SQLite.Column("quantity")]
        public int Quantity { get; set; }

        /// <summary>
        /// Stored as an int rather than a bool, so SetInt accepts values other than 0 and 1 and
        /// keeps them unchanged.
        /// </summary>
        [global::SQLite.Column("dropped")]
        public int Dropped { get; set; }
    }
}
