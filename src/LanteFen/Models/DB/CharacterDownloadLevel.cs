/*
 * Maps the SQLite table character_download_level, which pairs a character, identified both by name
 * and by id, with a type string and an unlock level. SetInt assigns the three int properties and
 * SetString the two string properties, each by property name. The other typed setters do nothing.
 */
using System;
using EvdaFen.Data;
using SQLite;

namespace LanteFen.Models.DB {
    [Serializable]
    [Table("character_download_level")]
    public class CharacterDownloadLevel : IDataAccessObject, IDataSetter {

        #region Table Columns
        /// <summary>
        /// The attributes are listed in a different order than in the other classes, but order has
        /// no effect. The id is still the auto-incremented primary key.
        /// </summary>
        [AutoIncrement]
        [Column("character_download_id")]
        [PrimaryKey]
        public int CharacterDownloadId
        {
            get;
            set;
        }

        [Column("type")]
        public string Type
        {
            get;
            set;
        }

        [Column("character_name")]
        public string CharacterName
        {
            get;
            set;
        }

        /// <summary>
        /// A plain int with no range check, so zero or negative levels are stored as given.
        /// </summary>
        [Column("unlock_level")]
        public int UnlockLevel
        {
            get;
            set;
        }

        /// <summary>
        /// Unlike CharacterAsset.CharacterId, this column has no Indexed attribute. A lookup by
        /// character id therefore has no index to use.
        /// </summary>
        [Column("character_id")]
        public int CharacterId
        {
            get;
            set;
        }
        #endregion

        #region Data Setter
        public virtual void SetInt(string columnName, int value) {
            switch (columnName) {
                case "CharacterDownloadId":
                    CharacterDownloadId = value;
                    break;
                case "UnlockLevel":
                    UnlockLevel = value;
                    break;
                case "CharacterId":
                    CharacterId = value;
                    break;
            }
        }
        
        public virtual void SetFloat(string columnName, float value) {
            
        }
        
        public virtual void SetDouble(string columnName, double value) {
            
        }
        
        public virtual void SetBool(string columnName, bool value) {
            
        }
        
        /// <summary>
        /// Keyed by C# property name, so the case "Type" refers to the property above and not to
        /// System.Type.
        /// </summary>
        public virtual void SetString(string columnName, string value) {
            switch (columnName) {
                case "Type":
                    Type = value;
                    break;
                case "CharacterName":
                    CharacterName = value;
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
