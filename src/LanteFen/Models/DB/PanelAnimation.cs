/*
 * Maps one row of the panel_animation SQLite table to an object, and lets a loader fill it field
 * by field through typed setters that dispatch on a name string. The integer and string setters
 * copy the value into the matching property. Every other typed setter does nothing, so values of
 * those types are dropped.
 */
using System;
using EvdaFen.Data;
using SQLite;

namespace LanteFen.Models.DB
{
	[Table("panel_animation")]
	public class PanelAnimation : IDataAccessObject
	{
		[PrimaryKey]
		[AutoIncrement]
		[Column("panel_animation_id")]
		public int PanelAnimationId { get; set; }

		[Indexed]
		[Column("animation_type")]
		public string AnimationType { get; set; }

		[Indexed]
		[Column("character_id")]
		public int CharacterId { get; set; }

		[Indexed]
		[Column("face_animation")]
		public int FaceAnimation { get; set; }

		[Indexed]
		[Column("body_animation")]
		public int BodyAnimation { get; set; }

		/// <summary>
		/// The case labels are the C# property names, not the snake_case column names in the
		/// attributes, so callers must pass "CharacterId" rather than "character_id". Any unmatched
		/// name, including one that differs only in letter case, is ignored without error.
		/// </summary>
		public virtual void SetInt(string columnName, int value)
		{
			switch (columnName)
			{
				case "PanelAnimationId":
					this.PanelAnimationId = value;
					break;

				case "CharacterId":
					this.CharacterId = value;
					break;

				case "FaceAnimation":
					this.FaceAnimation = value;
					break;

				case "BodyAnimation":
					this.BodyAnimation = value;
					break;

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
		/// AnimationType is the only string property, so it is the one name accepted here.
		/// </summary>
		public virtual void SetString(string columnName, string value)
		{
			switch (columnName)
			{
				case "AnimationType":
					this.AnimationType = value;
					break;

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

		public virtual void SetInt16(string columnName, Int16 value)
		{
		}

		public virtual void SetUInt16(string columnName, UInt16 value)
		{
		}

		public virtual void SetUInt32(string columnName, UInt32 value)
		{
		}

		public virtual void SetLong(string columnName, Int64 value)
		{
		}

		public virtual void SetDecimal(string columnName, decimal value)
		{
		}

		public virtual void SetByteArray(string columnName, Byte[] value)
		{
		}
		
	}
}
