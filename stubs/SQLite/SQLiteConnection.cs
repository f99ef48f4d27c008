// Stands in for the sqlite-net connection of the variant the game uses, handing the SQL on to Microsoft.Data.Sqlite.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Microsoft.Data.Sqlite;

namespace SQLite
{
	[Flags]
	public enum SQLiteOpenFlags
	{
		ReadOnly = 1,
		ReadWrite = 2,
		Create = 4,
		NoMutex = 0x8000,
		FullMutex = 0x10000,
		SharedCache = 0x20000,
		PrivateCache = 0x40000
	}

	public interface ISQLiteConnection : IDisposable
	{
		bool IsInTransaction { get; }
		int TransactionDepth { get; }
		int CreateTable<T>();
		TableQuery<T> Table<T>();
		int Insert(object obj);
		int Update(object obj);
		int Delete(object obj);
		int DeleteAll<T>();
		int Execute(string query, params object[] args);
		T ExecuteScalar<T>(string query, params object[] args);
		List<object[]> Query(string query, params object[] args);
		void BeginTransaction();
		void Commit();
		void Rollback();
		void RunInTransaction(Action action);
		void Close();
	}

	public class SQLiteConnection : ISQLiteConnection
	{
		private readonly SqliteConnection _connection;
		private readonly object _lock = new object();
		private readonly Random _rand = new Random();
		private int _transactionDepth;

		public SQLiteConnection(string databasePath, SQLiteOpenFlags openFlags)
		{
			var builder = new SqliteConnectionStringBuilder();
			builder.DataSource = databasePath;
			// Only ReadWrite, Create, SharedCache and PrivateCache shape the connection here.
			// NoMutex and FullMutex are dropped, unlike sqlite-net, which hands every flag to
			// sqlite3_open_v2; most calls take _lock instead.
			if ((openFlags & SQLiteOpenFlags.ReadWrite) == 0)
				builder.Mode = SqliteOpenMode.ReadOnly;
			else if ((openFlags & SQLiteOpenFlags.Create) == 0)
				builder.Mode = SqliteOpenMode.ReadWrite;
			else
				builder.Mode = SqliteOpenMode.ReadWriteCreate;
			if ((openFlags & SQLiteOpenFlags.SharedCache) != 0)
				builder.Cache = SqliteCacheMode.Shared;
			else if ((openFlags & SQLiteOpenFlags.PrivateCache) != 0)
				builder.Cache = SqliteCacheMode.Private;
			// Each connection owns its file handle and attachments, as a native sqlite3 handle does.
			builder.Pooling = false;

			DatabasePath = databasePath;
			_connection = new SqliteConnection(builder.ToString());
			_connection.Open();
		}

		public string DatabasePath { get; private set; }

		public bool IsInTransaction
		{
			get { return _transactionDepth > 0; }
		}

		public int TransactionDepth
		{
			get { return _transactionDepth; }
		}

		/// <summary>
		/// Creates the table of T if it is missing, else adds the columns it lacks; then creates the
		/// indexes of the [Indexed] columns.
		/// </summary>
		public int CreateTable<T>()
		{
			var map = TableMapping.Get(typeof(T));
			var existing = new HashSet<string>(
				Query("pragma table_info(\"" + map.TableName + "\")").Select(row => (string)row[1]),
				StringComparer.OrdinalIgnoreCase);

			int count;
			if (existing.Count == 0)
			{
				var decls = map.Columns.Select(c => c.Declaration());
				count = Execute("create table if not exists \"" + map.TableName + "\"(\n" + string.Join(",\n", decls.ToArray()) + ")");
			}
			else
			{
				count = 0;
				foreach (var column in map.Columns.Where(c => !existing.Contains(c.Name)))
				{
					count += Execute("alter table \"" + map.TableName + "\" add column " + column.Declaration());
				}
			}

			foreach (var column in map.Columns.Where(c => c.IsIndexed))
			{
				Execute("create index if not exists \"" + map.TableName + "_" + column.Name + "\" on \"" + map.TableName + "\"(\"" + column.Name + "\")");
			}

			return count;
		}

