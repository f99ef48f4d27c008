/*
 * Maps one row of the SQLite table achievement to a serializable object whose properties are bound
 * to columns by the sqlite-net attributes. The class also takes values by name: each Set method
 * receives a C# property name and a typed value and copies the value into the matching property.
 * Only SetInt and SetString have cases, together covering the two int and five string properties.
 * Every other typed setter ignores its input.
 */
using System;
using EvdaFen.Data;
using SQLite;

namespace LanteFen.Models.DB {
    [Serializable]
    [Table("achievement")]
    public class Achievement : IDataAccessObject, IDataSetter {

        #region Table Columns
        /// <summary>
        /// The primary key is assigned by SQLite on insert because of AutoIncrement. An object that
        /// has not been inserted yet keeps the int default of 0.
        /// </summary>
        [PrimaryKey]
        [AutoIncrement]
        [Column("achievement_id")]
        public int AchievementId
        {
            get;
            set;
        }

        [Column("achievement_type")]
        public string AchievementType
        {
            get;
            set;
        }

        [Column("reference_id")]
        public int ReferenceId
        {
            get;
            set;
        }

        [Column("title")]
        public string Title
        {
            get;
            set;
        }

        [Column("description")]
        public string Description
        {
            get;
            set;
        }

        [Column("google_id")]
        public string GoogleId
        {
            get;
            set;
        }

        [Column("icon")]
        public string Icon
        {
            get;
            set;
        }
        #endregion

        #region Data Setter
        /// <summary>
        /// The switch matches C# property names, not the snake_case column names. Passing
        /// "achievement_id" therefore falls through and changes nothing, and the same holds for
        /// every setter in this class. Unknown names are ignored without raising an error.
        /// </summary>
        public virtual void SetInt(string columnName, int value) {
            switch (columnName) {
                case "AchievementId":
                    AchievementId = value;
                    break;
                case "ReferenceId":
                    ReferenceId = value;
                    break;
            }
        }
        
        /// <summary>
        /// This setter has no cases because Achievement has no float property, so any call does
        /// nothing. The other empty setters below behave the same way and stay virtual, so a
        /// subclass could handle a name this class ignores.
        /// </summary>
        public virtual void SetFloat(string columnName, float value) {
            
        }
        
        public virtual void SetDouble(string columnName, double value) {
            
        }
        
        public virtual void SetBool(string columnName, bool value) {
            
        }
        
        /// <summary>
        /// The reference is stored as given, so null is accepted and overwrites any earlier value.
        /// The five string properties are the only ones this method can reach.
        /// </summary>
        public virtual void SetString(string columnName, string value) {
            switch (columnName) {
                case "AchievementType":
                    AchievementType = value;
                    break;
                case "Title":
                    Title = value;
                    break;
                case "Description":
                    Description = value;
                    break;
                case "GoogleId":
                    GoogleId = value;
                    break;
                case "Icon":
                    Icon = value;
                    break;
            }
        }
        
        public virtual void SetDateTime(string columnName, DateTime value) {
            
        }
        
        public virtual void SetByte(string columnName, byte value) {
            
        }
        
        public virtual void SetSByte(string columnName, sbyte value) {
            
        }
        
        public virtual void SetInt16(string columnName, Int16 value) {
            
        }
        
        public virtual void SetUInt16(string columnName, UInt16 value) {
            
        }
        
        public virtual void SetUInt32(string columnName, UInt32 value) {
            
        }
        
        public virtual void SetLong(string columnName, long value) {
            
        }
        
        public virtual void SetDecimal(string columnName, decimal value) {
            
        }
        
        public virtual void SetByteArray(string columnName, byte[] value) {
            
        }
        #endregion
    }
}
