using System;
using SQLite;
using EvdaFen.Data;

namespace LanteFen.Models.DB
{
	/// <summary>
	/// An item the quest requires, in a given Quantity. Consume tells whether the item is taken
	/// away or only checked.
	/// </summary>
	[Table("quest_item_requirement")]
	public class QuestItemRequirement : IDataAccessObject
	{
		/// <summary>
		/// Get or set the unique identifier of the QuestItemRequirement row.
		/// </summary>
		[PrimaryKey, AutoIncrement]
		[Column("quest_item_requirement_id")]
		public int QuestItemRequirementId {get;set;}
		/// <summary>
		/// Get or set the foreign key to Quest.
		/// </summary>
		[Indexed]
		[Column("quest_id")]
		public int QuestId {get;set;}
		/// <summary>
		/// Get or set the required item id.
		/// </summary>
		[Indexed]
		[Column("item_id")]
		public int ItemId {get;set;}
		/// <summary>
		/// Get or set the required quantity.
		/// </summary>
		[Column("quantity")]
		public int Quantity {get;set;}
		/// <summary>
		/// Get or set the flag to remove the item instead of just checking it.
		/// </summary>
		[Column("consume")]
		public bool Consume {get;set;}

		/// <summary>
		/// Consume is set in SetBool, not here. Names must be property names; an unmatched one
		/// leaves its field at 0.
		/// </summary>
		public virtual void SetInt(string columnName, int value)
		{
			switch (columnName)
			{
				case "QuestItemRequirementId":
					this.QuestItemRequirementId = value;
					break;

				case "QuestId":
					this.QuestId = value;
					break;

				case "ItemId":
					this.ItemId = value;
					break;

				case "Quantity":
					this.Quantity = value;
					break;

			}
		}

		public virtual void SetFloat(string columnName, float value)
		{
		}

		public virtual void SetDouble(string columnName, double value)
		{
		}

		/// <summary>
		/// Consume keeps its default of false unless this is called with "Consume".
		/// </summary>
		public virtual void SetBool(string columnName, bool value)
		{
			switch (columnName)
			{
				case "Consume":
					this.Consume = value;
					break;

			}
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
