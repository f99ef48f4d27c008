/*
 * This view model runs a panel that shows what a user's structure needs for its next rating and
 * carries out the upgrade. Init loads the user structure, its structure definition, the rating-2
 * record and its item requirements, then sets the unlock text and CanUpgrade from the user's
 * level. DoUpgrade asks UserModel whether the upgrade is allowed. If it is, it upgrades,
 * reschedules notifications and closes. If not, it opens a coin or gem purchase panel, or an alert
 * listing missing items. The alert's reply comes back as a ButtonClickMessage handled through
 * _onButtonClickedToken, and the gem purchase reuses _requireGem computed earlier in DoUpgrade.
 */
using System.Linq;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.CrossCore;
using LanteFen.Messages;
using LanteFen.Models;
using LanteFen.Models.DB;
using System.Collections.ObjectModel;
using System.Text;
using System.Windows.Input;
using LanteFen.Services;

namespace LanteFen.ViewModels
{
	public class FactoryUpgradePanelViewModel : BaseViewModel
	{
		/// <summary>
		/// Init also reads UpdateUIProcess, which comes from the base parameters, not only
		/// UserStructureId.
		/// </summary>
		public class Parameters : BaseViewModelParameters
		{
			public int UserStructureId { get; set; }
		}

		public FactoryUpgradePanelViewModel ()
		{
		}


		#region Properties

		public Structure Structure { get; set; }

		public UserStructure UserStructure { get; set; }

		private StructureRating _nextStructureRating;

		public StructureRating NextStructureRating {
			get { return _nextStructureRating; }
			set {
				_nextStructureRating = value;
				RaisePropertyChanged (() => NextStructureRating);
			}
		}

		private bool _canUpgrade;

		public bool CanUpgrade {
			get { return _canUpgrade; }
			set {
				// Change notification fires only when the value actually differs, so setting the
				// same flag again leaves bindings untouched.
				if (_canUpgrade == value)
					return;
				_canUpgrade = value;
				RaisePropertyChanged (() => CanUpgrade);
			}
		}

		private string _unlockMessage;

		public string UnlockMessage {
			get { return _unlockMessage; }
			set {
				if (_unlockMessage == value)
					return;
				_unlockMessage = value;
				RaisePropertyChanged (() => UnlockMessage);
			}
		}

		private ObservableCollection<ItemRequirementViewModel> _itemList;

		public ObservableCollection<ItemRequirementViewModel> ItemList {
			get { return _itemList; }
			set { 
				_itemList = value;
				RaisePropertyChanged (() => ItemList);
			}
		}

		#endregion



		#region Init

		/// <summary>
		/// Total gem price of all missing items, set in DoUpgrade's item branch and spent in
		/// ConfirmGemBuyItem; e.g. missing 3 of an item with BuyGem 5 and 1 with BuyGem 10 gives
		/// 3*5 + 1*10 = 25.
		/// </summary>
		private int _requireGem;
		private MvxSubscriptionToken _onButtonClickedToken;
		private MvxSubscriptionToken _onFocusStructureToken;
		private MvxSubscriptionToken _onAutoPopUpPanelToken;

		/// <summary>
		/// The load order matters: Structure needs UserStructure.StructureId, and ItemList must
		/// come after NextStructureRating because CreateViewModel reads its UnlockLevel.
		/// </summary>
		public void Init (Parameters parameters)
		{
			if (parameters.UpdateUIProcess) {
				Publish (new CameraTapMessage (this));
				SubscribeClosePanelMessage ();
			}
			UserStructure = UserModel.GetUserStructure (parameters.UserStructureId);
			Structure = UserModel.GetStructure (UserStructure.StructureId);
			NextStructureRating = UserModel.GetStructureRating (UserStructure.StructureId, 2);
			ItemList = new ObservableCollection<ItemRequirementViewModel> (UserModel.GetItemRequirementListForStructure (Structure.StructureId, 2).Select (x => CreateViewModel (x)));
			UpdateUnlockMessage ();
		}

		private void UpdateUnlockMessage ()
		{
			// With UnlockLevel 5 and user level 4, the text reads "Need level 5 to unlock" and
			// CanUpgrade is false; at level 5 or higher CanUpgrade becomes true.
			UnlockMessage = "Need level " + NextStructureRating.UnlockLevel + " to unlock";
			CanUpgrade = UserModel.UserData.UserLevel >= NextStructureRating.UnlockLevel;
		}

		private ICommand _subscribeCloseCommand;

		public ICommand SubscribeCloseCommand {
			// The command is created on first access and cached, so bindings always get the same
			// instance.
			get { return _subscribeCloseCommand = _subscribeCloseCommand ?? new MvxCommand (DoSubscribeClose); }
		}

