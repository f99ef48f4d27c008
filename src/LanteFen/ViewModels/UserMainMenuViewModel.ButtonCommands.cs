/*
 * Keeps a main-menu view model's shown values and button visibility in step with the user model,
 * and handles taps on the menu buttons. Property-changed and model-event handlers copy XP, coin,
 * gem, storage and quest figures out of UserModel.UserData. They then recompute which buttons
 * show, mostly gated on ShowUserMainMenu and on whether the tutorial has ended. TickCallback
 * counts down several hint timers and a UI-process delay, clearing each hint when its counter
 * reaches zero. Each command property lazily creates one MvxCommand, and most command bodies
 * publish a CameraTapMessage and open a panel only when no UI panel is already open.
 */
using System;
using System.Windows.Input;
using System.Linq;
using System.ComponentModel;
using System.Threading;
using UnityEngine;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.CrossCore.WeakSubscription;
using EvdaFen;
using EvdaFen.SelbeTia;
using EvdaFen.CustomerService;
using EvdaFen.Services.Adcolony;
using LanteFen.Messages;
using LanteFen.Models;
using LanteFen.Models.DB;
using LanteFen.Services;
using LanteFen.Interactivity;


namespace LanteFen.ViewModels
{
	public partial class UserMainMenuViewModel : BaseViewModel
	{
		private void UpdateUserXp ()
		{
			var userData = UserModel.UserData;
			UserXp = userData.UserXp;
		}
		
		/// <summary>
		/// Property-changed entry point: refreshes the next-level XP target and then the resort
		/// capacity text, so both update from a single notification.
		/// </summary>
		private void UpdateNextLevelXp (object sender, PropertyChangedEventArgs e)
		{
			UpdateNextLevelXp ();
			UpdateResortCapacityText ();
		}

		private void UpdateNextLevelXp ()
		{
			var userData = UserModel.UserData;
			// A higher level exists while the level is below the number of level configs. For
			// example, with 20 configs and level 19, level 20's RequireXp becomes the target. At
			// level 20 or above, the current level's config is used and IsMaxLevel is set. ToList
			// builds the list on every call just to count it.
			if (userData.UserLevel < UserModel.LevelConfigList.ToList ().Count) {
				IsMaxLevel = false;
				var nextLevelConfig = UserModel.GetLevelConfig (userData.UserLevel + 1);
				// Equality, not greater-or-equal: HasBonusGem is true only when XP sits exactly on
				// the target, so XP above or below it leaves the bonus gem hidden.
				HasBonusGem = userData.UserXp == nextLevelConfig.RequireXp;
				NextLevelXp = nextLevelConfig.RequireXp;
			} else {
				IsMaxLevel = true;
				var nextLevelConfig = UserModel.GetLevelConfig (userData.UserLevel);
				HasBonusGem = userData.UserXp == nextLevelConfig.RequireXp;
				NextLevelXp = nextLevelConfig.RequireXp;
			}
		}
		
		private void UpdateUserCoin (object sender, PropertyChangedEventArgs e)
		{
			UpdateUserCoin ();
		}
		
		private void UpdateUserCoin ()
		{
			var userData = UserModel.UserData;
			UserCoin = userData.UserCoin;
		}
		
		private void UpdateUserGem (object sender, PropertyChangedEventArgs e)
		{
			UpdateUserGem ();
		}
		
		private void UpdateUserGem ()
		{
			var userData = UserModel.UserData;
			UserGem = userData.UserGem;
		}

		private void UpdateOrderBoardStatus ()
		{
			// The board is looked up by its display name. With no such structure, both order-board
			// indicators are hidden.
			var orderBoard = UserModel.GetUserStructureByName ("Order Board");
			if (orderBoard == null) {
				ShowOrderBoardButton = false;
				ShowOrderBoardTickIcon = false;
				return;
			}
			// While the board is processing or still under construction, both flags keep whatever
			// values they had before this call.
			if (orderBoard.ProcessType != "none" || orderBoard.IsConstructing) {
				return;
			}
			// Every condition must hold. For example, a board-order maximum of 0 hides the button
			// even after the tutorial has ended and the menu is visible.
			ShowOrderBoardButton = ShowUserMainMenu && UserModel.IsTutorialEnded () && UserModel.GetUserBoardOrderMax () > 0 && UserModel.HasAvailableUserStructure (orderBoard.StructureId);
			ShowOrderBoardTickIcon = UserModel.HasCanSellUserBoardOrder ();
		}

