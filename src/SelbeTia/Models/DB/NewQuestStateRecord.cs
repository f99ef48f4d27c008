/*
 * Maps each row of the SQLite table "new_quest_state_record" to one object, keyed by its record
 * id, with no logic beyond the column mappings.
 */
using EvdaFen.Data;
using UnityEngine;

namespace SelbeTia.Models.DB{
	[SQLite.Table("new_quest_state_record")]
	public class NewQuestStateRecord : IDataAccessObject {
		
		public NewQuestStateRecord () {

		}
		
		[SQLite.Column("quest_state_record_id"), 
		SQLite.PrimaryKey]
		public int QuestStateRecordId { get; set; }
		
		/// <summary>
		/// Device, user, quest and state columns are each indexed, so queries can select records by
		/// any one of them without scanning the whole table.
		/// </summary>
		[SQLite.Column("device_id"), 
		SQLite.Indexed]		
		public int DeviceId { get;set;}
		
		[SQLite.Column("selbetia_user_id"), 
		SQLite.Indexed]
		public int SelbeTiaUserId { get; set;}
		
		[SQLite.Column("quest_id"), 
		SQLite.Indexed]
		public int QuestId { get; set;}
		
		[SQLite.Column("state"), 
		SQLite.Indexed]
		public string State { get;set;}
		
		[SQLite.Column("is_completed_by_right_iq")]
		public int IsCompletedByRightIq { get;set;}
		
		[SQLite.Column("last_update")]
		public int LastUpdate { get; set;}

	}
}
