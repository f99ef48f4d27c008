using System;
using System.IO;
using EvdaFen.IO;

namespace EvdaFen.UserService
{
	/// <summary>
	/// Keeps a copy of the player's database in the backup folder of the secure documents, the
	/// folder the platform's cloud backup takes along. The copy is renewed at most once a day.
	/// </summary>
	public static class StandardCloudBackupManager
	{
		private const string LastBackupKey = "cloud_backup_last_date";
		private const string DatabaseName = "user.db";

		public static void DailyBackup()
		{
			string today = DateTime.Now.ToString("yyyy-MM-dd");
			if (Preferences.Instance.GetString(LastBackupKey) == today)
			{
				return;
			}

			string database = StoragePath.Instance.GetSecureDocumentPath(DatabaseName);
			if (!File.Exists(database))
			{
				return;
			}

			try
			{
				string backupFolder = StoragePath.Instance.GetSecureDocumentPath("Backup");
				Directory.CreateDirectory(backupFolder);
				File.Copy(database, Path.Combine(backupFolder, DatabaseName), true);
				Preferences.Instance.SetString(LastBackupKey, today);
				Preferences.Instance.Save();
			}
			catch (IOException e)
			{
				EvdaFenDebugTrace.TaggedError("StandardCloudBackupManager", "Backup failed: " + e.Message, e);
			}
		}
	}
}
