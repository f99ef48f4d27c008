/*
 * Maps rows of the SQLite table event_rank to EventRank objects. Each row is keyed by event_id and
 * holds win and loss counts, two scores and two text fields.
 */
using EvdaFen.Data;
using SQLite;

namespace SelbeTia.Models.DB
{
	[Table("event_rank")]
	public class EventRank : IDataAccessObject
	{
		public EventRank ()
		{
		}

		/// <summary>
		/// The key has no AutoIncrement, so EventId must be set before an insert.
		/// </summary>
		[PrimaryKey, Column("event_id")]
		public int EventId {
			get;
			set;
		}

		[Column("win")]
		public int Win {
			get;
			set;
		}

		[Column("lost")]
		public int Lost {
			get;
			set;
		}

		[Column("rank_score")]
		public int RankScore {
			get;
			set;
		}

		[Column("result_score")]
		public int ResultScore {
			get;
			set;
		}

		[Column("result_pic")]
		public string ResultPic {
			get;
			set;
		}

		[Column("rank_data")]
		public string RankData {
			get;
			set;
		}

		[Column("last_update")]
		public int LastUpdate {
			get;
			set;
		}

	}
}
