// Stands in for the game's servers: an in-memory table of rows, with an id column that counts up.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Server
{
	/// <summary>
	/// A stored row; a missing column reads as null.
	/// </summary>
	public class Row : Dictionary<string, object>
	{
		public Row() { }

		public Row(IDictionary<string, object> copy) : base(copy) { }

		public new object this[string column]
		{
			get { object v; return TryGetValue(column, out v) ? v : null; }
			set { base[column] = value; }
		}
	}

	public class Table
	{
		public readonly string IdColumn;
		public readonly string[] Columns;
		public readonly List<Row> Rows = new List<Row>();
		private long nextId = 1;

		public Table(string idColumn, params string[] columns)
		{
			IdColumn = idColumn;
			Columns = columns;
		}

		/// <summary>
		/// Adds the row, giving it the next id; returns it.
		/// </summary>
		public Row Insert(Row row)
		{
			row[IdColumn] = nextId++;
			Rows.Add(row);
			return row;
		}

		public IEnumerable<Row> Where(Func<Row, bool> test)
		{
			return Rows.Where(test).ToList();
		}

		public Row First(Func<Row, bool> test)
		{
			return Rows.FirstOrDefault(test);
		}

		public Row ById(string id)
		{
			return First(r => Same(r[IdColumn], id));
		}

		public int Delete(Func<Row, bool> test)
		{
			return Rows.RemoveAll(r => test(r));
		}

		/// <summary>
		/// A find answer: {"header": columns, "rows": [[values in column order]]}.
		/// </summary>
		public Row Matrix(IEnumerable<Row> rows, string[] columns = null)
		{
			columns = columns ?? Columns;
			return new Row
			{
				{ "header", columns },
				{ "rows", rows.Select(r => columns.Select(c => r.ContainsKey(c) ? r[c] : null).ToArray()).ToList() },
			};
		}

		/// <summary>
		/// Values compare as text, so the id 3 and the form field "3" are the same.
		/// </summary>
		public static bool Same(object a, object b)
		{
			if (a == null || b == null)
			{
				return a == null && b == null;
			}
			return Convert.ToString(a, System.Globalization.CultureInfo.InvariantCulture) == Convert.ToString(b, System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
