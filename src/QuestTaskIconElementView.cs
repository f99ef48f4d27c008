/*
 * Shows one quest task as a list cell: SyncViewModel reads a QuestTaskIconElementViewModel and,
 * for each optional requirement, shows or hides the matching container, then fills its icon,
 * sprite or label. SetDisplayReturnVisible toggles an object and returns the same flag, so each
 * "show this part" check can also guard the code that fills that part. Texture icons are loaded
 * through AddUITextureLoader, and sprite icons are set by name directly. A null view model hides
 * the whole cell and skips every other step.
 */
using EvdaFen.MvvmCross.Binding.Unity.Views;
using EvdaFen;

using LanteFen.ViewModels;

using EvdaFen.Loader;
using UnityEngine;

public class QuestTaskIconElementView : BaseCollectionViewCell
{

    #region Unity Interface
    public GameObject QuestContainer;                       // 任务窗口
    public UIButton GoButton;                               // GO

    public UIButton GiveButton;                             // 物品动作按钮 Give

    public UIButton ItemActionButton;                       // 物品动作按钮 Christmas
    public UILabel ItemActionLabel;                         // 物品动作按钮文字 Christmas
    public UISprite TickIcon;                               // TICK
    public UISprite Background;                             // 左边BG

    public GameObject StructureContainer;                   // 建筑PART
    public UITexture StructureIcon;                         // ICON
    public GameObject ItemContainer;                        // 物品PART
    public UISprite ItemSprite;                             // ICON
    public GameObject RemoveContainer;                      // 清除建筑PART
    public UITexture RemoveIcon;                            // ICON

    public GameObject EventContainer;                       // 事件PART
    public UITexture EventStructureIcon;                    // ICON
    public UISprite EventSprite;                            // EVENT ICON
    public GameObject CurrencyContainer;                    // 钞票PART
    public UISprite CurrencySprite;                         // ICON

    public GameObject ReadContainer;
    public GameObject TileGroupContainer;
    public GameObject StorageContainer;

    public GameObject ImoContainer;                         // 新功能IMO PART
    public UITexture ImoCharacterIcon;                      // 角色ICON
    public UITexture ImoStructureIcon;                      // 建筑ICON

    public UILabel TitleLabel;
    public UILabel QuantityLabel;
    public GameObject FactoryOrderContainer;                // 工厂订单PART
    public GameObject SatisfactionContainer;                // 满意度PART

    public GameObject SelbeTiaQuestContainer;               // MEｼSOCIAL ICON
    public UILabel SelbeTiaQuestTaskTitleLabel;             // MEｼSOCIAL TITLE
    public UILabel SelbeTiaQuestTaskDescLabel;              // MEｼSOCIAL DESC
    public UITexture SelbeTiaQuestCharacterIcon;            // MEｼSOCIAL ICON
    public UIButton SelbeTiaQuestGoButton;                  // SELBETIA GO
    #endregion

    // Reference viewModel
    public new QuestTaskIconElementViewModel ViewModel
    {
        get
        {
            return (QuestTaskIconElementViewModel)base.ViewModel;
        }
        set
        {
            base.ViewModel = value;
        }
    }

