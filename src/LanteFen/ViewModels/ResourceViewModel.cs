/*
 * Drives a resource structure that a staff character searches for items. Init loads the
 * structure's main resource item and up to three rare items for display. A tap or DoSearch checks
 * UserModel.CanSearchUserStructure, queues the structure on the search list and sets
 * IsWaitingForSearch. OnStaffArriveResource switches to IsSearching when the assigned staff
 * arrives. Once ProcessProgress reaches 1, OnUserStructureSearched raises one display request per
 * dropped item, and the collect callback TryCollectItem earns the item.
 */
using System.Linq;

using Cirrious.CrossCore;
using Cirrious.MvvmCross.ViewModels;

using UnityEngine;

using LanteFen.Messages;
using LanteFen.Models;
using LanteFen.Models.DB;
using LanteFen.Interactivity;

namespace LanteFen.ViewModels
{
  public class ResourceViewModel : UserStructureViewModel
  {
    // Fields
    private Item _resourceItem;
    private Item _resourceRareItem1;
    private Item _resourceRareItem2;
    private Item _resourceRareItem3;
    /// <summary>
    /// Created lazily on first read of DisplayItemRequest, so every search result goes through the
    /// same request instance.
    /// </summary>
    private InteractionRequest<CollectEffect<Item>> _displayItemRequest;

    // For search
    private bool _isWaitingForSearch;
    /// <summary>
    /// Together with the field above, this forms the search state: waiting means queued until the
    /// staff arrives, and searching means the staff is there and the result has not yet been
    /// handled.
    /// </summary>
    private bool _isSearching;

    // Constructors
    public ResourceViewModel()
      : base()
    {
    }

    // Properties
    public Item ResourceItem
    {
      get
      {
        return _resourceItem;
      }

      set
      {
        if (_resourceItem == value)
        {
          return;
        }

        _resourceItem = value;
        RaisePropertyChanged(() => ResourceItem);
      }
    }

    public Item ResourceRareItem1
    {
      get
      {
        return _resourceRareItem1;
      }

      set
      {
        if (_resourceRareItem1 == value)
        {
          return;
        }

        _resourceRareItem1 = value;
        RaisePropertyChanged(() => ResourceRareItem1);
      }
    }

    public Item ResourceRareItem2
    {
      get
      {
        return _resourceRareItem2;
      }

      set
      {
        if (_resourceRareItem2 == value)
        {
          return;
        }

        _resourceRareItem2 = value;
        RaisePropertyChanged(() => ResourceRareItem2);
      }
    }

    public Item ResourceRareItem3
    {
      get
      {
        return _resourceRareItem3;
      }

      set
      {
        if (_resourceRareItem3 == value)
        {
          return;
        }

        _resourceRareItem3 = value;
        RaisePropertyChanged(() => ResourceRareItem3);
      }
    }

    public InteractionRequest<CollectEffect<Item>> DisplayItemRequest
    {
      get
      {
        return _displayItemRequest ?? (_displayItemRequest = new InteractionRequest<CollectEffect<Item>>());
      }
    }

    // For search
    public bool IsWaitingForSearch
    {
      get
      {
        return _isWaitingForSearch;
      }

      set
      {
        if (_isWaitingForSearch == value)
        {
          return;
        }

        _isWaitingForSearch = value;
        RaisePropertyChanged(() => IsWaitingForSearch);
      }
    }

    public bool IsSearching
    {
      get
      {
        return _isSearching;
      }

      set
      {
        if (_isSearching == value)
        {
          return;
        }

        _isSearching = value;
        RaisePropertyChanged(() => IsSearching);
      }
    }