		/// <summary>
		/// The default null arguments let this serve both as a property-changed handler and as a
		/// plain call.
		/// </summary>
		private void UpdateStorageCount (object sender = null, PropertyChangedEventArgs e = null)
		{
			CurrentItemCount = UserModel.GetStorageUserItemCount ();
			CurrentStorageCount = UserModel.UserData.StorageCount;
		}
		
		private void OnUserItemQuantityChanged (object sender, UserItemQuantityChangedEventArgs e)
		{
			// Only decreases refresh the storage counts here, so an increase leaves
			// CurrentItemCount as it was. Order board and order boat state are refreshed on every
			// quantity change.
			if (e.QuantityChange < 0) {
				CurrentItemCount = UserModel.GetStorageUserItemCount ();
				CurrentStorageCount = UserModel.UserData.StorageCount;
			}
			UpdateOrderBoardStatus ();
			UpdateUserOrderBoat (null, null);
		}

		private void OnUserItemStorageHint (object sender, UserItemStorageHintEventArgs e)
		{
			CurrentItemCount = UserModel.GetStorageUserItemCount ();
			// The hint stays up for 40 calls of TickCallback, which counts this value down and
			// hides the hint at zero.
			_storageCountHintCountDown = 40;
			ShowStorageCountHint = true;
		}
		
		private void OnMapCutsceneStateChanged (object sender, PropertyChangedEventArgs e)
		{
			OnMapCutsceneStateChanged ();
		}

		private void OnMapCutsceneStateChanged ()
		{
			UnityEngine.Debug.Log ("MapCutScene state changed");

			// A running cutscene hides the currency and XP displays by writing back into UserData.
			// The main menu is hidden when either a cutscene is running or a panel has asked to
			// hide it.
			UserModel.UserData.ShowCurrencyDisplay = !UserModel.UserData.IsMapCutsceneStarted;
			UserModel.UserData.ShowXPDisplay = !UserModel.UserData.IsMapCutsceneStarted;
			ShowUserMainMenu = !UserModel.UserData.IsMapCutsceneStarted && !UserModel.UserData.IsPanelHideMainMenu;
			// ShowUserMainMenu is assigned first because every button flag below reads it.
			ShowStorageButton = UserModel.IsUserTutorialFinished (TutorialId.GuestHouseDesire) && ShowUserMainMenu;

			// The ads button is recomputed only when the service resolves; otherwise it keeps its
			// previous value. The rule uses the first configured zone and needs an available
			// reward video, level 5 or higher, and a user who has not paid.
			var adColonyService = Mvx.Resolve<IAdColonyService> ();
			if (adColonyService != null) {
				var zoneId = EvdaFenApplicationDetails.CurrentDetails.AdColonyInfo.ZoneIds [0];
				ShowAdsButton = adColonyService.IsV4VCAvailable (zoneId) && UserModel.UserData.UserLevel >= 5 && !EvdaFen.CustomerService.CustomerService.Instance.HasUserPay () && ShowUserMainMenu;
			}
			UpdateOrderBoardStatus ();
			UpdateUserOrderBoat (null, null);
			ShowZoomButton = UserModel.IsTutorialEnded () && ShowUserMainMenu;
			ShowScreenshotButton = ShowZoomButton;
			// The cutscene collider appears only while a cutscene runs and no UI panel is open.
			ShowMapCutsceneCollider = UserModel.UserData.IsMapCutsceneStarted && !UserModel.UserData.IsUIPanelOpened;
			ShowCutSceneBorder = UserModel.UserData.IsMapCutsceneStarted;
		}
		
		private void OnPanelHideMainMenu (object sender, PropertyChangedEventArgs e)
		{
			OnPanelHideMainMenu ();
		}

		/// <summary>
		/// Same visibility recomputation as the cutscene handler, without touching the currency and
		/// XP displays, the collider or the cutscene border.
		/// </summary>
		private void OnPanelHideMainMenu ()
		{
			ShowUserMainMenu = !UserModel.UserData.IsMapCutsceneStarted && !UserModel.UserData.IsPanelHideMainMenu;
			ShowStorageButton = UserModel.IsUserTutorialFinished (TutorialId.GuestHouseDesire) && ShowUserMainMenu;
			
			var adColonyService = Mvx.Resolve<IAdColonyService> ();
			if (adColonyService != null) {
				var zoneId = EvdaFenApplicationDetails.CurrentDetails.AdColonyInfo.ZoneIds [0];
				ShowAdsButton = adColonyService.IsV4VCAvailable (zoneId) && UserModel.UserData.UserLevel >= 5 && !EvdaFen.CustomerService.CustomerService.Instance.HasUserPay () && ShowUserMainMenu;
			}
			UpdateOrderBoardStatus ();
			UpdateUserOrderBoat (null, null);
			ShowZoomButton = UserModel.IsTutorialEnded () && ShowUserMainMenu;
			ShowScreenshotButton = ShowZoomButton;
		}

