/*
 * Maps TutorialDialog onto tutorial_dialog: an auto-incremented int primary key, the name and
 * next-dialog name as text, indexed CharacterId, FaceAnimation and BodyAnimation columns, plus
 * IconPath and DialogText. The order of attributes inside each bracket has no effect.
 */
using SQLite;

namespace LanteFen.Models.DB
{
	[Table("tutorial_dialog")]
	public partial class TutorialDialog
	{
		[AutoIncrement, PrimaryKey, Column("tutorial_dialog_id")]
		public int TutorialDialogId { get; set; }

		[Column("tutorial_dialog_name")]
		public string TutorialDialogName { get; set; }

		[Column("next_tutorial_dialog_name")]
		public string NextTutorialDialogName { get; set; }

		[Column("character_id"), Indexed]
		public int CharacterId { get; set; }

		[Column("face_animation"), Indexed]
		public int FaceAnimation { get; set; }

		[Column("body_animation"), Indexed]
		public int BodyAnimation { get; set; }

		[Column("icon_path")]
		public string IconPath { get; set; }

		[Column("dialog_text")]
		public string DialogText { get; set; }
	}
}
