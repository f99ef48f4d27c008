/*
 * Maps TutorialPrerequisite onto tutorial_prerequisite with an auto-incremented key and indexes on
 * the two string tutorial ids and the int quest_id.
 */
using SQLite;

namespace LanteFen.Models.DB
{
	[Table("tutorial_prerequisite")]
	public partial class TutorialPrerequisite
	{
		[Column("tutorial_prerequisite_id"), PrimaryKey, AutoIncrement]
		public int TutorialPrerequisiteId { get; set; }

		[Column("tutorial_id"), Indexed]
		public string TutorialId { get; set; }

		[Column("required_tutorial_id"), Indexed]
		public string RequiredTutorialId { get; set; }

		[Column("quest_id"), Indexed]
		public int QuestId { get; set; }
	}
}
