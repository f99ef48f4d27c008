/*
 * Maps one row of user_structure_session, which records for a structure the session config it runs
 * and when that session last started. Its IDataSetter methods receive column values by C# property
 * name. Every column is an int, so SetInt is the only setter with cases, and the other typed
 * setters ignore their input.
 */
namespace LanteFen.Models.DB
{
    using System;

    /// <summary>
    /// The session of a structure that runs one (the order boat), and when it last started.
    /// </summary>
    [global::SQLite.Table("user_structure_session")]
    public class UserStructureSession : global::EvdaFen.Data.IDataAccessObject, global::SQLite.IDataSetter
    {
        public UserStructureSession()
        {
        }

        /// <summary>
        /// Matches on property names such as "LastStartTime", not on column names such as
        /// "last_start_time". An unknown name is skipped silently.
        /// </summary>
        public virtual void SetInt(string columnName, int value)
        {
            switch (columnName)
            {
                case "UserStructureSessionId":
                    UserStructureSessionId = value;
                    break;
                case "StructureId":
                    StructureId = value;
                    break;
                case "SessionConfigId":
                    SessionConfigId = value;
                    break;
                case "LastStartTime":
                    LastStartTime = value;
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
        }

        /// <summary>
        /// LastStartTime is an int, not a DateTime, so a DateTime passed here is dropped, and the
        /// time has to arrive through SetInt.
        /// </summary>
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
        [global::SQLite.Column("user_structure_session_id")]
        public int UserStructureSessionId { get; set; }

        /// <summary>
        /// Indexed for lookup by structure. The mapping does not stop several session rows from
        /// sharing one StructureId.
        /// </summary>
        [global::SQLite.Column("structure_id")]
        [global::SQLite.Indexed]
        public int StructureId { get; set; }

        [global::SQLite.Column("session_config_id")]
        public int SessionConfigId { get; set; }

        /// <summary>
        /// Holds the time as a plain int, and this class does no conversion on it.
        /// </summary>
        [global::SQLite.Column("last_start_time")]
        public int LastStartTime { get; set; }
    }
}
