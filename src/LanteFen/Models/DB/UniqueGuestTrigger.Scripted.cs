/*
 * Maps UniqueGuestTrigger onto unique_guest_trigger with an auto-incremented key and indexes on
 * quest_id, character_id and the text trigger_type.
 */
using SQLite;

namespace LanteFen.Models.DB
{
	[Table("unique_guest_trigger")]
	public partial class UniqueGuestTrigger
	{
		[PrimaryKey, AutoIncrement, Column("unique_guest_trigger_id")]
		public int UniqueGuestTriggerId { get; set; }

		[Column("quest_id"), Indexed]
		public int QuestId { get; set; }

		[Column("character_id"), Indexed]
		public int CharacterId { get; set; }

		[Column("trigger_type"), Indexed]
		public string TriggerType { get; set; }
	}
}
