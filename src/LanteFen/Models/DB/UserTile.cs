/*
 * Maps one row of user_tile: the map, row and column of a painted tile, its tile type, which
 * variation of that type is drawn, and the tile group it belongs to. Every stored column is an
 * int, so only SetInt assigns anything. The IDataSetter caller must pass C# property names, and
 * every other typed setter discards its value.
 */
namespace LanteFen.Models.DB
{
    using System;

    /// <summary>
    /// One painted tile of the map.
    /// </summary>
    [global::SQLite.Table("user_tile")]
    public class UserTile : global::EvdaFen.Data.IDataAccessObject, global::SQLite.IDataSetter
    {
        public UserTile()
        {
        }

        /// <summary>
        /// Seven cases cover all properties. A name outside them, such as the column name
        /// "tile_type_id", is ignored without error.
        /// </summary>
        public virtual void SetInt(string columnName, int value)
        {
            switch (columnName)
            {
                case "UserTileId":
                    UserTileId = value;
                    break;
                case "MapId":
                    MapId = value;
                    break;
                case "Row":
                    Row = value;
                    break;
                case "Column":
                    Column = value;
                    break;
                case "TileTypeId":
                    TileTypeId = value;
                    break;
                case "VariationIndex":
                    VariationIndex = value;
                    break;
                case "TileGroupId":
                    TileGroupId = value;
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

        /// <summary>
        /// With AutoIncrement, SQLite picks the id on insert.
        /// </summary>
        [global::SQLite.PrimaryKey]
        [global::SQLite.AutoIncrement]
        [global::SQLite.Column("user_tile_id")]
        public int UserTileId { get; set; }

        /// <summary>
        /// Unlike TileGroupId, this column is not indexed, so a query by map alone reads the table
        /// without an index.
        /// </summary>
        [global::SQLite.Column("map_id")]
        public int MapId { get; set; }

        [global::SQLite.Column("row")]
        public int Row { get; set; }

        [global::SQLite.Column("column")]
        public int Column { get; set; }

        [global::SQLite.Column("tile_type_id")]
        public int TileTypeId { get; set; }

        /// <summary>
        /// Stored as given, with no bound kept here.
        /// </summary>
        [global::SQLite.Column("variation_index")]
        public int VariationIndex { get; set; }

        /// <summary>
        /// Indexed so all tiles of one group can be read by this id.
        /// </summary>
        [global::SQLite.Column("tile_group_id")]
        [global::SQLite.Indexed]
        public int TileGroupId { get; set; }
    }
}
