using System;
using EvdaFen.Quest;
using SQLite;
using EvdaFen.Data;

namespace LanteFen.Models.DB
{
	/// <summary>
	/// One quest row. Requirement and reward rows refer back to it through their own QuestId, so a
	/// quest can have zero or many of each.
	/// </summary>
	[Table("quest")]
	public class Quest : IQuest, IDataAccessObject, ICustomQuest, IQuestDescribable
	{
		/// <summary>
		/// Backing field for QuestPrerequisites. The property is marked Ignore, so SQLite never
		/// reads or writes it, and it stays null until something assigns it after loading.
		/// </summary>
		private int[] _QuestPrerequisites;

		/// <summary>
		/// Get or set the unique identifier of the Quest row.
		/// </summary>
		[PrimaryKey, AutoIncrement]
		[Column("quest_id")]
		public int QuestId {get;set;}
		/// <summary>
		/// Get or set the quest title.
		/// </summary>
		[Column("quest_title")]
		public string QuestTitle {get;set;}
		/// <summary>
		/// Get or set the quest order.
		/// </summary>
		[Column("quest_order")]
		[Indexed]
		public int QuestOrder {get;set;}
		/// <summary>
		/// Get or set the quest label appeared on showing quest.
		/// </summary>
		[Column("quest_manual_label")]
		public string QuestManualLabel {get;set;}
		/// <summary>
		/// Get or set the quest description.
		/// </summary>
		[Column("quest_description")]
		public string QuestDescription {get;set;}
		/// <summary>
		/// Get or set the quest character face animation played while starting quest dialog.
		/// </summary>
		[Indexed]
		[Column("start_face_animation")]
		public int StartFaceAnimation {get;set;}
		/// <summary>
		/// Get or set the quest character body animation played while starting quest dialog.
		/// </summary>
		[Indexed]
		[Column("start_body_animation")]
		public int StartBodyAnimation {get;set;}
		/// <summary>
		/// Get or set the quest finish description.
		/// </summary>
		[Column("quest_finish_description")]
		public string QuestFinishDescription {get;set;}
		/// <summary>
		/// Get or set the quest character face animation played while finishing quest dialog.
		/// </summary>
		[Column("finish_face_animation")]
		[Indexed]
		public int FinishFaceAnimation {get;set;}
		/// <summary>
		/// Get or set the quest character body animation played while finishing quest dialog.
		/// </summary>
		[Column("finish_body_animation")]
		[Indexed]
		public int FinishBodyAnimation {get;set;}
		/// <summary>
		/// Get or set the flag to indicate if the quest will automatically run.
		/// </summary>
		[Column("auto_start")]
		public bool AutoStart {get;set;}
		/// <summary>
		/// Get or set the flag to indicate if the quest will be shown into the menu.
		/// </summary>
		[Column("is_visible")]
		public bool IsVisible {get;set;}
		/// <summary>
		/// Get or set the character id attached to this quest
		/// </summary>
		[Indexed]
		[Column("quest_character_id")]
		public int QuestCharacterId {get;set;}
		/// <summary>
		/// Get or set the required level to unlock the quest.
		/// </summary>
		[Indexed]
		[Column("unlock_level")]
		public int UnlockLevel {get;set;}
		/// <summary>
		/// Get or set the flag to indicate if the quest is only for limited time only.
		/// </summary>
		[Indexed]
		[Column("time_limited")]
		public bool TimeLimited {get;set;}
		/// <summary>
		/// Get or set the availability period of the quest.
		/// </summary>
		[Column("quest_period")]
		public int QuestPeriod {get;set;}
		/// <summary>
		/// Get or set amount of extended gem to consume.
		/// </summary>
		[Column("extend_gem")]
		public int ExtendGem {get;set;}
		/// <summary>
		/// Get or set the coin reward of the quest.
		/// </summary>
		[Column("reward_coin")]
		public int RewardCoin {get;set;}
		/// <summary>
		/// Get or set the gem reward of the quest.
		/// </summary>
		[Column("reward_gem")]
		public int RewardGem {get;set;}
		/// <summary>
		/// Get or set the xp reward of the quest.
		/// </summary>
		[Column("reward_xp")]
		public int RewardXp {get;set;}
		/// <summary>
		/// Get or set the associated structure id to fly to when player does the quest.
		/// </summary>
		[Indexed]
		[Column("fly_to_structure_id")]
		public int FlyToStructureId {get;set;}
		/// <summary>
		/// Gets the flag to indicate that the quest has opening or not.
		/// </summary>
		[Ignore]
		public bool HasOpening { get { return this.StartDialogGroupId != 0; } }
		/// <summary>
		/// Get or set the dialog group id to be played before this quest runs.
		/// </summary>
		[Indexed]
		[Column("start_dialog_group_id")]
		public int StartDialogGroupId {get;set;}
		/// <summary>
		/// Get or set the dialog group id to be played after this quest runs.
		/// </summary>
		[Indexed]
		[Column("finish_dialog_group_id")]
		public int FinishDialogGroupId {get;set;}
		/// <summary>
		/// Get or set the dialog group id to be played when barred by other quests this quest.
		/// </summary>
		[Indexed]
		[Column("alternative_dialog_group_id")]
		public int AlternativeDialogGroupId {get;set;}

