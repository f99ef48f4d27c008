/*
 * Maps a row of the obstacle_drop_chance_zone table. Every data column is an int, so SetInt is the
 * only setter that assigns anything, and each other typed setter has an empty body. Values arrive
 * by property name, and a name outside the six cases is ignored.
 */
namespace LanteFen.Models.DB
{
	using global::EvdaFen.Data;
	using global::SQLite;
	using System;

	[Table("obstacle_drop_chance_zone")]
	public class ObstacleDropChanceZone : IDataAccessObject, IDataSetter
	{
        [Column("obstacle_drop_chance_zone_id"), AutoIncrement, PrimaryKey]
        public int ObstacleDropChanceZoneId { get; set; }

        /// <summary>
        /// Unlike StructureId in market_slot and obstacle_expansion_item, this column carries no
        /// Indexed attribute, so queries that filter on it alone have no index of their own to use.
        /// </summary>
        [Column("structure_id")]
        public int StructureId { get; set; }

        /// <summary>
        /// Tier and the three zone values are plain ints with no range checks, so negative or
        /// out-of-order zone values are stored as given.
        /// </summary>
        [Column("tier")]
        public int Tier { get; set; }

        [Column("start_chance_zone")]
        public int StartChanceZone { get; set; }

        [Column("high_chance_zone")]
        public int HighChanceZone { get; set; }

        [Column("no_chance_zone")]
        public int NoChanceZone { get; set; }

        public virtual void SetInt(string columnName, int value)
		{
            // Each case copies the value unchanged; casting an int to int does nothing, so this
            // method does no rounding and has no overflow handling.
            switch(columnName)
            {
                case "ObstacleDropChanceZoneId":
                    this.ObstacleDropChanceZoneId = (int)value;
                    break;
                case "StructureId":
                    this.StructureId = (int)value;
                    break;
                case "Tier":
                    this.Tier = (int)value;
                    break;
                case "StartChanceZone":
                    this.StartChanceZone = (int)value;
                    break;
                case "HighChanceZone":
                    this.HighChanceZone = (int)value;
                    break;
                case "NoChanceZone":
                    this.NoChanceZone = (int)value;
                    break;
            }
		}
        public virtual void SetFloat(string columnName, float value) { }
        public virtual void SetDouble(string columnName, double value) { }
        public virtual void SetBool(string columnName, bool value) { }
        public virtual void SetString(string columnName, string value) { }
        public virtual void SetDateTime(string columnName, DateTime value) { }
        public virtual void SetByte(string columnName, byte value) { }
        public virtual void SetSByte(string columnName, sbyte value) { }
        public virtual void SetInt16(string columnName, short value) { }
        public virtual void SetUInt16(string columnName, ushort value) { }
        public virtual void SetUInt32(string columnName, uint value) { }
        public virtual void SetLong(string columnName, long value) { }
        public virtual void SetDecimal(string columnName, decimal value) { }
        public virtual void SetByteArray(string columnName, byte[] value) { }
    }
}
