/*
 * Maps the SQLite table character, which describes a character by type, names, gender, sprite,
 * speed, and the bundle, resource and icon paths that belong to it. SetInt, SetFloat and SetString
 * copy values into properties by C# property name. The remaining typed setters ignore their input.
 * Three public string constants are declared on the class.
 */
using System;
using EvdaFen.Data;
using SQLite;

namespace LanteFen.Models.DB {
    [Serializable]
    [Table("character")]
    public class Character : IDataAccessObject, IDataSetter {
        /// <summary>
        /// These are declared const, so their values are copied into any referencing assembly at
        /// compile time. Changing one therefore requires rebuilding the code that uses it, or that
        /// code keeps the old text.
        /// </summary>
        public const string Guest = "guest";
        public const string Staff = "staff";
        public const string ImoCharacter = "imo_character";

        #region Table Columns
        [PrimaryKey]
        [Column("character_id")]
        [AutoIncrement]
        public int CharacterId
        {
            get;
            set;
        }

        /// <summary>
        /// Indexed, as is CharacterGender, so queries that filter by type or gender can use an
        /// index. The values are free text, and nothing in this class limits them to the constants
        /// above.
        /// </summary>
        [Indexed]
        [Column("character_type")]
        public string CharacterType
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

        [Column("display_name")]
        public string DisplayName
        {
            get;
            set;
        }

        [Indexed]
        [Column("character_gender")]
        public string CharacterGender
        {
            get;
            set;
        }

        [Column("character_sprite_name")]
        public string CharacterSpriteName
        {
            get;
            set;
        }

        /// <summary>
        /// Stored as a float column. An object created without a value for it holds 0.
        /// </summary>
        [Column("character_speed")]
        public float CharacterSpeed
        {
            get;
            set;
        }

        [Column("bundle_name")]
        public string BundleName
        {
            get;
            set;
        }

        [Column("resource_path")]
        public string ResourcePath
        {
            get;
            set;
        }

        [Column("icon_path")]
        public string IconPath
        {
            get;
            set;
        }
        #endregion

        #region Data Setter
        /// <summary>
        /// The primary key is the only int property, so this switch has a single case. Any other
        /// name falls through and changes nothing.
        /// </summary>
        public virtual void SetInt(string columnName, int value) {
            switch (columnName) {
                case "CharacterId":
                    CharacterId = value;
                    break;
            }
        }
        
        /// <summary>
        /// Sets CharacterSpeed, keyed by property name. The column name character_speed is
        /// therefore ignored, as is every other name.
        /// </summary>
        public virtual void SetFloat(string columnName, float value) {
            switch (columnName) {
                case "CharacterSpeed":
                    CharacterSpeed = value;
                    break;
            }
        }
        
        public virtual void SetDouble(string columnName, double value) {
            
        }
        
        public virtual void SetBool(string columnName, bool value) {
            
        }
        
        /// <summary>
        /// Assigns the eight string properties as given, null included, with no trimming or
        /// validation.
        /// </summary>
        public virtual void SetString(string columnName, string value) {
            switch (columnName) {
                case "CharacterType":
                    CharacterType = value;
                    break;
                case "CharacterName":
                    CharacterName = value;
                    break;
                case "DisplayName":
                    DisplayName = value;
                    break;
                case "CharacterGender":
                    CharacterGender = value;
                    break;
                case "CharacterSpriteName":
                    CharacterSpriteName = value;
                    break;
                case "BundleName":
                    BundleName = value;
                    break;
                case "ResourcePath":
                    ResourcePath = value;
                    break;
                case "IconPath":
                    IconPath = value;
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
