/*
 * Maps a row of the factory_slot table, which links a slot number to a structure along with a gem
 * price. Only SetInt stores data, matching FactorySlotId, StructureId, Slot or BuyGem by property
 * name. Any other name or value type is ignored.
 */
using System;
using EvdaFen.Data;
using SQLite;

namespace LanteFen.Models.DB
{
	[Table("factory_slot")]
	public class FactorySlot : IDataAccessObject, IDataSetter
	{
		/// <summary>
		/// An unlisted or null name hits default and changes nothing. SetInt("Slot", 2) sets Slot
		/// to 2.
		/// </summary>
		public virtual void SetInt(string columnName, int value)
		{
			switch (columnName)
			{
			case "FactorySlotId":
				this.FactorySlotId = value;
				return;
			case "StructureId":
				this.StructureId = value;
				return;
			case "Slot":
				this.Slot = value;
				return;
			case "BuyGem":
				this.BuyGem = value;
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

		[Column("factory_slot_id")]
		[PrimaryKey]
		[AutoIncrement]
		public int FactorySlotId { get; set; }

		/// <summary>
		/// StructureId and Slot are both indexed, so slots can be found by structure and by slot
		/// number.
		/// </summary>
		[Indexed]
		[Column("structure_id")]
		public int StructureId { get; set; }

		[Column("slot")]
		[Indexed]
		public int Slot { get; set; }

		[Column("buy_gem")]
		public int BuyGem { get; set; }
	}
}
