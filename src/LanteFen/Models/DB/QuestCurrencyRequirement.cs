using System;
using SQLite;
using EvdaFen.Data;

namespace LanteFen.Models.DB
{
	/// <summary>
	/// Coin and gem amounts tied to one quest through QuestId. Several rows may share one QuestId,
	/// since nothing here makes that column unique.
	/// </summary>
	[Table("quest_currency_requirement")]
	public class QuestCurrencyRequirement : IDataAccessObject
	{
		/// <summary>
		/// Get or set the unique identifier of the QuestCurrencyRequirement row.
		/// </summary>
		[PrimaryKey, AutoIncrement]
		[Column("quest_currency_requirement_id")]
		public int QuestCurrencyRequirementId {get;set;}
		/// <summary>
		/// Get or set the quest id associated to this requirement.
		/// </summary>
		[Indexed]
		[Column("quest_id")]
		public int QuestId {get;set;}
		/// <summary>
		/// Get or set the coin required with this requirement.
		/// </summary>
		[Column("require_coin")]
		public int RequireCoin {get;set;}
		/// <summary>
		/// Get or set the gem required with this requirement.
		/// </summary>
		[Column("require_gem")]
		public int RequireGem {get;set;}

		/// <summary>
		/// Names are property names, such as "RequireCoin", not column names such as
		/// "require_coin". An unmatched name is ignored, so that field keeps its default of 0.
		/// </summary>
		public virtual void SetInt(string columnName, int value)
		{
			switch (columnName)
			{
				case "QuestCurrencyRequirementId":
					this.QuestCurrencyRequirementId = value;
					break;

				case "QuestId":
					this.QuestId = value;
					break;

				case "RequireCoin":
					this.RequireCoin = value;
					break;

				case "RequireGem":
					this.RequireGem = value;
					break;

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

		/// <summary>
		/// There are no string fields on this record, so every name passed here is ignored.
		/// </summary>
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
