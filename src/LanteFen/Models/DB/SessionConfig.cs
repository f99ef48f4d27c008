/*
 * Maps one row of the session_config table to an object whose integer fields hold base, minimum
 * and maximum effort values for boat, market and guest items, using SQLite-net attributes for the
 * table, column and key mapping. The IDataAccessObject setters also let a loader assign fields by
 * property name and value type. Only SetInt assigns anything, because every mapped field is an
 * int. The other typed setters are empty, so a value sent through them is dropped.
 */
using SQLite;
using System;
using EvdaFen.Data;

namespace LanteFen.Models.DB {
	
	[Table("session_config")]
	public class SessionConfig : IDataAccessObject {
		/// <summary>
		/// Auto-incremented primary key, which SQLite assigns on insert.
		/// </summary>
		[AutoIncrement, PrimaryKey, Column("session_config_id")]
		public int SessionConfigId { get; set; }
		[Column("boat_raw_item_base_effort_value")]
		public int BoatRawItemBaseEffortValue { get; set; }
		[Column("boat_craft_item_base_effort_value")]
		public int BoatCraftItemBaseEffortValue { get; set; }
		[Column("market_item_min_effort_value")]
		public int MarketItemMinEffortValue { get; set; }
		/// <summary>
		/// Nothing here checks that a minimum is at most its maximum, so a row with min 10 and max
		/// 5 loads as it is.
		/// </summary>
		[Column("market_item_max_effort_value")]
		public int MarketItemMaxEffortValue { get; set; }
		[Column("guest_item_min_effort_value")]
		public int GuestItemMinEffortValue { get; set; }
		[Column("guest_item_max_effort_value")]
		public int GuestItemMaxEffortValue { get; set; }
		
		public virtual void SetInt(string columnName, int value) {
			// The switch matches the C# property name, not the snake_case column name, and
			// compares case-sensitively. "SessionConfigId" sets the key, while "session_config_id"
			// or a null name matches no case and leaves the object unchanged.
			switch (columnName) {
				case "SessionConfigId":
					SessionConfigId = value;
					break;
				case "BoatRawItemBaseEffortValue":
					BoatRawItemBaseEffortValue = value;
					break;
				case "BoatCraftItemBaseEffortValue":
					BoatCraftItemBaseEffortValue = value;
					break;
				case "MarketItemMinEffortValue":
					MarketItemMinEffortValue = value;
					break;
				case "MarketItemMaxEffortValue":
					MarketItemMaxEffortValue = value;
					break;
				case "GuestItemMinEffortValue":
					GuestItemMinEffortValue = value;
					break;
				case "GuestItemMaxEffortValue":
					GuestItemMaxEffortValue = value;
					break;
			}
		}
		
		public virtual void SetFloat(string columnName, float value) {
		}
		
		public virtual void SetDouble(string columnName, double value) {
		}
		
		public virtual void SetBool(string columnName, bool value) {
		}
		
		public virtual void SetString(string columnName, string value) {
		}
		
		public virtual void SetDateTime(string columnName, DateTime value) {
		}
		
		public virtual void SetByte(string columnName, byte value) {
		}
		
		public virtual void SetSByte(string columnName, sbyte value) {
		}
		
		public virtual void SetInt16(string columnName, short value) {
		}
		
		public virtual void SetUInt16(string columnName, ushort value) {
		}
		
		public virtual void SetUInt32(string columnName, uint value) {
		}
		
		public virtual void SetLong(string columnName, long value) {
		}
		
		public virtual void SetDecimal(string columnName, decimal value) {
		}
		
		public virtual void SetByteArray(string columnName, byte[] value) {
		}

	}
}
