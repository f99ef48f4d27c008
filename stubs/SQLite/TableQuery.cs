// Stands in for the sqlite-net table query of the variant the game uses; the query runs over the table's rows once read.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace SQLite
{
	/// <summary>
	/// Where and OrderBy each give a new query, leaving this one as it was; nothing is read until
	/// the query is enumerated.
	/// </summary>
	public class TableQuery<T> : IEnumerable<T>
	{
		private readonly SQLiteConnection _connection;
		private readonly Func<IEnumerable<T>, IEnumerable<T>> _apply;

		internal TableQuery(SQLiteConnection connection)
			: this(connection, rows => rows)
		{
		}

		private TableQuery(SQLiteConnection connection, Func<IEnumerable<T>, IEnumerable<T>> apply)
		{
			_connection = connection;
			_apply = apply;
		}

		public TableQuery<T> Where(Expression<Func<T, bool>> predExpr)
		{
			var apply = _apply;
			var predicate = predExpr.Compile();
			return new TableQuery<T>(_connection, rows => apply(rows).Where(predicate));
		}

		public TableQuery<T> OrderBy<U>(Expression<Func<T, U>> orderExpr)
		{
			var apply = _apply;
			var key = orderExpr.Compile();
			return new TableQuery<T>(_connection, rows => apply(rows).OrderBy(key));
		}

		public T First()
		{
			return this.AsEnumerable().First();
		}

		public T FirstOrDefault()
		{
			return this.AsEnumerable().FirstOrDefault();
		}

		public IEnumerator<T> GetEnumerator()
		{
			return _apply(_connection.LoadAll<T>()).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
