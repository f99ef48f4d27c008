/*
 * Drives the pier upgrade panel. Init loads the user structure, its definition, the boat for the
 * next pier rating and that rating's data, and builds one requirement row per needed item.
 * DoUpgrade upgrades when the model allows it. Otherwise it tests the fail flags in a fixed order
 * (level, coin, gem, items) and handles only the first one set, with an alert or a purchase panel.
 * For missing items it offers to buy every shortfall with gems; ConfirmGemBuyItem makes those
 * purchases and the upgrade once confirmed. Focus and auto-pop-up subscriptions close the panel
 * and are removed in DoClose.
 */
using System.Windows.Input;
using System.Linq;
using System.Collections.ObjectModel;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.ViewModels;

using LanteFen.Models;
using LanteFen.Models.DB;
using LanteFen.Messages;
using LanteFen.Services;
using UnityEngine;

namespace LanteFen.ViewModels
{
	public class PierPanelViewModel : BaseViewModel
	{
		public class Parameters : BaseViewModelParameters 
		{		
            public int UserStructureId { get; set; }
		}
		public Structure Structure { get; set; }
        public UserStructure UserStructure { get; set; }
        public Vehicle Vehicle { get; set; }

        private StructureRating _nextStructureRating;
        public StructureRating NextStructureRating 
        { 
            get { return _nextStructureRating; }
            set {
                _nextStructureRating = value;
                RaisePropertyChanged(() => NextStructureRating);
            }
        }

        private ObservableCollection<ItemRequirementViewModel> _itemList;
        public ObservableCollection<ItemRequirementViewModel> ItemList {
            get { return _itemList; }
            set {
                _itemList = value;
                RaisePropertyChanged(() => ItemList);
            }
        }

        /// <summary>
        /// Computed once in Init and never notified, so later level changes do not update it.
        /// </summary>
        public bool IsLevelLocked { get; set; }

		/// <summary>
		/// Total gem cost of all item shortfalls, summed in DoUpgrade and checked again in
		/// ConfirmGemBuyItem.
		/// </summary>
		private int _requireGem;
		/// <summary>
		/// One token is shared by both alert handlers; each new alert overwrites it, and its
		/// handler removes it.
		/// </summary>
		private MvxSubscriptionToken _onButtonClickedToken;
		private MvxSubscriptionToken _onFocusStructureToken;
		private MvxSubscriptionToken _onAutoPopUpPanelToken;

		public void  Init (Parameters parameters)
		{
			if (parameters.UpdateUIProcess) {
				SubscribeClosePanelMessage ();
			}

			// UserStructureId must name an existing user structure, since its fields are read
			// without a null check.
			UserStructure = UserModel.GetUserStructure (parameters.UserStructureId);
			Structure = UserModel.GetStructure(UserStructure.StructureId);
			Vehicle = UserModel.GetVehicle("Boat", UserModel.GetPierRating() + 1);

            // Looks one rating ahead; for example, a pier at rating 2 loads rating 3.
            // IsLevelLocked is true while the user level is below that rating's unlock level.
            NextStructureRating = UserModel.GetStructureRating (UserStructure.StructureId, UserStructure.Rating + 1);
            IsLevelLocked       = UserModel.UserData.UserLevel < NextStructureRating.UnlockLevel;

            // Every row receives the next rating's unlock level as its RequireLevel.
            ItemList = new ObservableCollection<ItemRequirementViewModel> (UserModel.GetItemRequirementListForStructure (Structure.StructureId, UserStructure.Rating + 1).Select 
			         (x => CreateViewModel(x, NextStructureRating.UnlockLevel)));
		}

		private ICommand _subscribeCloseCommand;
		public ICommand SubscribeCloseCommand {
			get { return _subscribeCloseCommand ?? (_subscribeCloseCommand = new MvxCommand (DoSubscribeClose)); }
		}

