/*
 * Holds a count for each record type as a row of user_storage_record, with a lock object for each
 * instance. SetInt routes the key and Count by property name, SetString routes Type, and the rest
 * of the typed setters do nothing. UpdateLock is marked Ignore, so sqlite-net neither writes it to
 * the table nor reads it back.
 */
namespace LanteFen.Models.DB
{
    using System;

    /// <summary>
    /// A count the storage keeps per record type.
    /// </summary>
    [global::SQLite.Table("user_storage_record")]
    public class UserStorageRecord : global::EvdaFen.Data.IDataAccessObject, global::SQLite.IDataSetter
    {
        /// <summary>
        /// Parameterless so generic code constrained to new() can create the object and fill it
        /// afterwards.
        /// </summary>
        public UserStorageRecord()
        {
        }

        public virtual void SetInt(string columnName, int value)
        {
            // Count is replaced rather than added to. SetInt("Count", 5) leaves Count at 5.
            switch (columnName)
            {
                case "UserStorageRecordId":
                    UserStorageRecordId = value;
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

        public virtual void SetString(string columnName, string value)
        {
            switch (columnName)
            {
                case "Type":
                    Type = value;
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

        [global::SQLite.PrimaryKey]
        [global::SQLite.AutoIncrement]
        [global::SQLite.Column("user_storage_record_id")]
        public int UserStorageRecordId { get; set; }

        /// <summary>
        /// Type has no Indexed or Unique attribute, so the table itself allows several rows with
        /// the same type.
        /// </summary>
        [global::SQLite.Column("type")]
        public string Type { get; set; }

        [global::SQLite.Column("count")]
        public int Count { get; set; }

        /// <summary>
        /// Each instance creates its own lock object, which is readonly and never null. Two
        /// instances loaded for the same row therefore hold different locks, and locking one does
        /// not exclude code that holds the other.
        /// </summary>
        [global::SQLite.Ignore]
        public object UpdateLock
        {
            get { return _UpdateLock; }
        }
        private readonly object _UpdateLock = new object();
    }
}
