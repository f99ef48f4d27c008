/*
 * Maps a row of the dynamic_quest_template table and exposes it as IQuestDescribable. It holds a
 * quest type, a title, a quest character id, and animation ids for the start and finish of the
 * quest. The ids are filled by name through SetInt and the two strings through SetString. Unknown
 * or null names are ignored, and every other typed setter drops its value.
 */
using System;
using EvdaFen.Data;
using SQLite;

namespace LanteFen.Models.DB
{
	[Table("dynamic_quest_template")]
	public class DynamicQuestTemplate : IDataAccessObject, IDataSetter, IQuestDescribable
	{
		[Column("dynamic_quest_template_id")]
		[PrimaryKey]
		[AutoIncrement]
		public int DynamicQuestTemplateId { get; set; }

		/// <summary>
		/// Matching is by exact property name. SetInt("StartFaceAnimation", 7) stores 7, while a
		/// name that differs only in case matches no case and changes nothing.
		/// </summary>
		public virtual void SetInt(string columnName, int value)
		{
			switch (columnName)
			{
			case "DynamicQuestTemplateId":
				this.DynamicQuestTemplateId = value;
				return;
			case "QuestCharacterId":
				this.QuestCharacterId = value;
				return;
			case "StartFaceAnimation":
				this.StartFaceAnimation = value;
				return;
			case "StartBodyAnimation":
				this.StartBodyAnimation = value;
				return;
			case "FinishFaceAnimation":
				this.FinishFaceAnimation = value;
				return;
			case "FinishBodyAnimation":
				this.FinishBodyAnimation = value;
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

		/// <summary>
		/// QuestType is tested first, then QuestTitle. Any other name returns without a write.
		/// </summary>
		public virtual void SetString(string columnName, string value)
		{
			string name = columnName;
			if (name == null)
			{
				return;
			}
			if (!(name == "QuestType"))
			{
				if (!(name == "QuestTitle"))
				{
					return;
				}
				this.QuestTitle = value;
				return;
			}
			else
			{
				this.QuestType = value;
				return;
			}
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

		/// <summary>
		/// Uses the same column name and index as QuestType in DynamicQuest.
		/// </summary>
		[Column("quest_type")]
		[Indexed]
		public string QuestType { get; set; }

		[Column("quest_character_id")]
		[Indexed]
		public int QuestCharacterId { get; set; }

		[Column("quest_title")]
		public string QuestTitle { get; set; }

		/// <summary>
		/// The four animation columns are indexed and hold ids as plain ints with no range check.
		/// </summary>
		[Indexed]
		[Column("start_face_animation")]
		public int StartFaceAnimation { get; set; }

		[Column("start_body_animation")]
		[Indexed]
		public int StartBodyAnimation { get; set; }

		[Column("finish_face_animation")]
		[Indexed]
		public int FinishFaceAnimation { get; set; }

		[Column("finish_body_animation")]
		[Indexed]
		public int FinishBodyAnimation { get; set; }
	}
}
