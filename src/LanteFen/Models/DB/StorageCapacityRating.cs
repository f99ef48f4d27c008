/*
 * Maps a row of storage_capacity_rating, pairing an indexed rating number with its unlock level,
 * coin cost, experience reward and capacity. Every mapped field is an int, so SetInt is the only
 * setter that assigns anything, and the other typed setters are empty.
 */
using SQLite;
using System;
using EvdaFen.Data;

namespace LanteFen.Models.DB {
	
	[Table("storage_capacity_rating")]
	public class StorageCapacityRating : IDataAccessObject {
		[AutoIncrement, Column("storage_capacity_rating_id"), PrimaryKey]
		public int StorageCapacityRatingId { get; set; }
		/// <summary>
		/// Rating is indexed but not declared unique, so two rows may share a rating, and a caller
		/// looking one up by rating has to choose between them.
		/// </summary>
		[Indexed, Column("rating")]
		public int Rating { get; set; }
		[Column("unlock_level")]
		public int UnlockLevel { get; set; }
		[Column("require_coin")]
		public int RequireCoin { get; set; }
		[Column("earn_xp")]
		public int EarnXp { get; set; }
		[Column("capacity")]
		public int Capacity { get; set; }
		
		public virtual void SetInt(string columnName, int value) {
			// The key is the property name, such as "RequireCoin", not the column name
			// "require_coin". Each case stores the value unchanged, so a negative capacity or cost
			// from the data is kept without a check.
			switch (columnName) {
				case "StorageCapacityRatingId":
					StorageCapacityRatingId = value;
					break;
				case "Rating":
					Rating = value;
					break;
				case "UnlockLevel":
					UnlockLevel = value;
					break;
				case "RequireCoin":
					RequireCoin = value;
					break;
				case "EarnXp":
					EarnXp = value;
					break;
				case "Capacity":
					Capacity = value;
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
