/*
 * Maps a guest_drop_chance_zone row: for a Tier, it stores three integer values named the start,
 * high and no chance zones. All of them are loaded through SetInt by property name. The key
 * GuestDropChanceZoneId is auto-incremented, and Tier carries no index or uniqueness attribute
 * here. Every column is an int, so the setters for other value types ignore their input.
 */
using System;
using EvdaFen.Data;
using LanteFen.Models;
using SQLite;

namespace LanteFen.Models.DB
{
    [Table("guest_drop_chance_zone")]
    public class GuestDropChanceZone : IDataAccessObject, IDataSetter
    {
        /// <summary>
        /// Auto-incremented key; SetInt can still assign it directly under the name
        /// "GuestDropChanceZoneId".
        /// </summary>
        [PrimaryKey, AutoIncrement, Column("guest_drop_chance_zone_id")]
        public int GuestDropChanceZoneId { get; set; }

        [Column("tier")]
        public int Tier { get; set; }

        [Column("start_chance_zone")]
        public int StartChanceZone { get; set; }

        [Column("high_chance_zone")]
        public int HighChanceZone { get; set; }

        [Column("no_chance_zone")]
        public int NoChanceZone { get; set; }
        
        /// <summary>
        /// Handles all five properties. A name outside the list, including a snake_case column name
        /// such as "high_chance_zone", leaves the object as it was.
        /// </summary>
        public virtual void SetInt(string columnName, int value)
        {
            switch (columnName)
            {
                case "GuestDropChanceZoneId":
                    this.GuestDropChanceZoneId = value;
                    break;
                case "Tier":
                    this.Tier = value;
                    break;
                case "StartChanceZone":
                    this.StartChanceZone = value;
                    break;
                case "HighChanceZone":
                    this.HighChanceZone = value;
                    break;
                case "NoChanceZone":
                    this.NoChanceZone = value;
                    break;
            }
        }

        /// <summary>
        /// With only int properties on this class, this setter and all the following ones discard
        /// their arguments.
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
    }
}
