/*
 * Maps a row of the dialog_group table, which holds only its own key and the id of another dialog
 * group. A loader sets those two ints by property name through SetInt. Every other typed setter
 * discards its value, since the table has no columns of those types.
 */
using System;
using EvdaFen.Data;
using SQLite;

namespace LanteFen.Models.DB
{
	[Table("dialog_group")]
	public class DialogGroup : IDataAccessObject, IDataSetter
	{
		/// <summary>
		/// Any name other than DialogGroupId or NextDialogGroupId, including null, returns without
		/// change.
		/// </summary>
		public virtual void SetInt(string columnName, int value)
		{
			string name = columnName;
			if (name == null)
			{
				return;
			}
			if (!(name == "DialogGroupId"))
			{
				if (!(name == "NextDialogGroupId"))
				{
					return;
				}
				this.NextDialogGroupId = value;
				return;
			}
			else
			{
				this.DialogGroupId = value;
				return;
			}
		}

		public virtual void SetFloat(string columnName, float value)
		{
		}

		public virtual void SetDouble(string columnName, double value)
		{
		}

		public virtual void SetBool(string columnName, bool value)
		{
		}

		public virtual void SetString(string columnName, string value)
		{
		}

		public virtual void SetDateTime(string columnName, DateTime value)
		{
		}

		public virtual void SetByte(string columnName, byte value)
		{
		}

		public virtual void SetSByte(string columnName, sbyte value)
		{
		}

		public virtual void SetInt16(string columnName, short value)
		{
		}

		public virtual void SetUInt16(string columnName, ushort value)
		{
		}

		public virtual void SetUInt32(string columnName, uint value)
		{
		}

		public virtual void SetLong(string columnName, long value)
		{
		}

		public virtual void SetDecimal(string columnName, decimal value)
		{
		}

		public virtual void SetByteArray(string columnName, byte[] value)
		{
		}

		[AutoIncrement]
		[PrimaryKey]
		[Column("dialog_group_id")]
		public int DialogGroupId { get; set; }

		/// <summary>
		/// Indexed, so finding groups whose next id equals a given value can use the index.
		/// </summary>
		[Column("next_dialog_group_id")]
		[Indexed]
		public int NextDialogGroupId { get; set; }
	}
}
