/*
 * Maps a row of storage_item_requirement, linking a rating number to one item id and a quantity,
 * with both the rating and the item id indexed. A rating that needs several items takes several
 * rows with the same rating value. Only SetInt assigns fields, since all four are ints.
 */
using SQLite;
using System;
using EvdaFen.Data;

namespace LanteFen.Models.DB {
	
	[Table("storage_item_requirement")]
	public class StorageItemRequirement : IDataAccessObject {
		[Column("storage_item_requirement_id"), AutoIncrement, PrimaryKey]
		public int StorageItemRequirementId { get; set; }
		[Column("rating"), Indexed]
		public int Rating { get; set; }
		[Indexed, Column("item_id")]
		public int ItemId { get; set; }
		[Column("quantity")]
		public int Quantity { get; set; }
		
		public virtual void SetInt(string columnName, int value) {
			// Neither the rating nor the item id is unique, so the same pair can appear in more
			// than one row. Nothing here merges their quantities.
			switch (columnName) {
				case "StorageItemRequirementId":
					StorageItemRequirementId = value;
					break;
				case "Rating":
					Rating = value;
					break;
				case "ItemId":
					ItemId = value;
					break;
				case "Quantity":
					Quantity = value;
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
