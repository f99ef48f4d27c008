/*
 * Maps a row of the dynamic_quest table and implements ICustomQuest over the same properties. A
 * loader fills it by calling the typed setter that matches each value's type, passing the property
 * name. Ints go through SetInt, the two float settings through SetFloat, and QuestType through
 * SetString. Names that match no property, including the snake_case column names, are ignored.
 */
using System;
using EvdaFen.Data;
using SQLite;

namespace LanteFen.Models.DB
{
	[Table("dynamic_quest")]
	public class DynamicQuest : IDataAccessObject, IDataSetter, ICustomQuest
	{
		[Column("dynamic_quest_id")]
		[PrimaryKey]
		[AutoIncrement]
		public int DynamicQuestId { get; set; }

		/// <summary>
		/// UserLevel, Quantity, QuestPeriod and the three reward amounts are plain ints. No range
		/// is checked, so a zero or negative value is stored as given.
		/// </summary>
		public virtual void SetInt(string columnName, int value)
		{
			switch (columnName)
			{
			case "DynamicQuestId":
				this.DynamicQuestId = value;
				return;
			case "UserLevel":
				this.UserLevel = value;
				return;
			case "Quantity":
				this.Quantity = value;
				return;
			case "QuestPeriod":
				this.QuestPeriod = value;
				return;
			case "RewardCoin":
				this.RewardCoin = value;
				return;
			case "RewardGem":
				this.RewardGem = value;
				return;
			case "RewardXp":
				this.RewardXp = value;
				return;
			default:
				return;
			}
		}

		/// <summary>
		/// Only TimeLimitedChance and GiveQuestRewardCoinMultiplier are floats. A name sent here
		/// for an int property such as RewardCoin is ignored, not converted.
		/// </summary>
		public virtual void SetFloat(string columnName, float value)
		{
			string name = columnName;
			if (name == null)
			{
				return;
			}
			if (!(name == "TimeLimitedChance"))
			{
				if (!(name == "GiveQuestRewardCoinMultiplier"))
				{
					return;
				}
				this.GiveQuestRewardCoinMultiplier = value;
				return;
			}
			else
			{
				this.TimeLimitedChance = value;
				return;
			}
		}

		public virtual void SetDouble(string columnName, double value)
		{
		}

		public virtual void SetBool(string columnName, bool value)
		{
		}

		/// <summary>
		/// Compared with == against one name, so a null columnName simply fails the test and
		/// nothing is written.
		/// </summary>
		public virtual void SetString(string columnName, string value)
		{
			if (columnName == "QuestType")
			{
				this.QuestType = value;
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
		/// QuestType and UserLevel are indexed, so lookups of quests by type and by level can use
		/// an index.
		/// </summary>
		[Column("quest_type")]
		[Indexed]
		public string QuestType { get; set; }

		[Column("user_level")]
		[Indexed]
		public int UserLevel { get; set; }

		[Column("quantity")]
		public int Quantity { get; set; }

		[Column("time_limited_chance")]
		public float TimeLimitedChance { get; set; }

		[Column("quest_period")]
		public int QuestPeriod { get; set; }

		[Column("give_quest_reward_coin_multiplier")]
		public float GiveQuestRewardCoinMultiplier { get; set; }

		[Column("reward_coin")]
		public int RewardCoin { get; set; }

		[Column("reward_gem")]
		public int RewardGem { get; set; }

		[Column("reward_xp")]
		public int RewardXp { get; set; }
	}
}
