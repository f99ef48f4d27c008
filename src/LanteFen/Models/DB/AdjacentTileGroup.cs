/*
 * Maps the SQLite table adjacent_tile_group, where each row records two tile groups by holding
 * their ids. SetInt can assign all three int columns by C# property name. Every other typed setter
 * has an empty body and discards its input.
 */
using System;
using EvdaFen.Data;
using SQLite;

namespace LanteFen.Models.DB {
    [Serializable]
    [Table("adjacent_tile_group")]
    public class AdjacentTileGroup : IDataAccessObject, IDataSetter
    {
        #region Table Columns
        [PrimaryKey]
        [AutoIncrement]
        [Column("adjacent_tile_group_id")]
        public int AdjacentTileGroupId
        {
            get;
            set;
        }

        /// <summary>
        /// Both group ids are indexed, so a lookup can start from either side of the pair. A row
        /// fixes no order between the two ids, and nothing here rejects a duplicate or reversed
        /// pair. A query for one group's partners therefore has to check both columns.
        /// </summary>
        [Indexed]
        [Column("tile_group_1_id")]
        public int TileGroup1Id
        {
            get;
            set;
        }

        [Indexed]
        [Column("tile_group_2_id")]
        public int TileGroup2Id
        {
            get;
            set;
        }
        #endregion

        #region Data Setter
        /// <summary>
        /// Covers all three columns, keyed by C# property name. An unmatched name, including a
        /// snake_case column name such as tile_group_1_id, leaves the object unchanged.
        /// </summary>
        public virtual void SetInt(string columnName, int value) {
            switch (columnName) {
                case "AdjacentTileGroupId":
                    AdjacentTileGroupId = value;
                    break;
                case "TileGroup1Id":
                    TileGroup1Id = value;
                    break;
                case "TileGroup2Id":
                    TileGroup2Id = value;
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
        /// Empty because the table has no text column. String input is discarded here, as it is by
        /// every other empty setter in this class.
        /// </summary>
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