		/// <summary>
		/// Unlike sqlite-net, which turns Where and OrderBy into SQL, each enumeration of this
		/// query reads every row of the table and filters and sorts them in memory.
		/// </summary>
		public TableQuery<T> Table<T>()
		{
			return new TableQuery<T>(this);
		}

		/// <summary>
		/// An AutoIncrement key is always chosen by SQLite (whatever the object holds, e.g. a -1
		/// placeholder) and written back to the object.
		/// </summary>
		public int Insert(object obj)
		{
			if (obj == null)
				return 0;

			var map = TableMapping.Get(obj.GetType());
			var columns = map.Columns.Where(c => !c.IsAutoInc).ToArray();
			string sql;
			if (columns.Length == 0)
			{
				sql = "insert into \"" + map.TableName + "\" default values";
			}
			else
			{
				sql = "insert into \"" + map.TableName + "\"(" + string.Join(",", columns.Select(c => "\"" + c.Name + "\"").ToArray()) + ")" +
					" values (" + string.Join(",", columns.Select(c => "?").ToArray()) + ")";
			}

			lock (_lock)
			{
				int count = Execute(sql, columns.Select(c => c.GetValue(obj)).ToArray());
				var autoIncPK = map.PK != null && map.PK.IsAutoInc && !columns.Contains(map.PK) ? map.PK : null;
				if (autoIncPK != null)
				{
					long id = ExecuteScalar<long>("select last_insert_rowid()");
					autoIncPK.Property.SetValue(obj, Convert.ChangeType(id, autoIncPK.StoredType, CultureInfo.InvariantCulture), null);
				}
				return count;
			}
		}

		public int Update(object obj)
		{
			if (obj == null)
				return 0;

			var map = TableMapping.Get(obj.GetType());
			if (map.PK == null)
				throw new NotSupportedException("Cannot update " + map.TableName + ": it has no PK");

			var columns = map.Columns.Where(c => c != map.PK).ToArray();
			var args = columns.Select(c => c.GetValue(obj)).ToList();
			args.Add(map.PK.GetValue(obj));
			return Execute("update \"" + map.TableName + "\" set " + string.Join(",", columns.Select(c => "\"" + c.Name + "\" = ?").ToArray()) +
				" where \"" + map.PK.Name + "\" = ?", args.ToArray());
		}

		public int Delete(object obj)
		{
			var map = TableMapping.Get(obj.GetType());
			if (map.PK == null)
				throw new NotSupportedException("Cannot delete " + map.TableName + ": it has no PK");

			return Execute("delete from \"" + map.TableName + "\" where \"" + map.PK.Name + "\" = ?", map.PK.GetValue(obj));
		}

		public int DeleteAll<T>()
		{
			return Execute("delete from \"" + TableMapping.Get(typeof(T)).TableName + "\"");
		}

		public int Execute(string query, params object[] args)
		{
			lock (_lock)
			{
				using (var command = CreateCommand(query, args))
				{
					return command.ExecuteNonQuery();
				}
			}
		}

