/*
 * Backs one entry in a structure build list. Init loads a structure's records from UserModel by
 * id, picks one display currency, and sets the quest-lock, unlock, ownership and hint flags. It
 * also builds up to two item-requirement child view models. PlaceStructureCommand runs
 * DoPlaceStructure, which publishes build messages when UserModel.CanBuildStructure allows it;
 * otherwise it opens a purchase panel or an alert. Alert handlers share one subscription token
 * field and unsubscribe before acting, and ConfirmGemBuyItem buys missing items with gems and then
 * retries placement. Drag-hint updates are forwarded to the parent view model.
 */
#define EVDAFEN_DEBUG_TRACE

using System;
using System.Windows.Input;

using UnityEngine;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Exceptions;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.ViewModels;

using LanteFen.Models.DB;
using LanteFen.Messages;
using LanteFen.Models;
using LanteFen.Services;
using EvdaFen.Quest;
using System.Linq;

namespace LanteFen.ViewModels
{
  public class BuildStructureElementViewModel : BaseViewModel
  {

    /// <summary>
    /// Gem total for the missing items. It is reset and summed in DoPlaceStructure's item branch,
    /// then read by ConfirmGemBuyItem when that alert is confirmed, so it holds the value from the
    /// most recent alert.
    /// </summary>
    private int _requireGem;

    /// <summary>
    /// Input to Init. IsHinted takes effect only when the structure is also unlocked.
    /// </summary>
    public class Parameters
    {
      public int StructureId { get; set; }
      public bool IsHinted { get; set; }
    }

    /// <summary>
    /// Payload for ShowDragHintCommand. Only Position and ShowDragHint are read in this class.
    /// </summary>
    public class BubbleParameters
    {
      public Vector3 Position { get; set; }
      public bool ShowDragHint { get; set; }
      public bool ShowBubble { get; set; }
      public int StructureId { get; set; }
    }

    /// <summary>
    /// The parent is kept so UpdateShowDragHint can forward to it, which requires it to be a
    /// BuildStructurePanelViewModel.
    /// </summary>
    public BuildStructureElementViewModel(BaseViewModel parent) 
    {
      _parent = parent;
    }

    public Structure Structure { get; set; }
    public StructureRating StructureRating { get; set; }
    public StructureMaxCount StructureMaxCount { get; set; }
    public UserNewStructureRecord UserNewStructureRecord { get; set; }

    /// <summary>
    /// Set once in Init without change notification. Both stay at their defaults (0 and null) when
    /// neither the gem cost nor the coin cost is above zero.
    /// </summary>
    public int CurrencyValue { get; set; }
    public string CurrencyName { get; set; }

    public Item SearchItem { get; set; }

    public Quest Quest { get; set; }

    /// <summary>
    /// Only the first two item requirements get a slot. A slot stays null when the structure has
    /// fewer requirements.
    /// </summary>
    private BuildItemRequirementViewModel _itemRequirementViewModel1;
    public BuildItemRequirementViewModel ItemRequirementViewModel1 
    {
      get 
      {
        return _itemRequirementViewModel1;
      }
      set 
      {
        _itemRequirementViewModel1 = value;
        RaisePropertyChanged(() => ItemRequirementViewModel1);
      }
    }

    private BuildItemRequirementViewModel _itemRequirementViewModel2;
    public BuildItemRequirementViewModel ItemRequirementViewModel2 
    {
      get 
      {
        return _itemRequirementViewModel2;
      }
      set 
      {
        _itemRequirementViewModel2 = value;
        RaisePropertyChanged(() => ItemRequirementViewModel2);
      }
    }



    private int _structureCount;
    public int StructureCount
    {
      get
      {
        return _structureCount;
      }
      set
      {
        _structureCount = value;
        RaisePropertyChanged(() => StructureCount);
      }
    }

    private bool _isQuestLocked;
    public bool IsQuestLocked
    {
      get
      {
        return _isQuestLocked;
      }
      set
      {
        _isQuestLocked = value;
        RaisePropertyChanged(() => IsQuestLocked);
      }
    }

    private bool _isUnlocked;
    public bool IsUnlocked
    {
      get
      {
        return _isUnlocked;
      }
      set
      {
        _isUnlocked = value;
        RaisePropertyChanged(() => IsUnlocked);
      }
    }

    private bool _isOwned;
    public bool IsOwned
    {
      get
      {
        return _isOwned;
      }
      set
      {
        _isOwned = value;
        RaisePropertyChanged(() => IsOwned);
      }
    }

    private bool _isHinted;
    public bool IsHinted
    {
      get
      {
        return _isHinted;
      }
      set
      {
        _isHinted = value;
        RaisePropertyChanged(() => IsHinted);
      }
    }