		private void UpdateShowBonusGem (object sender = null, PropertyChangedEventArgs e = null)
		{
			ShowBonusGem = !UserModel.UserData.IsUIPanelOpened;
		}

		private void RegisterUserOrderBoat ()
		{
			// Registers the boat at most once: only while no boat is set and the level has reached
			// the unlock level. The weak subscription is stored through AddDisposable, and it
			// calls UpdateUserOrderBoat whenever the boat's State changes.
			if (UserOrderBoat == null && UserLevel >= UserModel.GetOrderBoatFirstUnlockedLevel ()) {
				UserOrderBoat = UserModel.GetUserFetcherByStructureId (55);
				AddDisposable (UserOrderBoat.WeakSubscribe (() => UserOrderBoat.State, UpdateUserOrderBoat));
				ShowOrderBoatButton = UserModel.IsTutorialEnded () && ShowUserMainMenu;
			}
			// Runs even when registration is skipped, so an already registered boat still gets
			// refreshed.
			UpdateUserOrderBoat ();
		}
		
		private void UpdateUserOrderBoat (object sender = null, PropertyChangedEventArgs e = null)
		{
			if (UserOrderBoat == null) {
				return;
			}

			// All visibility changes and fetcher calls below run through InvokeOnMainThread,
			// because this method can be invoked from subscriptions and other handlers.
			InvokeOnMainThread (() => {
				if (UserLevel >= UserModel.GetOrderBoatFirstUnlockedLevel ()) {
					ShowOrderBoatButton = ShowUserMainMenu;
				} else {
					ShowOrderBoatButton = false;
					ShowOrderBoatButtonHint = false;
				}

				// The tick icon shows when any order for structure 55 is ready to load or the
				// boat's state is "back".
				ShowOrderBoatTickIcon = UserModel.GetAnyOrderReadyToLoad (55) || UserOrderBoat.State == "back";

				var fetcher = UserModel.GetUserFetcherByStructureId (55);


				// orderBoatArried remembers the last state seen. ReturnFetecher is called only
				// when the state changes from "sent" to anything else, and SendingFetecher only on
				// the change back to "sent". Repeated updates in the same state call neither.
				if (UserLevel >= UserModel.GetOrderBoatFirstUnlockedLevel ()) {
					SendOrderBoat = fetcher.State != "sent";
					if (SendOrderBoat) {
						if (!orderBoatArried) {
							UserModel.ReturnFetecher (fetcher.UserFetcherId);
						}
						orderBoatArried = true;
					} else {
						if (orderBoatArried) {
							UserModel.SendingFetecher (fetcher.UserFetcherId);
						}
						orderBoatArried = false;
					}
				}
			});
		}

		#region Common Timer
		/// <summary>
		/// The signature matches System.Threading.TimerCallback, and the state argument is unused.
		/// Statistics are ticked and game progress is updated on the main thread, but the
		/// countdowns below are decremented on the calling thread. Every countdown is measured in
		/// calls: a value of 40 hides its hint on the 40th call.
		/// </summary>
		public void TickCallback(object state)
		{
			Mvx.Resolve<IStatisticsService>().TickSession();
			Mvx.Resolve<IStatisticsService>().TickAds();
			InvokeOnMainThread (() => { UserModel.UpdateGameProgress (GameTime.CurrentGameTime); });

			if (_resortInfoPanelCountDown > 0) {
				_resortInfoPanelCountDown--;
				if (_resortInfoPanelCountDown == 0) {
					ResortInfoPanelText = string.Empty;
				}
			}
			if (_storageFullHintCountDown > 0) {
				_storageFullHintCountDown--;
				if (_storageFullHintCountDown == 0) {
					StorageFullHint = false;
				}
			}
			if (_storageCountHintCountDown > 0) {
				_storageCountHintCountDown--;
				if (_storageCountHintCountDown == 0) {
					ShowStorageCountHint = false;
				}
			}
			if (_rareItemHintCountDown > 0) {
				_rareItemHintCountDown--;
				if (_rareItemHintCountDown == 0) {
					RareItemHint = false;
				}
			}
			// The UI-process countdown pauses while IsUIProcessBlocked returns true. When it
			// reaches zero, quest variables are refreshed with true and the automatic UI process
			// is checked once.
			if (_uiProcessCountDown > 0 && !IsUIProcessBlocked ()) {
				_uiProcessCountDown--;
				if (_uiProcessCountDown == 0) {
					UpdateQuestVariables (true);
					CheckAutoUIProcess ();
				}
			}
		}
		#endregion

