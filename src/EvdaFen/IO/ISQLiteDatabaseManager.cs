/*
 * Declares a database-source enum, a SQLite database manager and a unit of work. These match the
 * members of the Data namespace types but are separate types. A class that implements one
 * interface does not implement the other, and enum values need a cast to cross between the
 * namespaces.
 */
using System.Collections.Generic;
using SQLite;

namespace EvdaFen.IO
{
	/// <summary>
	/// This enum is distinct from the Data namespace enum of the same name, even though both have
	/// identical members.
	/// </summary>
	public enum LoadDatabaseFrom
	{
		StreamingAssets,
		StreamingAssetsBase
	}

	/// <summary>
	/// Same contract as EvdaFen.Data.ISQLiteDatabaseManager, declared in the IO namespace.
	/// </summary>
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
