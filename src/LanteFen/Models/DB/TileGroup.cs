/*
 * Maps one row of the tile_group table to an object: the unlock level, coin price, availability,
 * quest gating, visibility, and per-unit removal cost and XP of a tile group. Values can be
 * assigned through the properties directly or through the typed Set methods, which pick a property
 * by its name. Only SetInt and SetBool store anything; every other typed setter discards what it
 * is given.
 */
namespace LanteFen.Models.DB
{
    using System;

    /// <summary>
    /// A square group of map tiles the player unlocks as a whole.
    /// </summary>
    [global::SQLite.Table("tile_group")]
    public class TileGroup : global::EvdaFen.Data.IDataAccessObject, global::SQLite.IDataSetter
    {
        /// <summary>
        /// Leaves every property at its default: ints 0 and both flags false, until values are
        /// assigned.
        /// </summary>
        public TileGroup()
        {
        }

        /// <summary>
        /// Matches columnName against the property names, not the snake_case names in the Column
        /// attributes. For example, SetInt("BuyCoin", 200) sets BuyCoin to 200. SetInt("buy_coin",
        /// 200), or any unknown name, falls through the switch and changes nothing, with no error.
        /// </summary>
        public virtual void SetInt(string columnName, int value)
        {
            switch (columnName)
            {
                case "TileGroupId":
                    TileGroupId = value;
                    break;
                case "UnlockLevel":
                    UnlockLevel = value;
                    break;
                case "BuyCoin":
                    BuyCoin = value;
                    break;
                case "AvailableQuestId":
                    AvailableQuestId = value;
                    break;
                case "RemoveCoinPerUnit":
                    RemoveCoinPerUnit = value;
                    break;
                case "RemoveEarnXpPerUnit":
                    RemoveEarnXpPerUnit = value;
                    break;
            }
        }

        /// <summary>
        /// The class has no float column, so the value is dropped, as in each empty typed setter
        /// that follows.
        /// </summary>
        public virtual void SetFloat(string columnName, float value)
        {
        }

        public virtual void SetDouble(string columnName, double value)
        {
        }

        /// <summary>
        /// Only Available and Visible are bool properties, and the match is case-sensitive, so
        /// "visible" is ignored.
        /// </summary>
        public virtual void SetBool(string columnName, bool value)
        {
            switch (columnName)
            {
                case "Available":
                    Available = value;
                    break;
                case "Visible":
                    Visible = value;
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
        /// The key is marked auto-increment, so inserts leave the id to the database rather than to
        /// the value assigned here.
        /// </summary>
        [global::SQLite.PrimaryKey]
        [global::SQLite.AutoIncrement]
        [global::SQLite.Column("tile_group_id")]
        public int TileGroupId { get; set; }

        [global::SQLite.Column("unlock_level")]
        public int UnlockLevel { get; set; }

        [global::SQLite.Column("buy_coin")]
        public int BuyCoin { get; set; }

        [global::SQLite.Column("available")]
        public bool Available { get; set; }

        [global::SQLite.Column("available_quest_id")]
        public int AvailableQuestId { get; set; }

        [global::SQLite.Column("visible")]
        public bool Visible { get; set; }

        [global::SQLite.Column("remove_coin_per_unit")]
        public int RemoveCoinPerUnit { get; set; }

        [global::SQLite.Column("remove_earn_xp_per_unit")]
        public int RemoveEarnXpPerUnit { get; set; }
    }
}
