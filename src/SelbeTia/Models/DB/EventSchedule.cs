/*
 * Maps rows of the SQLite table event_schedule to EventSchedule objects. Each row has its own
 * es_id key and a start and end date.
 */
using EvdaFen.Data;
using System;
using SQLite;

namespace SelbeTia.Models.DB
{
	[Table("event_schedule")]
	public class EventSchedule : IDataAccessObject
	{
		public EventSchedule()
		{
		}

		[PrimaryKey,Column("es_id")]
		public int EsId {get; set; }
		/// <summary>
		/// This column is indexed but not unique, so several schedules can share one e_id, and
		/// lookups by it can avoid a full table scan.
		/// </summary>
		[Indexed,Column("e_id")]
		public int EId {get; set;}
		[Column("start_date")]
		public DateTime StartDate {get; set; }
		[Column("end_date")]
		public DateTime EndDate {get; set; }
		[Indexed, Column("enable")]
		public string Enable {get; set;}
		[Column("period_type"), Indexed]
		public string PeriodType {get; set; }
		[Column("period_info")]
		public string PeriodInfo {get; set; }
		[Column("reset_type"), Indexed]
		public string ResetType {get; set; }
		[Column("last_update")]
		public int LastUpdate {get; set; }
	}
}
