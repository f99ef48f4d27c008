/*
 * Maps one row of user_income_record, a running total for one type and one action, to a plain
 * object. The IDataSetter methods copy values by property name: SetInt fills the id and Amount,
 * and SetString fills Type and ActionType. Every other setter ignores all calls, since no property
 * has those types. UpdateLock is kept out of the table and gives each object its own lock object.
 */
namespace LanteFen.Models.DB
{
    using System;

    /// <summary>
    /// A running total of one kind of income ("coin", "gem" or "xp") from one action.
    /// </summary>
    [global::SQLite.Table("user_income_record")]
    public class UserIncomeRecord : global::EvdaFen.Data.IDataAccessObject, global::SQLite.IDataSetter
    {
        public UserIncomeRecord()
        {
        }

        /// <summary>
        /// Matching is by exact, case-sensitive property name; unknown names are ignored without
        /// error.
        /// </summary>
        public virtual void SetInt(string columnName, int value)
        {
            switch (columnName)
            {
                case "UserIncomeRecordId":
                    UserIncomeRecordId = value;
                    break;
                case "Amount":
                    Amount = value;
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
                case "ActionType":
                    ActionType = value;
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
        /// AutoIncrement on the integer primary key lets the database number new rows.
        /// </summary>
        [global::SQLite.PrimaryKey]
        [global::SQLite.AutoIncrement]
        [global::SQLite.Column("user_income_record_id")]
        public int UserIncomeRecordId { get; set; }

        /// <summary>
        /// Neither Type nor ActionType is indexed or unique here, so the table itself does not stop
        /// two rows from holding the same pair; keeping one total per pair is up to the code that
        /// writes them.
        /// </summary>
        [global::SQLite.Column("type")]
        public string Type { get; set; }

        [global::SQLite.Column("action_type")]
        public string ActionType { get; set; }

        [global::SQLite.Column("amount")]
        public int Amount { get; set; }

        /// <summary>
        /// Ignore keeps this out of the table, so it is never read from or written to a row.
        /// </summary>
        [global::SQLite.Ignore]
        public object UpdateLock
        {
            get { return _UpdateLock; }
        }
        /// <summary>
        /// Readonly and created with the object, so every read of UpdateLock returns the same
        /// instance. Two objects loaded for the same row still have separate locks.
        /// </summary>
        private readonly object _UpdateLock = new object();
    }
}