		/// <summary>
		/// Focusing a structure or an automatic popup will close this panel from now on; both
		/// tokens are released and cleared in DoClose.
		/// </summary>
		public void DoSubscribeClose ()
		{
			_onFocusStructureToken = Subscribe<FocusStructureMessage> (OnFocusStructure);
			_onAutoPopUpPanelToken = Subscribe<AutoPopUpPanelMessage> (OnAutoPopUpPanel);
		}

		protected override void Dispose (bool disposing)
		{
			if (disposing) {
			}
			base.Dispose (disposing);
		}
		#endregion



		#region ItemListView

		private ItemRequirementViewModel CreateViewModel (ItemRequirement itemRequirement)
		{
			var viewModel = new ItemRequirementViewModel ();
			// Every requirement row gets the next rating's unlock level as its required level, not
			// a per-item level.
			viewModel.Init (new BaseItemRequirementViewModel.Parameters {ItemId = itemRequirement.ItemId, RequireQuantity = itemRequirement.Quantity, RequireLevel = NextStructureRating.UnlockLevel});
			return viewModel;
		}
		#endregion

		private void OnFocusStructure (FocusStructureMessage message)
		{
			DoClose ();
		}

		private void OnAutoPopUpPanel (AutoPopUpPanelMessage message)
		{
			DoClose ();
		}

		private ICommand _upgradeCommand;

		public ICommand UpgradeCommand {
			get { return _upgradeCommand = _upgradeCommand ?? new MvxCommand (DoUpgrade); }
		}

		public void DoUpgrade ()
		{
			Mvx.Trace ("FactoryUpgradePanelViewModel: DoUpgrade");
			BuildUpgradeFailReason reason;
			// Only one failure is handled, checked in order coin, gem, then items, even when the
			// reason flags combine several.
			if (UserModel.CanUpgradeUserStructure (UserStructure.UserStructureId, out reason)) {
				UserModel.UpgradeUserStructure (UserStructure.UserStructureId);

				Mvx.Resolve<MgrScheduledNotificationService> ().ScheduleNotifications ();

				DoClose ();
			} else {
				// The purchase panel is asked for only the shortfall, e.g. RequireCoin 500 with
				// UserCoin 320 asks for 180 coins.
				if ((reason & BuildUpgradeFailReason.NotEnoughCoin) != 0) {
					// show iap
					ShowViewModel<IapProductPanelViewModel> (new IapProductPanelViewModel.Parameters {
						CoinAmount = NextStructureRating.RequireCoin - UserModel.UserData.UserCoin,
						StructureId = NextStructureRating.StructureId,
						Rating = NextStructureRating.Rating,
						ActionType = "upgrade",
						SelectedProductType = "coin",
						UpdateUIProcess = false
					});
				} else if ((reason & BuildUpgradeFailReason.NotEnoughGem) != 0) {
					// show iap
					ShowViewModel<IapProductPanelViewModel> (new IapProductPanelViewModel.Parameters {
						GemAmount = NextStructureRating.RequireGem - UserModel.UserData.UserGem,
						StructureId = NextStructureRating.StructureId,
						Rating = NextStructureRating.Rating,
						ActionType = "upgrade",
						SelectedProductType = "gem",
						UpdateUIProcess = false});
				} else if ((reason & BuildUpgradeFailReason.ItemRequirement) != 0) {
					// check quest item (non-recyclable) first
					foreach (var itemRequirement in UserModel.GetItemRequirementListForStructure(Structure.StructureId, NextStructureRating.Rating)) {
						// Items of type "nonrecycle" are checked before any gem offer; a single
						// short one ends the method with a plain alert and no purchase option.
						if (UserModel.GetItem (itemRequirement.ItemId).ItemType == "nonrecycle") {
							var itemInRequirement = UserModel.GetUserItem(itemRequirement.ItemId);
							if (itemInRequirement != null && itemInRequirement.Quantity >= itemRequirement.Quantity) {
								continue;
							} else {
								// not enough quest item, show error msg
								_onButtonClickedToken = Subscribe<ButtonClickMessage> (ConfirmAlertMessage);
								
								// ConfirmAlertMessage only unsubscribes, so this alert's OK button
								// does nothing else.
								ShowViewModel<AlertViewModel> (new AlertViewModel.Parameters {
									Message = "You need to collect quest item/s first. Tap them for details.",
									ConfirmButtonText = "OK"
								});
								return;
							}
						}
					}

					// if checked pass all quest item, show item req conditon
					var itemRequirementSpriteStringBuilder = new StringBuilder ();
					var itemRequirementTextStringBuilder = new StringBuilder ();
					_requireGem = 0;
					
					foreach (var itemRequirement in UserModel.GetItemRequirementListForStructure(Structure.StructureId, NextStructureRating.Rating)) {
						var item = UserModel.GetItem (itemRequirement.ItemId);
						var itemInRequirement = UserModel.GetUserItem (itemRequirement.ItemId);
						// Despite its name, reqQuantity is the quantity the user owns, counting 0
						// when the user has no record of the item.
						int reqQuantity = itemInRequirement == null ? 0 : itemInRequirement.Quantity;
						if (reqQuantity < itemRequirement.Quantity) {
							
							// Both builders get one comma-terminated entry per missing item in the
							// same order, so sprite and count match by position; missing 2 of an
							// item adds "x 2," to the text list.
							itemRequirementSpriteStringBuilder.Append (item.ItemSpriteName + ",");
							itemRequirementTextStringBuilder.Append ("x " + (itemRequirement.Quantity - reqQuantity) + ",");
							// Reset to 0 above so an earlier attempt's total never carries over.
							_requireGem += ((itemRequirement.Quantity - reqQuantity) * item.BuyGem);
						}
					}

					// The subscription is made before the alert opens so its button reply can't
					// arrive unhandled.
					_onButtonClickedToken = Subscribe<ButtonClickMessage> (ConfirmGemBuyItem);
					
					ShowViewModel<AlertViewModel> (new AlertViewModel.Parameters {
						Message = "you need the following items to upgrade",
						ItemSpriteNames = itemRequirementSpriteStringBuilder.ToString (),
						ItemIconTexts = itemRequirementTextStringBuilder.ToString (),
						ConfirmButtonText = "Buy all for [gem] " + _requireGem
					});
				}
			}
		}

