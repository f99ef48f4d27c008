/*
 * Maps a quest_tile_group_requirement row that links a quest to one tile group id. Both links are
 * indexed, so rows can be found from either side, and all values are ints loaded through SetInt by
 * property name. The other typed setters accept and ignore their values, so the class meets the
 * setter interface without storing anything else.
 */
using System;
using EvdaFen.Data;
using SQLite;

namespace LanteFen.Models.DB
{
    /// <summary>
	/// Stores the required tile group information for the target quest.  
	/// </summary>
    [Table("quest_tile_group_requirement")]
    public class QuestTileGroupRequirement : IDataAccessObject, IDataSetter
    {
        #region Properties
        /// <summary>
        /// SQLite assigns the key on insert; code that builds rows in memory cannot rely on it
        /// before then.
        /// </summary>
        [PrimaryKey, AutoIncrement, Column("quest_tile_group_requirement_id")]
        public int QuestTileGroupRequirementId { get; set; }

        [Indexed, Column("quest_id")]
        public int QuestId { get; set; }

        [Indexed, Column("tile_group_id")]
        public int TileGroupId { get; set; }
        #endregion

        #region Constructor
        public QuestTileGroupRequirement()
        {
        }
        #endregion

        #region Methods
        /// <summary>
        /// Names that are not recognised fall through silently, including the snake_case names from
        /// the Column attributes.
        /// </summary>
        public virtual void SetInt(string columnName, int value)
        {
            switch (columnName)
            {
                case ("QuestTileGroupRequirementId"):
                    this.QuestTileGroupRequirementId = value;
                    break;
                case ("QuestId"):
                    this.QuestId = value;
                    break;
                case ("TileGroupId"):
                    this.TileGroupId = value;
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
    } // class QuestTileGroupRequirement
} // namespace LanteFen.Models.DB
