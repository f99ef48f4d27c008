/*
 * Maps one row of the quest_move_requirement SQLite table, which links a quest to a structure, and
 * lets a loader fill it by name through typed setters. Only SetInt assigns anything, because every
 * property is an integer. All other typed setters are empty, so values of those types are
 * discarded without error.
 */
using System;
using SQLite;
using EvdaFen.Data;

namespace LanteFen.Models.DB
{
	[Table("quest_move_requirement")]
	public class QuestMoveRequirement : IDataAccessObject
	{
		/// <summary>
		/// Get or set the unique identifier of the QuestMoveRequirement row.
		/// </summary>
		[PrimaryKey, AutoIncrement]
		[Column("quest_move_requirement_id")]
		public int QuestMoveRequirementId {get;set;}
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
		/// Matches property names, not the snake_case column names, and ignores names it does not
		/// know. A renamed property must also be renamed in its case label here, or loading leaves
		/// it at 0.
		/// </summary>
		public virtual void SetInt(string columnName, int value)
		{
			switch (columnName)
			{
				case "QuestMoveRequirementId":
					this.QuestMoveRequirementId = value;
					break;

				case "QuestId":
					this.QuestId = value;
					break;

				case "StructureId":
					this.StructureId = value;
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
		/// A bool value is discarded whatever name it comes with, since no property of this class
		/// is a bool.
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
