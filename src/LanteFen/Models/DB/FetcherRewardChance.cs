/*
 * Maps a row of the fetcher_reward_chance table, which ties a structure and two cart counts to an
 * item id, an item quantity and a float chance. Int columns are set by property name through
 * SetInt, and ItemChance through SetFloat. Unknown or null names are ignored, and the other typed
 * setters discard their values.
 */
using System;
using EvdaFen.Data;
using SQLite;

namespace LanteFen.Models.DB
{
	[Table("fetcher_reward_chance")]
	public class FetcherRewardChance : IDataAccessObject, IDataSetter
	{
		/// <summary>
		/// Each case writes one property and returns. SetInt("ItemQuantity", 5) stores 5 in
		/// ItemQuantity and nothing else.
		/// </summary>
		public virtual void SetInt(string columnName, int value)
		{
			switch (columnName)
			{
			case "FetcherRewardChanceId":
				this.FetcherRewardChanceId = value;
				return;
			case "StructureId":
				this.StructureId = value;
				return;
			case "TotalCart":
				this.TotalCart = value;
				return;
			case "Cart":
				this.Cart = value;
				return;
			case "ItemId":
				this.ItemId = value;
				return;
			case "ItemQuantity":
				this.ItemQuantity = value;
				return;
			default:
				return;
			}
		}

		/// <summary>
		/// ItemChance is the only float column and is stored unchanged, with no range check. Any
		/// other name is ignored.
		/// </summary>
		public virtual void SetFloat(string columnName, float value)
		{
			if (columnName == "ItemChance")
			{
				this.ItemChance = value;
			}
		}

		public virtual void SetDouble(string columnName, double value)
		{
		}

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

		[PrimaryKey]
		[AutoIncrement]
		[Column("fetcher_reward_chance_id")]
		public int FetcherRewardChanceId { get; set; }

		/// <summary>
		/// StructureId and ItemId are indexed, so rows can be found per structure or per item.
		/// </summary>
		[Column("structure_id")]
		[Indexed]
		public int StructureId { get; set; }

		[Column("total_cart")]
		public int TotalCart { get; set; }

		[Column("cart")]
		public int Cart { get; set; }

		[Indexed]
		[Column("item_id")]
		public int ItemId { get; set; }

		[Column("item_quantity")]
		public int ItemQuantity { get; set; }

		[Column("item_chance")]
		public float ItemChance { get; set; }
	}
}
