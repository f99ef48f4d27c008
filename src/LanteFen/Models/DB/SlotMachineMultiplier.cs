/*
 * Maps a row of slot_machine_multiplier: a named entry, indexed by spin type, with buy-in and
 * payout multipliers, a chance value, an image path, a max-win-prize string and a special item id.
 * Values reach it either through SQLite-net's attribute mapping or through the name-based setters.
 * SetInt, SetFloat and SetString each cover their own fields, and the rest do nothing.
 */
using SQLite;
using System;
using EvdaFen.Data;

namespace LanteFen.Models.DB {
	
	[Table("slot_machine_multiplier")]
	public class SlotMachineMultiplier : IDataAccessObject {
		[Column("slot_machine_multiplier_id"), AutoIncrement, PrimaryKey]
		public int SlotMachineMultiplierId { get; set; }
		[Column("buyin_multiplier")]
		public float BuyinMultiplier { get; set; }
		[Column("payout_multiplier")]
		public float PayoutMultiplier { get; set; }
		[Indexed, Column("spin_type")]
		public string SpinType { get; set; }
		[Column("multiplier_chance")]
		public float MultiplierChance { get; set; }
		[Column("name")]
		public string Name { get; set; }
		[Column("image_path")]
		public string ImagePath { get; set; }
		/// <summary>
		/// Stored and indexed as text. SetString fills it, so a number sent through SetInt under
		/// this name is ignored.
		/// </summary>
		[Column("max_win_prize"), Indexed]
		public string MaxWinPrize { get; set; }
		[Column("special_item_id")]
		public int SpecialItemId { get; set; }
		
		public virtual void SetInt(string columnName, int value) {
			switch (columnName) {
				case "SlotMachineMultiplierId":
					SlotMachineMultiplierId = value;
					break;
				case "SpecialItemId":
					SpecialItemId = value;
					break;
			}
		}
		
		public virtual void SetFloat(string columnName, float value) {
			// The two multipliers and the chance are floats. A double must be narrowed to float
			// and sent here, because SetDouble is empty and would discard it.
			switch (columnName) {
				case "BuyinMultiplier":
					BuyinMultiplier = value;
					break;
				case "PayoutMultiplier":
					PayoutMultiplier = value;
					break;
				case "MultiplierChance":
					MultiplierChance = value;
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
				case "Name":
					Name = value;
					break;
				case "ImagePath":
					ImagePath = value;
					break;
				case "MaxWinPrize":
					MaxWinPrize = value;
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