		#region QuestModel
		private void OnNewQuestRead (object sender, NewQuestReadEventArgs e)
		{
			UpdateQuestVariables (false);
		}

		/// <summary>
		/// Setting the countdown to 10 here, and in the finished and rewarded handlers, delays the
		/// automatic UI process by 10 ticks. A later quest event restarts the delay from 10.
		/// </summary>
		private void OnUserQuestAdded (object sender, UserQuestAddedEventArgs e)
		{
			UpdateQuestVariables (false);
			_uiProcessCountDown = 10;

			IMvxSound.Play("QuestNew");
		}
		
		private void OnUserQuestProgressed (object sender, UserQuestProgressedEventArgs e)
		{
			UpdateQuestVariables (false);
		}

		private void OnUserQuestFinished (object sender, UserQuestFinishedEventArgs e)
		{
			// Records the completion counter before refreshing quest state and restarting the
			// UI-process delay.
			IStatisticsService.IncrementCounter ("quest_completed_count");

			UpdateQuestVariables (false);
			_uiProcessCountDown = 10;

			IMvxSound.Play("QuestCompleted");
		}

		private void OnUserQuestRewarded (object sender, UserQuestRewardedEventArgs e)
		{
			UpdateQuestVariables (false);
			_uiProcessCountDown = 10;

			// Only the first requirement whose structure is an OrderBoard shows the board hint and
			// focuses the camera on it. The break skips any further order-board requirements.
			foreach (var questStructureRequirement in UserModel.GetQuestStructureRequirementByQuestId(e.QuestId)) {
				if (UserModel.GetStructure (questStructureRequirement.StructureId) is OrderBoard) {
					var userStructure = UserModel.GetUserStructure (questStructureRequirement.StructureId);
					ShowOrderBoardButtonHint = true;
					Publish (new FocusStructureMessage (this) {
						UserStructureId = userStructure.UserStructureId,
						FocusCamera = true
					});
					break;
				}
			}

			// Rewards can unlock structures, so the new-structure badge count is recomputed after
			// handling the reward.
			UpdateNewStructureCount ();
		}
		
		private void OnInitialSelbeTiaQuestFinished (object sender, InitialSelbeTiaQuestFinishedEventArgs e)
		{
			var quest = UserModel.GetInitialSelbeTiaQuest (e.InitialSelbeTiaQuestId);
			UpdateQuestVariables (false);
			// Only a completed quest is recorded, and only while no other quest id is held. While
			// _currentFinishedInitialSelbeTiaQuestId is non-zero, later completions neither
			// replace it nor restart the UI-process delay.
			if (quest.QuestState == "completed" && _currentFinishedInitialSelbeTiaQuestId == 0) {
				_currentFinishedInitialSelbeTiaQuestId = e.InitialSelbeTiaQuestId;
				_uiProcessCountDown = 10;
			}
		}

		private void OnInitialSelbeTiaQuestRewarded (object sender, InitialSelbeTiaQuestRewardedEventArgs e)
		{
			UpdateQuestVariables (false);
			_uiProcessCountDown = 10;
		}

		private void OnUserNewStructureRecordRemoved (object sender, UserNewStructureRecordRemovedEventArgs e)
		{
			UpdateNewStructureCount ();
		}

		private void UpdateNewStructureCount ()
		{
			// Badge total: new-structure counts for six structure types plus the resource
			// structures still buildable. For example, 2 new houses, 1 new factory and 3 buildable
			// resources give 6.
			NewStructureCount = UserModel.GetUserNewStructureCountByType ("house")
				+ UserModel.GetUserNewStructureCountByType ("facility")
				+ UserModel.GetUserNewStructureCountByType ("market")
				+ UserModel.GetUserNewStructureCountByType ("casino")
				+ UserModel.GetUserNewStructureCountByType ("order_board")
				+ UserModel.GetUserNewStructureCountByType ("factory")
				+ UserModel.GetRemainingBuildableStructureCountByType ("resource");
		}
		#endregion

