using System;
using SQLite;
using EvdaFen.Data;

namespace LanteFen.Models.DB
{
	/// <summary>
	/// Needs Count occurrences of one facility event at one structure for the quest given by
	/// QuestId.
	/// </summary>
	[Table("quest_event_requirement")]
	public class QuestEventRequirement : IDataAccessObject
	{
		/// <summary>
		/// Get or set the unique identifier of the QuestEventRequirement row.
		/// </summary>
		[PrimaryKey, AutoIncrement]
		[Column("quest_event_requirement_id")]
		public int QuestEventRequirementId {get;set;}
		/// <summary>
		/// Get or set the foreign key to Quest.
		/// </summary>
		[Indexed]
		[Column("quest_id")]
		public int QuestId {get;set;}
		/// <summary>
		/// Get or set the foreign key to Structure.
		/// </summary>
		[Indexed]
		[Column("structure_id")]
		public int StructureId {get;set;}
		/// <summary>
		/// Get or set the foreign key to FacilityEvent.
		/// </summary>
		[Indexed]
		[Column("facility_event_id")]
		public int FacilityEventId {get;set;}
		/// <summary>
		/// Get or set the required count.
		/// </summary>
		[Column("count")]
		public int Count {get;set;}

		/// <summary>
		/// Cases match property names, not column names; an unmatched name leaves that field at 0.
		/// The shown code sets no range for Count, so zero or a negative value is stored as given.
		/// </summary>
		public virtual void SetInt(string columnName, int value)
		{
			switch (columnName)
			{
				case "QuestEventRequirementId":
					this.QuestEventRequirementId = value;
					break;

				case "QuestId":
					this.QuestId = value;
					break;

				case "StructureId":
					this.StructureId = value;
					break;

				case "FacilityEventId":
					this.FacilityEventId = value;
					break;

				case "Count":
					this.Count = value;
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
		/// With no bool, string or other-typed fields, all other setters ignore every call.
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
