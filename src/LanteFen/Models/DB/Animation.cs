/*
 * Maps the SQLite table animation, linking an animation name and a particle effect name to an
 * asset library id. That id also drives FileName, a package path computed on read. Values can be
 * assigned by property name through SetInt and SetString; the other typed setters ignore their
 * input.
 */
using System;
using EvdaFen.Data;
using SQLite;

namespace LanteFen.Models.DB {
    [Serializable]
    [Table("animation")]
    public class Animation : IDataAccessObject, IDataSetter {

        #region Table Columns
        [PrimaryKey]
        [AutoIncrement]
        [Column("animation_id")]
        public int AnimationId
        {
            get;
            set;
        }

        /// <summary>
        /// Indexed for lookup by name. sqlite-net's Indexed attribute does not make the column
        /// unique by default, so two rows can share a name.
        /// </summary>
        [Column("animation_name")]
        [Indexed]
        public string AnimationName
        {
            get;
            set;
        }

        [Column("particle_effect_name")]
        public string ParticleEffectName
        {
            get;
            set;
        }

        [Column("asset_library_animation_id")]
        [Indexed]
        public int AssetLibraryAnimationId
        {
            get;
            set;
        }
        #endregion

        #region Data Setter
        /// <summary>
        /// Handles the two int properties by C# name. Setting AssetLibraryAnimationId here also
        /// changes the path that FileName reports.
        /// </summary>
        public virtual void SetInt(string columnName, int value) {
            switch (columnName) {
                case "AnimationId":
                    AnimationId = value;
                    break;
                case "AssetLibraryAnimationId":
                    AssetLibraryAnimationId = value;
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
        /// Stores strings as given, null included. Any other name, such as the column name
        /// particle_effect_name, is ignored.
        /// </summary>
        public virtual void SetString(string columnName, string value) {
            switch (columnName) {
                case "AnimationName":
                    AnimationName = value;
                    break;
                case "ParticleEffectName":
                    ParticleEffectName = value;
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
        /// Gets the name of the file.
        /// </summary>
        /// <value>The name of the file.</value>
        public string FileName {
            // Built on every read from the current AssetLibraryAnimationId, so it follows any
            // later change to the id. For example, id 42 gives
            // "3DPackages/Animation/animation.42.efa", and an unset id gives
            // "3DPackages/Animation/animation.0.efa". The property has no setter, so the path
            // cannot be assigned directly.
            get
            {
                return String.Format("3DPackages/Animation/animation.{0}.efa", AssetLibraryAnimationId);
            }
        }
        #endregion

    }
}