		public ICommand OpenOrderBoardCommand {
			get {
				// The ?? assignment creates the command on first read, so every binding gets the
				// same instance on later reads.
				_openOrderBoardCommand = _openOrderBoardCommand ?? new MvxCommand(DoOpenOrderBoard);
				return _openOrderBoardCommand;
			}
		}

		public void DoOpenOrderBoard ()
		{
			// The hint is cleared before the tutorial check, so a tap during the tutorial still
			// removes it even though nothing opens.
			ShowOrderBoardButtonHint = false;
			if (!UserModel.IsTutorialEnded ()) {
				return;
			}
			Publish (new CameraTapMessage (this));
			if (UserModel.UserData.IsUIPanelOpened) {
				return;
			}

			InvokeOnMainThread (() => {
				IStatisticsService.LogOrderBoardButtonTap ();
			});
			ShowViewModel<OrderBoardPanelViewModel>(new OrderBoardPanelViewModel.Parameters {
				UpdateUIProcess = true
			});
		}

		public ICommand OpenStorageCommand {
			get {
				_openStorageCommand = _openStorageCommand ?? new MvxCommand(DoOpenStorage);
				return _openStorageCommand;
			}
		}
		
		public void DoOpenStorage ()
		{
			if (!UserModel.IsTutorialEnded ()) {
				return;
			}
			// While the storage-full hint is shown, the tap is routed to the storage-full command,
			// which also clears that hint before opening storage.
			if (StorageFullHint) {
				StorageFullButtonCommand.Execute (null);
			} else {
				Publish (new CameraTapMessage (this));
				if (UserModel.UserData.IsUIPanelOpened) {
					return;
				}
				ShowViewModel<StoragePanelViewModel>(new StoragePanelViewModel.Parameters {
					UpdateUIProcess = true
				});
			}
		}

		public ICommand OpenBuildCommand {
			get {
				_openBuildCommand = _openBuildCommand ?? new MvxCommand(DoOpenBuild);
				return _openBuildCommand;
			}
		}

		public void DoOpenBuild ()
		{
			if (DisableBuildPanel) {
				return;
			}

			UnityEngine.Debug.Log ("DoOpenBuild panel");

			Publish (new CameraTapMessage (this));

			// During each of the three build tutorials, the panel opens only while that tutorial's
			// structure has not been built yet, and a TutorialDialogMessage with ClosePanel is
			// published first. Once the structure exists, the tap is ignored. Outside these
			// tutorials, the tutorial must have ended.
			if (UserModel.IsUserTutorialStarted (TutorialId.BuildHouse)) {
				if (UserModel.GetUserStructureCountByType ("house") == 0) {
					Publish (new TutorialDialogMessage (this) {
						ClosePanel = true
					});
				} else {
					return;
				}
			} else if (UserModel.IsUserTutorialStarted (TutorialId.BuildRecource)) {
				UnityEngine.Debug.Log ("Tutorial started build resource");
				var userStructure = UserModel.GetUserStructureByName ("Water Fountain");
				// A missing "Water Fountain" structure counts as zero built, so the tutorial
				// dialog path is taken.
				var userStructureCount = userStructure != null ? UserModel.GetUserStructureCount (userStructure.StructureId) : 0;
				if (userStructureCount == 0) {
					Publish (new TutorialDialogMessage (this) {
						ClosePanel = true
					});
				} else {
					return;
				}
			} else if (UserModel.IsUserTutorialStarted (TutorialId.BuildFactory)) {
				var userStructure = UserModel.GetUserStructureByName ("Ice Cream Parlor");
				var userStructureCount = userStructure != null ? UserModel.GetUserStructureCount (userStructure.StructureId) : 0;
				if (userStructureCount <= 0) {
					Publish (new TutorialDialogMessage (this) {
						ClosePanel = true
					});
				} else {
					return;
				}
			} else if (!UserModel.IsTutorialEnded ()) {
				return;
			}

			if (UserModel.UserData.IsUIPanelOpened) {
				return;
			}

			// The build panel always opens on the "house" structure type.
			ShowViewModel<BuildStructurePanelViewModel>(new BuildStructurePanelViewModel.Parameters {
				StructureType = "house",
				UpdateUIProcess = true
			});
			once = true;
		}

