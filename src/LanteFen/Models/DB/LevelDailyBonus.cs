/*
 * Maps one row of level_daily_bonus onto an object whose SQLite attributes name the table and
 * columns. A reader fills it through the IDataSetter calls, one per column value; all five stored
 * values are ints, so SetInt is the only setter that writes anything and every other typed setter
 * drops its input.
 */
namespace LanteFen.Models.DB
{
    using System;

    /// <summary>
    /// The daily bonus of one day for players of one level.
    /// </summary>
    [global::SQLite.Table("level_daily_bonus")]
    public class LevelDailyBonus : global::EvdaFen.Data.IDataAccessObject, global::SQLite.IDataSetter
    {
        public LevelDailyBonus()
        {
        }

        public virtual void SetInt(string columnName, int value)
        {
            // Matches property names case-sensitively, not the lowercase column names:
            // SetInt("Coin", 50) sets Coin to 50, while SetInt("coin", 50) or an unknown name
            // changes nothing.
            switch (columnName)
            {
                case "LevelDailyBonusId":
                    LevelDailyBonusId = value;
                    break;
                case "UserLevel":
                    UserLevel = value;
                    break;
                case "DayRef":
                    DayRef = value;
                    break;
                case "Coin":
                    Coin = value;
                    break;
                case "Gem":
                    Gem = value;
                    break;
            }
        }

        /// <summary>
        /// Ignores its input, since no property here is a float; a subclass may override this or
        /// any other setter to keep more columns.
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
        /// The database assigns this key when a row is inserted, counting up from earlier rows.
        /// </summary>
        [global::SQLite.PrimaryKey]
        [global::SQLite.AutoIncrement]
        [global::SQLite.Column("level_daily_bonus_id")]
        public int LevelDailyBonusId { get; set; }

        /// <summary>
        /// Indexed so the rows for one level can be found without scanning the table.
        /// </summary>
        [global::SQLite.Column("user_level")]
        [global::SQLite.Indexed]
        public int UserLevel { get; set; }

        /// <summary>
        /// Day number, from 1.
        /// </summary>
        [global::SQLite.Column("day_ref")]
        public int DayRef { get; set; }

        [global::SQLite.Column("coin")]
        public int Coin { get; set; }

        [global::SQLite.Column("gem")]
        public int Gem { get; set; }
    }
}
