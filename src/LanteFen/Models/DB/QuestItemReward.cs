using System;
using SQLite;
using EvdaFen.Data;

namespace LanteFen.Models.DB
{
	/// <summary>
	/// Item handed out when a quest is finished. A quest may have several reward rows, one for each
	/// ItemId or repeated, since QuestId is only indexed and not unique.
	/// </summary>
	[Table("quest_item_reward")]
	public class QuestItemReward : IDataAccessObject
	{
		/// <summary>
		/// Get or set the unique identifier of the QuestItemReward row.
		/// </summary>
		[PrimaryKey, AutoIncrement]
		[Column("quest_item_reward_id")]
		public int QuestItemRewardId {get;set;}
		/// <summary>
		/// Get or set the foreign key to Quest.
		/// </summary>
		[Indexed]
		[Column("quest_id")]
		public int QuestId {get;set;}
		/// <summary>
		/// Get or set the foreign key to Item.
		/// </summary>
		[Indexed]
		[Column("item_id")]
		public int ItemId {get;set;}
		/// <summary>
		/// Get or set the reward quantity.
		/// </summary>
		[Column("quantity")]
		public int Quantity {get;set;}

		/// <summary>
		/// Cases match property names, not column names such as "item_id". An unknown name is
		/// ignored, so that field stays 0.
		/// </summary>
		public virtual void SetInt(string columnName, int value)
		{
			switch (columnName)
			{
				case "QuestItemRewardId":
					this.QuestItemRewardId = value;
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
		/// This record has only int fields, so every setter other than SetInt ignores all calls.
		/// </summary>
		public virtual void SetBool(string columnName, bool value)
		{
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
