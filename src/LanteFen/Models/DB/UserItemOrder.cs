/*
 * Maps one row of user_item_order, an item a guest asks for together with its reward, to a plain
 * object. Every column is an int, so SetInt alone has cases and each other setter ignores all
 * calls. UserCharacterId is indexed, so orders can be found by character through the index.
 */
namespace LanteFen.Models.DB
{
    using System;

    /// <summary>
    /// An item a guest asks for, with the reward for serving it.
    /// </summary>
    [global::SQLite.Table("user_item_order")]
    public class UserItemOrder : global::EvdaFen.Data.IDataAccessObject, global::SQLite.IDataSetter
    {
        public UserItemOrder()
        {
        }

        /// <summary>
        /// Seven cases cover every property. Matching is exact and case-sensitive, and any other
        /// name changes nothing.
        /// </summary>
        public virtual void SetInt(string columnName, int value)
        {
            switch (columnName)
            {
                case "UserItemOrderId":
                    UserItemOrderId = value;
                    break;
                case "UserCharacterId":
                    UserCharacterId = value;
                    break;
                case "ItemId":
                    ItemId = value;
                    break;
                case "Quantity":
                    Quantity = value;
                    break;
                case "EarnCoin":
                    EarnCoin = value;
                    break;
                case "EarnGem":
                    EarnGem = value;
                    break;
                case "EarnXp":
                    EarnXp = value;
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

        /// <summary>
        /// AutoIncrement on the integer primary key lets the database number new rows.
        /// </summary>
        [global::SQLite.PrimaryKey]
        [global::SQLite.AutoIncrement]
        [global::SQLite.Column("user_item_order_id")]
        public int UserItemOrderId { get; set; }

        /// <summary>
        /// Indexed but not unique, so one character can hold several orders at once.
        /// </summary>
        [global::SQLite.Column("user_character_id")]
        [global::SQLite.Indexed]
        public int UserCharacterId { get; set; }

        [global::SQLite.Column("item_id")]
        public int ItemId { get; set; }

        [global::SQLite.Column("quantity")]
        public int Quantity { get; set; }

        /// <summary>
        /// EarnCoin, EarnGem and EarnXp are separate columns, so one order can reward all three at
        /// once. None has a range check here.
        /// </summary>
        [global::SQLite.Column("earn_coin")]
        public int EarnCoin { get; set; }

        [global::SQLite.Column("earn_gem")]
        public int EarnGem { get; set; }

        [global::SQLite.Column("earn_xp")]
        public int EarnXp { get; set; }
    }
}