		public ICommand OpenOrderBoatPanelCommand {
			get {
				_openOrderBoatPanelCommand = _openOrderBoatPanelCommand ?? new MvxCommand(OpenOrderBoatPanel);
				return _openOrderBoatPanelCommand;
			}
		}

		public void OpenOrderBoatPanel ()
		{
			Publish (new CameraTapMessage (this));
			if (UserModel.UserData.IsUIPanelOpened) {
				return;
			}

			// The boat hint is cleared only after the open-panel check passes, so a tap while
			// another panel is open leaves it visible.
			ShowOrderBoatButtonHint = false;
			
			ShowViewModel<OrderBoatPanelViewModel>(new OrderBoatPanelViewModel.Parameters {
				UpdateUIProcess = true
			});
		}

		public ICommand CheatSpawnGuestCommand {
			get {
				_cheatSpawnGuestCommand = _cheatSpawnGuestCommand ?? new MvxCommand(DoCheatSpawnGuest);
				return _cheatSpawnGuestCommand;
			}
		}
		
		public void DoCheatSpawnGuest ()
		{
			UserModel.CheatSpawnGuest ();
		}

		public ICommand SkipTutorialCommand {
			get {
				_skipTutorialCommand = _skipTutorialCommand ?? new MvxCommand(DoSkipTutorial);
				return _skipTutorialCommand;
			}
		}
		
		public void DoSkipTutorial ()
		{
			// The tutorial character, dialog and mask are cleared before the three tutorial
			// sequences are skipped, so no tutorial UI remains on screen.
			TutorialCharacter = null;
			TutorialDialog = null;
			ShowTutorialMask = false;

			UserModel.SkipBeginTutorial();
			UserModel.SkipCraftTutorial();
			UserModel.SkipEventTutorial();
		}

		public ICommand AddXpCommand {
			get {
				_addXpCommand = _addXpCommand ?? new MvxCommand(DoAddXp);
				return _addXpCommand;
			}
		}
		
		public void DoAddXp ()
		{
			Publish (new CameraTapMessage (this));
			if (IsCheatEnabled) {
				// The cheat adds 90% of the next level's RequireXp, falling back to the current
				// level's config at max level. Multiplying before the integer division keeps small
				// values from becoming zero: RequireXp 1000 gives 900, and 5 gives 45 / 10 = 4.
				var nextLevelConfig = UserModel.GetLevelConfig (UserModel.UserData.UserLevel + 1);
				if (nextLevelConfig == null) {
					nextLevelConfig = UserModel.GetLevelConfig (UserModel.UserData.UserLevel);
				}
				UserModel.EarnXp (nextLevelConfig.RequireXp * 9 / 10);
			}
		}

		public ICommand AddCoinCommand {
			get {
				_addCoinCommand = _addCoinCommand ?? new MvxCommand(DoAddCoin);
				return _addCoinCommand;
			}
		}

		public void DoAddCoin ()
		{
			// The tutorial check comes before the camera tap here, so taps during the tutorial
			// publish nothing.
			if (!UserModel.IsTutorialEnded ()) {
				return;
			}
			Publish (new CameraTapMessage (this));
			if (IsCheatEnabled) {
				// With cheats enabled, a fixed 100000000 coins are granted with source "Cheat".
				// Otherwise the purchase panel opens on the coin products.
				UserModel.EarnCoin (100000000, "Cheat");
			} else {
				if (UserModel.UserData.IsUIPanelOpened) {
					return;
				}
				ShowViewModel<IapProductPanelViewModel> (new IapProductPanelViewModel.Parameters {
					SelectedProductType = "coin",
					UpdateUIProcess = true
				});
			}
		}

		public ICommand AddGemCommand {
			get {
				_addGemCommand = _addGemCommand ?? new MvxCommand(DoAddGem);
				return _addGemCommand;
			}
		}
		
		public void DoAddGem ()
		{
			if (!UserModel.IsTutorialEnded ()) {
				return;
			}
			Publish (new CameraTapMessage (this));
			if (IsCheatEnabled) {
				UserModel.EarnGem (100000000, "Cheat");
			} else {
				if (UserModel.UserData.IsUIPanelOpened) {
					return;
				}
				ShowViewModel<IapProductPanelViewModel> (new IapProductPanelViewModel.Parameters {
					SelectedProductType = "gem",
					UpdateUIProcess = true
				});
			}
		}

