using EvdaFen.SelbeTia;
using SQLite;
using UnityEngine;

namespace SelbeTia.Models.DB {
	/// <summary>
	/// Rows map to the "selbetia_user" table. The column names in the attributes must match the
	/// existing schema.
	/// </summary>
	[SQLite.Table("selbetia_user")]
	public class SelbeTiaUser
	{
		/// <summary>
		/// SQLite assigns the id on insert. Until then it is 0, so ProfilePic gives
		/// "0/pro_pic.jpg".
		/// </summary>
		[SQLite.AutoIncrement,
		SQLite.Column("selbetia_user_id"), 
		SQLite.PrimaryKey]
		public int SelbeTiaUserId {get;set;}

		[SQLite.Column("facebook_user_id"), 
		SQLite.Indexed]
		public  string FacebookUserId {get;set;}

		[SQLite.Column("device_unique_id")]
		public  string DeviceUniqueId {get;set;}

		[SQLite.Column("auto_generate_name")]
		public  string AutoGenerateName {get;set;}

		[SQLite.Column("is_registered"),
		SQLite.Indexed]
		public  string IsRegistered {get;set;}

		[SQLite.Column("username")]
		public  string Username {get;set;}

		[SQLite.Column("username_changed"),
		SQLite.Indexed]
		public string UsernameChanged{ get;set;}
		
		[SQLite.Column("password")]
		public  string Password {get;set;}

		[SQLite.Column("email")]
		public  string Email {get;set;}

		[SQLite.Column("status")]
		public  string Status {get;set;}

		/// <summary>
		/// This is a relative path built from the user id, for example id 42 gives
		/// "42/pro_pic.jpg". It changes whenever SelbeTiaUserId changes.
		/// </summary>
		public string ProfilePic {
			get{
				return string.Format("{0}/pro_pic.jpg", SelbeTiaUserId);
			}
		}

		[SQLite.Column("email_confirmation"),
		SQLite.Indexed]
		public  string EmailConfirmation {get;set;}
	}
}
