/*
 * Drives one cell of a structure-building list from a BuildStructureElementViewModel, filling NGUI
 * labels, sprites and buttons from the view model's data. Awake defers _Bind until a binding
 * context exists. _Bind then writes the fixed text, hooks the button clicks, runs each Update
 * method once and weakly subscribes the same methods to later property changes. The Update methods
 * refresh the unlock state, the item and money requirements, the structure count, the hint icon
 * and which of the detail and requirement panels shows. Dispose removes the click handlers that
 * _Bind added.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.Binding.BindingContext;
using LanteFen.ViewModels;
using LanteFen.Models.DB;
using LanteFen.Services;
using EvdaFen.MvvmCross.Binding.Unity.Views;
using UnityEngine;

public class BuildStructureElementView : BaseCollectionViewCell
{
		/// <summary>
		/// Hides the base property with a typed view; the getter casts, so it throws if the base
		/// holds a view model of another type.
		/// </summary>
		public new BuildStructureElementViewModel ViewModel {
				get { return (BuildStructureElementViewModel)base.ViewModel; }
				set { base.ViewModel = value; }
		}
		
		public GameObject BuildContainer;
		public UILabel StructureLabel;
		public UIButton StructureButton;
		public UISprite StructureSprite;
		public UILabel IncomeInfoLabel;
		public UILabel StructureQuantityLabel;
		public GameObject RequirementContainer;
		public GameObject DetailContainer;
		public UILabel SearchItemLabel;
		public UISprite SearchItemSprite;
		public UISprite TickIcon;
		public UIWidget HintIcon;
		public UIButton DetailButton;
		// Money requirement
		public GameObject MoneyRequirementContainer;
		public UILabel MoneyRequirementLabel;
		public GameObject ItemRequirementContainer;
		public UILabel NoItemRequirementLabel;
		public UIButton ItemButton1;
		public UISprite ItemSprite1;
		public UILabel ItemQuantityLabel1;
		public UIButton ItemButton2;
		public UISprite ItemSprite2;
		public UILabel ItemQuantityLabel2;
		public GameObject NewStructureNotice;
    public UIButton UnlockButton;
    public UILabel UnlockLabel;
    public UISprite UnlockIcon;

    private bool _enablePlaceStructure;
    private bool _mIsDragging = false;

		protected override void Awake() {
				base.Awake();
				// DelayBind defers _Bind until the cell has its binding context, so _Bind can read
				// ViewModel without it being unset.
				this.DelayBind(_Bind);
		}

		protected override void Dispose(bool disposing) {
				if (disposing) {
            // Removing a delegate that was never added is a no-op in C#, so this works even if
            // _Bind never ran.
            UIEventListener.Get(UnlockButton.gameObject).onClick -= DoUnlockButtonClick;
            UIEventListener.Get(ItemButton1.gameObject).onClick -= DoItemButton1Click;
            UIEventListener.Get(ItemButton2.gameObject).onClick -= DoItemButton2Click;
            UIEventListener.Get (StructureButton.gameObject).onClick -= DoStructureButtonClick;
            UIEventListener.Get (DetailButton.gameObject).onClick -= DoDetailButtonClick;
				}
				base.Dispose(disposing);
		}
    // unlock level

    private bool _questLockInfo = true;

    private void UpdateIsQuestLocked(object sender = null, PropertyChangedEventArgs e = null)
    {
        if (ViewModel.IsQuestLocked)
        {
            UnlockIcon.gameObject.SetActive(true);
            // Passing null goes through the click handler's toggle, so each change of
            // IsQuestLocked to true also flips _questLockInfo.
            DoUnlockButtonClick(null);
        }
        else
        {
            UnlockIcon.gameObject.SetActive(false);
            // Not quest-locked: the label instead shows the structure name and the rating's unlock
            // level.
            UnlockLabel.text = String.Format("{0} - Unlock at level {1}", ViewModel.Structure.DisplayName, ViewModel.StructureRating.UnlockLevel);
        }
    }

    /// <summary>
    /// Switches the cell between build mode (structure and detail buttons usable, build container
    /// shown) and locked mode (only the unlock button shown), then refreshes the count label and
    /// tick.
    /// </summary>
    private void UpdateIsUnlocked(object sender = null, PropertyChangedEventArgs e = null)
    {
        if (ViewModel.IsUnlocked)
        {
            StructureButton.isEnabled = true;
            DetailButton.gameObject.SetActive(true);
            UnlockButton.gameObject.SetActive(false);
            BuildContainer.gameObject.SetActive(true);
            if (ViewModel.SearchItem != null)
            {
                SearchItemSprite.spriteName = ViewModel.SearchItem.ItemSpriteName;
            }
            if (ViewModel.ItemRequirementViewModel1 != null)
            {
                ItemButton1.gameObject.SetActive(true);
                ItemSprite1.spriteName = ViewModel.ItemRequirementViewModel1.Item.ItemSpriteName;

                NoItemRequirementLabel.gameObject.SetActive(false);
                // A locked requirement shows a plain "have/need" with no color tag. Otherwise the
                // color tag depends on stock: Quantity 1 with RequireQuantity 3 takes the first
                // tag, giving "1/3", while 3 of 3 takes the second.
                if (ViewModel.ItemRequirementViewModel1.IsLocked)
                {
                    ItemQuantityLabel1.text = String.Format("{0}/{1}", ViewModel.ItemRequirementViewModel1.UserItem.Quantity, ViewModel.ItemRequirementViewModel1.RequireQuantity);
                }
                else if (ViewModel.ItemRequirementViewModel1.UserItem.Quantity < ViewModel.ItemRequirementViewModel1.RequireQuantity)
                {
                    ItemQuantityLabel1.text = String.Format("{0}{1}/{2}", "[FF0000]", ViewModel.ItemRequirementViewModel1.UserItem.Quantity, ViewModel.ItemRequirementViewModel1.RequireQuantity);
                }
                else
                {
                    ItemQuantityLabel1.text = String.Format("{0}{1}/{2}", "[219D00]", ViewModel.ItemRequirementViewModel1.UserItem.Quantity, ViewModel.ItemRequirementViewModel1.RequireQuantity);
                }
            }
            else
            {
                ItemButton1.gameObject.SetActive(false);
                // The "no item requirement" label depends only on the first requirement; a missing
                // second one just hides its button.
                NoItemRequirementLabel.gameObject.SetActive(true);
            }
            if (ViewModel.ItemRequirementViewModel2 != null)
            {
                ItemButton2.gameObject.SetActive(true);
                ItemSprite2.spriteName = ViewModel.ItemRequirementViewModel2.Item.ItemSpriteName;
                if (ViewModel.ItemRequirementViewModel2.IsLocked)
                {
                    ItemQuantityLabel2.text = String.Format("{0}/{1}", ViewModel.ItemRequirementViewModel2.UserItem.Quantity, ViewModel.ItemRequirementViewModel2.RequireQuantity);
                }
                else if (ViewModel.ItemRequirementViewModel2.UserItem.Quantity < ViewModel.ItemRequirementViewModel2.RequireQuantity)
                {
                    ItemQuantityLabel2.text = String.Format("{0}{1}/{2}", "[FF0000]", ViewModel.ItemRequirementViewModel2.UserItem.Quantity, ViewModel.ItemRequirementViewModel2.RequireQuantity);
                }
                else
                {
                    ItemQuantityLabel2.text = String.Format("{0}{1}/{2}", "[219D00]", ViewModel.ItemRequirementViewModel2.UserItem.Quantity, ViewModel.ItemRequirementViewModel2.RequireQuantity);
                }
            }
            else
            {
                ItemButton2.gameObject.SetActive(false);
            }
            // Money cost shows when there is no maximum count or the count is still below it, e.g.
            // 2 of 3 shows it and 3 of 3 hides it.
            MoneyRequirementContainer.SetActive(ViewModel.StructureMaxCount == null || ViewModel.StructureCount < ViewModel.StructureMaxCount.Count);
        }
        else
        {
            StructureButton.isEnabled = false;
            DetailButton.gameObject.SetActive(false);
            UnlockButton.gameObject.SetActive(true);
            BuildContainer.gameObject.SetActive(false);
        }
        // Cleared first so the tick only shows when the branch below sets it again.
        TickIcon.gameObject.SetActive(false);
        if (ViewModel.StructureMaxCount != null && ViewModel.IsUnlocked)
        {

            // With a maximum of 3, a count of 2 gives the first color tag closed by [-] around "2"
            // then "/3"; a count of 3 gives "3/3" in the second tag and, for "resource"
            // structures, the tick.
            if (ViewModel.StructureCount < ViewModel.StructureMaxCount.Count)
            {
                StructureQuantityLabel.text = String.Format("{0}{1}[-]/{2}", "[FC2F55]", ViewModel.StructureCount, ViewModel.StructureMaxCount.Count);
            }
            else
            {
                StructureQuantityLabel.text = String.Format("{0}{1}/{2}", "[AAAAAA]", ViewModel.StructureCount, ViewModel.StructureMaxCount.Count);
                if (ViewModel.Structure.StructureType == "resource")
                {
                    TickIcon.gameObject.SetActive(true);
                }
            }
        }
        else
        {
            StructureQuantityLabel.text = string.Empty;
        }
    }

		private void UpdateHintIcon(object sender = null, PropertyChangedEventArgs e = null) {
				// Alpha is changed instead of deactivating, so the widget stays active whether or
				// not it is visible.
				HintIcon.alpha = ViewModel.IsHinted ? 1 : 0;
		}

		private void UpdateStructureDetail(object sender = null, PropertyChangedEventArgs e = null) {
				// Property-change callback; forwards with tween true, while the first call from
				// _Bind passes false.
				UpdateStructureDetail (true);
		}

		private void UpdateStructureDetail(bool tween) {
      string autoHideDetail = "A";
      IStatisticsService statisticsService = null;
      // TryResolve returns false when no IStatisticsService is registered, leaving the group "A".
      // In either group, ShowStructureDetail true shows the detail container and hides the
      // requirements, and false does the reverse.
      if (Cirrious.CrossCore.Mvx.TryResolve(out statisticsService))
      {
          autoHideDetail = statisticsService.ABTestGroup("ABTest");
      }
      if (autoHideDetail == "A")
      {

          if (ViewModel.ShowStructureDetail)
          {
              DetailContainer.SetActive(true);
              RequirementContainer.SetActive(false);
          }
          else
          {
              DetailContainer.SetActive(false);
              RequirementContainer.SetActive(true);
          }
      }
      else
      {
          if (ViewModel.ShowStructureDetail)
          {
              DetailContainer.SetActive(true);
              RequirementContainer.SetActive(false);
          }
          else
          {
              DetailContainer.SetActive(false);
              RequirementContainer.SetActive(true);
          }
      }
		}

    private void DoUnlockButtonClick(GameObject go)
    {
        // Clicks do nothing unless the structure is quest-locked.
        if(ViewModel.IsQuestLocked)
        {
            _questLockInfo = !_questLockInfo;
            if (_questLockInfo)
            {
    
                UnlockLabel.text = String.Format("{0} - level {1}", ViewModel.Quest.QuestTitle, ViewModel.Quest.UnlockLevel);
            }
            else
            {
                UnlockLabel.text = String.Format("{0}- Quest locked", ViewModel.Structure.DisplayName);
            }
        }
    }

    private void DoItemButton1Click(GameObject go)
    {
        ViewModel.ItemRequirementViewModel1.ClickCommand.Execute(null);
    }

    private void DoItemButton2Click(GameObject go)
    {
        ViewModel.ItemRequirementViewModel2.ClickCommand.Execute(null);
    }

		// event handler
		private void DoStructureButtonClick(GameObject go) {
        // Runs the view model's place command with false as its parameter.
        ViewModel.PlaceStructureCommand.Execute(false);
		}

		private void DoDetailButtonClick(GameObject go) {
				ViewModel.ShowStructureDetailCommand.Execute(null);
		}

		/// <summary>
		/// Writes values read only once here (name, sprite, currency, income text), wires clicks,
		/// then brings the changing parts up to date before subscribing to their later changes.
		/// </summary>
		private void _Bind() {
        // display new record 
        if (ViewModel.UserNewStructureRecord != null)
        {
            NewStructureNotice.SetActive(true);
        }
        else
        {
            NewStructureNotice.SetActive(false);
        }
        // set structure title,description and money requirement
        StructureLabel.text = ViewModel.Structure.DisplayName;
        StructureSprite.spriteName = ViewModel.StructureRating.StructureSpriteName;
        MoneyRequirementLabel.text = string.Format("[{0}] {1}", ViewModel.CurrencyName, ViewModel.CurrencyValue);
        // House income text joins the rating's maximum coin collection with its period, formatted
        // through the TimerText converter.
        if (ViewModel.Structure is House)
        {
            IncomeInfoLabel.text = String.Format("earn [coin] {0} in {1}", ViewModel.StructureRating.CollectCoinMax, Converters.TimerText.Convert(ViewModel.StructureRating.CollectCoinMaxPeriod, typeof(string), null, null));
        }
        else if(ViewModel.Structure.StructureType == "market")
        {
            IncomeInfoLabel.text = "Sell item to your guests!";
        }
        else if (ViewModel.Structure.StructureType == "casino")
        {
            IncomeInfoLabel.text = "Play slots and earn Gems!";
        }else
        {
            IncomeInfoLabel.text=ViewModel.Structure.StructureDescription;
        }
        // Searchable structures show the search item label and sprite in place of the income text;
        // the sprite name itself is set in UpdateIsUnlocked, and only while unlocked.
        NGUITools.SetActive(SearchItemLabel.gameObject, ViewModel.Structure is ISearchable);
        NGUITools.SetActive(SearchItemSprite.gameObject, ViewModel.Structure is ISearchable);
        NGUITools.SetActive(IncomeInfoLabel.gameObject, !(ViewModel.Structure is ISearchable));

        // Each handler is added once per binding and removed in Dispose.
        UIEventListener.Get(StructureButton.gameObject).onClick += DoStructureButtonClick;
        UIEventListener.Get(DetailButton.gameObject).onClick += DoDetailButtonClick;
        UIEventListener.Get(UnlockButton.gameObject).onClick += DoUnlockButtonClick;
        UIEventListener.Get(ItemButton1.gameObject).onClick += DoItemButton1Click;
        UIEventListener.Get(ItemButton2.gameObject).onClick += DoItemButton2Click;

        // The initial calls fill the cell from the current state, since the subscriptions below
        // only fire on later changes. UpdateIsQuestLocked runs last, so its unlock label text is
        // what the cell shows first.
        UpdateHintIcon();
        UpdateStructureDetail(tween: false);
        UpdateIsUnlocked();
        UpdateIsQuestLocked();
        // Weak subscriptions react to the named property's PropertyChanged without the view model
        // holding the cell alive.
        AddDisposable(MvxWeakSubscriptionExtensionMethods.WeakSubscribe(ViewModel, () => ViewModel.IsHinted, UpdateHintIcon));
        AddDisposable(MvxWeakSubscriptionExtensionMethods.WeakSubscribe(ViewModel, () => ViewModel.ShowStructureDetail, UpdateStructureDetail));
        AddDisposable(MvxWeakSubscriptionExtensionMethods.WeakSubscribe(ViewModel, () => ViewModel.IsUnlocked, UpdateIsUnlocked));
        AddDisposable(MvxWeakSubscriptionExtensionMethods.WeakSubscribe(ViewModel, () => ViewModel.IsQuestLocked, UpdateIsQuestLocked));
        string autoHideDetail = "A";
        IStatisticsService statisticsService = null;
        if (Cirrious.CrossCore.Mvx.TryResolve(out statisticsService))
        {
            autoHideDetail = statisticsService.ABTestGroup("ABTest");
        }
    }


}
