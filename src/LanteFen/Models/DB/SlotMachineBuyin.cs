/*
 * Maps a row of slot_machine_buyin, tying a spin type and a buy-in type to an integer buy-in
 * amount and a user level. The two string columns and the level are indexed for lookups. Loading
 * by name goes through two setters: SetInt fills the id, amount and level, and SetString fills the
 * two type strings. All other typed setters ignore their input.
 */
using SQLite;
using System;
using EvdaFen.Data;

namespace LanteFen.Models.DB {
	
	[Table("slot_machine_buyin")]
	public class SlotMachineBuyin : IDataAccessObject {
		[AutoIncrement, PrimaryKey, Column("slot_machine_buyin_id")]
		public int SlotMachineBuyinId { get; set; }
		[Indexed, Column("spin_type")]
		public string SpinType { get; set; }
		[Column("buyin_type"), Indexed]
		public string BuyinType { get; set; }
		[Column("buyin_amount")]
		public int BuyinAmount { get; set; }
		[Column("user_level"), Indexed]
		public int UserLevel { get; set; }
		
		public virtual void SetInt(string columnName, int value) {
			// A field is set only when both the name and the value type match. Calling SetInt with
			// "SpinType" does nothing, because that field is assigned only from SetString.
			switch (columnName) {
				case "SlotMachineBuyinId":
					SlotMachineBuyinId = value;
					break;
				case "BuyinAmount":
					BuyinAmount = value;
					break;
				case "UserLevel":
					UserLevel = value;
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
			switch (columnName) {
				case "SpinType":
					SpinType = value;
					break;
				case "BuyinType":
					BuyinType = value;
					break;
			}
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
