/*
 * Shows the upgrade panel for one of the user's structures and carries out the upgrade. Init loads
 * the user structure, its structure, the rating-1 and next ratings, and one display-only
 * requirement row per item needed for the next rating. DoUpgrade asks UserModel whether the
 * upgrade is allowed. If it is, it upgrades, reschedules notifications and closes; if not, it
 * handles one failure reason in a fixed order (level, coin, gem, items) by opening an alert or a
 * purchase panel. The item path totals a gem price in _requireGem and routes the next button click
 * to ConfirmGemBuyItem, which buys the shortfall and then upgrades. Focus and auto-popup
 * subscriptions close the panel, and DoClose releases them.
 */
using System.Collections.ObjectModel;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.ViewModels;
using System.Linq;
using System.Windows.Input;
using LanteFen.Messages;
using UnityEngine;
using Cirrious.CrossCore;
using LanteFen.Models.DB;
using LanteFen.Models;
using LanteFen.Services;

namespace LanteFen.ViewModels
{
    public class CollectUpgradePanelViewModel : BaseViewModel
    {
        /// <summary>
        /// Backing field for the rating one above the current one; the setter raises change
        /// notification so bound views refresh when Init assigns it.
        /// </summary>
        private StructureRating _nextStructureRating;
        private ObservableCollection<ItemRequirementViewModel> _itemList;
        /// <summary>
        /// Gem total for every missing item, computed in DoUpgrade and read again by
        /// ConfirmGemBuyItem both for the affordability check and for the purchase shortfall.
        /// </summary>
        private int _requireGem;
        /// <summary>
        /// Holds the one pending alert-button subscription; every alert path in DoUpgrade
        /// overwrites it, and the click handler unsubscribes it on the first click.
        /// </summary>
        private MvxSubscriptionToken _onButtonClickedToken;
        /// <summary>
        /// Set by DoSubscribeClose and cleared by DoClose, so null means the panel is not listening
        /// for that message.
        /// </summary>
        private MvxSubscriptionToken _onFocusStructureToken;
        private MvxSubscriptionToken _onAutoPopUpPanelToken;

        public CollectUpgradePanelViewModel()
        {

        }

        public Structure Structure
        {
            get;
            set;
        }

        public UserStructure UserStructure
        {
            get;
            set;
        }

        public StructureRating FirstStructureRating
        {
            get;
            set;
        }

        public StructureRating NextStructureRating
        {
			get
			{
				return _nextStructureRating;
			}
			set
			{
				_nextStructureRating = value;
				RaisePropertyChanged (() => NextStructureRating);
			}
        }

        public ObservableCollection<ItemRequirementViewModel> ItemList
        {
			get
			{
				return this._itemList;
			}
			set
			{
				this._itemList = value;
				this.RaisePropertyChanged (() => ItemList);
			}
        }

        /// <summary>
        /// When UpdateUIProcess is set, the camera-tap message is published before any data is
        /// loaded. UserStructure must be read first because the structure, ratings and requirements
        /// are all looked up by its StructureId. Requirements use Rating + 1, so a structure at
        /// rating 2 lists the items needed for rating 3.
        /// </summary>
        public void Init(Parameters parameters)
        {
            if (parameters.UpdateUIProcess)
			{
				Publish(new CameraTapMessage (this));
				SubscribeClosePanelMessage();
			}
            UserStructure = UserModel.GetUserStructure(parameters.UserStructureId);
            Structure = UserModel.GetStructure(UserStructure.StructureId);
            FirstStructureRating = UserModel.GetStructureRating(UserStructure.StructureId, 1);
            NextStructureRating = UserModel.GetStructureRating(UserStructure.StructureId, UserStructure.Rating + 1);
            ItemList =
                new ObservableCollection<ItemRequirementViewModel>(UserModel.GetItemRequirementListForStructure(Structure.StructureId, UserStructure.Rating + 1).Select(x => CreateViewModel(x)));
        }

        private IMvxCommand _subscribeCloseCommand;

        /// <summary>
        /// Created once on first access and reused, so bindings always get the same command
        /// instance.
        /// </summary>
        public ICommand SubscribeCloseCommand
        {
            get
            {
				if (_subscribeCloseCommand == null)
                {
					_subscribeCloseCommand = new MvxCommand(DoSubscribeClose);
				}
				return _subscribeCloseCommand;
			}
		}

		/// <summary>
		/// Routes both messages to DoClose, so the panel closes when the camera focuses a structure
		/// or another panel pops up by itself.
		/// </summary>
		public void DoSubscribeClose()
        {
			_onFocusStructureToken = Subscribe<FocusStructureMessage> (OnFocusStructure);
			_onAutoPopUpPanelToken = Subscribe<AutoPopUpPanelMessage> (OnAutoPopUpPanel);
		}

		protected override void Dispose (bool disposing)
		{
            if (disposing)
			{
			}
			base.Dispose (disposing);
		}

