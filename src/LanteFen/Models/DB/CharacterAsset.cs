/*
 * Maps the SQLite table character_asset, a link row that ties one character id to one asset id.
 * Because no uniqueness is declared, a character can appear in many rows and so can an asset. Only
 * SetInt has cases, and it covers all three int columns by property name; the other setters are
 * empty.
 */
using System;
using EvdaFen.Data;
using SQLite;

namespace LanteFen.Models.DB {
    [Serializable]
    [Table("character_asset")]
    public class CharacterAsset : IDataAccessObject, IDataSetter {

        #region Table Columns
        [PrimaryKey]
        [Column("character_asset_id")]
        [AutoIncrement]
        public int CharacterAssetId
        {
            get;
            set;
        }

        /// <summary>
        /// Both ids are indexed, so a lookup from a character to its assets, or from an asset back
        /// to its characters, can use an index. Nothing here checks that the ids exist in the other
        /// tables or that a given pair appears only once.
        /// </summary>
        [Indexed]
        [Column("character_id")]
        public int CharacterId
        {
            get;
            set;
        }

        [Column("asset_id")]
        [Indexed]
        public int AssetId
        {
            get;
            set;
        }
        #endregion

        #region Data Setter
        /// <summary>
        /// Matches C# property names. Because every column is an int, this is the only setter with
        /// cases, and an unknown name leaves the row unchanged.
        /// </summary>
        public virtual void SetInt(string columnName, int value) {
            switch (columnName) {
                case "CharacterAssetId":
                    CharacterAssetId = value;
                    break;
                case "CharacterId":
                    CharacterId = value;
                    break;
                case "AssetId":
                    AssetId = value;
                    break;
            }
        }
        
        public virtual void SetFloat(string columnName, float value) {
            
        }
        
        public virtual void SetDouble(string columnName, double value) {
            
        }
        
        public virtual void SetBool(string columnName, bool value) {
            
        }
        
        public virtual void SetString(string columnName, string value) {
            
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