		public T ExecuteScalar<T>(string query, params object[] args)
		{
			lock (_lock)
			{
				using (var command = CreateCommand(query, args))
				{
					object value = command.ExecuteScalar();
					if (value == null || value is DBNull)
						return default(T);

					var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
					return (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
				}
			}
		}

		/// <summary>
		/// Rows as arrays of column values; integers that fit come back as int.
		/// </summary>
		public List<object[]> Query(string query, params object[] args)
		{
			var rows = new List<object[]>();
			lock (_lock)
			{
				using (var command = CreateCommand(query, args))
				using (var reader = command.ExecuteReader())
				{
					while (reader.Read())
					{
						var row = new object[reader.FieldCount];
						for (int i = 0; i < row.Length; i++)
						{
							object value = reader.IsDBNull(i) ? null : reader.GetValue(i);
							if (value is long && (long)value >= int.MinValue && (long)value <= int.MaxValue)
								value = (int)(long)value;
							row[i] = value;
						}
						rows.Add(row);
					}
				}
			}
			return rows;
		}

		/// <summary>
		/// Reads every row of T's table, each filled through its IDataSetter methods when it has
		/// them, else through its mapped properties.
		/// </summary>
		internal List<T> LoadAll<T>()
		{
			var map = TableMapping.Get(typeof(T));
			var result = new List<T>();
			lock (_lock)
			{
				using (var command = CreateCommand("select * from \"" + map.TableName + "\"", null))
				using (var reader = command.ExecuteReader())
				{
					var columns = new TableMapping.Column[reader.FieldCount];
					for (int i = 0; i < columns.Length; i++)
						columns[i] = map.FindColumn(reader.GetName(i));

					while (reader.Read())
					{
						T obj = (T)Activator.CreateInstance(typeof(T));
						for (int i = 0; i < columns.Length; i++)
						{
							if (columns[i] != null)
								columns[i].Read(obj, reader, i);
						}
						result.Add(obj);
					}
				}
			}
			return result;
		}

		public void BeginTransaction()
		{
			lock (_lock)
			{
				if (_transactionDepth != 0)
					throw new InvalidOperationException("Cannot begin a transaction while already in a transaction.");

				_transactionDepth = 1;
				Execute("begin transaction");
			}
		}

		public void Commit()
		{
			lock (_lock)
			{
				if (_transactionDepth != 0)
				{
					_transactionDepth = 0;
					Execute("commit");
				}
			}
		}

		public void Rollback()
		{
			lock (_lock)
			{
				if (_transactionDepth > 0)
				{
					_transactionDepth = 0;
					Execute("rollback");
				}
			}
		}

		/// <summary>
		/// Runs the action inside a savepoint, so it nests in an open transaction; any exception
		/// rolls back the whole transaction and is thrown on.
		/// </summary>
		public void RunInTransaction(Action action)
		{
			try
			{
				lock (_lock)
				{
					var savePoint = SaveTransactionPoint();
					action();
					Release(savePoint);
				}
			}
			catch (Exception)
			{
				Rollback();
				throw;
			}
		}

		private string SaveTransactionPoint()
		{
			int depth = _transactionDepth++;
			string savePoint = "S" + _rand.Next(short.MaxValue) + "D" + depth;
			Execute("savepoint " + savePoint);
			return savePoint;
		}

		private void Release(string savePoint)
		{
			int depth = int.Parse(savePoint.Substring(savePoint.IndexOf('D') + 1), CultureInfo.InvariantCulture);
			if (depth < 0 || depth >= _transactionDepth)
				throw new ArgumentException("savePoint is not valid, and should be the result of a call to SaveTransactionPoint.", "savePoint");

			_transactionDepth = depth;
			Execute("release " + savePoint);
		}

		public void Close()
		{
			lock (_lock)
			{
				_connection.Close();
			}
		}

		public void Dispose()
		{
			Close();
			_connection.Dispose();
		}

		private SqliteCommand CreateCommand(string query, object[] args)
		{
			var command = _connection.CreateCommand();
			if (args != null && args.Length > 0)
			{
				command.CommandText = NumberParameters(query);
				for (int i = 0; i < args.Length; i++)
				{
					command.Parameters.AddWithValue("?" + (i + 1), TableMapping.ToStored(args[i]));
				}
			}
			else
			{
				command.CommandText = query;
			}
			return command;
		}

		/// <summary>
		/// Gives each bare ? outside quotes the number SQLite would give it (one past the highest
		/// so far), since Microsoft.Data.Sqlite binds parameters by name only.
		/// </summary>
		private static string NumberParameters(string query)
		{
			var sql = new System.Text.StringBuilder(query.Length + 8);
			int highest = 0;
			char quote = '\0';
			for (int i = 0; i < query.Length; i++)
			{
				char c = query[i];
				sql.Append(c);
				if (quote != '\0')
				{
					if (c == quote)
						quote = '\0';
				}
				else if (c == '\'' || c == '"' || c == '`')
				{
					quote = c;
				}
				else if (c == '[')
				{
					quote = ']';
				}
				else if (c == '?')
				{
					int start = i + 1, end = start;
					while (end < query.Length && char.IsDigit(query[end]))
						end++;
					if (end == start)
					{
						sql.Append(++highest);
					}
					else
					{
						highest = Math.Max(highest, int.Parse(query.Substring(start, end - start), CultureInfo.InvariantCulture));
					}
				}
			}
			return sql.ToString();
		}
	}

