/*
 * Maps one row of user_new_structure_record, pairing an autoincremented id with a structure id, to
 * a plain object. Both columns are ints, so SetInt alone has cases and every other setter ignores
 * all calls. Rows are numbered by the database, and the structure id column is indexed for lookup.
 */
namespace LanteFen.Models.DB
{
    using System;

    /// <summary>
    /// A structure newly unlocked for the player and not yet seen in the build panel.
    /// </summary>
    [global::SQLite.Table("user_new_structure_record")]
    public class UserNewStructureRecord : global::EvdaFen.Data.IDataAccessObject, global::SQLite.IDataSetter
    {
        public UserNewStructureRecord()
        {
        }

        /// <summary>
        /// Both cases match exact, case-sensitive property names; any other name leaves the object
        /// as it was.
        /// </summary>
        public virtual void SetInt(string columnName, int value)
        {
            switch (columnName)
            {
                case "UserNewStructureRecordId":
                    UserNewStructureRecordId = value;
                    break;
                case "StructureId":
                    StructureId = value;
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
        /// AutoIncrement on the integer primary key lets the database number new rows, so the
        /// structure id, not this key, identifies what the row is about.
        /// </summary>
        [global::SQLite.PrimaryKey]
        [global::SQLite.AutoIncrement]
        [global::SQLite.Column("user_new_structure_record_id")]
        public int UserNewStructureRecordId { get; set; }

        /// <summary>
        /// Indexed but not unique, so the schema alone allows two rows for the same structure;
        /// avoiding duplicates is up to the code that inserts them.
        /// </summary>
        [global::SQLite.Column("structure_id")]
        [global::SQLite.Indexed]
        public int StructureId { get; set; }
    }
}
