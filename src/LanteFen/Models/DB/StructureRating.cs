/*
 * Maps one row of the structure_rating table to a plain object describing one rating of a
 * structure. It covers prices, timings, income limits, earnings and art paths. A reader fills the
 * sixteen int columns through SetInt and the three path and name columns through SetString. Every
 * stored property has a case in one of those two setters, and the other setters discard their
 * input. The properties are plain auto-properties, so no change notification is raised.
 */
namespace LanteFen.Models.DB
{
    using System;

    /// <summary>
    /// One rating (level) of a structure: its unlock level, build cost and time, income and art.
    /// </summary>
    [global::SQLite.Table("structure_rating")]
    public class StructureRating : global::EvdaFen.Data.IDataAccessObject, global::SQLite.IDataSetter
    {
        /// <summary>
        /// Left empty so a reader can build an instance and fill it column by column.
        /// </summary>
        public StructureRating()
        {
        }

        public virtual void SetInt(string columnName, int value)
        {
            // The cases match property names exactly. Snake_case names from the Column attributes,
            // such as "unlock_level", hit no case, and their values are dropped.
            switch (columnName)
            {
                case "StructureRatingId":
                    StructureRatingId = value;
                    break;
                case "StructureId":
                    StructureId = value;
                    break;
                case "Rating":
                    Rating = value;
                    break;
                case "UnlockLevel":
                    UnlockLevel = value;
                    break;
                case "RequireCoin":
                    RequireCoin = value;
                    break;
                case "RequireGem":
                    RequireGem = value;
                    break;
                case "RequirePeriod":
                    RequirePeriod = value;
                    break;
                case "RushGem":
                    RushGem = value;
                    break;
                case "CollectCoinMax":
                    CollectCoinMax = value;
                    break;
                case "CollectCoinMaxPeriod":
                    CollectCoinMaxPeriod = value;
                    break;
                case "CollectXpMax":
                    CollectXpMax = value;
                    break;
                case "ServePeriod":
                    ServePeriod = value;
                    break;
                case "StructureSpotCount":
                    StructureSpotCount = value;
                    break;
                case "EarnCoin":
                    EarnCoin = value;
                    break;
                case "EarnXp":
                    EarnXp = value;
                    break;
                case "FacilityEventRewardModifier":
                    FacilityEventRewardModifier = value;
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
            // The paths and sprite name are stored as given, including null or empty strings, with
            // no check that the resource exists.
            switch (columnName)
            {
                case "ResourcePath":
                    ResourcePath = value;
                    break;
                case "IconPath":
                    IconPath = value;
                    break;
                case "StructureSpriteName":
                    StructureSpriteName = value;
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
        /// SQLite assigns this key on insert. It is not the rating number, which is held in Rating.
        /// </summary>
        [global::SQLite.PrimaryKey]
        [global::SQLite.AutoIncrement]
        [global::SQLite.Column("structure_rating_id")]
        public int StructureRatingId { get; set; }

        /// <summary>
        /// Lookups by structure go through this index. Rating itself has no index, and nothing
        /// makes a structure's ratings unique.
        /// </summary>
        [global::SQLite.Column("structure_id")]
        [global::SQLite.Indexed]
        public int StructureId { get; set; }

        [global::SQLite.Column("rating")]
        public int Rating { get; set; }

        /// <summary>
        /// Indexed on its own, separate from structure_id, so rows can be found by unlock level
        /// across structures.
        /// </summary>
        [global::SQLite.Column("unlock_level")]
        [global::SQLite.Indexed]
        public int UnlockLevel { get; set; }

        /// <summary>
        /// The coin, gem and rush prices are plain ints with no range or sign checks.
        /// </summary>
        [global::SQLite.Column("require_coin")]
        public int RequireCoin { get; set; }

        [global::SQLite.Column("require_gem")]
        public int RequireGem { get; set; }

        /// <summary>
        /// This and the collect and serve periods below carry no unit in this class, and an unset
        /// column leaves 0.
        /// </summary>
        [global::SQLite.Column("require_period")]
        public int RequirePeriod { get; set; }

        [global::SQLite.Column("rush_gem")]
        public int RushGem { get; set; }

        /// <summary>
        /// CollectCoinMax and CollectXpMax are separate caps. Only the coin cap has its own period
        /// column, CollectCoinMaxPeriod.
        /// </summary>
        [global::SQLite.Column("collect_coin_max")]
        public int CollectCoinMax { get; set; }

        [global::SQLite.Column("collect_coin_max_period")]
        public int CollectCoinMaxPeriod { get; set; }

        [global::SQLite.Column("collect_xp_max")]
        public int CollectXpMax { get; set; }

        [global::SQLite.Column("serve_period")]
        public int ServePeriod { get; set; }

        [global::SQLite.Column("structure_spot_count")]
        public int StructureSpotCount { get; set; }

        /// <summary>
        /// EarnCoin and EarnXp are separate from the collect caps above, and no relation between
        /// them is enforced here.
        /// </summary>
        [global::SQLite.Column("earn_coin")]
        public int EarnCoin { get; set; }

        [global::SQLite.Column("earn_xp")]
        public int EarnXp { get; set; }

        /// <summary>
        /// Percent of the collected income paid as event reward.
        /// </summary>
        [global::SQLite.Column("facility_event_reward_modifier")]
        public int FacilityEventRewardModifier { get; set; }

        [global::SQLite.Column("resource_path")]
        public string ResourcePath { get; set; }

        [global::SQLite.Column("icon_path")]
        public string IconPath { get; set; }

        [global::SQLite.Column("structure_sprite_name")]
        public string StructureSpriteName { get; set; }
    }
}
