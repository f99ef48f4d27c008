/*
 * Maps a row of user_key_value, a string key paired with a string value, to an object. Both
 * columns are strings, so SetString holds the only cases, copying Key and Value by exact property
 * name. Every other setter ignores all calls.
 */
namespace LanteFen.Models.DB
{
    using System;

    /// <summary>
    /// A named value of the user database, such as the version that last opened it.
    /// </summary>
    [global::SQLite.Table("user_key_value")]
    public class UserKeyValue : global::EvdaFen.Data.IDataAccessObject, global::SQLite.IDataSetter
    {
        public UserKeyValue()
        {
        }

        public virtual void SetInt(string columnName, int value)
        {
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
        /// Unknown names, and names that differ only in case, are ignored.
        /// </summary>
        public virtual void SetString(string columnName, string value)
        {
            switch (columnName)
            {
                case "Key":
                    Key = value;
                    break;
                case "Value":
                    Value = value;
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
        /// The key is the primary key without AutoIncrement, so the caller must supply it, and two
        /// rows can't share a key.
        /// </summary>
        [global::SQLite.PrimaryKey]
        [global::SQLite.Column("key")]
        public string Key { get; set; }

        /// <summary>
        /// Value is text whatever it holds, so a number or version kept here is stored as a string
        /// and has to be parsed back by whoever reads it.
        /// </summary>
        [global::SQLite.Column("value")]
        public string Value { get; set; }
    }
}
