/*
 * Maps each row of the SQLite table "new_apps_priority" to one object with one property per
 * column, keyed by the app id; the class holds no logic beyond these column mappings.
 */
using EvdaFen.Data;
using UnityEngine;

namespace SelbeTia.Models.DB{
	[SQLite.Table("new_apps_priority")]
	public class NewAppsPriority : IDataAccessObject {
		
		public NewAppsPriority () {
			
		}
		
		[SQLite.Column("app_id"), 
		SQLite.PrimaryKey]
		public int AppId { get; set; }
		
		[SQLite.Column("app_name")]
		public string AppName { get; set; }
		
		[SQLite.Column("app_short_form")]
		public string AppShortForm { get; set; }
		
		[SQLite.Column("priority")]
		public int Priority { get; set; }
		
		/// <summary>
		/// State and CanDownload are stored as text rather than booleans, and both are indexed so
		/// queries that filter on them avoid scanning the whole table.
		/// </summary>
		[SQLite.Column("state"), SQLite.Indexed]
		public string State { get; set; }
		
		[SQLite.Column("ios_path")]
		public string IosPath { get; set; }
		
		[SQLite.Column("android_path")]
		public string AndroidPath { get; set; }
		
		[SQLite.Column("kindle_path")]
		public string KindlePath { get; set; }
		
		[SQLite.Column("last_update")]
		public int LastUpdate { get; set; }
		
		[SQLite.Column("can_download"), 
		SQLite.Indexed]		
		public string CanDownload { get;set;}

	}
}
