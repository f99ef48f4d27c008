/*
 * Maps a row of the facility_event table: an event tied to a structure by StructureId, with a
 * name, an icon, an unlock level, a period and gem, coin and xp amounts. A loader fills it by
 * property name, setting seven int properties through SetInt and EventName and IconPath through
 * SetString. Unknown and null names leave the object unchanged, and the remaining typed setters
 * discard their values.
 */
using System;
using EvdaFen.Data;
using SQLite;

namespace LanteFen.Models.DB
{
	[Table("facility_event")]
	public class FacilityEvent : IDataAccessObject, IDataSetter
	{
		/// <summary>
		/// Each case writes one property and returns, so one call sets at most one field.
		/// SetInt("EarnXp", 40) stores 40 in EarnXp only.
		/// </summary>
		public virtual void SetInt(string columnName, int value)
		{
			switch (columnName)
			{
			case "FacilityEventId":
				this.FacilityEventId = value;
				return;
			case "StructureId":
				this.StructureId = value;
				return;
			case "UnlockLevel":
				this.UnlockLevel = value;
				return;
			case "Period":
				this.Period = value;
				return;
			case "RushGem":
				this.RushGem = value;
				return;
			case "EarnCoin":
				this.EarnCoin = value;
				return;
			case "EarnXp":
				this.EarnXp = value;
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
		/// EventName is checked before IconPath. A name matching neither returns without writing.
		/// </summary>
		public virtual void SetString(string columnName, string value)
		{
			string name = columnName;
			if (name == null)
			{
				return;
			}
			if (!(name == "EventName"))
			{
				if (!(name == "IconPath"))
				{
					return;
				}
				this.IconPath = value;
				return;
			}
			else
			{
				this.EventName = value;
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

		[Column("facility_event_id")]
		[PrimaryKey]
		[AutoIncrement]
		public int FacilityEventId { get; set; }

		/// <summary>
		/// StructureId is the only indexed column besides the key, so lookups of events for a
		/// structure can use that index.
		/// </summary>
		[Column("structure_id")]
		[Indexed]
		public int StructureId { get; set; }

		[Column("event_name")]
		public string EventName { get; set; }

		[Column("icon_path")]
		public string IconPath { get; set; }

		/// <summary>
		/// UnlockLevel, Period, RushGem, EarnCoin and EarnXp are stored as given, with no range or
		/// sign check.
		/// </summary>
		[Column("unlock_level")]
		public int UnlockLevel { get; set; }

		[Column("period")]
		public int Period { get; set; }

		[Column("rush_gem")]
		public int RushGem { get; set; }

		[Column("earn_coin")]
		public int EarnCoin { get; set; }

		[Column("earn_xp")]
		public int EarnXp { get; set; }
	}
}
