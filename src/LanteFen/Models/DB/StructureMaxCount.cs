/*
 * Maps one row of the structure_max_count table, a cap on copies of one structure at one user
 * level, to a plain object. SetInt fills all four int columns by property name, and the other
 * setters discard their input.
 */
namespace LanteFen.Models.DB
{
    using System;

    /// <summary>
    /// How many copies of a structure the player may own at a level.
    /// </summary>
    [global::SQLite.Table("structure_max_count")]
    public class StructureMaxCount : global::EvdaFen.Data.IDataAccessObject, global::SQLite.IDataSetter
    {
        public StructureMaxCount()
        {
        }

        public virtual void SetInt(string columnName, int value)
        {
            // The match on property names is case-sensitive, and an unknown name leaves its
            // property at 0.
            switch (columnName)
            {
                case "StructureMaxCountId":
                    StructureMaxCountId = value;
                    break;
                case "StructureId":
                    StructureId = value;
                    break;
                case "UserLevel":
                    UserLevel = value;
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
        [global::SQLite.Column("structure_max_count_id")]
        public int StructureMaxCountId { get; set; }

        /// <summary>
        /// StructureId and UserLevel each carry their own Indexed attribute. That gives two
        /// single-column indexes rather than one index on the pair.
        /// </summary>
        [global::SQLite.Column("structure_id")]
        [global::SQLite.Indexed]
        public int StructureId { get; set; }

        /// <summary>
        /// Nothing here makes the pair unique or fills in levels that have no row. A level with no
        /// row has no cap defined in this table.
        /// </summary>
        [global::SQLite.Column("user_level")]
        [global::SQLite.Indexed]
        public int UserLevel { get; set; }

        /// <summary>
        /// There is no range check, so 0 or a negative count is stored as read.
        /// </summary>
        [global::SQLite.Column("count")]
        public int Count { get; set; }
    }
}
