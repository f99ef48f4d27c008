/*
 * Maps a row of user_fetcher_slot: one numbered slot of a fetcher, linked by UserFetcherId, with a
 * state string and a requested item and a reward item, each stored as an id plus a quantity.
 * SetInt fills the seven int columns and SetString fills the state, both by property name; every
 * other setter ignores its input.
 */
namespace LanteFen.Models.DB
{
    using System;

    /// <summary>
    /// One cargo slot of the order boat: the item asked for and the item given back.
    /// </summary>
    [global::SQLite.Table("user_fetcher_slot")]
    public class UserFetcherSlot : global::EvdaFen.Data.IDataAccessObject, global::SQLite.IDataSetter
    {
        public UserFetcherSlot()
        {
        }

        /// <summary>
        /// Request and reward each use two separate cases, so an id can be set without its
        /// quantity. For example, a slot loaded with only RequestItemId keeps RequestItemQuantity
        /// at 0.
        /// </summary>
        public virtual void SetInt(string columnName, int value)
        {
            switch (columnName)
            {
                case "UserFetcherSlotId":
                    UserFetcherSlotId = value;
                    break;
                case "UserFetcherId":
                    UserFetcherId = value;
                    break;
                case "Slot":
                    Slot = value;
                    break;
                case "RequestItemId":
                    RequestItemId = value;
                    break;
                case "RequestItemQuantity":
                    RequestItemQuantity = value;
                    break;
                case "RewardItemId":
                    RewardItemId = value;
                    break;
                case "RewardItemQuantity":
                    RewardItemQuantity = value;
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

        /// <summary>
        /// Only "State" is handled, and a null state is stored as null.
        /// </summary>
        public virtual void SetString(string columnName, string value)
        {
            switch (columnName)
            {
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
        /// Generated by SQLite on insert. This id, not Slot, identifies the row.
        /// </summary>
        [global::SQLite.PrimaryKey]
        [global::SQLite.AutoIncrement]
        [global::SQLite.Column("user_fetcher_slot_id")]
        public int UserFetcherSlotId { get; set; }

        /// <summary>
        /// Indexed to fetch all the slots of one fetcher. Each slot points at a UserFetcher row by
        /// that row's UserFetcherId, but no foreign key is declared.
        /// </summary>
        [global::SQLite.Column("user_fetcher_id")]
        [global::SQLite.Indexed]
        public int UserFetcherId { get; set; }

        /// <summary>
        /// This code does not bound slot numbers or check them for duplicates within a fetcher.
        /// </summary>
        [global::SQLite.Column("slot")]
        public int Slot { get; set; }

        [global::SQLite.Column("state")]
        public string State { get; set; }

        [global::SQLite.Column("request_item_id")]
        public int RequestItemId { get; set; }

        [global::SQLite.Column("request_item_quantity")]
        public int RequestItemQuantity { get; set; }

        /// <summary>
        /// The reward pair is independent of the request pair; nothing ties a reward amount to the
        /// requested quantity.
        /// </summary>
        [global::SQLite.Column("reward_item_id")]
        public int RewardItemId { get; set; }

        [global::SQLite.Column("reward_item_quantity")]
        public int RewardItemQuantity { get; set; }
    }
}
