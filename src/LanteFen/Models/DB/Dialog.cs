/*
 * Maps one row of the dialog table to an object through sqlite-net attributes on its properties,
 * and lets a loader fill it one value at a time through the typed Set methods. Each setter picks
 * its target by comparing the given name with the C# property name, not with the snake_case column
 * name. Names it does not know are ignored. Only SetInt and SetString store anything, because the
 * other typed setters have no matching property here and drop their value.
 */
using System;
using EvdaFen.Data;
using SQLite;

namespace LanteFen.Models.DB
{
	[Table("dialog")]
	public class Dialog : IDataAccessObject, IDataSetter
	{
		/// <summary>
		/// Names must match the property name exactly, including case. SetInt("DialogOrder", 3)
		/// sets DialogOrder to 3, while SetInt("dialog_order", 3) or a null name falls to default
		/// and leaves the object unchanged.
		/// </summary>
		public virtual void SetInt(string columnName, int value)
		{
			switch (columnName)
			{
			case "DialogId":
				this.DialogId = value;
				return;
			case "DialogGroupId":
				this.DialogGroupId = value;
				return;
			case "CharacterId":
				this.CharacterId = value;
				return;
			case "FaceAnimation":
				this.FaceAnimation = value;
				return;
			case "BodyAnimation":
				this.BodyAnimation = value;
				return;
			case "ItemId":
				this.ItemId = value;
				return;
			case "StructureId":
				this.StructureId = value;
				return;
			case "DialogOrder":
				this.DialogOrder = value;
				return;
			default:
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

		/// <summary>
		/// A null name returns at once. A null value for a known name is stored as null.
		/// </summary>
		public virtual void SetString(string columnName, string value)
		{
			string name = columnName;
			if (name == null)
			{
				return;
			}
			if (!(name == "IconPath"))
			{
				if (!(name == "DialogText"))
				{
					return;
				}
				this.DialogText = value;
				return;
			}
			else
			{
				this.IconPath = value;
				return;
			}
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

		/// <summary>
		/// DialogId is the auto-incremented primary key.
		/// </summary>
		[PrimaryKey]
		[Column("dialog_id")]
		[AutoIncrement]
		public int DialogId { get; set; }

		/// <summary>
		/// The group, character and animation ids and DialogOrder are indexed, so lookups by those
		/// columns can use the index.
		/// </summary>
		[Column("dialog_group_id")]
		[Indexed]
		public int DialogGroupId { get; set; }

		[Column("character_id")]
		[Indexed]
		public int CharacterId { get; set; }

		[Indexed]
		[Column("face_animation")]
		public int FaceAnimation { get; set; }

		[Indexed]
		[Column("body_animation")]
		public int BodyAnimation { get; set; }

		[Column("item_id")]
		public int ItemId { get; set; }

		[Column("structure_id")]
		public int StructureId { get; set; }

		[Column("icon_path")]
		public string IconPath { get; set; }

		[Indexed]
		[Column("dialog_order")]
		public int DialogOrder { get; set; }

		[Column("dialog_text")]
		public string DialogText { get; set; }
	}
}
