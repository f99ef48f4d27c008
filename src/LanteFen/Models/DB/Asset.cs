/*
 * Maps the SQLite table asset, where each row holds a name, a type, JSON text with its own type
 * tag, and five integer library ids. Four computed properties turn two of those ids into package
 * file paths. Three material variants come from the texture id, and one template path comes from
 * the template id. SetInt and SetString assign the six int and four string columns by C# property
 * name. All other typed setters do nothing.
 */
using System;
using EvdaFen.Data;
using SQLite;

namespace LanteFen.Models.DB {
    [Serializable]
    [Table("asset")]
    public class Asset : IDataAccessObject, IDataSetter {

        #region Table Columns
        [PrimaryKey]
        [AutoIncrement]
        [Column("asset_id")]
        public int AssetId
        {
            get;
            set;
        }

        [Indexed]
        [Column("asset_name")]
        public string AssetName
        {
            get;
            set;
        }

        [Indexed]
        [Column("asset_type")]
        public string AssetType
        {
            get;
            set;
        }

        /// <summary>
        /// Unlike JsonType, this column is not indexed. A filter on JsonType can use its index,
        /// while a filter on the JSON text cannot.
        /// </summary>
        [Column("json_data")]
        public string JsonData
        {
            get;
            set;
        }

        [Indexed]
        [Column("json_type")]
        public string JsonType
        {
            get;
            set;
        }

        [Column("app_library_json_asset_id")]
        [Indexed]
        public int AppLibraryJsonAssetId
        {
            get;
            set;
        }

        /// <summary>
        /// This id, AppLibraryJsonAssetId and AppLibraryAnimationId feed none of the computed paths
        /// in this class. Only the texture id and the template id do.
        /// </summary>
        [Column("app_library_3d_asset_id")]
        [Indexed]
        public int AppLibrary3DAssetId
        {
            get;
            set;
        }

        [Indexed]
        [Column("app_library_3d_texture_id")]
        public int AppLibrary3DTextureId
        {
            get;
            set;
        }

        [Column("app_library_3d_template_id")]
        [Indexed]
        public int AppLibrary3DTemplateId
        {
            get;
            set;
        }

        [Column("app_library_animation_id")]
        [Indexed]
        public int AppLibraryAnimationId
        {
            get;
            set;
        }
        #endregion

        #region Data Setter
        /// <summary>
        /// Covers all six int properties by C# name. Any other name, including the snake_case
        /// column names, is ignored without error.
        /// </summary>
        public virtual void SetInt(string columnName, int value) {
            switch (columnName) {
                case "AssetId":
                    AssetId = value;
                    break;
                case "AppLibraryJsonAssetId":
                    AppLibraryJsonAssetId = value;
                    break;
                case "AppLibrary3DAssetId":
                    AppLibrary3DAssetId = value;
                    break;
                case "AppLibrary3DTextureId":
                    AppLibrary3DTextureId = value;
                    break;
                case "AppLibrary3DTemplateId":
                    AppLibrary3DTemplateId = value;
                    break;
                case "AppLibraryAnimationId":
                    AppLibraryAnimationId = value;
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
        /// Assigns the four string properties as given. JsonData is neither parsed nor checked, so
        /// malformed JSON or null is stored unchanged.
        /// </summary>
        public virtual void SetString(string columnName, string value) {
            switch (columnName) {
                case "AssetName":
                    AssetName = value;
                    break;
                case "AssetType":
                    AssetType = value;
                    break;
                case "JsonData":
                    JsonData = value;
                    break;
                case "JsonType":
                    JsonType = value;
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

        #region Calculated Columns
        /// <summary>
        /// Gets the name of the material color hd package file.
        /// </summary>
        /// <value>The name of the material color hd package file.</value>
        public string MaterialColorHdPackageFileName {
            get
            {
                // Texture id 7 yields "3DPackages/Material/texture_c_hd.7.efa". The SD and PVR
                // variants below differ only in the file prefix and use the same id, so all three
                // paths change together whenever AppLibrary3DTextureId changes.
                return String.Format("3DPackages/Material/texture_c_hd.{0}.efa", AppLibrary3DTextureId);
            }
        }
        
        /// <summary>
        /// Gets the name of the material color sd package file.
        /// </summary>
        /// <value>The name of the material color sd package file.</value>
        public string MaterialColorSdPackageFileName {
            get
            {
                return String.Format("3DPackages/Material/texture_c_sd.{0}.efa", AppLibrary3DTextureId);
            }
        }
        
        /// <summary>
        /// Gets the name of the material color hd pvr package file.
        /// </summary>
        /// <value>The name of the material color hd pvr package file.</value>
        public string MaterialColorHdPvrPackageFileName {
            get
            {
                return String.Format("3DPackages/Material/texture_c_hd_pvr.{0}.efa", AppLibrary3DTextureId);
            }
        }
        
        /// <summary>
        /// Gets the name of the template package file.
        /// </summary>
        /// <value>The name of the template package file.</value>
        public string TemplatePackageFileName {
            get
            {
                // Uses AppLibrary3DTemplateId rather than the texture id. Template id 3 gives
                // "3DPackages/Template/template.3.efa", and an unset id gives
                // "3DPackages/Template/template.0.efa".
                return String.Format("3DPackages/Template/template.{0}.efa", AppLibrary3DTemplateId);
            }
        }
        #endregion

    }
}
