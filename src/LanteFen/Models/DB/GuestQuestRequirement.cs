using System;

using EvdaFen.Data;

using SQLite;
#if UNITY_IPHONE || UNITY_ANDROID || UNITY_WP8
using SQLite.Extensions;
#endif

namespace LanteFen.Models.DB
{
  [Table("guest_quest_requirement")]
  public class GuestQuestRequirement : IDataAccessObject
  {
    [Column("guest_quest_requirement_id")]
    [AutoIncrement, PrimaryKey]
    public int GuestQuestRequirementId { get; set; }
    
    [Column("character_id")]
    [Indexed]
    public int CharacterId { get; set; }
    
    [Column("quest_id")]
    [Indexed]
    public int QuestId { get; set; }
    #region IDataAccessObject Implementation

    public virtual void SetInt(string columnName, int value)
    {
      switch (columnName)
			{
      case "GuestQuestRequirementId":
				this.GuestQuestRequirementId = value;
				break;

      case "CharacterId":
                this.CharacterId = value;
                break;

      case "QuestId":
                this.QuestId = value;
                break;
      }
		}

    public virtual void SetFloat(string columnName, float value)
    {
      switch (columnName)
			{
			}
		}

    public virtual void SetDouble(string columnName, double value)
    {
      switch (columnName)
			{
			}
		}

    public virtual void SetBool(string columnName, bool value)
    {
      switch (columnName)
			{
			}
		}

    public virtual void SetString(string columnName, string value)
    {
      switch (columnName)
			{
			}
		}

    public virtual void SetDateTime(string columnName, DateTime value)
    {
      switch (columnName)
			{
			}
		}

    public virtual void SetByte(string columnName, byte value)
    {
      switch (columnName)
			{
			}
		}

    public virtual void SetSByte(string columnName, sbyte value)
    {
      switch (columnName)
			{
			}
		}

    public virtual void SetInt16(string columnName, short value)
    {
      switch (columnName)
			{
			}
		}

    public virtual void SetUInt16(string columnName, ushort value)
    {
      switch (columnName)
			{
			}
		}

    public virtual void SetUInt32(string columnName, uint value)
    {
      switch (columnName)
			{
			}
		}

    public virtual void SetLong(string columnName, long value)
    {
      switch (columnName)
			{
			}
		}


    public virtual void SetDecimal(string columnName, decimal value)
    {
      switch (columnName)
			{
			}
		}

    public virtual void SetByteArray(string columnName, byte[] value)
    {
      switch (columnName)
			{
			}
		}
    #endregion
  }
}
