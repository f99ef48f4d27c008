using System.Collections;
using System.IO;

using UnityEngine;

using SQLite;
using SelbeTia.Models.DB;

namespace SelbeTia
{
	/// <summary>
	/// What the SelbeTia calls share: the SelbeTia database, which holds the cross-promotion apps,
	/// quests and quest states as the server last sent them, and the device and app that
	/// SelbeTiaQuest.Init2 was given.
	/// </summary>
	public static class GlobalData
	{
		public const string DatabaseName = "selbetia.db";

		/// <summary>
		/// Null until InitSelbeTiaDB and again after DetachSelbeTiaDB.
		/// </summary>
		public static ISQLiteConnection Connection {get; private set; }

		public static string DeviceUniqueId {get; set; }

		/// <summary>
		/// The id the quest system gave this device; 0 until Init2 has its answer.
		/// </summary>
		public static int DeviceId {get; set; }

		/// <summary>
		/// The short form of this app, as in NewAppsPriority.AppShortForm.
		/// </summary>
		public static string App {get; set; }

		public static int Platform {get; set; }

		public static string IsBeta {get; set; }

		/// <summary>
		/// Opens the SelbeTia database in the persistent data folder, creating its tables when
		/// they are missing; does nothing while it is open.
		/// </summary>
		public static void InitSelbeTiaDB()
		{
			if (Connection != null)
			{
				return;
			}

			string path = Path.Combine(Application.persistentDataPath, DatabaseName);
			SQLiteConnection connection = new SQLiteConnection(path, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex);
			connection.CreateTable<NewAppsPriority>();
			connection.CreateTable<InitialQuest>();
			connection.CreateTable<NewQuestStateRecord>();
			Connection = connection;
		}

		/// <summary>
		/// Closes the SelbeTia database; the file is kept.
		/// </summary>
		public static void DetachSelbeTiaDB()
		{
			ISQLiteConnection connection = Connection;
			if (connection == null)
			{
				return;
			}

			Connection = null;
			connection.Dispose();
		}

		/// <summary>
		/// A JSON object as a Hashtable (arrays as ArrayLists, numbers as doubles); null when the
		/// text is no JSON object.
		/// </summary>
		public static Hashtable GetJsonData(string json)
		{
			return MiniJSON.jsonDecode(json) as Hashtable;
		}
	}
}
