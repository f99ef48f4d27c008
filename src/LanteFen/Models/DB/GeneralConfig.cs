/*
 * Holds one row of the general_config table as a set of tuning numbers: integer gem and cool-down
 * values and float multipliers. The sqlite-net attributes map each property to a snake_case
 * column, with UserId as the auto-incremented primary key. A loader fills the object through the
 * IDataSetter methods, one value at a time, by passing a property name and a typed value. Each
 * setter matches only the names of properties of its own type and ignores every other name. A
 * value sent through the wrong setter, or under its column name, is dropped without error.
 */
using System;
using EvdaFen.Data;
using LanteFen.Models;
using SQLite;

namespace LanteFen.Models.DB
{
    [Table("general_config")]
    public class GeneralConfig : IDataAccessObject, IDataSetter
    {
        /// <summary>
        /// Auto-incremented primary key; SetInt can also overwrite it when given the name "UserId".
        /// </summary>
        [AutoIncrement, Column("user_id"), PrimaryKey]
        public int UserId { get; set; }

        [Column("max_level_bonus_gem")]
        public int MaxLevelBonusGem { get; set; }
        
        [Column("order_board_multiplier")]
        public float OrderBoardMultiplier { get; set; }

        [Column("reward_multiplier")]
        public float RewardMultiplier { get; set; }

        [Column("time_multiplier_min")]
        public float TimeMultiplierMin { get; set; }

        [Column("time_multiplier_max")]
        public float TimeMultiplierMax { get; set; }

        [Column("boat_reward_coin_multiplier")]
        public float BoatRewardCoinMultiplier { get; set; }

        [Column("boat_reward_xp_multiplier")]
        public float BoatRewardXpMultiplier { get; set; }

        [Column("rush_boat_time_to_one_gem_ratio")]
        public int RushBoatTimeToOneGemRatio { get; set; }

        [Column("market_advertisement_sell_cool_down_time")]
        public int MarketAdvertisementSellCoolDownTime { get; set; }
        
        /// <summary>
        /// Matches C# property names such as "MaxLevelBonusGem", not column names like
        /// "max_level_bonus_gem". An unknown name falls through the switch and leaves the object
        /// unchanged. For example, SetInt("MaxLevelBonusGem", 5) sets the property to 5, while
        /// SetInt("max_level_bonus_gem", 5) does nothing.
        /// </summary>
        public virtual void SetInt(string columnName, int value)
        {
            switch (columnName)
            {
                case "UserId":
                    this.UserId = value;
                    break;
                case "MaxLevelBonusGem":
                    this.MaxLevelBonusGem = value;
                    break;
                case "RushBoatTimeToOneGemRatio":
                    this.RushBoatTimeToOneGemRatio = value;
                    break;
                case "MarketAdvertisementSellCoolDownTime":
                    this.MarketAdvertisementSellCoolDownTime = value;
                    break;
            }
        }

        /// <summary>
        /// Covers the six float properties only. Int-typed names such as
        /// "RushBoatTimeToOneGemRatio" are not listed here, so they take effect only through
        /// SetInt; SetFloat("RushBoatTimeToOneGemRatio", 4f) changes nothing.
        /// </summary>
        public virtual void SetFloat(string columnName, float value)
        {
            switch (columnName)
            {
                case "OrderBoardMultiplier":
                    this.OrderBoardMultiplier = value;
                    break;
                case "RewardMultiplier":
                    this.RewardMultiplier = value;
                    break;
                case "TimeMultiplierMin":
                    this.TimeMultiplierMin = value;
                    break;
                case "TimeMultiplierMax":
                    this.TimeMultiplierMax = value;
                    break;
                case "BoatRewardCoinMultiplier":
                    this.BoatRewardCoinMultiplier = value;
                    break;
                case "BoatRewardXpMultiplier":
                    this.BoatRewardXpMultiplier = value;
                    break;
            }
        }

        /// <summary>
        /// This type has no double, bool, string, date, byte, short, unsigned, long, decimal or
        /// byte-array properties, so this setter and every one after it accept the call and discard
        /// the value.
        /// </summary>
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
    }
}
