/*
 * Maps one row of the user_iap_record table to an object, with the attributes naming the table,
 * the key and each column. Each IDataSetter method takes a name and a value and copies the value
 * into the property of that name. Only SetInt, SetFloat, SetString and SetDateTime have cases,
 * covering the int id and Amount, the float cost, the string Type and the DateTime time. The other
 * setters ignore every call, since no property has those types.
 */
namespace LanteFen.Models.DB
{
    using System;

    /// <summary>
    /// One completed in-app purchase.
    /// </summary>
    [global::SQLite.Table("user_iap_record")]
    public class UserIapRecord : global::EvdaFen.Data.IDataAccessObject, global::SQLite.IDataSetter
    {
        public UserIapRecord()
        {
        }

        /// <summary>
        /// Names are matched exactly and case-sensitively against the property names. Any other
        /// name, including one that differs only in casing, leaves the object unchanged and raises
        /// no error.
        /// </summary>
        public virtual void SetInt(string columnName, int value)
        {
            switch (columnName)
            {
                case "UserIapRecordId":
                    UserIapRecordId = value;
                    break;
                case "Amount":
                    Amount = value;
                    break;
            }
        }

        public virtual void SetFloat(string columnName, float value)
        {
            switch (columnName)
            {
                case "PurchaseCost":
                    PurchaseCost = value;
                    break;
            }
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
            switch (columnName)
            {
                case "PurchaseTime":
                    PurchaseTime = value;
                    break;
            }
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
        /// AutoIncrement on the integer primary key lets the database number new rows, so an object
        /// built for insert need not choose this value itself.
        /// </summary>
        [global::SQLite.PrimaryKey]
        [global::SQLite.AutoIncrement]
        [global::SQLite.Column("user_iap_record_id")]
        public int UserIapRecordId { get; set; }

        /// <summary>
        /// "coin" or "gem".
        /// </summary>
        [global::SQLite.Column("type")]
        public string Type { get; set; }

        [global::SQLite.Column("amount")]
        public int Amount { get; set; }

        /// <summary>
        /// Stored as a float, so a cost keeps about seven significant digits.
        /// </summary>
        [global::SQLite.Column("purchase_cost")]
        public float PurchaseCost { get; set; }

        /// <summary>
        /// No default is set here, so a new object holds DateTime.MinValue until a row or caller
        /// assigns a time.
        /// </summary>
        [global::SQLite.Column("purchase_time")]
        public DateTime PurchaseTime { get; set; }
    }
}