	/// <summary>
	/// How a row class maps to its table: the inherited [Table] name, and one column per public
	/// read-write property not marked [Ignore], named by [Column].
	/// </summary>
	internal class TableMapping
	{
		private static readonly ConcurrentDictionary<Type, TableMapping> Mappings = new ConcurrentDictionary<Type, TableMapping>();

		public string TableName { get; private set; }
		public Column[] Columns { get; private set; }
		public Column PK { get; private set; }

		public static TableMapping Get(Type type)
		{
			return Mappings.GetOrAdd(type, t => new TableMapping(t));
		}

		private TableMapping(Type type)
		{
			var table = (TableAttribute)type.GetCustomAttributes(typeof(TableAttribute), true).FirstOrDefault();
			TableName = table != null && table.Name != null ? table.Name : type.Name;

			var names = new HashSet<string>();
			var properties = new List<PropertyInfo>();
			for (var t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (var p in t.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
				{
					if (p.CanRead && p.CanWrite && p.GetGetMethod() != null && p.GetSetMethod() != null &&
						p.GetIndexParameters().Length == 0 && names.Add(p.Name))
					{
						properties.Add(p);
					}
				}
			}

			Columns = properties
				.Where(p => !Attribute.IsDefined(p, typeof(IgnoreAttribute), true))
				.Select(p => new Column(p))
				.ToArray();
			PK = Columns.FirstOrDefault(c => c.IsPK);
		}

		public Column FindColumn(string name)
		{
			return Columns.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
		}

		public static object ToStored(object value)
		{
			if (value == null)
				return DBNull.Value;
			if (value is bool)
				return (bool)value ? 1 : 0;
			if (value is Enum)
				return Convert.ToInt32(value, CultureInfo.InvariantCulture);
			if (value is DateTime)
				return ((DateTime)value).Ticks;
			if (value is float)
				return (double)(float)value;
			if (value is decimal)
				return (double)(decimal)value;
			return value;
		}

		internal class Column
		{
			public PropertyInfo Property { get; private set; }
			public string Name { get; private set; }
			public Type StoredType { get; private set; }
			public bool IsPK { get; private set; }
			public bool IsAutoInc { get; private set; }
			public bool IsIndexed { get; private set; }

			public Column(PropertyInfo property)
			{
				Property = property;
				var column = (ColumnAttribute)property.GetCustomAttributes(typeof(ColumnAttribute), true).FirstOrDefault();
				Name = column != null && column.Name != null ? column.Name : property.Name;
				StoredType = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
				IsPK = Attribute.IsDefined(property, typeof(PrimaryKeyAttribute), true);
				IsAutoInc = Attribute.IsDefined(property, typeof(AutoIncrementAttribute), true);
				IsIndexed = Attribute.IsDefined(property, typeof(IndexedAttribute), true);
			}

			public object GetValue(object obj)
			{
				return Property.GetValue(obj, null);
			}

			public string Declaration()
			{
				string decl = "\"" + Name + "\" " + SqlType();
				if (IsPK)
					decl += " primary key";
				if (IsAutoInc)
					decl += " autoincrement";
				return decl;
			}

			/// <summary>
			/// Strings get a bare varchar, where sqlite-net writes varchar with a maximum length
			/// (140 unless [MaxLength] says otherwise). A Guid property throws here, though
			/// sqlite-net maps it to varchar(36).
			/// </summary>
			private string SqlType()
			{
				var t = StoredType;
				if (t == typeof(bool) || t == typeof(byte) || t == typeof(sbyte) || t == typeof(short) || t == typeof(ushort) ||
					t == typeof(int) || t == typeof(uint) || t.IsEnum)
					return "integer";
				if (t == typeof(long) || t == typeof(DateTime))
					return "bigint";
				if (t == typeof(float) || t == typeof(double) || t == typeof(decimal))
					return "float";
				if (t == typeof(string))
					return "varchar";
				if (t == typeof(byte[]))
					return "blob";
				throw new NotSupportedException("Don't know about " + t);
			}

			/// <summary>
			/// Hands the column value at ordinal i to the row: to the IDataSetter method of the
			/// property's type, under the property's name, or else to the property itself. A NULL
			/// leaves a value-type property at its default.
			/// </summary>
			public void Read(object obj, SqliteDataReader reader, int i)
			{
				bool isNull = reader.IsDBNull(i);
				var t = StoredType;
				var setter = obj as IDataSetter;
				if (setter == null)
				{
					Property.SetValue(obj, isNull ? null : ReadValue(reader, i, t), null);
					return;
				}

				string name = Property.Name;
				if (t == typeof(string))
					setter.SetString(name, isNull ? null : reader.GetString(i));
				else if (t == typeof(byte[]))
					setter.SetByteArray(name, isNull ? null : (byte[])reader.GetValue(i));
				else if (isNull)
					return;
				else if (t == typeof(int) || t.IsEnum)
					setter.SetInt(name, (int)reader.GetInt64(i));
				else if (t == typeof(bool))
					setter.SetBool(name, reader.GetInt64(i) != 0);
				else if (t == typeof(float))
					setter.SetFloat(name, (float)reader.GetDouble(i));
				else if (t == typeof(double))
					setter.SetDouble(name, reader.GetDouble(i));
				else if (t == typeof(long))
					setter.SetLong(name, reader.GetInt64(i));
				else if (t == typeof(DateTime))
					setter.SetDateTime(name, (DateTime)ReadValue(reader, i, t));
				else if (t == typeof(byte))
					setter.SetByte(name, (byte)reader.GetInt64(i));
				else if (t == typeof(sbyte))
					setter.SetSByte(name, (sbyte)reader.GetInt64(i));
				else if (t == typeof(short))
					setter.SetInt16(name, (short)reader.GetInt64(i));
				else if (t == typeof(ushort))
					setter.SetUInt16(name, (ushort)reader.GetInt64(i));
				else if (t == typeof(uint))
					setter.SetUInt32(name, (uint)reader.GetInt64(i));
				else if (t == typeof(decimal))
					setter.SetDecimal(name, (decimal)reader.GetDouble(i));
			}

			private static object ReadValue(SqliteDataReader reader, int i, Type t)
			{
				if (t == typeof(string))
					return reader.GetString(i);
				if (t == typeof(byte[]))
					return (byte[])reader.GetValue(i);
				if (t == typeof(bool))
					return reader.GetInt64(i) != 0;
				if (t.IsEnum)
					return Enum.ToObject(t, reader.GetInt64(i));
				if (t == typeof(DateTime))
				{
					if (reader.GetFieldType(i) == typeof(long))
						return new DateTime(reader.GetInt64(i));
					return DateTime.Parse(reader.GetString(i), CultureInfo.InvariantCulture);
				}
				if (t == typeof(float) || t == typeof(double) || t == typeof(decimal))
					return Convert.ChangeType(reader.GetDouble(i), t, CultureInfo.InvariantCulture);
				return Convert.ChangeType(reader.GetInt64(i), t, CultureInfo.InvariantCulture);
			}
		}
	}
}
