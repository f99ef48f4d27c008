using System.Collections.Generic;
using SQLite;

namespace EvdaFen.Data
{
	/// <summary>
	/// Queues new, changed and deleted objects and writes them through Connection on Commit: new
	/// ones first, then changed, then deleted. An object is queued once, and a new object deleted
	/// before the commit is never written.
	/// </summary>
	public class UnitOfWork : IUnitOfWork
	{
		private readonly object _lock = new object();
		private List<IDataAccessObject> _new = new List<IDataAccessObject>();
		private List<IDataAccessObject> _dirty = new List<IDataAccessObject>();
		private List<IDataAccessObject> _deleted = new List<IDataAccessObject>();

		/// <summary>
		/// Set while the database is connected; without it Commit keeps everything queued.
		/// </summary>
		public ISQLiteConnection Connection {get; set;}

		public void MarkNew(IDataAccessObject entity)
		{
			lock (_lock)
			{
				if (!Contains(_new, entity))
				{
					_new.Add(entity);
				}
			}
		}

		public void MarkDirty(IDataAccessObject entity)
		{
			lock (_lock)
			{
				if (!Contains(_new, entity) && !Contains(_dirty, entity) && !Contains(_deleted, entity))
				{
					_dirty.Add(entity);
				}
			}
		}

		public void MarkDeleted(IDataAccessObject entity)
		{
			lock (_lock)
			{
				if (Remove(_new, entity))
				{
					return;
				}

				Remove(_dirty, entity);
				if (!Contains(_deleted, entity))
				{
					_deleted.Add(entity);
				}
			}
		}

		public void Commit()
		{
			lock (_lock)
			{
				var connection = Connection;
				if (connection == null)
				{
					return;
				}

				var newObjects = _new;
				var dirtyObjects = _dirty;
				var deletedObjects = _deleted;
				_new = new List<IDataAccessObject>();
				_dirty = new List<IDataAccessObject>();
				_deleted = new List<IDataAccessObject>();

				foreach (var entity in newObjects)
				{
					connection.Insert(entity);
				}
				foreach (var entity in dirtyObjects)
				{
					connection.Update(entity);
				}
				foreach (var entity in deletedObjects)
				{
					connection.Delete(entity);
				}
			}
		}

		/// <summary>
		/// Forgets everything queued; objects already changed in memory keep their values.
		/// </summary>
		public void Rollback()
		{
			lock (_lock)
			{
				_new.Clear();
				_dirty.Clear();
				_deleted.Clear();
			}
		}

		private static bool Contains(List<IDataAccessObject> list, IDataAccessObject entity)
		{
			return list.FindIndex(x => ReferenceEquals(x, entity)) >= 0;
		}

		private static bool Remove(List<IDataAccessObject> list, IDataAccessObject entity)
		{
			int index = list.FindIndex(x => ReferenceEquals(x, entity));
			if (index < 0)
			{
				return false;
			}

			list.RemoveAt(index);
			return true;
		}
	}
}
