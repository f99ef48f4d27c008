/*
 * Maps rows of the SQLite table initial_quest to InitialQuest objects. A row holds integer ids and
 * sequence values, several JSON documents kept as plain text, and a download flag.
 */
using EvdaFen.Data;
using SQLite;

namespace SelbeTia.Models.DB
{
	[Table("initial_quest")]
	public class InitialQuest : IDataAccessObject
	{
		public InitialQuest ()
		{
		}

		[Column("quest_id"), PrimaryKey]
		public int QuestId {get; set; }
		[Column("belong_app"), Indexed]
		public int BelongApp {get; set; }
		[Column("target_app"), Indexed]
		public int TargetApp {get; set; }
		[Column("target_client_quest_id")]
		public int TargetClientQuestId {get; set; }
		/// <summary>
		/// The next quest is stored as a plain integer, and no constraint ties it to an existing
		/// row.
		/// </summary>
		[Column("next_quest_id")]
		public int NextQuestId {get; set; }
		[Column("quest_seq")]
		public int QuestSeq {get; set; }
		/// <summary>
		/// The JSON columns are stored as raw strings, and nothing in this type parses or checks
		/// them.
		/// </summary>
		[Column("button_json")]
		public string ButtonJson {get; set; }
		[Column("opening_slide_json")]
		public string OpeningSlideJson {get; set; }
		[Column("closing_slide_json")]
		public string ClosingSlideJson {get; set; }
		[Column("greeting_slide_json")]
		public string GreetingSlideJson {get; set; }
		[Column("farewell_slide_json")]
		public string FarewellSlideJson {get; set; }
		[Column("reward_json")]
		public string RewardJson {get; set; }
		[Column("success_req_json")]
		public string SuccessReqJson {get; set; }
		[Column("trigger_json")]
		public string TriggerJson {get; set; }
		[Column("last_update")]
		public int LastUpdate {get; set; }
		/// <summary>
		/// Like the app columns, this text flag is indexed, so filtering on it can use the index.
		/// </summary>
		[Column("can_download"), Indexed]
		public string CanDownload {get; set; }
	}
}
