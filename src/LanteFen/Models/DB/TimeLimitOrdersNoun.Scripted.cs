/*
 * Maps TimeLimitOrdersNoun onto time_limit_orders_noun with an auto-incremented int key, the npc
 * text, the level_show_from number and four separate text columns adjective_1 to adjective_4, none
 * of them indexed.
 */
using SQLite;

namespace LanteFen.Models.DB
{
	[Table("time_limit_orders_noun")]
	public partial class TimeLimitOrdersNoun
	{
		[Column("time_limit_orders_noun_id"), PrimaryKey, AutoIncrement]
		public int TimeLimitOrdersNounId { get; set; }

		[Column("npc")]
		public string Npc { get; set; }

		[Column("level_show_from")]
		public int LevelShowFrom { get; set; }

		[Column("adjective_1")]
		public string Adjective1 { get; set; }

		[Column("adjective_2")]
		public string Adjective2 { get; set; }

		[Column("adjective_3")]
		public string Adjective3 { get; set; }

		[Column("adjective_4")]
		public string Adjective4 { get; set; }
	}
}
