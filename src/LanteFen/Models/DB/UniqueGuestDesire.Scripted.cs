/*
 * Maps UniqueGuestDesire onto unique_guest_desire with an auto-incremented key. CharacterId and
 * the three desire ids (house structure, facility structure, item) are each indexed, and the two
 * rating columns are stored without an index.
 */
using SQLite;

namespace LanteFen.Models.DB
{
	[Table("unique_guest_desire")]
	public partial class UniqueGuestDesire
	{
		[PrimaryKey, AutoIncrement, Column("unique_guest_desire_id")]
		public int UniqueGuestDesireId { get; set; }

		[Column("character_id"), Indexed]
		public int CharacterId { get; set; }

		[Column("desire_house_structure_id"), Indexed]
		public int DesireHouseStructureId { get; set; }

		[Column("desire_house_rating")]
		public int DesireHouseRating { get; set; }

		[Column("desire_facility_structure_id"), Indexed]
		public int DesireFacilityStructureId { get; set; }

		[Column("desire_facility_rating")]
		public int DesireFacilityRating { get; set; }

		[Column("desire_item_id"), Indexed]
		public int DesireItemId { get; set; }
	}
}
