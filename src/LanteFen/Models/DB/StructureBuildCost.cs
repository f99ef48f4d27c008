/*
 * Maps one row of the structure_build_cost table, a coin and gem price keyed by structure and
 * Count, to a plain object. All five columns are ints, so a reader fills it through SetInt, the
 * only setter with cases. Values passed to any other setter are ignored.
 */
namespace LanteFen.Models.DB
{
    using System;

    /// <summary>
    /// The cost of building the Count-th copy of a structure, replacing the rating's cost.
    /// </summary>
    [global::SQLite.Table("structure_build_cost")]
    public class StructureBuildCost : global::EvdaFen.Data.IDataAccessObject, global::SQLite.IDataSetter
    {
        public StructureBuildCost()
        {
        }

        public virtual void SetInt(string columnName, int value)
        {
            // Names are matched case-sensitively against property names, so "require_coin" would
            // not set RequireCoin.
            switch (columnName)
            {
                case "StructureBuildCostId":
                    StructureBuildCostId = value;
                    break;
                case "StructureId":
                    StructureId = value;
                    break;
                case "Count":
                    Count = value;
                    break;
                case "RequireCoin":
                    RequireCoin = value;
                    break;
                case "RequireGem":
                    RequireGem = value;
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
        [global::SQLite.Column("structure_build_cost_id")]
        public int StructureBuildCostId { get; set; }

        /// <summary>
        /// Only structure_id is indexed, not Count. Finding the row for a given copy means
        /// filtering that structure's rows by Count.
        /// </summary>
        [global::SQLite.Column("structure_id")]
        [global::SQLite.Indexed]
        public int StructureId { get; set; }

        /// <summary>
        /// Nothing keeps Count unique per structure, so two rows with the same pair are both
        /// stored.
        /// </summary>
        [global::SQLite.Column("count")]
        public int Count { get; set; }

        /// <summary>
        /// RequireCoin and RequireGem are separate ints with no check between them, so a row may
        /// ask for coins, gems, both or neither.
        /// </summary>
        [global::SQLite.Column("require_coin")]
        public int RequireCoin { get; set; }

        [global::SQLite.Column("require_gem")]
        public int RequireGem { get; set; }
    }
}
