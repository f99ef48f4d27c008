using System;
using System.Collections.Generic;
using System.IO;
using EvdaFen.IO;
using SQLite;

namespace EvdaFen.Data
{
	/// <summary>
	/// Opens the named database in the secure document folder and attaches each of the
	/// attachments, loaded from the folder that From names, under its file name without extension.
	/// The named database itself starts as the copy in that folder.
	/// </summary>
	public abstract class SQLiteDatabaseManager : ISQLiteDatabaseManager
	{
		/// <summary>
		/// Where attachments are loaded from, for managers set up without their own choice.
		/// </summary>
		public static LoadDatabaseFrom LoadDatabaseFrom = LoadDatabaseFrom.StreamingAssets;

		/// <summary>
		/// Raised once the named database is open, before anything is attached.
		/// </summary>
		public event Action<ISQLiteConnection> OnPrimaryDBConnected;

		/// <summary>
		/// Raised once the attachments are attached.
		/// </summary>
		public event Action<ISQLiteConnection> Connected;

		public event Action Disconnected;

		public LoadDatabaseFrom From {get; set;}
		public string Name {get; set;}
		public IList<string> AttachmentNames {get; set;}
		public ISQLiteConnection Connection {get; private set;}

		public bool IsConnected
		{
			get { return Connection != null; }
		}

		protected abstract ISQLiteConnection CreateConnection(string path);

		public abstract void Upgrade(IList<int> previousVersion);

		public void Connect()
		{
			if (IsConnected)
			{
				return;
			}

			// A database not yet written (missing or empty) starts as the copy loaded from the same
			// folder as the attachments, when there is one.
			var path = StoragePath.Instance.GetSecureDocumentPath(Name);
			var loaded = GetAttachmentPath(Name);
			if ((!File.Exists(path) || new FileInfo(path).Length == 0) && File.Exists(loaded))
			{
				File.Copy(loaded, path, true);
			}

			var connection = CreateConnection(path);

			var onPrimaryDBConnected = OnPrimaryDBConnected;
			if (onPrimaryDBConnected != null)
			{
				onPrimaryDBConnected(connection);
			}

			if (AttachmentNames != null)
			{
				foreach (var attachmentName in AttachmentNames)
				{
					connection.Execute("ATTACH DATABASE ? AS \"" + Path.GetFileNameWithoutExtension(attachmentName) + "\"", GetAttachmentPath(attachmentName));
				}
			}

			Connection = connection;

			var connected = Connected;
			if (connected != null)
			{
				connected(connection);
			}
		}

		/// <summary>
		/// Starts over with a new user database; the attachments are kept.
		/// </summary>
		public void ResetAndConnect()
		{
			Disconnect();
			RemoveUserDB();
			Connect();
		}

		public void Disconnect()
		{
			var connection = Connection;
			if (connection == null)
			{
				return;
			}

			Connection = null;
			connection.Dispose();

			var disconnected = Disconnected;
			if (disconnected != null)
			{
				disconnected();
			}
		}

		/// <summary>
		/// Deletes the named database and its attachments.
		/// </summary>
		public void Remove()
		{
			RemoveUserDB();

			if (AttachmentNames != null)
			{
				foreach (var attachmentName in AttachmentNames)
				{
					File.Delete(GetAttachmentPath(attachmentName));
				}
			}
		}

		/// <summary>
		/// Deletes the named database only.
		/// </summary>
		public void RemoveUserDB()
		{
			File.Delete(StoragePath.Instance.GetSecureDocumentPath(Name));
		}

		private string GetAttachmentPath(string attachmentName)
		{
			if (From == LoadDatabaseFrom.StreamingAssetsBase)
			{
				return Path.Combine(UnityEngine.Application.streamingAssetsPath, attachmentName);
			}

			return Path.Combine(StoragePath.Instance.GetStreamingAssetsPath(), attachmentName);
		}
	}
}
