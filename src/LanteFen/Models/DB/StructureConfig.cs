/*
 * Maps the structure_config table's row of timing values to a plain object. All three columns are
 * ints, so it is filled through SetInt, the only setter with cases.
 */
namespace LanteFen.Models.DB
{
    using System;

    /// <summary>
    /// Structure timings shared by every structure; one row.
    /// </summary>
    [global::SQLite.Table("structure_config")]
    public class StructureConfig : global::EvdaFen.Data.IDataAccessObject, global::SQLite.IDataSetter
    {
        public StructureConfig()
        {
        }

        public virtual void SetInt(string columnName, int value)
        {
            // Any name other than the three property names, including the snake_case column names,
            // is skipped silently and leaves that property at 0.
            switch (columnName)
            {
                case "StructureConfigId":
                    StructureConfigId = value;
                    break;
                case "SearchPeriod":
                    SearchPeriod = value;
                    break;
                case "FactorySpotCooldownPeriod":
                    FactorySpotCooldownPeriod = value;
                    break;
            }
        }

        /// <summary>
        /// Empty because no column is a float, so a period sent as a float is dropped.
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
        /// Nothing in the class limits the table to one row.
        /// </summary>
        [global::SQLite.PrimaryKey]
        [global::SQLite.AutoIncrement]
        [global::SQLite.Column("structure_config_id")]
        public int StructureConfigId { get; set; }

        /// <summary>
        /// SearchPeriod and FactorySpotCooldownPeriod are ints with no unit or range check here,
        /// and an unset column stays 0.
        /// </summary>
        [global::SQLite.Column("search_period")]
        public int SearchPeriod { get; set; }

        [global::SQLite.Column("factory_spot_cooldown_period")]
        public int FactorySpotCooldownPeriod { get; set; }
    }
}
