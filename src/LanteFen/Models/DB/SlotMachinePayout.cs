/*
 * Maps a row of slot_machine_payout, which says, for a spin type and a payout type, which item is
 * paid and how many. It also holds a chance, a coin multiplier, an unlock level, a win size and
 * face and body animation numbers, and several lookup columns are indexed, including both
 * animation columns. The name-based loader splits the fields over three setters: seven ints
 * through SetInt, two floats through SetFloat and two strings through SetString. Every other
 * setter drops its value.
 */
using SQLite;
using System;
using EvdaFen.Data;

namespace LanteFen.Models.DB {
	
	[Table("slot_machine_payout")]
	public class SlotMachinePayout : IDataAccessObject {
		[PrimaryKey, AutoIncrement, Column("slot_machine_payout_id")]
		public int SlotMachinePayoutId { get; set; }
		[Column("spin_type"), Indexed]
		public string SpinType { get; set; }
		[Column("payout_type"), Indexed]
		public string PayoutType { get; set; }
		[Column("payout_item_id"), Indexed]
		public int PayoutItemId { get; set; }
		[Column("payout_count")]
		public int PayoutCount { get; set; }
		[Column("payout_chance")]
		public float PayoutChance { get; set; }
		[Column("coin_multiplier")]
		public float CoinMultiplier { get; set; }
		[Column("unlock_level")]
		public int UnlockLevel { get; set; }
		/// <summary>
		/// WinSize and the two animation columns are plain ints with no range check here, so any
		/// value read is kept as it is.
		/// </summary>
		[Column("win_size")]
		public int WinSize { get; set; }
		[Column("face_animation"), Indexed]
		public int FaceAnimation { get; set; }
		[Indexed, Column("body_animation")]
		public int BodyAnimation { get; set; }
		
		public virtual void SetInt(string columnName, int value) {
			// Unknown names fall through without an error, so a renamed property silently stops
			// loading until its case label is changed to match.
			switch (columnName) {
				case "SlotMachinePayoutId":
					SlotMachinePayoutId = value;
					break;
				case "PayoutItemId":
					PayoutItemId = value;
					break;
				case "PayoutCount":
					PayoutCount = value;
					break;
				case "UnlockLevel":
					UnlockLevel = value;
					break;
				case "WinSize":
					WinSize = value;
					break;
				case "FaceAnimation":
					FaceAnimation = value;
					break;
				case "BodyAnimation":
					BodyAnimation = value;
					break;
			}
		}
		
		public virtual void SetFloat(string columnName, float value) {
			// PayoutChance and CoinMultiplier arrive only as floats, and nothing here clamps or
			// validates them.
			switch (columnName) {
				case "PayoutChance":
					PayoutChance = value;
					break;
				case "CoinMultiplier":
					CoinMultiplier = value;
					break;
			}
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
				case "PayoutType":
					PayoutType = value;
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
