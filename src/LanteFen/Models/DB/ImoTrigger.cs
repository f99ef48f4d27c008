using System;

using EvdaFen.Data;

using SQLite;
#if UNITY_IPHONE || UNITY_ANDROID || UNITY_WP8
using SQLite.Extensions;
#endif

namespace LanteFen.Models.DB
{
  [Table("imo_trigger")]
  public class ImoTrigger : IDataAccessObject
  {
    [PrimaryKey, AutoIncrement]
    [Column("imo_trigger_id")]
    public int ImoTriggerId { get; set; }
    
    [Column("structure_id")]
    [Indexed]
    public int StructureId { get; set; }
    
    [Column("character_id")]
    [Indexed]
    public int CharacterId { get; set; }
    
    [Column("imo_animation_name")]
    public string ImoAnimationName { get; set; }
    
    [Column("start_imo_spot_name")]
    public string StartImoSpotName { get; set; }
    
    [Column("finish_imo_spot_name")]
    public string FinishImoSpotName { get; set; }
    
    [Column("finish_end_map_cutscene")]
    public bool FinishEndMapCutscene { get; set; }
    
    [Column("rotation")]
    public float Rotation { get; set; }
    
    [Column("camera_focus_type")]
    [Indexed]
    public string CameraFocusType { get; set; }
    
    [Column("bubble_sprite_name")]
    public string BubbleSpriteName { get; set; }

    [Indexed]
    [Column("bubble_quest_id")]
    public int BubbleQuestId { get; set; }

    [Indexed]
    [Column("bubble_structure_id")]
    public int BubbleStructureId { get; set; }

    [Indexed]
    [Column("bubble_item_id")]
    public int BubbleItemId { get; set; }

    [Indexed]
    [Column("dialog_group_id")]
    public int DialogGroupId { get; set; }
    
    [Column("hide_bubble_after_dialog")]
    public bool HideBubbleAfterDialog { get; set; }

    [Indexed]
    [Column("appear_quest_id")]
    public int AppearQuestId { get; set; }
    
    [Column("appear_map_cutscene_name")]
    public string AppearMapCutsceneName { get; set; }

    [Column("appear_tile_group_id")]
    [Indexed]
    public int AppearTileGroupId { get; set; }
    
    [Column("appear_tutorial_id")]
    [Indexed]
    public string AppearTutorialId { get; set; }

    [Indexed]
    [Column("disappear_quest_id")]
    public int DisappearQuestId { get; set; }

    [Indexed]
    [Column("disappear_map_cutscene_name")]
    public string DisappearMapCutsceneName { get; set; }

    [Indexed]
    [Column("disappear_quest_id_after_start_dialog")]
    public int DisappearQuestIdAfterStartDialog { get; set; }
    
    [Column("disappear_tutorial_id")]
    public string DisappearTutorialId { get; set; }

    [Column("disappear_on_click")]
    public bool DisappearOnClick { get; set; }
    #region IDataAccessObject Implementation

    public virtual void SetInt(string columnName, int value)
    {
      switch (columnName)
			{
      case "ImoTriggerId":
				this.ImoTriggerId = value;
				break;

      case "StructureId":
                this.StructureId = value;
                break;

      case "CharacterId":
                this.CharacterId = value;
                break;

      case "BubbleQuestId":
                this.BubbleQuestId = value;
                break;

      case "BubbleStructureId":
                this.BubbleStructureId = value;
                break;

      case "BubbleItemId":
                this.BubbleItemId = value;
                break;

      case "DialogGroupId":
                this.DialogGroupId = value;
                break;

      case "AppearQuestId":
                this.AppearQuestId = value;
                break;

      case "AppearTileGroupId":
                this.AppearTileGroupId = value;
                break;

      case "DisappearQuestId":
                this.DisappearQuestId = value;
                break;

      case "DisappearQuestIdAfterStartDialog":
                this.DisappearQuestIdAfterStartDialog = value;
                break;
      }
		}

    public virtual void SetFloat(string columnName, float value)
    {
      switch (columnName)
			{
      case "Rotation":
                this.Rotation = value;
                break;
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
      case "FinishEndMapCutscene":
                this.FinishEndMapCutscene = value;
                break;

      case "HideBubbleAfterDialog":
                this.HideBubbleAfterDialog = value;
                break;

      case "DisappearOnClick":
                this.DisappearOnClick = value;
                break;
      }
		}

    public virtual void SetString(string columnName, string value)
    {
      switch (columnName)
			{
      case "ImoAnimationName":
                this.ImoAnimationName = value;
                break;

      case "StartImoSpotName":
                this.StartImoSpotName = value;
                break;

      case "FinishImoSpotName":
                this.FinishImoSpotName = value;
                break;

      case "CameraFocusType":
                this.CameraFocusType = value;
                break;

      case "BubbleSpriteName":
                this.BubbleSpriteName = value;
                break;

      case "AppearMapCutsceneName":
                this.AppearMapCutsceneName = value;
                break;

      case "AppearTutorialId":
                this.AppearTutorialId = value;
                break;

      case "DisappearMapCutsceneName":
                this.DisappearMapCutsceneName = value;
                break;

      case "DisappearTutorialId":
                this.DisappearTutorialId = value;
                break;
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
