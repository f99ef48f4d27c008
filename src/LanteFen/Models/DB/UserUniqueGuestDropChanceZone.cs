/*
 * Maps user_unique_guest_drop_chance_zone, which records for each unique guest character its
 * current drop chance zone as text, along with a drop count. Values reach it through IDataSetter
 * by C# property name. The id, CharacterId and Count come via SetInt and ZoneType via SetString,
 * and every other setter discards its value.
 */
namespace LanteFen.Models.DB
{
    using System;

    /// <summary>
    /// The drop chance zone one unique guest is in and how many drops it has been there.
    /// </summary>
    [global::SQLite.Table("user_unique_guest_drop_chance_zone")]
    public class UserUniqueGuestDropChanceZone : global::EvdaFen.Data.IDataAccessObject, global::SQLite.IDataSetter
    {
        public UserUniqueGuestDropChanceZone()
        {
        }

        /// <summary>
        /// A name outside the three cases, including the snake_case column names, leaves the object
        /// unchanged.
        /// </summary>
        public virtual void SetInt(string columnName, int value)
        {
            switch (columnName)
            {
                case "UserUniqueGuestDropChanceZoneId":
                    UserUniqueGuestDropChanceZoneId = value;
                    break;
                case "CharacterId":
                    CharacterId = value;
                    break;
                case "Count":
                    Count = value;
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
        /// ZoneType is kept as the raw string, and values other than the four listed ones are not
        /// rejected here.
        /// </summary>
        public virtual void SetString(string columnName, string value)
        {
            switch (columnName)
            {
                case "ZoneType":
                    ZoneType = value;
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
        /// With AutoIncrement, SQLite assigns this id on insert.
        /// </summary>
        [global::SQLite.PrimaryKey]
        [global::SQLite.AutoIncrement]
        [global::SQLite.Column("user_unique_guest_drop_chance_zone_id")]
        public int UserUniqueGuestDropChanceZoneId { get; set; }

        /// <summary>
        /// Indexed for lookup by character. It is not unique, so the mapping allows more than one
        /// row per character.
        /// </summary>
        [global::SQLite.Column("character_id")]
        [global::SQLite.Indexed]
        public int CharacterId { get; set; }

        /// <summary>
        /// "start", "no", "low" or "high".
        /// </summary>
        [global::SQLite.Column("zone_type")]
        public string ZoneType { get; set; }

        /// <summary>
        /// A plain int with no bound, and this class never resets or increments it.
        /// </summary>
        [global::SQLite.Column("count")]
        public int Count { get; set; }
    }
}