		public ICommand BonusGemCommand {
			get {
				_bonusGemCommand = _bonusGemCommand ?? new MvxCommand(DoBonusGem);
				return _bonusGemCommand;
			}
		}
		
		public void DoBonusGem ()
		{
			if (!UserModel.IsTutorialEnded ()) {
				return;
			}
			Publish (new CameraTapMessage (this));
			// HasBonusGem is cleared and XP is reset before the effect starts, so a second tap
			// cannot collect again. The amount comes from GeneralConfig.MaxLevelBonusGem, and
			// EarnGem runs after the collect effect.
			if (HasBonusGem) {
				HasBonusGem = false;
				UserModel.ResetXp ();
				this.RaiseRequest (DisplayBonusGemRequest, new CollectEffect<Int32> {
					Value = UserModel.GeneralConfig.MaxLevelBonusGem,
					OnAfterEffect = EarnGem
				});
			}
		}

		public ICommand ResortCapacityCommand {
			get {
				_resortCapacityCommand = _resortCapacityCommand ?? new MvxCommand(DoResortCapacity);
				return _resortCapacityCommand;
			}
		}
		
		public void DoResortCapacity ()
		{
			if (UserModel.IsTutorialEnded ()) {
				// The text is cleared by TickCallback after 40 calls.
				_resortInfoPanelCountDown = 40;
				ResortInfoPanelText = "Increase your resort capacity by level up!";
			}
		}

		public ICommand StorageFullButtonCommand {
			get {
				_storageFullButtonCommand = _storageFullButtonCommand ?? new MvxCommand(DoStorageFullButton);
				return _storageFullButtonCommand;
			}
		}
		
		public void DoStorageFullButton ()
		{
			// Zeroing the countdown stops TickCallback from changing the hint later.
			_storageFullHintCountDown = 0;
			StorageFullHint = false;
			Publish (new CameraTapMessage (this));
			if (UserModel.UserData.IsUIPanelOpened) {
				return;
			}
			ShowViewModel<StoragePanelViewModel>(new StoragePanelViewModel.Parameters {
				UpdateUIProcess = true
			});
		}


		public ICommand ShowSettingPanelCommand {
			get {
				_showSettingPanelCommand = _showSettingPanelCommand ?? new MvxCommand(DoShowSettingPanel);
				return _showSettingPanelCommand;
			}
		}
		
		public void DoShowSettingPanel ()
		{
			Publish (new CameraTapMessage (this));
			// Unlike most buttons, the camera tap is published before the tutorial check, so it is
			// sent even when the panel is refused.
			if (!UserModel.IsTutorialEnded ()) { 
				return;
			}
			if (UserModel.UserData.IsUIPanelOpened) {
				return;
			}
			ShowViewModel<SettingPanelViewModel>(new BaseViewModelParameters {
				UpdateUIProcess = true
			});
		}

		public ICommand ShowScreenShotPanelCommand {
			get {
				_showScreenShotPanelCommand = _showScreenShotPanelCommand ?? new MvxCommand(DoShowScreenShotPanel);
				return _showScreenShotPanelCommand;
			}
		}
		
		public void DoShowScreenShotPanel ()
		{
			Publish (new CameraTapMessage (this));
			if (UserModel.UserData.IsUIPanelOpened) {
				return;
			}
			// IsScreenshot is set before the panel is requested.
			IsScreenshot = true;
			ShowViewModel<ScreenShotPanelViewModel>(new BaseViewModelParameters {
				UpdateUIProcess = true
			});
		}

		public ICommand ForumButtonCommand {
			get {
				_forumButtonCommand = _forumButtonCommand ?? new MvxCommand(DoForumButton);
				return _forumButtonCommand;
			}
		}

		public void DoForumButton ()
		{
			EvdaFen.CustomerService.CustomerService.Instance.ShowHelpWebPage ("mgr");
		}

		public ICommand ZoomButtonCommand {
			get {
				_zoomButtonCommand = _zoomButtonCommand ?? new MvxCommand(DoZoomButton);
				return _zoomButtonCommand;
			}
		}