        /// <summary>
        /// Builds a display-only row: required level is fixed at 1 and the gem button is hidden, so
        /// the row shows only the quantity needed.
        /// </summary>
        private static ItemRequirementViewModel CreateViewModel(ItemRequirement itemRequirement)
        {
            var viewModel = new ItemRequirementViewModel();
            viewModel.Init(new BaseItemRequirementViewModel.Parameters
                {
                    ItemId = itemRequirement.ItemId,
                    RequireQuantity = itemRequirement.Quantity,
                    RequireLevel = 1
                });
            viewModel.ShowGemButton = false;
            return viewModel;
        }

		private void OnFocusStructure(FocusStructureMessage message)
		{
			DoClose ();
		}

		private void OnAutoPopUpPanel(AutoPopUpPanelMessage message)
		{
			DoClose ();
		}

        private IMvxCommand _upgradeCommand;

        public ICommand UpgradeCommand
        {
            get
            {
                if (this._upgradeCommand == null)
                {
                    this._upgradeCommand = new MvxCommand(DoUpgrade);
                }
                return this._upgradeCommand;
            }
        }

        public void DoUpgrade()
        {
            Debug.LogError("Doing upgrade");
            Mvx.Trace("CollectUpgradePanelViewModel: DoUpgrade");

            var canupgrade = true;
            if (UserStructure.ProcessType == "none" || canupgrade)
            {
                BuildUpgradeFailReason reason;
                // The reason is a set of flags, and the else-if chain acts on only the first
                // match. For example, if both NotEnoughCoin and NotEnoughGem are set, only the
                // coin purchase panel opens.
                if (UserModel.CanUpgradeUserStructure(UserStructure.UserStructureId, out reason))
                {
                    UserModel.UpgradeUserStructure(UserStructure.UserStructureId);
                    Mvx.Resolve<MgrScheduledNotificationService>().ScheduleNotifications();
                    DoClose();
                }
                else
                {
                    if ((reason & BuildUpgradeFailReason.NotEnoughLevel) != 0)
                    {
                        // Subscribes before the alert is shown so its button click is caught;
                        // ConfirmAlertMessage only drops the subscription again.
                        _onButtonClickedToken =
                            Subscribe<ButtonClickMessage>(ConfirmAlertMessage);
                        ShowViewModel<AlertViewModel>(new AlertViewModel.Parameters
                            {
                                Message =
                                    "You need level " + NextStructureRating.UnlockLevel + " to upgrade this structure",
                                ButtonTexts = "OK"
                            }, false);
                    }
                    else if ((reason & BuildUpgradeFailReason.NotEnoughCoin) != 0)
                    {
                        // CoinAmount is the shortfall. For example, a 500-coin upgrade with 320
                        // coins in hand asks for 180.
                        ShowViewModel<IapProductPanelViewModel>(new IapProductPanelViewModel.Parameters
                            {
                                CoinAmount =
                                    NextStructureRating.RequireCoin - UserModel.UserData.UserCoin,
                                StructureId = Structure.StructureId,
                                Rating = NextStructureRating.Rating,
                                ActionType = "upgrade",
                                SelectedProductType = "coin",
                                UpdateUIProcess = false
                            }, false);
                    }
                    else if ((reason & BuildUpgradeFailReason.NotEnoughGem) != 0)
                    {
                        ShowViewModel<IapProductPanelViewModel>(new IapProductPanelViewModel.Parameters
                            {
                                GemAmount =
                                    NextStructureRating.RequireGem - UserModel.UserData.UserGem,
                                StructureId = Structure.StructureId,
                                Rating = NextStructureRating.Rating,
                                ActionType = "upgrade",
                                SelectedProductType = "gem",
                                UpdateUIProcess = false
                            }, false);
                    }
                    else if ((reason & BuildUpgradeFailReason.ItemRequirement) != 0)
                    {
                        // First pass over the requirements: a "nonrecycle" item the user lacks or
                        // has too few of cannot be bought here. The method shows a quest-item
                        // alert and returns before any gem offer.
                        foreach (var itemRequirement in UserModel.GetItemRequirementListForStructure(Structure.StructureId, NextStructureRating.Rating))
                        {
                            if (UserModel.GetItem(itemRequirement.ItemId).ItemType == "nonrecycle")
                            {
                                UserItem userItem = UserModel.GetUserItem(itemRequirement.ItemId);
                                if (userItem == null || userItem.Quantity < itemRequirement.Quantity)
                                {
                                    _onButtonClickedToken =
                                        Subscribe<ButtonClickMessage>(ConfirmAlertMessage);
                                    ShowViewModel<AlertViewModel>(new AlertViewModel.Parameters
                                        {
                                            Message =
                                                "You need to collect quest item/s first. Tap them for details.",
                                            ConfirmButtonText = "OK"
                                        }, false);
                                    return;                               
                                }
                            }
                        }
                        
                        // Second pass builds comma-terminated parallel strings of sprite names and
                        // "x N" texts, one entry per short item, and sums their gem cost. For
                        // example, needing 5 of an item priced at 3 gems while holding 2 adds "x
                        // 3," and 9 gems.
                        var itemSpriteNames = string.Empty;
                        var itemIconTexts = string.Empty;
                        _requireGem = 0;
                        foreach (var itemRequirement in
                            UserModel.GetItemRequirementListForStructure(Structure.StructureId,
                                NextStructureRating.Rating))
                        {
                            var item = UserModel.GetItem(itemRequirement.ItemId);
                            var userItem = UserModel.GetUserItem(itemRequirement.ItemId);
                            var quantity = (userItem == null) ? 0 : userItem.Quantity;

                            if (quantity < itemRequirement.Quantity)
                            {
                                itemSpriteNames += item.ItemSpriteName + ",";
                                itemIconTexts += "x " + (itemRequirement.Quantity - quantity) + ",";
						
                                _requireGem += (itemRequirement.Quantity - quantity) * item.BuyGem;

                            }
                        }

                        // The alert's button is handled by ConfirmGemBuyItem, which uses the
                        // _requireGem total computed just above.
                        _onButtonClickedToken =
                            Subscribe<ButtonClickMessage>(ConfirmGemBuyItem);
                        ShowViewModel<AlertViewModel>(new AlertViewModel.Parameters
                        {
                            Message =
                                "you need the following items to upgrade",
                            ItemSpriteNames = itemSpriteNames,
                            ItemIconTexts = itemIconTexts,
                            ConfirmButtonText = "Buy all for [gem] " + _requireGem
                        }, false);
                    }

                }
            }
            else
            {
                Debug.LogError("Can't upgrade!!!");
            }
        }

