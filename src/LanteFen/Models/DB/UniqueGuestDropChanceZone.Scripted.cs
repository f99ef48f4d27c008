/*
 * Maps UniqueGuestDropChanceZone onto unique_guest_drop_chance_zone with an auto-incremented key,
 * an indexed character_id and three unindexed int zone columns.
 */
using SQLite;

namespace LanteFen.Models.DB
{
	[Table("unique_guest_drop_chance_zone")]
	public partial class UniqueGuestDropChanceZone
	{
		[AutoIncrement, Column("unique_guest_drop_chance_zone_id"), PrimaryKey]
		public int UniqueGuestDropChanceZoneId { get; set; }

		[Column("character_id"), Indexed]
		public int CharacterId { get; set; }

		[Column("start_chance_zone")]
		public int StartChanceZone { get; set; }

		[Column("high_chance_zone")]
		public int HighChanceZone { get; set; }

		[Column("no_chance_zone")]
		public int NoChanceZone { get; set; }
	}
}
