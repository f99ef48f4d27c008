/*
 * Describes a guest character: it extends Character with a tier, a staying time, a uniqueness flag
 * and an unlock level, each mapped to a snake_case column by sqlite-net attributes, with Tier
 * indexed. Every IDataSetter override calls the Character implementation first. The int and bool
 * overrides then check their own property names, so one call can fill either a base or a derived
 * property. If both levels handled the same name, the value assigned here would be the one kept,
 * because it is written last.
 */
using System;
using EvdaFen.Data;
using SQLite;

namespace LanteFen.Models.DB
{
	public class Guest : Character, IDataAccessObject, IDataSetter
    {
        [Column("tier")]
        [Indexed]
        public int Tier { get; set; }

        [Column("staying_time")]
        public int StayingTime { get; set; }

        [Column("is_unique")]
        public bool IsUnique { get; set; }

        [Column("unlock_level")]
        public int UnlockLevel { get; set; }

        /// <summary>
        /// The base call runs first so Character properties get filled. The switch then handles
        /// Tier, StayingTime and UnlockLevel by property name and ignores any other name.
        /// </summary>
        public override void SetInt(string columnName, int value)
        {
            base.SetInt(columnName, value);

            switch (columnName) {
            case "Tier":
                this.Tier = value;
            	break;
            case "StayingTime":
                this.StayingTime = value;
                break;
            case "UnlockLevel":
                this.UnlockLevel = value;
                break;
            }
        }
        
        /// <summary>
        /// Guest adds no float property, so this override only forwards to Character. The same
        /// holds for every override below except SetBool.
        /// </summary>
        public override void SetFloat(string columnName, float value)
        {
            base.SetFloat(columnName, value);
        }
        
        public override void SetDouble(string columnName, double value)
        {
            base.SetDouble(columnName, value);
        }
        
        /// <summary>
        /// IsUnique is the only bool this class adds. As in SetInt, the base call comes before the
        /// local switch.
        /// </summary>
        public override void SetBool(string columnName, bool value)
        {
            base.SetBool(columnName, value);

            switch (columnName) {
                case "IsUnique":
                    this.IsUnique = value;
                    break;
            }
        }
                    
        public override void SetString(string columnName, string value)
        {
            base.SetString(columnName, value);
        }
                    
        public override void SetDateTime(string columnName, DateTime value)
        {
            base.SetDateTime(columnName, value);
        }
                    
        public override void SetByte(string columnName, byte value)
        {
            base.SetByte(columnName, value);
        }
                    
        public override void SetSByte(string columnName, sbyte value)
        {
            base.SetSByte(columnName, value);
        }
                    
        public override void SetInt16(string columnName, short value)
        {
            base.SetInt16(columnName, value);
        }
                    
        public override void SetUInt16(string columnName, ushort value)
        {
            base.SetUInt16(columnName, value);
        }
                    
        public override void SetUInt32(string columnName, uint value)
        {
            base.SetUInt32(columnName, value);
        }
                    
        public override void SetLong(string columnName, long value)
        {
            base.SetLong(columnName, value);
        }
                    
        public override void SetDecimal(string columnName, decimal value)
        {
            base.SetDecimal(columnName, value);
        }

        public override void SetByteArray(string columnName, byte[] value)
        {
            base.SetByteArray(columnName, value);
        }
    }
}
