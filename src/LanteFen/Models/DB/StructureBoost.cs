/*
 * Maps one row of the structure_boost table, a boost tied to a structure, to a plain object filled
 * through the IDataSetter methods. SetInt, SetFloat and SetString share its six columns between
 * them by type. Every other setter ignores its input.
 */
namespace LanteFen.Models.DB
{
    using System;

    /// <summary>
    /// A boost a structure offers: its type, the step it multiplies by and how many steps it has.
    /// </summary>
    [global::SQLite.Table("structure_boost")]
    public class StructureBoost : global::EvdaFen.Data.IDataAccessObject, global::SQLite.IDataSetter
    {
        public StructureBoost()
        {
        }

        public virtual void SetInt(string columnName, int value)
        {
            // Matching is on property names and is case-sensitive, so "boost_count" would be
            // skipped.
            switch (columnName)
            {
                case "StructureBoostId":
                    StructureBoostId = value;
                    break;
                case "StructureId":
                    StructureId = value;
                    break;
                case "StartBoostRating":
                    StartBoostRating = value;
                    break;
                case "BoostCount":
                    BoostCount = value;
                    break;
            }
        }

        public virtual void SetFloat(string columnName, float value)
        {
            // BoostMultiplier is set only here. A reader that sends it through SetDouble, for
            // example 1.5 as a double, has it dropped because SetDouble is empty.
            switch (columnName)
            {
                case "BoostMultiplier":
                    BoostMultiplier = value;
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
            // StructureBoostType is free text. Nothing here limits it to known values, and a null
            // is stored as is.
            switch (columnName)
            {
                case "StructureBoostType":
                    StructureBoostType = value;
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
        [global::SQLite.Column("structure_boost_id")]
        public int StructureBoostId { get; set; }

        /// <summary>
        /// Indexed without uniqueness, so one structure can have several boost rows.
        /// </summary>
        [global::SQLite.Column("structure_id")]
        [global::SQLite.Indexed]
        public int StructureId { get; set; }

        [global::SQLite.Column("structure_boost_type")]
        public string StructureBoostType { get; set; }

        /// <summary>
        /// StartBoostRating and BoostCount are plain ints with no range checks, so zero or negative
        /// values are kept as read.
        /// </summary>
        [global::SQLite.Column("start_boost_rating")]
        public int StartBoostRating { get; set; }

        [global::SQLite.Column("boost_count")]
        public int BoostCount { get; set; }

        /// <summary>
        /// Stored as a float, so a value such as 0.1 is held only approximately.
        /// </summary>
        [global::SQLite.Column("boost_multiplier")]
        public float BoostMultiplier { get; set; }
    }
}