		private void ConfirmAlertMessage (ButtonClickMessage message)
		{
			Unsubscribe (_onButtonClickedToken);
		}

		private void ConfirmGemBuyItem (ButtonClickMessage message)
		{
			// Unsubscribing first makes the handler fire once per alert, whichever button was
			// pressed; only "Confirm" goes on to buy.
			Unsubscribe (_onButtonClickedToken);
			
			if (message.ButtonAction == "Confirm") {
				
				// With enough gems every shortfall is bought and the structure upgraded; otherwise
				// the gem store opens for the difference, e.g. 25 required with 10 owned asks for
				// 15.
				if (UserModel.CanSpendGem (_requireGem)) {

					InvokeOnMainThread (() => IStatisticsService.LogGemUse (global::LanteFen.Services.StatisticsService.GemAction.buyAll, _requireGem, Structure.StructureName, NextStructureRating.Rating, string.Empty, string.Empty));

					foreach (var itemRequirement in UserModel.GetItemRequirementListForStructure(Structure.StructureId, NextStructureRating.Rating)) {
						var item = UserModel.GetItem (itemRequirement.ItemId);
						var userItem = UserModel.GetUserItem (itemRequirement.ItemId);
						int reqQuantity = userItem == null ? 0 : userItem.Quantity;
						if (reqQuantity < itemRequirement.Quantity) {
							// Computed inside the loop so each logging lambda captures that
							// iteration's own count.
							int quantityChange = itemRequirement.Quantity - reqQuantity;
							InvokeOnMainThread (() => IStatisticsService.LogIapActionSequence ("gem", 0, "buy_" + quantityChange + "_" + item.ItemSpriteName + "_for_upgrade_" + NextStructureRating.StructureSpriteName + "_" + NextStructureRating.Rating, item.BuyGem * quantityChange, string.Empty));

							UserModel.BuyItemWithGem (itemRequirement.ItemId, (itemRequirement.Quantity - reqQuantity));
						}
					}
					
					// The upgrade runs only after every missing item has been bought, then
					// notifications are rescheduled as in the direct upgrade path.
					UserModel.UpgradeUserStructure (UserStructure.UserStructureId);
					Mvx.Resolve<MgrScheduledNotificationService> ().ScheduleNotifications ();
					
					DoClose ();
				} else {
					// show iap
					ShowViewModel<IapProductPanelViewModel> (new IapProductPanelViewModel.Parameters { GemAmount = _requireGem - UserModel.UserData.UserGem, ActionType = "buy_all_item", SelectedProductType = "gem", UpdateUIProcess = false });
				}
			}
		}

		protected override bool DoClose ()
		{
			// Tokens are set to null after unsubscribing so a later close skips them instead of
			// unsubscribing twice.
			if (_onFocusStructureToken != null) {
				Unsubscribe (_onFocusStructureToken);
				_onFocusStructureToken = null;
			}
			if (_onAutoPopUpPanelToken != null) {
				Unsubscribe (_onAutoPopUpPanelToken);
				_onAutoPopUpPanelToken = null;
			}
			// After the subscriptions are dropped, the close publishes a camera tap, runs the base
			// close and marks the panel as not open, and always reports true.
			Publish (new CameraTapMessage (this));
			base.DoClose ();
			UpdateUIPanelOpened (false);
			return true;;
		}
	}
}