    private bool _showStructureDetail;
    public bool ShowStructureDetail
    {
      get
      {
        return _showStructureDetail;
      }
      set
      {
        _showStructureDetail = value;
        RaisePropertyChanged(() => ShowStructureDetail);
      }
    }

    private BaseViewModel _parent;

    public void Init(Parameters parameters)
    {
      // Later lines dereference Structure and StructureRating, so both lookups must find a record
      // for this id.
      Structure = UserModel.GetStructure(parameters.StructureId);
      StructureRating = UserModel.GetStructureRating(parameters.StructureId, 1);
      StructureMaxCount = UserModel.GetStructureMaxCount(parameters.StructureId);
      UserNewStructureRecord = UserModel.GetUserNewStructureRecord(parameters.StructureId);

      ShowStructureDetail = false;

      // A build-cost record, when one exists, overrides the rating's costs. Gem takes precedence
      // over coin: RequireGem 5 with RequireCoin 200 shows "gem" and 5, and RequireGem 0 with
      // RequireCoin 200 shows "coin" and 200.
      StructureBuildCost structureBuildCost = UserModel.GetStructureBuildCost(Structure.StructureId);

      int coin = structureBuildCost == null ? StructureRating.RequireCoin : structureBuildCost.RequireCoin;
      int gem = structureBuildCost == null ? StructureRating.RequireGem : structureBuildCost.RequireGem;
      if (gem > 0)
      {
        CurrencyValue = gem;
        CurrencyName = "gem";
      }
      else if (coin > 0)
      {
        CurrencyValue = coin;
        CurrencyName = "coin";
      }
     
      StructureCount = UserModel.GetUserStructureCount(parameters.StructureId);

      // Quest requirements
      QuestRequirement questRequirement = UserModel.GetQuestRequirementByStructureId(parameters.StructureId);
      // The structure is quest-locked when it has a quest requirement and the user's quest is
      // missing or in any state other than rewarded. Quest is only assigned in that case,
      // otherwise it keeps its prior value.
      IsQuestLocked = false;
      if (questRequirement != null)
      {
        var userQuest = UserModel.GetUserQuest(questRequirement.QuestId);
        if (userQuest == null || userQuest.State != QuestState.rewarded.ToString())
        {
          Quest = UserModel.GetQuest(questRequirement.QuestId);
          IsQuestLocked = true;
        }
      }

      // IsUnlocked must be set before the requirement loop below, because CreateViewModel reads it
      // to mark each requirement as locked.
      IsUnlocked = UserModel.IsStructureUnlocked(parameters.StructureId);
      IsOwned = UserModel.IsOwnedStructure(parameters.StructureId, 1);
      IsHinted = parameters.IsHinted && IsUnlocked;

      // The counter routes the first requirement to slot 1 and the second to slot 2. A third or
      // later requirement is counted but dropped.
      int i = 1;
      foreach (var itemRequirement in UserModel.GetItemRequirementListForStructure(parameters.StructureId, 1).ToList())
      {
        if (i == 1)
        {
          ItemRequirementViewModel1 = CreateViewModel(itemRequirement);
        }
        else if (i == 2)
        {
          ItemRequirementViewModel2 = CreateViewModel(itemRequirement);
        }
        i += 1;
      }
      // Only the first resource item for the structure is shown; SearchItem stays unset when there
      // is none.
      ResourceItem resourceItem = UserModel.GetResourceItemListForStructure(parameters.StructureId).FirstOrDefault();
      if (resourceItem != null)
      {
        SearchItem = UserModel.GetItem(resourceItem.ItemId);
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Wraps one requirement in a child view model whose locked state mirrors the current
    /// IsUnlocked value.
    /// </summary>
    private BuildItemRequirementViewModel CreateViewModel(ItemRequirement itemRequirement)
    {
      var vm = new BuildItemRequirementViewModel();
      vm.Init(new BaseItemElementViewModel.Parameters
        {
          ItemId = itemRequirement.ItemId,
          RequireQuantity = itemRequirement.Quantity,
          IsLocked = !IsUnlocked,
          BubbleLeft = true
        }
      );
      return vm;
    }

    #region ShowStructureDetailCommand
    public ICommand ShowStructureDetailCommand
    {
      get
      {
        // The command is created on first access and cached in the fields at the end of the class;
        // the other commands follow the same pattern.
        return _showStructureDetailCommand ?? (_showStructureDetailCommand = new MvxCommand(DoShowStructureDetail));
      }
    }

    private void DoShowStructureDetail()
    {      
      // Each execution flips the detail panel between shown and hidden.
      ShowStructureDetail = !ShowStructureDetail;
    }
    #endregion

    #region PlaceStructureCommand
    public ICommand PlaceStructureCommand
    {
      get
      {
        return _placeStructureCommand ?? (_placeStructureCommand = new MvxCommand<bool>(DoPlaceStructure));
      }
    }

    /// <summary>
    /// Returns without feedback once StructureCount reaches the maximum; a null maximum skips this
    /// check. The fail flags are then tested in a fixed order (coin, gem, items), and only the
    /// first match is handled.
    /// </summary>
    public void DoPlaceStructure(bool keepFingerGesture)
    {
      if (StructureMaxCount != null && StructureCount >= StructureMaxCount.Count)
      {
        return;
      }

      BuildUpgradeFailReason reason;
      if (!UserModel.CanBuildStructure(Structure.StructureId, out reason))
      {
        if ((reason & BuildUpgradeFailReason.NotEnoughCoin) != 0)
        {
          var structureBuildCost = UserModel.GetStructureBuildCost(Structure.StructureId);
          var coin = structureBuildCost == null ? StructureRating.RequireCoin : structureBuildCost.RequireCoin;

          // The panel asks for the shortfall only. For example, a cost of 500 with 320 coins owned
          // gives a CoinAmount of 180.
          ShowViewModel<IapProductPanelViewModel>(new IapProductPanelViewModel.Parameters
          {
            CoinAmount = coin - UserModel.UserData.UserCoin,
            StructureId = Structure.StructureId,
            Rating = 1,
            ActionType = "build",
            SelectedProductType = "coin",
            UpdateUIProcess = false
          });
        }
        else if ((reason & BuildUpgradeFailReason.NotEnoughGem) != 0)
        {
          var structureBuildCost = UserModel.GetStructureBuildCost(Structure.StructureId);
          var gem = structureBuildCost == null ? StructureRating.RequireGem : structureBuildCost.RequireGem;

          ShowViewModel<IapProductPanelViewModel>(new IapProductPanelViewModel.Parameters
          {
            GemAmount = gem - UserModel.UserData.UserGem,
            StructureId = Structure.StructureId,
            Rating = 1,
            ActionType = "build",
            SelectedProductType = "gem",
            UpdateUIProcess = false
          });
        }
        else if ((reason & BuildUpgradeFailReason.ItemRequirement) != 0)
        {
          // First pass: a nonrecycle item the user holds enough of is skipped. The first one that
          // is short shows the quest-item alert and ends the method, so the gem offer below is
          // only reached when every nonrecycle requirement is met.
          var requirements = UserModel.GetItemRequirementListForStructure(Structure.StructureId, 1).ToList();
          foreach (var itemRequirement in requirements)
          {
            var item = UserModel.GetItem(itemRequirement.ItemId);
            if (item.ItemType == "nonrecycle")
            {
              var userItem = UserModel.GetUserItem(itemRequirement.ItemId);
              if (userItem != null && userItem.Quantity >= itemRequirement.Quantity)
              {
                // if we have enough nonRecyclable items, don't need to show error
                continue;
              }

              // Subscribing before showing the alert ensures its button click is caught. Each
              // Subscribe overwrites the single token field.
              _onButtonClickedToken = Subscribe<ButtonClickMessage>(ConfirmAlertMessage);
              ShowViewModel<AlertViewModel>(new AlertViewModel.Parameters
                {
                  Message = "You need to collect quest item/s first. Tap them for details.",
                  ConfirmButtonText = "OK"
                }
              );
              return;
            }
          }

          // Second pass builds comma-terminated sprite and text lists plus the gem price of the
          // shortfall. For example, needing 4 of an item, owning 1, at BuyGem 2 adds "x 3," and 6
          // gems.
          var itemIconSpriteNames = string.Empty;
          var itemIconTexts = string.Empty;
          _requireGem = 0;
          foreach (var itemRequirement in UserModel.GetItemRequirementListForStructure(Structure.StructureId, 1).ToList())
          {
            var item = UserModel.GetItem(itemRequirement.ItemId);
            var userItem = UserModel.GetUserItem(itemRequirement.ItemId);
            int quantity = userItem == null ? 0 : userItem.Quantity;
            if (quantity < itemRequirement.Quantity)
            {
              itemIconSpriteNames += item.ItemSpriteName + ",";
              itemIconTexts += "x " + (itemRequirement.Quantity - quantity).ToString() + ",";
              _requireGem += (itemRequirement.Quantity - quantity) * item.BuyGem;
            }
          }

          // ConfirmGemBuyItem will read _requireGem as summed just above.
          _onButtonClickedToken = Subscribe<ButtonClickMessage>(ConfirmGemBuyItem);
          ShowViewModel<AlertViewModel>(new AlertViewModel.Parameters
            {
              Message = "you need the following items to build",
              ItemSpriteNames = itemIconSpriteNames,
              ItemIconTexts = itemIconTexts,
              ConfirmButtonText = "Buy all for [gem] " + _requireGem.ToString()
            }
          );
        }
      }
      else
      {
        // Success path: removes the pre-build placeholder, clears the new-structure record, then
        // publishes the build request along with the finger-gesture flag.
        Mvx.Trace("BuildStructureElementViewModel: DoPlaceStructure");
        Publish(new RemovePreBuildStructureMessage(this));
        UserModel.RemoveUserNewStructureRecord(Structure.StructureId);
        Publish(new BuildStructureMessage(this)
          {
            StructureId = Structure.StructureId,
            KeepFingerGesture = keepFingerGesture
          }
        );

        // If any of the three build tutorials has started, the tutorial dialog is told to close
        // its panel.
        if (UserModel.IsUserTutorialStarted(TutorialId.BuildHouse)
          || UserModel.IsUserTutorialStarted(TutorialId.BuildRecource)
          || UserModel.IsUserTutorialStarted(TutorialId.BuildFactory))
        {
          Publish(new TutorialDialogMessage(this)
          {
            ClosePanel = true
          });
        }
      }
    }

    /// <summary>
    /// Unsubscribes first so the handler runs at most once per alert. Any button action other than
    /// "Confirm" only closes the flow.
    /// </summary>
    private void ConfirmGemBuyItem(ButtonClickMessage message)
    {
      Unsubscribe(_onButtonClickedToken);
      if (message.ButtonAction == "Confirm")
      {
        // Shortfalls are recomputed here from current inventory rather than taken from the alert's
        // lists. Each missing quantity is bought, then DoPlaceStructure runs again and may open
        // another panel or alert if placement is still refused.
        if (UserModel.CanSpendGem(_requireGem))
        {
          InvokeOnMainThread(() => IStatisticsService.LogGemUse(
            StatisticsService.GemAction.buyAll,
            _requireGem,
            Structure.StructureName,
            1,
            string.Empty,
            string.Empty));
          var requirements = UserModel.GetItemRequirementListForStructure(Structure.StructureId, 1).ToList();
          foreach (var itemRequirement in requirements)
          {
            var item = UserModel.GetItem(itemRequirement.ItemId);
            var userItem = UserModel.GetUserItem(itemRequirement.ItemId);
            int quantity = userItem == null ? 0 : userItem.Quantity;
            if (quantity < itemRequirement.Quantity)
            {
              int quantityChange = itemRequirement.Quantity - quantity;
              // quantityChange and item are declared inside the loop, so each deferred logging
              // lambda captures its own iteration's values.
              InvokeOnMainThread(() => IStatisticsService.LogIapActionSequence(
                "gem",
                0,
                "buy_" + quantityChange.ToString() + "_" + item.ItemSpriteName +
                "for_build_" + StructureRating.StructureSpriteName,
                item.BuyGem * quantityChange,
                string.Empty
                ));
              UserModel.BuyItemWithGem(itemRequirement.ItemId, itemRequirement.Quantity - quantity);
            }
          }
          // after buying all materials, try to place it again
          // it should be success after buying
          DoPlaceStructure(false);
        }
        else
        {
          // With too few gems, the panel asks for the difference. For example, _requireGem 6 with
          // 2 gems owned gives a GemAmount of 4.
          ShowViewModel<IapProductPanelViewModel>(new IapProductPanelViewModel.Parameters
            {
              GemAmount = _requireGem - UserModel.UserData.UserGem,
              ActionType = "buy_all_item",
              SelectedProductType = "gem",
              UpdateUIProcess = false
            }
          );
        }
      }
    }

    /// <summary>
    /// Handler for the quest-item alert, whose only action is to end the subscription.
    /// </summary>
    private void ConfirmAlertMessage(ButtonClickMessage message)
    {
      Unsubscribe(_onButtonClickedToken);
    }
    #endregion

    #region ShowDragHintCommand
    public ICommand ShowDragHintCommand
    {
      get
      {
        return _showDragHintCommand ?? (_showDragHintCommand = new MvxCommand<BubbleParameters>(UpdateShowDragHint));
      }
    }

    /// <summary>
    /// The cast yields null for any other parent type, so this call depends on the parent passed to
    /// the constructor being a BuildStructurePanelViewModel.
    /// </summary>
    private void UpdateShowDragHint(BubbleParameters parameters)
    {
      (_parent as BuildStructurePanelViewModel).UpdateShowDragHint(parameters.Position, parameters.ShowDragHint);
    }
    #endregion
    /// <summary>
    /// Shared by both alert handlers; it holds only the most recent subscription.
    /// </summary>
    private MvxSubscriptionToken _onButtonClickedToken;

    private ICommand _showStructureDetailCommand;
    private ICommand _placeStructureCommand;
    private ICommand _showDragHintCommand;
  }
}
