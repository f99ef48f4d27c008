using System;
using SQLite;
using EvdaFen.Data;

namespace LanteFen.Models.DB
{
	/// <summary>
	/// Requirement that ties a quest to an imo trigger, with a required quantity and a flag named
	/// Visible.
	/// </summary>
	[Table("quest_imo_requirement")]
	public class QuestImoRequirement : IDataAccessObject
	{
		/// <summary>
		/// Get or set the unique identifier of the QuestImoRequirement row.
		/// </summary>
		[PrimaryKey, AutoIncrement]
		[Column("quest_imo_requirement_id")]
		public int QuestImoRequirementId {get;set;}
		/// <summary>
		/// Get or set the associated quest id.
		/// </summary>
		[Indexed]
		[Column("quest_id")]
		public int QuestId {get;set;}
		/// <summary>
		/// Get or set the associated trigger id.
		/// </summary>
		[Indexed]
		[Column("imo_trigger_id")]
		public int ImoTriggerId {get;set;}
		/// <summary>
		/// Get or set the required quantity.
		/// </summary>
		[Column("quantity")]
		public int Quantity {get;set;}
		/// <summary>
		/// Get or set the visibility flag.
		/// </summary>
		[Column("visible")]
		public bool Visible {get;set;}

		/// <summary>
		/// Visible is a bool and so is set in SetBool, not here. Names are property names; an
		/// unknown one is ignored and its field keeps its default.
		/// </summary>
		public virtual void SetInt(string columnName, int value)
		{
			switch (columnName)
			{
				case "QuestImoRequirementId":
					this.QuestImoRequirementId = value;
					break;

				case "QuestId":
					this.QuestId = value;
					break;

				case "ImoTriggerId":
					this.ImoTriggerId = value;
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
		/// Visible is the only bool this record has; any other name leaves the record unchanged.
		/// </summary>
		public virtual void SetBool(string columnName, bool value)
		{
			switch (columnName)
			{
				case "Visible":
					this.Visible = value;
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