		/// <summary>
		/// Only registers the handlers. Either message closes the panel, and DoClose then removes
		/// both subscriptions.
		/// </summary>
		public void DoSubscribeClose ()
		{
			_onFocusStructureToken = Subscribe<FocusStructureMessage> (OnFocusStructure);
			_onAutoPopUpPanelToken = Subscribe<AutoPopUpPanelMessage>(OnAutoPopUpPanel);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{			
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds and initialises one requirement row from an item requirement and the level the
		/// upgrade needs.
		/// </summary>
		private static ItemRequirementViewModel CreateViewModel(ItemRequirement itemRequirement, int unlockLevel) 
		{
			var viewModel = new ItemRequirementViewModel();
			viewModel.Init(new BaseItemRequirementViewModel.Parameters{
				ItemId = itemRequirement.ItemId,
				RequireQuantity = itemRequirement.Quantity,
				RequireLevel = unlockLevel
			});
			return viewModel;
		}

		private void OnFocusStructure(FocusStructureMessage message)
		{
			DoClose ();
		}

		private void OnAutoPopUpPanel(AutoPopUpPanelMessage message)
		{
            DoClose();
		}

		private ICommand _upgradeCommand;
        public ICommand UpgradeCommand
		{
			get { return _upgradeCommand ?? (_upgradeCommand = new MvxCommand(DoUpgrade)); }
		}

		public void DoUpgrade() {
            Mvx.Trace("PierPanelViewModel: DoUpgrade");
			// A ProcessType other than "none" makes the command do nothing.
			if (UserStructure.ProcessType != "none") {
				return;
			}

			BuildUpgradeFailReason failReason;
			// On success it upgrades, reschedules notifications and closes. Otherwise failReason
			// holds bit flags, which the checks below test in order.
			if (UserModel.CanUpgradeUserStructure (UserStructure.UserStructureId, out failReason)) {
				UserModel.UpgradeUserStructure (UserStructure.UserStructureId);
				Mvx.Resolve<MgrScheduledNotificationService> ().ScheduleNotifications ();
                DoClose();
				return;
			}

			if ((failReason & BuildUpgradeFailReason.NotEnoughLevel) != 0) {           
				_onButtonClickedToken = Subscribe<ButtonClickMessage> (ConfirmAlertMessage);
				ShowViewModel<AlertViewModel> (new AlertViewModel.Parameters () {
					Message = "You need level " + NextStructureRating.UnlockLevel + " to upgrade this structure",
					ButtonTexts = "OK"
				});
                return;                
			}

			if ((failReason & BuildUpgradeFailReason.NotEnoughCoin) != 0) {
				ShowViewModel<IapProductPanelViewModel>(new IapProductPanelViewModel.Parameters()
				{
					CoinAmount = NextStructureRating.RequireCoin - UserModel.UserData.UserCoin,
					StructureId        = Structure.StructureId,
					Rating             = NextStructureRating.Rating,
					ActionType         = "upgrade",
					SelectedProductType = "coin",
                    UpdateUIProcess = false
				});
				return;
			}

			if ((failReason & BuildUpgradeFailReason.NotEnoughGem) != 0) {
				ShowViewModel<IapProductPanelViewModel>(new IapProductPanelViewModel.Parameters()
				{
					GemAmount          = NextStructureRating.RequireGem - UserModel.UserData.UserGem,
					StructureId        = Structure.StructureId,
					Rating             = NextStructureRating.Rating,
					ActionType         = "upgrade",
					SelectedProductType = "gem",
                    UpdateUIProcess = false
				});
				return;
			}

			if ((failReason & BuildUpgradeFailReason.ItemRequirement) != 0) {
				// First pass: any "nonrecycle" requirement still short shows the quest-item alert,
				// and no gem offer is made. Requirements already met are skipped.
				foreach (ItemRequirement itemRequirement in UserModel.GetItemRequirementListForStructure(Structure.StructureId, NextStructureRating.Rating)) {
					if (UserModel.GetItem(itemRequirement.ItemId).ItemType == "nonrecycle") {
						UserItem userItem = UserModel.GetUserItem(itemRequirement.ItemId);
						if (userItem != null && userItem.Quantity >= itemRequirement.Quantity) {
							continue;
						}
						_onButtonClickedToken = Subscribe<ButtonClickMessage> (ConfirmAlertMessage);
						ShowViewModel<AlertViewModel> (new AlertViewModel.Parameters () {
							Message = "You need to collect quest item/s first. Tap them for details.",
							ConfirmButtonText = "OK"
						});
						return;
					}
				}

				// Second pass builds comma-terminated lists of missing items. For example, needing
				// 3 of an item while holding 1, at BuyGem 5, adds its sprite name, "x 2," and 10
				// gems.
				string itemIconTexts = string.Empty;
				string itemSpriteNames = string.Empty;
				_requireGem = 0;
				
				foreach (ItemRequirement itemRequirement in UserModel.GetItemRequirementListForStructure(Structure.StructureId, NextStructureRating.Rating)) {
					Item item = UserModel.GetItem(itemRequirement.ItemId);
					UserItem userItem = UserModel.GetUserItem(itemRequirement.ItemId);
					int quantity = userItem == null ? 0 : userItem.Quantity;
					
					if (quantity < itemRequirement.Quantity) {
						itemSpriteNames = itemSpriteNames + item.ItemSpriteName + ",";
						itemIconTexts = itemIconTexts + "x " + (itemRequirement.Quantity - quantity) + ",";
						_requireGem += (itemRequirement.Quantity - quantity) * item.BuyGem;
					}
				}

				_onButtonClickedToken = Subscribe<ButtonClickMessage>(ConfirmGemBuyItem);
				ShowViewModel<AlertViewModel>(new AlertViewModel.Parameters() {
					Message = "you need the following items to upgrade",
					ItemSpriteNames = itemSpriteNames,
					ItemIconTexts = itemIconTexts,
					ConfirmButtonText = "Buy all for [gem] " + _requireGem				
				});
                return;
			}
		}

        /// <summary>
        /// Only releases the subscription; the alert needs no further action.
        /// </summary>
        private void ConfirmAlertMessage(ButtonClickMessage message)
        {
            Unsubscribe(_onButtonClickedToken);
        }

		private void ConfirmGemBuyItem(ButtonClickMessage message)
		{
			Unsubscribe(_onButtonClickedToken);

			if (message.ButtonAction == "Confirm")
			{
				// Shortfalls are recomputed from current holdings rather than reused from
				// DoUpgrade, and only those quantities are bought.
				if (UserModel.CanSpendGem(_requireGem))
				{
					InvokeOnMainThread(() => { IStatisticsService.LogGemUse(StatisticsService.GemAction.buyAll, _requireGem, Structure.StructureName, NextStructureRating.Rating, string.Empty); });

					foreach (ItemRequirement itemRequirement in UserModel.GetItemRequirementListForStructure(Structure.StructureId, NextStructureRating.Rating)) {
						Item item = UserModel.GetItem(itemRequirement.ItemId);
						UserItem userItem = UserModel.GetUserItem(itemRequirement.ItemId);
						int quantity = userItem == null ? 0 : userItem.Quantity;
						
						if (quantity < itemRequirement.Quantity) {
							// Declared inside the loop, so each queued logging lambda captures its
							// own quantity.
							int quantityChange = itemRequirement.Quantity - quantity;
							InvokeOnMainThread(() => { IStatisticsService.LogIapActionSequence("gem", 0, "buy_" + quantityChange + "_" + item.ItemSpriteName + "_for_upgrade_pier_" + NextStructureRating.Rating, item.BuyGem * quantityChange, string.Empty); });
							
							UserModel.BuyItemWithGem(itemRequirement.ItemId, itemRequirement.Quantity - quantity);
						}
					}

					// The upgrade runs only after all shortfall purchases, followed by a
					// notification reschedule and close.
					UserModel.UpgradeUserStructure (UserStructure.UserStructureId);
					Mvx.Resolve<MgrScheduledNotificationService> ().ScheduleNotifications ();

					DoClose();
				}
				else
				{
					ShowViewModel<IapProductPanelViewModel>(new IapProductPanelViewModel.Parameters()
					{
						GemAmount          = _requireGem - UserModel.UserData.UserGem,
						ActionType         = "buy_all_item",
						SelectedProductType = "gem",
                        UpdateUIProcess = false
					});
				}
			}
		}

		/// <summary>
		/// Tokens are null-checked and cleared, so closing twice does not unsubscribe twice. Unlike
		/// the storage prompt, this always clears the UI-panel-opened flag, and it always returns
		/// true.
		/// </summary>
		protected override bool DoClose() {
			if (_onFocusStructureToken != null) {
				Unsubscribe (_onFocusStructureToken);
				_onFocusStructureToken = null;
			}
			if (_onAutoPopUpPanelToken != null) {
				Unsubscribe (_onAutoPopUpPanelToken);
				_onAutoPopUpPanelToken = null;
			}
			base.DoClose();
			UpdateUIPanelOpened(false);
			return true;
		}
	}
}
