/*
 * Describes a SQLite database manager. The manager exposes where the database loads from, its
 * name, its attachment names and its connection state, with calls to connect, reset and connect,
 * disconnect, remove, and upgrade from a previous version given as a list of integers. A unit of
 * work marks entities as new, dirty or deleted, and offers commit and rollback.
 */
using System.Collections.Generic;
using SQLite;

namespace EvdaFen.Data
{
	public enum LoadDatabaseFrom
	{
		StreamingAssets,
		StreamingAssetsBase
	}

	public interface ISQLiteDatabaseManager
	{
		LoadDatabaseFrom From {get;}
		string Name {get;}
		IList<string> AttachmentNames {get;}
		bool IsConnected {get;}
		ISQLiteConnection Connection {get;}
		void Connect();
		void ResetAndConnect();
		void Disconnect();
		void Remove();
		void Upgrade(IList<int> previousVersion);
	}

	public interface IUnitOfWork
	{
		void MarkDirty(IDataAccessObject entity);
		void MarkNew(IDataAccessObject entity);
		void MarkDeleted(IDataAccessObject entity);
		void Commit();
		void Rollback();
	}
}