		public void DoZoomButton ()
		{
			// The button toggles between two states. Zooming out is refused while a finished quest
			// is pending, a panel is open or the UI-process delay is running. It then saves the
			// current zoom and pivot position, sets zoom and minimum zoom to
			// _defaultMinZoomOutAmount, rotates to 45, flies to (20, 10, 20), hides the menu
			// buttons and shows the collider.
			if (!IsCameraZoomed)
			{
				Publish (new CameraTapMessage (this));
				if (UserModel.HasFinishedUserQuest ()) {
					return;
				}
				if (UserModel.UserData.IsUIPanelOpened) {
					return;
				}
				if (_uiProcessCountDown > 0) {
					return;
				}
				Publish (new RemovePreBuildStructureMessage (this));
				UserModel.SetIsCameraZoomed (true);
				UserModel.SetCurrentCameraZoomAmount (GameObject.FindGameObjectWithTag ("CameraPivot").GetComponent<CameraController> ().ZoomAmount);
				GameObject.FindGameObjectWithTag ("CameraPivot").GetComponent<CameraController> ().minZoomAmount = _defaultMinZoomOutAmount;
				GameObject.FindGameObjectWithTag ("CameraPivot").GetComponent<CameraController> ().ZoomAmount = _defaultMinZoomOutAmount;
				GameObject.FindGameObjectWithTag ("CameraPivot").GetComponent<CameraController> ().RotateAmount = 45;
				// The pivot position is saved before FlyTo moves it, so the zoom-in branch can
				// return the camera there.
				_previousCameraPosition = GameObject.FindGameObjectWithTag ("CameraPivot").transform.localPosition;
				GameObject.FindGameObjectWithTag ("CameraPivot").GetComponent<CameraController> ().FlyTo (new UnityEngine.Vector3 (20, 10, 20), 0);
				IsCameraZoomed = true;
				ShowUserMainMenu = false;
				ShowStorageButton = false;
				ShowOrderBoardButton = false;
				ShowOrderBoatButton = false;
				ShowMapCutsceneCollider = true;
			}
			else
			{
				// Restoring happens only when a saved zoom amount is available; otherwise the view
				// stays zoomed out and IsCameraZoomed stays true.
				if (UserModel.CanGetCurrentCameraZoomAmount ()) {
					// The minimum zoom depends on device memory: 512 or less selects the low-end
					// value, anything larger selects the default.
					GameObject.FindGameObjectWithTag ("CameraPivot").GetComponent<CameraController> ().minZoomAmount = (EvdaFen.SystemInfo.SystemMemorySize <= 512 ? _lowEndDeviceMinZoomAmount : _defaultMinZoomAmount);
					GameObject.FindGameObjectWithTag ("CameraPivot").GetComponent<CameraController> ().ZoomAmount = UserModel.GetCurrentCameraZoomAmount ();
					// Vector3.zero marks that no position is saved. It is reset after the
					// fly-back, so the next restore does not move the camera again.
					if (_previousCameraPosition != Vector3.zero) {
						GameObject.FindGameObjectWithTag ("CameraPivot").GetComponent<CameraController> ().FlyTo (_previousCameraPosition, 0);
						_previousCameraPosition = Vector3.zero;
					}
					ShowUserMainMenu = true;
					ShowStorageButton = true;
					// After showing the menu, the order board and boat buttons are recomputed
					// rather than forced on, because they depend on further conditions.
					UpdateOrderBoardStatus ();
					UpdateUserOrderBoat (null, null);
					ShowMapCutsceneCollider = false;
					IsCameraZoomed = false;
					UserModel.SetIsCameraZoomed (false);
				}
			}
		}

		public ICommand AdsButtonCommand {
			get {
				_adsButtonCommand = _adsButtonCommand ?? new MvxCommand(DoAdsButton);
				return _adsButtonCommand;
			}
		}

		public void DoAdsButton ()
		{
			// Availability is checked again at tap time. If the reward video is no longer
			// available, the button is hidden instead of showing an ad.
			var adColonyService = Mvx.Resolve<IAdColonyService> ();
			var zoneId = EvdaFenApplicationDetails.CurrentDetails.AdColonyInfo.ZoneIds [0];
			if (adColonyService.IsV4VCAvailable (zoneId)) {
				adColonyService.ShowV4VC (true, zoneId);
				// The tap statistic is logged on the main thread after the video has been
				// requested.
				InvokeOnMainThread (() => {
					IStatisticsService.LogAdColonyButton (StatisticsService.AdColonyButtonAction.tapVideoButton, 0);
				});
			} else {
				ShowAdsButton = false;
			}
		}
	}
}
