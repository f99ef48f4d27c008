/*
 * Holds one row of the user_unlocked_unique_guest_record table: a character id and four flags. The
 * SQLite attributes map each property to a column. The IDataSetter methods let the data layer fill
 * a record column by column, with one typed setter per value type. Only the int and bool setters
 * store anything, because the record has no columns of other types.
 */
namespace LanteFen.Models.DB
{
    using System;

    /// <summary>
    /// A unique guest the player has unlocked.
    /// </summary>
    [global::SQLite.Table("user_unlocked_unique_guest_record")]
    public class UserUnlockedUniqueGuestRecord : global::EvdaFen.Data.IDataAccessObject, global::SQLite.IDataSetter
    {
        /// <summary>
        /// Parameterless, so a record can be created empty and then filled through the setters or
        /// the properties.
        /// </summary>
        public UserUnlockedUniqueGuestRecord()
        {
        }

        /// <summary>
        /// The key is the property name, not the snake_case name in the Column attribute; any other
        /// name is ignored.
        /// </summary>
        public virtual void SetInt(string columnName, int value)
        {
            switch (columnName)
            {
                case "UserUnlockedUniqueGuestRecordId":
                    UserUnlockedUniqueGuestRecordId = value;
                    break;
                case "CharacterId":
                    CharacterId = value;
                    break;
            }
        }

        /// <summary>
        /// The record has no float column, so this setter and the other empty setters ignore every
        /// call.
        /// </summary>
        public virtual void SetFloat(string columnName, float value)
        {
        }

        public virtual void SetDouble(string columnName, double value)
        {
        }

        /// <summary>
        /// Each of the four flags is set by its property name; an unknown name leaves the record
        /// unchanged.
        /// </summary>
        public virtual void SetBool(string columnName, bool value)
        {
            switch (columnName)
            {
                case "GuestBookRevealed":
                    GuestBookRevealed = value;
                    break;
                case "DesireHouseServed":
                    DesireHouseServed = value;
                    break;
                case "DesireFacilityServed":
                    DesireFacilityServed = value;
                    break;
                case "DesireItemServed":
                    DesireItemServed = value;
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
        /// Auto-incremented by SQLite, so a new record gets its id from the database on insert.
        /// </summary>
        [global::SQLite.PrimaryKey]
        [global::SQLite.AutoIncrement]
        [global::SQLite.Column("user_unlocked_unique_guest_record_id")]
        public int UserUnlockedUniqueGuestRecordId { get; set; }

        /// <summary>
        /// Indexed so rows can be looked up by character; no attribute here makes the id unique per
        /// character.
        /// </summary>
        [global::SQLite.Column("character_id")]
        [global::SQLite.Indexed]
        public int CharacterId { get; set; }

        [global::SQLite.Column("guest_book_revealed")]
        public bool GuestBookRevealed { get; set; }

        [global::SQLite.Column("desire_house_served")]
        public bool DesireHouseServed { get; set; }

        [global::SQLite.Column("desire_facility_served")]
        public bool DesireFacilityServed { get; set; }

        [global::SQLite.Column("desire_item_served")]
        public bool DesireItemServed { get; set; }
    }
}