        private void ConfirmAlertMessage(ButtonClickMessage message)
        {
            Unsubscribe(_onButtonClickedToken);
        }

        /// <summary>
        /// Unsubscribes first, so any button ends the wait, but only "Confirm" buys anything. If
        /// the stored total is affordable, it logs the gem use and buys each item's current
        /// shortfall. It then upgrades, reschedules notifications and closes, just as DoUpgrade
        /// does on success. Otherwise it opens the gem shop for the difference; for example, 9
        /// needed with 4 in hand asks for 5.
        /// </summary>
        private void ConfirmGemBuyItem(ButtonClickMessage message)
        {
            Unsubscribe(_onButtonClickedToken);
            if (message.ButtonAction == "Confirm")
            {
                if (UserModel.CanSpendGem(_requireGem))
                {
                    // The statistics calls are queued with InvokeOnMainThread rather than made
                    // directly from the message handler.
                    InvokeOnMainThread(
                        () =>
                        IStatisticsService.LogGemUse(StatisticsService.GemAction.buyAll, _requireGem,
                            Structure.StructureName,
                            NextStructureRating.Rating, string.Empty, string.Empty));

                    foreach (var itemRequirement in
                        UserModel.GetItemRequirementListForStructure(Structure.StructureId,
                            NextStructureRating.Rating))
                    {
                        var item = UserModel.GetItem(itemRequirement.ItemId);
                        var userItem = UserModel.GetUserItem(itemRequirement.ItemId);
                        var quantity = (userItem == null) ? 0 : userItem.Quantity;

                        // The shortfall is recomputed from current inventory, so items gained
                        // since the alert was shown are not bought again.
                        if (quantity < itemRequirement.Quantity)
                        {            
                            var quantityChange = itemRequirement.Quantity - quantity;
                            InvokeOnMainThread(
                                () =>
                                    IStatisticsService.LogIapActionSequence("gem", 0,
                                        "buy_" + quantityChange + "_" +
                                        item.ItemSpriteName + "_for_upgrade_" +
                                        NextStructureRating.StructureSpriteName + "_" +
                                        NextStructureRating.Rating,
                                        item.BuyGem*quantityChange, string.Empty));
                            UserModel.BuyItemWithGem(itemRequirement.ItemId,
                                itemRequirement.Quantity - quantity);
                        }
                    }
                    UserModel.UpgradeUserStructure(UserStructure.UserStructureId);
                    Mvx.Resolve<MgrScheduledNotificationService>().ScheduleNotifications();
                    DoClose();
                    
                }
                else
                {
                    ShowViewModel<IapProductPanelViewModel>(new IapProductPanelViewModel.Parameters
                        {
                            GemAmount = _requireGem - UserModel.UserData.UserGem,
                            ActionType = "buy_all_item",
                            SelectedProductType = "gem",
                            UpdateUIProcess = false
                        }, false);
                }
            }
        }

        /// <summary>
        /// Releases the two close subscriptions only when present and nulls them, so a second call
        /// skips Unsubscribe. It then runs the base close and marks the UI panel as no longer open;
        /// it always returns true.
        /// </summary>
        protected override bool DoClose()
        {
            if (_onFocusStructureToken != null)
            {
                Unsubscribe(_onFocusStructureToken);
				_onFocusStructureToken = null;
            }
            
            if (_onAutoPopUpPanelToken != null)
            {
                Unsubscribe(_onAutoPopUpPanelToken);
                _onAutoPopUpPanelToken = null;
            }
            
            base.DoClose();
            UpdateUIPanelOpened(false);
            return true;
        }

        /// <summary>
        /// UserStructureId selects which owned structure instance to show; UpdateUIProcess comes
        /// from the base parameters and is read by Init.
        /// </summary>
        public class Parameters : BaseViewModelParameters
        {
            public int UserStructureId
            {
                get;
                set;
            }
        }
    }
}
