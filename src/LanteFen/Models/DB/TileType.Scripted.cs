/*
 * Maps TileType onto tile_type with an auto-incremented int key, name and sprite-name text, an int
 * build_coin and an indexed unlock_level.
 */
using SQLite;

namespace LanteFen.Models.DB
{
	[Table("tile_type")]
	public partial class TileType
	{
		[Column("tile_type_id"), PrimaryKey, AutoIncrement]
		public int TileTypeId { get; set; }

		[Column("tile_type_name")]
		public string TileTypeName { get; set; }

		[Column("tile_type_sprite_name")]
		public string TileTypeSpriteName { get; set; }

		[Column("build_coin")]
		public int BuildCoin { get; set; }

		[Column("unlock_level"), Indexed]
		public int UnlockLevel { get; set; }
	}
}
