/*
 * Maps a resource_drop_chance_zone row that gives one structure three int thresholds: a start, a
 * high and a no chance zone. The class only holds these numbers and nothing here orders or
 * validates them, so how they are compared is left to the code that reads them. Values arrive
 * through SetInt by property name, and every other setter drops its input.
 */
using System;
using EvdaFen.Data;
using SQLite;

namespace LanteFen.Models.DB
{
    /// <summary>
    /// Stores the structure Id and its item drop chance information.  
    /// </summary>
    [Table("resource_drop_chance_zone")]
    public class ResourceDropChanceZone : IDataAccessObject, IDataSetter
    {
        #region Properties
        [Column("resource_drop_chance_zone_id"), PrimaryKey, AutoIncrement]
        public int ResourceDropChanceZoneId { get; set; }

        /// <summary>
        /// Indexed so the zones for a structure can be looked up by StructureId; nothing here makes
        /// that id unique, so one structure can have several zone rows.
        /// </summary>
        [Indexed, Column("structure_id")]
        public int StructureId { get; set; }

        /// <summary>
        /// The three zone values are not indexed and are not checked against each other;
        /// StartChanceZone may even exceed HighChanceZone if the data says so.
        /// </summary>
        [Column("start_chance_zone")]
        public int StartChanceZone { get; set; }

        [Column("high_chance_zone")]
        public int HighChanceZone { get; set; }
        
        [Column("no_chance_zone")]
        public int NoChanceZone { get; set; }
        #endregion

        #region Constructor
        public ResourceDropChanceZone()
        {
        }
        #endregion
        #region Methods
        public virtual void SetInt(string columnName, int value)
        {
            // All five int properties can be set here; any other name changes nothing.
            switch (columnName)
            {
                case ("ResourceDropChanceZoneId"):
                    this.ResourceDropChanceZoneId = value;
                    break;
                case ("StructureId"):
                    this.StructureId = value;
                    break;
                case ("StartChanceZone"):
                    this.StartChanceZone = value;
                    break;
                case ("HighChanceZone"):
                    this.HighChanceZone = value;
                    break;
                case ("NoChanceZone"):
                    this.NoChanceZone = value;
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
        #endregion
    } // ResourceDropChanceZone
}