    // Methods
    public override void Init(Parameters parameters)
    {
      base.Init(parameters);

      // Only the first resource item is shown. If the structure has none, ResourceItem stays null.
      var resourceItem = UserModel.GetResourceItemListForStructure(Structure.StructureId).FirstOrDefault();

      if (resourceItem != null)
      {
        ResourceItem = UserModel.GetItem(resourceItem.ItemId);
      }

      // The counter maps the first three rare items to slots 1 to 3. For example, a list of four
      // fills slots 1 to 3, and the fourth item only raises the counter to 5 with no effect.
      var resourceRareItemNumber = 1;
      var resourceRareItemList = UserModel.GetResourceRareItemListForStructure(Structure.StructureId);

      foreach (var resourceRareItem in resourceRareItemList)
      {
        if (resourceRareItemNumber == 1)
        {
          ResourceRareItem1 = UserModel.GetItem(resourceRareItem.ItemId);
        }
        else if (resourceRareItemNumber == 2)
        {
          ResourceRareItem2 = UserModel.GetItem(resourceRareItem.ItemId);
        }
        else if (resourceRareItemNumber == 3)
        {
          ResourceRareItem3 = UserModel.GetItem(resourceRareItem.ItemId);
        }

        resourceRareItemNumber++;
      }

      IsWaitingForSearch = false;
      IsSearching = false;
    }

    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);
    }

    /// <summary>
    /// The hint button is hidden on every tap, and taps are ignored while the structure is already
    /// queued for a search.
    /// </summary>
    protected override void DoStructureClickWhenNone()
    {
      ShowHintButton = false;

      if (IsWaitingForSearch)
      {
        // Do nothing
        return;
      }
      else
      {
        DoSearch();
      }
    }

    protected override void DoSearch()
    {
      Debug.Log("Try to search");

      // DoSearch checks the waiting flag itself, so it does nothing while the structure is queued,
      // whichever path calls it.
      if (!IsWaitingForSearch)
      {
        Debug.Log("Search");
        CannotSearchUserStructureReason reason;

        if (!UserModel.CanSearchUserStructure(UserStructure.UserStructureId, out reason))
        {
          // The reason value is tested bit by bit. The info view opens only for the cooldown or
          // process-type bits, and only after the tutorial has ended; every other reason fails
          // without feedback.
          if ((reason & CannotSearchUserStructureReason.ResourceCoolDown) != 0 || (reason & CannotSearchUserStructureReason.ProcessTypeNotNone) != 0)
          {
            if (UserModel.IsTutorialEnded())
            {
              RaiseRequest(OpenInfoViewRequest);
            }
          }
        }
        else
        {
          // Tutorial gate: if the searching tutorial has started, its dialog is closed and the
          // search goes ahead. If it has neither started nor finished, the method returns without
          // queuing anything.
          if (UserModel.IsUserTutorialStarted(TutorialId.Searching))
          {
            Publish(new TutorialDialogMessage(this) { ClosePanel = true });
          }
          else if (!UserModel.IsUserTutorialFinished(TutorialId.Searching))
          {
            return;
          }

          UserModel.AddStructureToSearchList(UserStructure.UserStructureId);

          IsWaitingForSearch = true;
          IsSearching = false;
          Publish(new CameraTapMessage(this));
        }
      }
    }

    /// <summary>
    /// Unlike DoSearch, a successful rush skips the tutorial gate and the camera tap. If the gems
    /// are short, the purchase panel asks for the shortfall; for example, a rush costing 10 gems
    /// with 4 owned gives GemAmount 6.
    /// </summary>
    protected override void DoSearchRush()
    {
      if (UserModel.CanSpendGem((Structure as Resource).SearchRushGem))
      {
        UserModel.RushSearchPeriod(UserStructure.UserStructureId);
        RaiseRequest(CloseInfoViewRequest);
        IMvxSound.Play("Rush");

        CannotSearchUserStructureReason reason;

        // The search is queued only if the structure can be searched once the rush has been
        // applied; otherwise the rush still goes ahead but nothing is queued.
        if (UserModel.CanSearchUserStructure(UserStructure.UserStructureId, out reason))
        {
          UserModel.AddStructureToSearchList(UserStructure.UserStructureId);

          IsWaitingForSearch = true;
          IsSearching = false;
        }
      }
      else
      {
        ShowViewModel<IapProductPanelViewModel>(new IapProductPanelViewModel.Parameters
        {
          GemAmount = (Structure as Resource).SearchRushGem - UserModel.UserData.UserGem,
          StructureId = Structure.StructureId,
          Rating = 1,
          ActionType = "rush_search",
          SelectedProductType = "gem",
          UpdateUIProcess = false
        }, false);
      }
    }

    /// <summary>
    /// Returns false when the item cannot be earned, unless forced is set. The voice line plays
    /// only when the user has no UserItem for this item yet. Only raw items increment the resource
    /// counter, and collecting an item finishes the searching tutorial if it was started.
    /// </summary>
    private bool TryCollectItem(Item item, int quantity, bool forced, bool manualClicked)
    {
      if (!UserModel.CanEarnItem(item.ItemId, quantity) && !forced)
      {
        return false;
      }

      if (UserModel.GetUserItem(item.ItemId) == null)
      {
        if (item.Edible)
        {
          IVoiceOverService.Play("edibleitem");
        }
        else
        {
          IVoiceOverService.Play("nonedibleitem");
        }
      }

      UserModel.EarnItem(item.ItemId, quantity, true);

      if (item.ItemType == "raw")
      {
        IStatisticsService.IncrementCounter("resource_collected", 1);
      }

      if (UserModel.IsUserTutorialStarted(TutorialId.Searching))
      {
        Publish(new TutorialDialogMessage(this) { ClosePanel = true });
        UserModel.FinishUserTutorial(TutorialId.Searching);
      }

      return true;
    }

    public void OnUserStructureSearched(object sender, UserStructureSearchedEventArgs e)
    {
      // The event is raised for every structure, so results for other structures are ignored here.
      if (UserStructure.UserStructureId != e.UserStructureId)
      {
        return;
      }

      // Results are handled only when ProcessProgress is exactly 1; otherwise the event is dropped
      // and IsSearching stays true. The index i pairs ItemIdList with QuantityList, so
      // QuantityList must be at least as long.
      if (ProcessProgress == 1f)
      {
        for (var i = 0; i < e.SearchItemPackage.ItemIdList.Count; i++)
        {
          var item = UserModel.GetItem(e.SearchItemPackage.ItemIdList[i]);

          RaiseRequest(DisplayItemRequest, new CollectEffect<Item>
          {
            Value = item,
            Quantity = e.SearchItemPackage.QuantityList[i],
            OnCollectWithQuantity = TryCollectItem,
            OnAfterEffect = PublishPickUpItemMessage,
            ShowRareEffect = UserModel.IsResourceRareItem(item.ItemId)
          });

          if (UserModel.IsResourceRareItem(item.ItemId))
          {
            // The rare-drop statistic is logged on the main thread.
            InvokeOnMainThread(() =>
              { 
                IStatisticsService.LogExpansionDrop(item.ItemName, "resource");
              });
          }
        }

        // XP is recorded and displayed only when it is positive.
        if (e.EarnXp > 0)
        {
          UserModel.UpdateUserIncomeRecord("xp", "search_structure", e.EarnXp);
          RaiseDisplayXpRequest(e.EarnXp);
        }

        IsSearching = false;
      }
    }

    private void PublishPickUpItemMessage(Item item)
    {
      Publish(new PickUpItemMessage(this));
    }

    /// <summary>
    /// Reacts only to the staff character assigned to this structure. It moves the state from
    /// waiting to searching, clears that staff's structure assignment and takes the structure off
    /// the search list.
    /// </summary>
    public void OnStaffArriveResource(StaffArriveStructureMessage message)
    {
      if (message.UserCharacterId == UserStructure.StaffUserCharacterId)
      {
        IsWaitingForSearch = false;
        IsSearching = true;
        UserModel.ResetStaffUserStructureId(UserStructure.UserStructureId);
        UserModel.RemoveUserStructureFromSearchList(UserStructure);
      }
    }
  }
}