		/// <summary>
		/// Get or set the lock placed by other quests ids.
		/// </summary>
		[Ignore]
		public int[] QuestPrerequisites {
			// Returns the stored array itself, so a change made to its elements is seen by every
			// holder of that reference.
			get { return this._QuestPrerequisites; }
			set { this._QuestPrerequisites = value; }
		}

		/// <summary>
		/// Cases match property names, not column names such as "quest_id". Unknown names are
		/// dropped silently, so a renamed property whose case is not updated stays at 0.
		/// </summary>
		public virtual void SetInt(string columnName, int value)
		{
			switch (columnName)
			{
				case "QuestId":
					this.QuestId = value;
					break;

				case "QuestOrder":
					this.QuestOrder = value;
					break;

				case "StartFaceAnimation":
					this.StartFaceAnimation = value;
					break;

				case "StartBodyAnimation":
					this.StartBodyAnimation = value;
					break;

				case "FinishFaceAnimation":
					this.FinishFaceAnimation = value;
					break;

				case "FinishBodyAnimation":
					this.FinishBodyAnimation = value;
					break;

				case "QuestCharacterId":
					this.QuestCharacterId = value;
					break;

				case "UnlockLevel":
					this.UnlockLevel = value;
					break;

				case "QuestPeriod":
					this.QuestPeriod = value;
					break;

				case "ExtendGem":
					this.ExtendGem = value;
					break;

				case "RewardCoin":
					this.RewardCoin = value;
					break;

				case "RewardGem":
					this.RewardGem = value;
					break;

				case "RewardXp":
					this.RewardXp = value;
					break;

				case "FlyToStructureId":
					this.FlyToStructureId = value;
					break;

				case "StartDialogGroupId":
					this.StartDialogGroupId = value;
					break;

				case "FinishDialogGroupId":
					this.FinishDialogGroupId = value;
					break;

				case "AlternativeDialogGroupId":
					this.AlternativeDialogGroupId = value;
					break;

			}
		}

		/// <summary>
		/// Quest has no float, double, date or byte columns, so these setters ignore every call.
		/// </summary>
		public virtual void SetFloat(string columnName, float value)
		{
		}

		public virtual void SetDouble(string columnName, double value)
		{
		}

		/// <summary>
		/// Only AutoStart, IsVisible and TimeLimited are set here. HasOpening is computed from
		/// StartDialogGroupId and has no setter, so there is nothing to load for it.
		/// </summary>
		public virtual void SetBool(string columnName, bool value)
		{
			switch (columnName)
			{
				case "AutoStart":
					this.AutoStart = value;
					break;

				case "IsVisible":
					this.IsVisible = value;
					break;

				case "TimeLimited":
					this.TimeLimited = value;
					break;

			}
		}

		/// <summary>
		/// Assigns whatever value is passed, null included; nothing here checks that titles or
		/// descriptions are filled.
		/// </summary>
		public virtual void SetString(string columnName, string value)
		{
			switch (columnName)
			{
				case "QuestTitle":
					this.QuestTitle = value;
					break;

				case "QuestManualLabel":
					this.QuestManualLabel = value;
					break;

				case "QuestDescription":
					this.QuestDescription = value;
					break;

				case "QuestFinishDescription":
					this.QuestFinishDescription = value;
					break;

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