    public void SyncViewModel(QuestTaskIconElementViewModel data)
    {
        // A null view model deactivates the cell and returns before any child part is touched, so
        // the parts keep whatever state they had from the last sync.
        if (ReferenceEquals(data, null))
        {
            NGUITools.SetActive(gameObject, false);
            return;
        }
        // The cell is reactivated first because a previous null sync may have hidden it.
        NGUITools.SetActive(gameObject, true);
        if (SetDisplayReturnVisible(StructureContainer.gameObject, !ReferenceEquals(data.StructureRating, null)))
        {
            // The icon is chosen by memory size: at 512 or less FirstStructureRating's path is
            // used, and above that StructureRating's is. For example, 512 gives the
            // FirstStructureRating icon and 1024 gives the StructureRating icon.
            AddUITextureLoader(StructureIcon, EvdaFen.SystemInfo.SystemMemorySize <= 512 ? data.FirstStructureRating.IconPath : data.StructureRating.IconPath);
        }

        if (SetDisplayReturnVisible(ItemContainer.gameObject, !ReferenceEquals(data.Item, null)))
        {
            ItemSprite.spriteName = data.Item.ItemSpriteName;
        }

        if (SetDisplayReturnVisible(Background.gameObject, data.BackgroundVisible))
        {
            Background.spriteName = data.BackgroundSpriteName;
        }

        // The event container's visibility depends only on QuestEventRequirement, while the
        // structure icon and event sprite inside it are each toggled by their own data below.
        SetDisplayReturnVisible(EventContainer.gameObject, !ReferenceEquals(data.QuestEventRequirement, null));
        if (SetDisplayReturnVisible(EventStructureIcon.gameObject, !ReferenceEquals(data.EventStructureRating, null)))
        {
            AddUITextureLoader(EventStructureIcon, data.EventStructureRating.IconPath);
        }

        if (SetDisplayReturnVisible(EventSprite.gameObject, !ReferenceEquals(data.FacilityEvent, null)))
        {
            EventSprite.spriteName = data.FacilityEvent.IconPath;
        }

        if (SetDisplayReturnVisible(ImoStructureIcon.gameObject, !ReferenceEquals(data.ImoStructureRating, null)))
        {
            AddUITextureLoader(ImoStructureIcon, data.ImoStructureRating.IconPath);
        }
        // The IMO container stays active if either IMO part exists; its structure icon is toggled
        // above and its character icon further down, each independently.
        ImoContainer.SetActive(data.ImoStructureRating != null||data.ImoCharacter != null);
        // The character icon path comes from data.Character, not from the quest, so Character must
        // be set whenever InitialSelbeTiaQuest is.
        if (SetDisplayReturnVisible(SelbeTiaQuestContainer, !ReferenceEquals(data.InitialSelbeTiaQuest, null)))
        {
            AddUITextureLoader(SelbeTiaQuestCharacterIcon, data.Character.IconPath);
        }

        // The normal quest part and the SelbeTia part are mutually exclusive: when
        // InitialSelbeTiaQuest is set this hides QuestContainer and fills the SelbeTia labels
        // instead.
        if (!SetDisplayReturnVisible(QuestContainer, ReferenceEquals(data.InitialSelbeTiaQuest, null)))
        {
            SelbeTiaQuestTaskTitleLabel.text = data.InitialSelbeTiaQuest.TaskTitle;
            SelbeTiaQuestTaskDescLabel.text = data.InitialSelbeTiaQuest.TaskDesc;
        }

        SetDisplayReturnVisible(ReadContainer, !ReferenceEquals(data.QuestReadRequirement, null));
        SetDisplayReturnVisible(StorageContainer, !ReferenceEquals(data.QuestStorageRequirement, null));
        SetDisplayReturnVisible(TileGroupContainer, !ReferenceEquals(data.QuestTileGroupRequirement, null));

        // Only the exact strings "serve" and "satisfy" show these parts, so null or any other
        // DynamicQuestType hides both.
        SetDisplayReturnVisible(FactoryOrderContainer, data.DynamicQuestType == "serve");
        SetDisplayReturnVisible(SatisfactionContainer, data.DynamicQuestType == "satisfy");

        TitleLabel.text = data.TitleLabelText;

        if (SetDisplayReturnVisible(RemoveContainer, !ReferenceEquals(data.RemoveStructureRating, null)))
        {
            AddUITextureLoader(RemoveIcon, data.RemoveStructureRating.IconPath);
        }

        if (SetDisplayReturnVisible(CurrencyContainer, !ReferenceEquals(data.QuestCurrencyRequirement, null)))
        {
            // A RequireCoin of zero or less is treated as a gem cost: RequireCoin 0 shows
            // "icon_gem", and RequireCoin 500 shows "icon_coin".
            CurrencySprite.spriteName = data.QuestCurrencyRequirement.RequireCoin <= 0 ? "icon_gem" : "icon_coin";
        }

        if (SetDisplayReturnVisible(ImoCharacterIcon.gameObject, !ReferenceEquals(data.ImoCharacter, null)))
        {
            AddUITextureLoader(ImoCharacterIcon, data.ImoCharacter.IconPath);
        }

        SetDisplayReturnVisible(TickIcon.gameObject, data.TaskDone);
    }

    /// <summary>
    /// Returns the flag it was given, so callers can write the show/hide decision and the fill
    /// condition as one if-statement.
    /// </summary>
    private bool SetDisplayReturnVisible(GameObject obj, bool visible)
    {
        NGUITools.SetActive(obj, visible);
        return visible;
    }

    /// <summary>
    /// Reuses or adds the texture loader on the icon's GameObject and sets its callback before
    /// giving it the file name, so the loaded texture is applied to this icon.
    /// </summary>
    private void AddUITextureLoader(UITexture icon, string filePath)
    {
        UITextureLoader uiTextureLoader = UITextureLoader.Get(icon.gameObject);
        uiTextureLoader.TextureLoaded = delegate(Texture2D texture)
        {
            // Unity's overloaded null check also catches an icon destroyed while its texture was
            // loading, so a late callback is ignored instead of touching a dead object.
            if (icon != null)
            {
                icon.mainTexture = texture;
            }
        };
        uiTextureLoader.FileName = filePath;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
        }
        base.Dispose(disposing);
    }
}
