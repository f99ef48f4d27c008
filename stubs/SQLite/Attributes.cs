// Stands in for the mapping attributes of the sqlite-net variant the game uses.
using System;

namespace SQLite
{
	[AttributeUsage(AttributeTargets.Class)]
	public class TableAttribute : Attribute
	{
		public string Name { get; set; }

		public TableAttribute(string name)
		{
			Name = name;
		}
	}

	[AttributeUsage(AttributeTargets.Property)]
	public class ColumnAttribute : Attribute
	{
		public string Name { get; set; }

		public ColumnAttribute(string name)
		{
			Name = name;
		}
	}

	[AttributeUsage(AttributeTargets.Property)]
	public class PrimaryKeyAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Property)]
	public class AutoIncrementAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Property)]
	public class IndexedAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Property)]
	public class IgnoreAttribute : Attribute
	{
	}

	/// <summary>
	/// Implemented by each row class: the loader hands every column of a row to the setter
	/// matching the column's stored type, named after the mapped property.
	/// </summary>
	public interface IDataSetter
	{
		void SetInt(string columnName, int value);
		void SetFloat(string columnName, float value);
		void SetDouble(string columnName, double value);
		void SetBool(string columnName, bool value);
		void SetString(string columnName, string value);
		void SetDateTime(string columnName, DateTime value);
		void SetByte(string columnName, byte value);
		void SetSByte(string columnName, sbyte value);
		void SetInt16(string columnName, short value);
		void SetUInt16(string columnName, ushort value);
		void SetUInt32(string columnName, uint value);
		void SetLong(string columnName, long value);
		void SetDecimal(string columnName, decimal value);
		void SetByteArray(string columnName, byte[] value);
	}
}
