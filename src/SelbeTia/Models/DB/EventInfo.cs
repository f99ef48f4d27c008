/*
 * Maps each row of the SQLite table event_info to one EventInfo object. Each property is bound to
 * the column named in its attribute, so the C# names can change without altering the stored
 * schema.
 */
using EvdaFen.Data;
using SQLite;

namespace SelbeTia.Models.DB
{
	[Table("event_info")]
	public class EventInfo : IDataAccessObject
	{
		/// <summary>
		/// sqlite-net creates objects through a parameterless constructor when it reads rows, so
		/// removing or hiding this constructor would stop queries from returning this type.
		/// </summary>
		public EventInfo ()

		{
		}

		[PrimaryKey, Column("e_id")]
		public int EId {get; set; }
		[Column("e_title")]
		public string ETitle {get; set; }
		[Column("e_content")]
		public string EContent {get; set; }
		[Column("e_desc")]
		public string EDesc {get; set; }
		[Column("enable"), Indexed]
		public string Enable {get; set; }
		[Column("app")]
		public string App {get; set; }
		[Column("platform"), Indexed]
		public string Platform {get; set; }
		[Column("e_info")]
		public string EInfo {get; set;}
		[Column("version_type"), Indexed]
		public string VersionType {get; set; }
		[Column("version_info")]
		public string VersionInfo {get; set; }
		[Column("challenge_function")]
		public string ChallengeFunction {get; set; }
		[Column("condition")]
		public string Condition {get; set; }
		[Column("prize")]
		public string Prize {get; set; }
		[Column("last_update")]
		public int LastUpdate {get; set; }
	}
}
