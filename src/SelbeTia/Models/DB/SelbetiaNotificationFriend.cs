namespace SelbeTia.Models.DB
{
	using SQLite;
	
	/// <summary>
	/// The table name uses the "selbetia" prefix, unlike "selbetia_user".
	/// </summary>
	[SQLite.Table("selbetia_notification_friend")]
	public class SelbetiaNotificationFriend
	{
		/// <summary>
		/// SQLite assigns this key on insert, so leave it unset on new rows.
		/// </summary>
		[SQLite.Column("selbetia_notification_id"),
		SQLite.PrimaryKey,
		SQLite.AutoIncrement]
		public int SelbetiaNotificationId { get;set;}

		[SQLite.Column("message_title")]
		public string MessageTitle{ get;set;}

		[SQLite.Column("message_content")]
		public string MessageContent{ get;set;}

		[SQLite.Column("app")]
		public string App{ get;set;}
	}
}
