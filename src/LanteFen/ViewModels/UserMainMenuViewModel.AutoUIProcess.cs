/*
 * Drives two parts of the main menu: the search hint bubble and an "auto UI process" chain that
 * shows at most one queued panel per pass. AssignSearchHintItem fills the CurrentSearchHint*
 * properties and picks a state of "go", "build" or empty. The Go and Build commands act on those
 * properties, and DoCloseSearchHintPanel clears them. CheckAutoUIProcess runs a fixed,
 * priority-ordered list of checks on the main thread, and each check consumes a pending flag or
 * data field set elsewhere. OnUserLevelUp sets several of those flags, starts bundle downloads
 * whose completion renames streaming-asset files, grants level rewards and then runs the chain.
 * _onButtonClickedToken holds one alert subscription at a time and is overwritten by each alert
 * that subscribes.
 */
#define EVDAFEN_DEBUG_TRACE

using System;
using System.IO;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Input;

using Cirrious.CrossCore;
using Cirrious.MvvmCross.ViewModels;

using EvdaFen.IO;
using EvdaFen.SelbeTia;
using EvdaFen.SelbeTia.Announcement;
using EvdaFen.Quest;
using EvdaFen.WebService;
using EvdaFen.Services.Chartboost;
using EvdaFen.Services.Polljoy;
using EvdaFen.Services.WebPage;

using LanteFen.Messages;
using LanteFen.Models;
using LanteFen.Models.DB;
using LanteFen.Services;

namespace LanteFen.ViewModels {
	public partial class UserMainMenuViewModel : BaseViewModel {
		public ICommand CloseSearchHintPanelCommand {
			get {
				// Creates the command on first access and caches it, so every later get returns
				// the same instance.
				return this._closeSearchHintPanelCommand ?? (this._closeSearchHintPanelCommand = new MvxCommand(DoCloseSearchHintPanel));
			}
		}

		/// <summary>
		/// Clears the hinted item, user item, structure, rating and text, using an empty string for
		/// the text. It leaves SearchHintState and CurrentSearchHintPosition unchanged.
		/// </summary>
		private void DoCloseSearchHintPanel() {
			this.CurrentSearchHintItem = null;
			this.CurrentSearchHintUserItem = null;
			this.CurrentSearchHintStructure = null;
			this.CurrentSearchHintStructureRating = null;
			this.CurrentSearchHintText = string.Empty;
		}

		/// <summary>
		/// An item with a craft recipe is traced to the structure that crafts it, and any other
		/// item to the resource structure that yields it. A structure id above zero means such a
		/// source exists.
		/// </summary>
		private void AssignSearchHintItem(UnityEngine.Vector3 position, int itemId, bool bubbleLeft) {
			int structureId = -1;
			ItemCraftRecipe itemCraftRecipe = this.UserModel.GetItemCraftRecipe(itemId);
			
			if (itemCraftRecipe != null) {
				structureId = this.UserModel.GetStructureIdForCraftedItem(itemId);
			}
			else {
				structureId = this.UserModel.GetStructureIdForResourceItem(itemId);
			}
			
			// The bubble side is stored before branching, so it applies to both the structure hint
			// and the text-only hint.
			this.CurrentSearchHintLeft = bubbleLeft;

			if (structureId > 0) {
				this.CurrentSearchHintPosition = position;
				this.CurrentSearchHintItem = this.UserModel.GetItem(itemId);
				this.CurrentSearchHintUserItem = this.UserModel.GetUserItem(itemId);

				// A craftable item always gets "go", even if its factory is not owned. Example: a
				// resource item whose source structure is not owned gets "build", while the same
				// structure owned gets "go".
				if (UserModel.IsOwnedStructure(structureId, 1) || itemCraftRecipe != null) {
					this.SearchHintState = "go";
				}
				else {
					this.SearchHintState = "build";
				}

				this.CurrentSearchHintStructure = this.UserModel.GetStructure(structureId);
				this.CurrentSearchHintStructureRating = this.UserModel.GetStructureRating(structureId, 1);
			}
			else {
				// When no source structure exists, the state is emptied and only a text hint is
				// shown.
				this.CurrentSearchHintPosition = position;
				this.SearchHintState = string.Empty;
				Item item = this.UserModel.GetItem(itemId);
				// The text depends on the item kind, checked in this order: "nonrecycle" shows the
				// item's description, then rare resource items, then "expansion" items. When none
				// match, CurrentSearchHintText keeps whatever value it held before.
				if (item.ItemType == "nonrecycle") {
					this.CurrentSearchHintText = item.ItemDescription;
				}
				else if (this.UserModel.IsResourceRareItem(item.ItemId)) {
					this.CurrentSearchHintText = "You found this rare item while searching!";
				}
				else if (item.ItemType == "expansion") {
					this.CurrentSearchHintText = this.UserModel.GetRareItemUpgradeMessage(itemId);
				}
			}
		}

		public ICommand StructureHintGoCommand {
			get {
				return this._structureHintGoCommand ?? (this._structureHintGoCommand = new MvxCommand(DoStructureHintGo));
			}
		}

		/// <summary>
		/// Does nothing without a hinted structure. Resource structures get a camera focus with the
		/// hint button and item. Factories are handled through an open factory panel, then an owned
		/// structure, then a locked one. The hint is closed afterwards, except on the early return
		/// below.
		/// </summary>
		public void DoStructureHintGo() {
			if (this.CurrentSearchHintStructure != null) {
				// This first lookup passes string.Empty. The resource branch repeats the lookup
				// with "none" and uses that result instead.
				UserStructure userStructure = this.UserModel.GetUserStructure(this.CurrentSearchHintStructure.StructureId, 1, string.Empty, 0f);
				Structure structure = this.UserModel.GetStructure(this.CurrentSearchHintStructure.StructureId);

				if (structure.StructureType == "resource") {
					userStructure = this.UserModel.GetUserStructure(this.CurrentSearchHintStructure.StructureId, 1, "none", 0f);
					FocusStructureMessage message = new FocusStructureMessage(this);
					message.UserStructureId = userStructure.UserStructureId;
					message.ShowHintButton = true;
					message.FocusCamera = true;
					message.ItemId = this.CurrentSearchHintItem.ItemId;
					Publish(message);
				}
				else if (structure.StructureType == "factory") {
					// Only the first factory panel found is examined. If it belongs to another
					// structure, nothing is selected and the hint still closes.
					FactoryPanelView[] panels = UnityEngine.Object.FindObjectsOfType(typeof(FactoryPanelView)) as FactoryPanelView[];
					if (panels.Length > 0) {
						FactoryPanelView currentFactoryPanel = panels[0];
						if (currentFactoryPanel.ViewModel.Structure.StructureId == structure.StructureId) {
							currentFactoryPanel.ViewModel.SelectItemCraftRecipe(this.CurrentSearchHintItem.ItemId, true);
						}
					}
					else if (userStructure != null) {
						FocusStructureMessage message = new FocusStructureMessage(this);
						message.UserStructureId = userStructure.UserStructureId;
						message.FocusCamera = true;
						Publish(message);

						// The factory panel opens only when the user level reaches the UnlockLevel
						// of the rating fetched with 2 and the FactoryCrafting tutorial is
						// finished. The camera focus published above happens either way.
						StructureRating structureRating = this.UserModel.GetStructureRating(structure.StructureId, 2);
						if (UserModel.UserData.UserLevel >= structureRating.UnlockLevel && UserModel.IsUserTutorialFinished(TutorialId.FactoryCrafting)) {
							bool itemUnlocked = true;
							// An item whose UnlockLevel exceeds the user's level keeps the panel
							// closed.
							if (this.CurrentSearchHintItem != null && this._currentSearchHintItem.UnlockLevel > UserModel.UserData.UserLevel) {
								itemUnlocked = false;
							}

							if (itemUnlocked) {
								// Returning here skips DoCloseSearchHintPanel, so the hint bubble
								// stays visible while another panel is open.
								if (UserModel.UserData.IsUIPanelOpened) {
									return;
								}

								FactoryPanelViewModel.Parameters parameters = new FactoryPanelViewModel.Parameters();
								parameters.UserStructureId = userStructure.UserStructureId;
								parameters.HintItemId = this.CurrentSearchHintItem.ItemId;

								parameters.UpdateUIProcess = true;
								this.ShowViewModel<FactoryPanelViewModel>(parameters, true);
							}
						}
					}
					else {
						// Reached when the user has no instance of the factory; the camera is
						// pointed at the locked placeholder instead, if there is one.
						LockedUserStructure lockedUserStructure = this.UserModel.GetLockedUserStructure(this.CurrentSearchHintStructure.StructureId, 1);
						if (lockedUserStructure != null) {
							FocusStructureMessage message = new FocusStructureMessage(this);
							message.UserStructureId = lockedUserStructure.LockedUserStructureId;
							message.FocusCamera = true;
							message.IsLocked = true;
							Publish(message);
						}
					}
				}

				this.DoCloseSearchHintPanel();
			}
		}

		public ICommand StructureHintBuildCommand {
			get {
				return this._structureHintBuildCommand ?? (this._structureHintBuildCommand = new MvxCommand(DoStructureHintBuild));
			}
		}

		/// <summary>
		/// Publishes a focus message with id 0 and the camera off, then opens the build panel
		/// filtered to the hinted structure's type and id. Unlike the Go command, it does not close
		/// the hint.
		/// </summary>
		public void DoStructureHintBuild() {
			if (this.CurrentSearchHintStructure != null) {
				FocusStructureMessage message = new FocusStructureMessage(this);
				message.UserStructureId = 0;
				message.ShowHintButton = false;
				message.FocusCamera = false;
				Publish(message);

				BuildStructurePanelViewModel.Parameters parameters = new BuildStructurePanelViewModel.Parameters();
				parameters.StructureType = this.CurrentSearchHintStructure.StructureType;
				parameters.HintedStructureId = this.CurrentSearchHintStructure.StructureId;

				parameters.UpdateUIProcess = true;
				this.ShowViewModel<BuildStructurePanelViewModel>(parameters, true);
			}
		}
		#region CheckAutoUIProcess
		/// <summary>
		/// Handler for plain OK alerts. It only removes the subscription, so the first click of
		/// that alert ends it.
		/// </summary>
		private void ConfirmAlertMessage(ButtonClickMessage message) {
			this.Unsubscribe(_onButtonClickedToken);
		}
		
		/// <summary>
		/// Priority is finished, then in progress, then new, then empty. The character icon comes
		/// from the visible quest with the lowest QuestId; for example, with visible quests 12 and
		/// 5, quest 5's character is used.
		/// </summary>
		private void UpdateQuestVariables(bool refreshList) {
			if (this.UserModel.HasFinishedUserQuest()) {
				this.NoticeQuestState = "complete";
			}
			else if (this.UserModel.HasProgressUserQuest()) {
				this.NoticeQuestState = "progress";
			}
			else if (this.UserModel.HasNewUserQuest()) {
				this.NoticeQuestState = "new";
			}
			else {
				this.NoticeQuestState = string.Empty;
			}

			bool hasUserQuest = this.UserModel.HasVisibleUserQuest();
			this.HasUserQuest = hasUserQuest;

			if (hasUserQuest) {
				UserQuest userQuest = this.UserModel.VisibleUserQuestList.OrderBy(x => x.QuestId).First();
				Quest quest = this.UserModel.GetQuest(userQuest.QuestId);
				this.QuestCharacterIconPath = this.UserModel.GetCharacter(quest.QuestCharacterId).IconPath;
			}
		}

		/// <summary>
		/// The process is blocked while the camera is zoomed, while any of three tutorials has
		/// started, or while a panel, edit mode or map cutscene is active. Because the tutorial
		/// test is checked first, the cutscene collider and countdown below are updated only in the
		/// last case.
		/// </summary>
		private bool IsUIProcessBlocked() {
			bool blocked = false;

			if (this.IsCameraZoomed) {
				blocked = true;
			}

			if (this.UserModel.IsUserTutorialStarted(TutorialId.StartCraftTutorial) || this.UserModel.IsUserTutorialStarted(TutorialId.FactoryCrafting) || this.UserModel.IsUserTutorialStarted(TutorialId.StartEventTutorial)) {
				blocked = true;
			}
			else if (this.UserModel.UserData.IsUIPanelOpened || this.UserModel.UserData.IsEditMode || this.UserModel.UserData.IsMapCutsceneStarted) {
				blocked = true;

				// The collider shows only during a cutscene with no UI panel open.
				this.ShowMapCutsceneCollider = this.UserModel.UserData.IsMapCutsceneStarted && !this.UserModel.UserData.IsUIPanelOpened;
				
				// Re-arms the countdown to 30 only if a finished quest is pending or a countdown
				// is already running.
				if(this._currentFinishedQuestId > 0 || this._uiProcessCountDown > 0) {
					this._uiProcessCountDown = 30;
				}
			}

			return blocked;
		}

		/// <summary>
		/// The work is marshalled to the main thread. It is skipped while blocked, while a pass is
		/// already running, or before both the main tutorial and the BuildFactory tutorial are
		/// finished.
		/// </summary>
		private void CheckAutoUIProcess() {
			InvokeOnMainThread(() => {
				if (this._isDuringAutoUIProcess || IsUIProcessBlocked()) {
					return;
				}

				if(!UserModel.IsTutorialEnded() || !UserModel.IsUserTutorialFinished(TutorialId.BuildFactory)) {
					return;
				}

				// Set before the chain runs, so a call that arrives while the chain is running
				// returns at the first test.
				this._isDuringAutoUIProcess = true;
				bool needWait = false;
				try {
					// Each check runs only while needWait is false, so list order is the priority:
					// the first check that shows something ends the pass. needWait starts false,
					// so the announcement check always runs first.
					if (!needWait) {
						needWait = this.CheckAutoUIProcessAnnouncement();
					}

					if (!needWait) {
						needWait = this.CheckAutoUIProcessAdsEarnGem();
					}

					if (!needWait) {
						needWait = this.CheckAutoUIProcessIap();
					}

					if (!needWait) {
						needWait = this.CheckAutoUIProcessPromotion();
					}

					if (!needWait) {
						needWait = this.CheckAutoUIProcessAds();
					}

					if (!needWait) {
						needWait = this.CheckAutoUIProcessDailyReward();
					}

					if (!needWait) {
						needWait = this.CheckAutoUIProcessLevelUp();
					}

					if (!needWait) {
						needWait = this.CheckAutoUIProcessLevelBundleNotify();
					}

					if (!needWait) {
						needWait = this.CheckAutoUIProcessPoll();
					}

					if (!needWait) {
						needWait = this.CheckAutoPlayAds();
					}

					if (!needWait) {
						needWait = this.CheckAutoUIProcessNormalQuestFlow();
					}

					if (!needWait) {
						needWait = this.CheckAutoUIProcessSelbeTiaQuestFlow();
					}

					if (!needWait) {
						needWait = this.CheckAutoUIProcessRaiseInitialSelbeTiaQuestFinished(this.UserModel);
					}

					if (!needWait) {
						needWait = this.CheckAutoUIProcessPushNotification();
					}
				}
				catch(Exception e) {
					// Exceptions are logged and swallowed. The checks that did not run are retried
					// on a later pass.
					Mvx.TaggedError(this.GetType().Name, "Exception during CheckAutoUIProcess(): {0}\n{1}", e.Message, e.StackTrace, e);
				}
				// Reset outside the try so the guard is cleared even after an exception.
				this._isDuringAutoUIProcess = false;

				// Any check that showed a panel leads to a countdown of 30.
				if (needWait) {
					this._uiProcessCountDown = 30;
				}
			});
		}

		/// <summary>
		/// Shows the pending announcement once, then nulls it. The click handler captures the
		/// button list, so it still works after _announcementData is cleared.
		/// </summary>
		private bool CheckAutoUIProcessAnnouncement() {
			if (this._announcementData != null) {
				Mvx.TaggedTrace(typeof(AnnouncementService).Name, "Show announcement");

				List<AnnouncementButtonData> buttons = this._announcementData.GetButtonList();

				this._onButtonClickedToken = this.Subscribe<ButtonClickMessage>((message) => {
					// The handler unsubscribes on the first click, whichever button it was, so it
					// runs at most once.
					this.Unsubscribe(this._onButtonClickedToken);

					// The clicked button is matched by title against ButtonAction, and its link,
					// if any, is opened.
					AnnouncementButtonData buttonData = buttons.FirstOrDefault(x => x.Title == message.ButtonAction);
					if (buttonData == null) {
						return;
					}

					if (!string.IsNullOrEmpty(buttonData.Link)) {
						WebPageService.ShowWebView(buttonData.Link);
					}
				});

				AlertViewModel.Parameters parameters = new AlertViewModel.Parameters();
				parameters.Title = this._announcementData.Title;
				parameters.Message = this._announcementData.Content;
				parameters.ShowCloseButton = this._announcementData.HasCloseButton;
				// Titles are joined with commas; for example, buttons "OK" and "More" become
				// "OK,More".
				parameters.ButtonTexts = string.Join(",", buttons.Select(x => x.Title).ToArray());

				parameters.UpdateUIProcess = true;
				this.ShowViewModel<AlertViewModel>(parameters, true);

				this._announcementData = null;
				this._uiProcessCountDown = 30;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Shows the purchase failure alert once and clears _iapFailed, so a single failure
		/// produces one alert.
		/// </summary>
		private bool CheckAutoUIProcessIap() {
			if (this._iapFailed) {
				this._onButtonClickedToken = this.Subscribe<ButtonClickMessage>(ConfirmAlertMessage);

				AlertViewModel.Parameters parameters = new AlertViewModel.Parameters();
				parameters.Message = "Sorry, Purchase failed.";
				parameters.ButtonTexts = "OK";

				parameters.UpdateUIProcess = true;
				this.ShowViewModel<AlertViewModel>(parameters, true);
				this._iapFailed = false;
				return true;
			}
			return false;
		}

		private bool CheckAutoUIProcessAdsEarnGem() {
			return false;
		}

		private bool CheckAutoUIProcessPromotion() {
			return false;
		}

		private bool CheckAutoUIProcessAds() {
			UnityEngine.Debug.Log("Check autoUIProcess Ads");
			return false;
		}



		/// <summary>
		/// dailyBonusFlag is cleared before the panel opens, so the bonus panel appears once per
		/// flag set.
		/// </summary>
		private bool CheckAutoUIProcessDailyReward() {
				if (dailyBonusFlag) {
					dailyBonusFlag = false;
					// show gift window
					BaseViewModel.BaseViewModelParameters parameters = new BaseViewModel.BaseViewModelParameters();
					parameters.UpdateUIProcess = true;
					this.ShowViewModel<DailyBonusPanelViewModel>(parameters, true);
					return true;
				}
			return false;
		}

		/// <summary>
		/// If a panel is already open, this returns false without clearing _levelUpFlag, so a later
		/// pass retries and the checks after this one still run in the current pass.
		/// </summary>
		private bool CheckAutoUIProcessLevelUp() {
			if (this._levelUpFlag) {
				if (this.UserModel.UserData.IsUIPanelOpened) {
					return false;
				}

				this._levelUpFlag = false;

				// show level up panel
				BaseViewModel.BaseViewModelParameters parameters = new BaseViewModel.BaseViewModelParameters();
				parameters.UpdateUIProcess = true;
				this.ShowViewModel<LevelUpPanelViewModel>(parameters, true);
				// Showing the level-up panel also hides the rare item and storage-full hints.
				RareItemHint = false;
				StorageFullHint = false;
				return true;
			}
			return false;
		}

		private bool CheckAutoUIProcessLevelBundleNotify() {
			if (this._levelBundleFlag) {
				// The flag is cleared before the loop, so the restart prompt is considered once
				// per level-up even when every bundle is ready.
				this._levelBundleFlag = false;
				IParallelBundleUpdateService parallelBundleService = Mvx.Resolve<IParallelBundleUpdateService>();
				IEnumerable<LevelBundleMapping> levelBundleMappingList = this.UserModel.GetLevelBundleMappingListByNotifyLevel(this.UserModel.UserData.UserLevel);
				// Goes through the mappings whose notify level equals the current level. The first
				// one whose structure bundle is not ready triggers the restart panel; if all are
				// ready, the check returns false.
				foreach (LevelBundleMapping levelBundleMapping in levelBundleMappingList) {
					if (!string.IsNullOrEmpty(levelBundleMapping.StructureBundleName) && !parallelBundleService.IsBundleReady(new string[] { levelBundleMapping.StructureBundleName })) {
						// show restart UI panel
						BaseViewModel.BaseViewModelParameters restartParameters = new BaseViewModel.BaseViewModelParameters();
						restartParameters.UpdateUIProcess = true;
						this.ShowViewModel<RestartPanelViewModel>(restartParameters, true);
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Consumes the pending poll and shows its background view. The question data is not passed
		/// in these parameters.
		/// </summary>
		private bool CheckAutoUIProcessPoll() {
			if (this._polljoyQuestionData != null) {
				BaseViewModel.BaseViewModelParameters backgroundParameters = new BaseViewModel.BaseViewModelParameters();
				backgroundParameters.UpdateUIProcess = true;
				this.ShowViewModel<PolljoyBackgroundViewModel>(backgroundParameters, true);

				this._polljoyQuestionData = null;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Any non-null quest flow returns true, even an opening flow that shows nothing here, so
		/// the quest, push-notification and later checks wait for a following pass.
		/// </summary>
		private bool CheckAutoUIProcessNormalQuestFlow() {
			QuestFlow questFlow = Mvx.Resolve<QuestSystem>().GetQuestFlow();
			if (questFlow == null) {
				return false;
			}
			
			if (!questFlow.IsOpening) {
				// This stored id also makes IsUIProcessBlocked re-arm the countdown while a panel
				// is open.
				this._currentFinishedQuestId = questFlow.QuestId;
				ShowClosingDialog();
			}
			return true;
		}

		private bool CheckAutoUIProcessDynamicQuestFlow() {
			return false;
		}

		private bool CheckAutoUIProcessSelbeTiaQuestFlow() {
			// A positive id means an initial quest's closing dialog is pending.
			if (this._currentFinishedInitialSelbeTiaQuestId > 0) {
				ShowSelbeTiaQuestClosingDialog();
				return true;
			}
			return false;
		}

		/// <summary>
		/// The parameter shadows the UserModel property. Only the first completed quest is raised
		/// per pass, and the others are reached on later passes.
		/// </summary>
		private bool CheckAutoUIProcessRaiseInitialSelbeTiaQuestFinished(UserModel UserModel) {
			foreach (ClientQuestData questData in UserModel.InitialSelbeTiaQuestList) {
				if (questData.QuestState == "completed") {
					UserModel.RaiseInitialSelbeTiaQuestFinished(questData.QuestId);
					return true;
				}
			}
			return false;
		}

		private bool CheckAutoUIProcessRaiseDynamicQuestFinished(UserModel UserModel) {
			return false;
		}

		private bool CheckAutoUIProcessDynamicQuestFinished(UserModel UserModel) {
			return false;
		}

		/// <summary>
		/// Shows the pending push message once, then empties it, and sets the countdown to 30.
		/// </summary>
		private bool CheckAutoUIProcessPushNotification() {
			if (!string.IsNullOrEmpty(this._pushNotificationMessage)) {
				this._onButtonClickedToken = this.Subscribe<ButtonClickMessage>(ConfirmAlertMessage);

				AlertViewModel.Parameters parameters = new AlertViewModel.Parameters();
				parameters.Message = this._pushNotificationMessage;
				parameters.ButtonTexts = "OK";

				parameters.UpdateUIProcess = true;
				this.ShowViewModel<AlertViewModel>(parameters, true);

				this._pushNotificationMessage = string.Empty;

				this._uiProcessCountDown = 30;
				return true;
			}
			return false;
		}

		private bool CheckAutoPlayAds() {
			// _showAds is cleared even when no interstitial is cached, so no ad is tried again
			// until a later level-up sets the flag.
			if (this._showAds) {
				this._showAds = false;

				IChartboostService chartboostService = Mvx.Resolve<IChartboostService>();
				if (chartboostService.HasCachedInterstitial("None")) {
					chartboostService.ShowInterstitial("None");
					return true;
				}
			}
			return false;
		}
		#endregion

		/// <summary>
		/// A tap dismisses a hint only while its countdown is below its threshold: 50 for resort
		/// info and storage full, 110 for the rare item. For example, a rare-item countdown of 120
		/// survives the tap, while one of 100 is cleared.
		/// </summary>
		private void OnCameraTapMessage(CameraTapMessage message) {
			if (this._resortInfoPanelCountDown < 50) {
				this._resortInfoPanelCountDown = 0;
				this.ResortInfoPanelText = string.Empty;
			}

			if (this._storageFullHintCountDown < 50) {
				this._storageFullHintCountDown = 0;
				this.StorageFullHint = false;
			}

			if (this._rareItemHintCountDown < 110) {
				this._rareItemHintCountDown = 0;
				this.RareItemHint = false;
			}
		}

		/// <summary>
		/// Every "Structure_&lt;word&gt;" name becomes "Structure", keeping the rest of the path;
		/// for example, "Structure_a.ext" becomes "Structure.ext".
		/// </summary>
		private void RenameFiles() {
			string streamingAssetsPath = StoragePath.Instance.GetStreamingAssetsPath();

			// read all 'Structure_*' and remove '_*' in the path.
			string[] paths = Directory.GetFiles(streamingAssetsPath, "Structure_*");
			for (int index = 0; index < paths.Length; ++index) {
				string path = paths[index];

				path = Regex.Replace(path, @"Structure_\w+", "Structure");
				// File.Move throws if the target exists, so an existing target is deleted first.
				// With several matching files, each replaces the previous one, and the last one
				// enumerated remains.
				if (File.Exists(path)) {
					File.Delete(path);
					File.Move(paths[index], path);
				}
				else {
					File.Move(paths[index], path);
				}
			}
		}

		/// <summary>
		/// Swaps only the prefix and keeps the suffix, so "CharacterExpansion_x" becomes
		/// "Character_x".
		/// </summary>
		private void RenameCharacterExpansionFiles() {
			string streamingAssetsPath = StoragePath.Instance.GetStreamingAssetsPath();

			// read all 'CharacterExpansion_*' and rename them to 'Character_*'.
			string[] paths = Directory.GetFiles(streamingAssetsPath, "CharacterExpansion_*");
			for (int index = 0; index < paths.Length; ++index) {
				string path = paths[index];

				path = Regex.Replace(path, "CharacterExpansion", "Character");
				if (File.Exists(path)) {
					File.Delete(path);
					File.Move(paths[index], path);
				}
				else {
					File.Move(paths[index], path);
				}
			}
		}

		/// <summary>
		/// Same prefix swap for vehicles, so "VehicleExpansion_x" becomes "Vehicle_x".
		/// </summary>
		private void RenameVehicleExpansionFiles() {
			string streamingAssetsPath = StoragePath.Instance.GetStreamingAssetsPath();

			// read all 'VehicleExpansion_*' and rename them to 'Vehicle_*'.
			string[] paths = Directory.GetFiles(streamingAssetsPath, "VehicleExpansion_*");
			for (int index = 0; index < paths.Length; ++index) {
				string path = paths[index];

				path = Regex.Replace(path, "VehicleExpansion", "Vehicle");
				if (File.Exists(path)) {
					File.Delete(path);
					File.Move(paths[index], path);
				}
				else {
					File.Move(paths[index], path);
				}
			}
		}

		/// <summary>
		/// Only dotted names are matched, so "ConstructionExpansion.ext" becomes
		/// "Construction.ext".
		/// </summary>
		private void RenameConstructionExpansionFiles() {
			string streamingAssetsPath = StoragePath.Instance.GetStreamingAssetsPath();

			// read all 'ConstructionExpansion.*' and rename them to 'Construction.*'.
			string[] paths = Directory.GetFiles(streamingAssetsPath, "ConstructionExpansion.*");
			for (int index = 0; index < paths.Length; ++index) {
				string path = paths[index];

				path = Regex.Replace(path, "ConstructionExpansion", "Construction");
				if (File.Exists(path)) {
					File.Delete(path);
					File.Move(paths[index], path);
				}
				else {
					File.Move(paths[index], path);
				}
			}
		}

		/// <summary>
		/// There are two passes. Dotted names keep their extension. Underscore names collapse their
		/// suffix, so "StructureExpansion_a.ext" becomes "Structure.ext", replacing the first
		/// pass's output when the extensions match.
		/// </summary>
		private void RenameStructureExpansionFiles() {
			string streamingAssetsPath = StoragePath.Instance.GetStreamingAssetsPath();

			// read all 'StructureExpansion.*' and rename them to 'Structure.*'.
			string[] paths = Directory.GetFiles(streamingAssetsPath, "StructureExpansion.*");
			for (int index = 0; index < paths.Length; ++index) {
				string path = paths[index];

				path = Regex.Replace(path, "StructureExpansion", "Structure");
				if (File.Exists(path)) {
					File.Delete(path);
					File.Move(paths[index], path);
				}
				else {
					File.Move(paths[index], path);
				}
			}

			paths = Directory.GetFiles(streamingAssetsPath, "StructureExpansion_*");
			for (int index = 0; index < paths.Length; ++index) {
				string path = paths[index];

				path = Regex.Replace(path, @"StructureExpansion_\w+", "Structure");
				if (File.Exists(path)) {
					File.Delete(path);
					File.Move(paths[index], path);
				}
				else {
					File.Move(paths[index], path);
				}
			}
		}

		/// <summary>
		/// Runs in a fixed order: structure, construction, character, then vehicle.
		/// </summary>
		private void RenameAllExpansionFiles() {
			RenameStructureExpansionFiles();
			RenameConstructionExpansionFiles();
			RenameCharacterExpansionFiles();
			RenameVehicleExpansionFiles();
		}

		/// <summary>
		/// Detaches itself so the handler runs once per download. Because RenameFiles runs before
		/// the expansion renames, an expansion file collapsed to "Structure.ext" replaces the plain
		/// one with the same extension.
		/// </summary>
		private void OnLevelBundleDownloadProgressComplete(IStateAndProgress progress) {
			this._levelBundleDownloadProgress.OnComplete -= this.OnLevelBundleDownloadProgressComplete;

			this.RenameFiles();
			this.RenameAllExpansionFiles();
		}

		/// <summary>
		/// Logs the level screen, queues bundle downloads and sets the auto-UI flags. Normal
		/// level-ups open panels and may request a poll, while gem-bonus level-ups only update
		/// HasBonusGem. Rewards are granted and the chain is run in both cases.
		/// </summary>
		private void OnUserLevelUp(object sender, UserLevelUpEventArgs e) {
			if (GAHelper.Instance != null) {
				GAHelper.LogScreen("Level_" + this.UserModel.UserData.UserLevel);
			}

			LevelBundleMapping levelBundleMapping = this.UserModel.GetLevelBundleMapping(this.UserModel.UserData.UserLevel);
			if (levelBundleMapping != null) {
				IParallelBundleUpdateService parallelBundleService = Mvx.Resolve<IParallelBundleUpdateService>();
				List<string> bundleList = new List<string>();

				// A missing structure bundle is requested together with its expansion counterpart;
				// for example, "Structure_A" also adds "StructureExpansion_A".
				if (!string.IsNullOrEmpty(levelBundleMapping.StructureBundleName) && !parallelBundleService.IsBundleReady(new string[] { levelBundleMapping.StructureBundleName })) {
					bundleList.Add(levelBundleMapping.StructureBundleName);
					
					// Only one for expansion
					string expBundleName = levelBundleMapping.StructureBundleName;
					expBundleName = expBundleName.Replace("Structure_", "StructureExpansion_");
					bundleList.Add(expBundleName);
				}

				if (!string.IsNullOrEmpty(levelBundleMapping.CharacterBundleName) && !parallelBundleService.IsBundleReady(new string[] { levelBundleMapping.CharacterBundleName })) {
					bundleList.Add(levelBundleMapping.CharacterBundleName);
				}

				// preload string table for the levels before next level bundle
				List<LevelBundleMapping> sortedLevelBundleMappings = this.UserModel.LevelBundleMappingList.ToList();
				for (int i=0; i<sortedLevelBundleMappings.Count; i++) {
					if (sortedLevelBundleMappings[i] == levelBundleMapping) {
						if (i < sortedLevelBundleMappings.Count - 1) {
							LevelBundleMapping nextLevelBundleMapping = sortedLevelBundleMappings[i+1];
							for (int next = levelBundleMapping.NotifyLevel; next < nextLevelBundleMapping.NotifyLevel; next++) {
								bundleList.Add("Level_" + next);
							}
						}
						break;
					}
				}

				// The progress handler is attached before the download starts, so the rename step
				// runs when the download completes.
				this._levelBundleDownloadProgress = parallelBundleService.GetBundleDownloadProgress(bundleList.ToArray());
				this._levelBundleDownloadProgress.OnComplete += this.OnLevelBundleDownloadProgressComplete;
				parallelBundleService.DownloadBundle(bundleList.ToArray());
			}

			this.UserModel.CheckGenerateUserBoardOrders();

			object value = null;
			bool early = false;

			// Reads "early_enabled" from the "ads" config entry. A missing or non-bool value
			// leaves early false, because the cast failure is swallowed.
			if (EvdaFen.WebService.BundleUpdateServiceConfiguration.Instance.TryGetValue("ads", out value) && value is Hashtable) {
				Hashtable hashtable = value as Hashtable;
				if (hashtable != null && hashtable.ContainsKey("early_enabled")) {
					try {
						early = (bool)hashtable["early_enabled"];
					}
					catch (Exception) {
					}
				}
			}

			// if ads flag is set to early_enabled
			//  - show at lv2 for new user
			if (this.UserModel.UserData.UserLevel == 2) {
				if (early) {
					UnityEngine.Debug.Log("Setting ads flag!!!!!!!!!!!!!!!!!!!!!!");
					this._showAds = true;
				}
			}
			// is ads flag is not set
			//  - show at lv5 for new user
			if (this.UserModel.UserData.UserLevel >= 5) {
				this._showAds = true;
			}

			// A level-up without the gem bonus sets the level-up and bundle flags that the chain
			// later consumes.
			if (!e.GemBonus) {
				InvokeOnMainThread(() => {
					IStatisticsService.LogUserLevel();
					Mvx.Resolve<IStatisticsService>().LogLevelUp(e.UserLevel, null);
				});

            
				this._levelUpFlag = true;
				this._levelBundleFlag = true;
				this.RegisterUserOrderBoat();
				if (this.UserLevel == this.UserModel.GetOrderBoatFirstUnlockedLevel()) {
					this.ShowOrderBoatButtonHint = true;
				}

				// Update Order Board Status
				this.UpdateOrderBoardStatus();
				
				// The countdown is shorter, 10 instead of 20, while the GuestHouseDesire tutorial
				// has started, and that path skips the new-structure count and the poll request.
				if (this.UserModel.IsUserTutorialStarted(TutorialId.GuestHouseDesire)) {
					this._uiProcessCountDown = 10;
				}
				else {
					this._uiProcessCountDown = 20;

					this.UpdateNewStructureCount();

					if (this.UserModel.IsTutorialEnded()) {
						InvokeOnMainThread(() => {
							// A poll is requested only when none is pending and an app id is
							// configured. The arguments look like "COIN#1500,GEM#20,", with a
							// trailing comma.
							if (this._polljoyQuestionData == null && !string.IsNullOrEmpty(EvdaFenApplicationDetails.CurrentDetails.PolljoyInfo.AppId)) {
								string arguments = string.Empty;
								arguments += "COIN#" + this.UserModel.UserData.UserCoin + ",";
								arguments += "GEM#" + this.UserModel.UserData.UserGem + ",";

								Mvx.Resolve<IPolljoyService>().GetPoll(
									EvdaFenApplicationDetails.CurrentDetails.ApplicationVersion,
									this.UserModel.UserData.UserLevel,
									Polljoy.Session,
									PolljoyCore.getTimeSinceInstall(),
									!EvdaFen.CustomerService.CustomerService.Instance.HasUserPay()? PJUserType.PJNonPayUser : PJUserType.PJPayUser,
									arguments,
									Mvx.Resolve<IPolljoyService>() as PolljoyDelegate
								);
							}
						});
					}
				}

			}
			else {
				LevelConfig levelConfig = this.UserModel.GetLevelConfig(this.UserModel.UserData.UserLevel);
				// A gem-bonus level-up marks the bonus only when XP equals the level's RequireXp
				// exactly.
				this.HasBonusGem = this.UserModel.UserData.UserXp == levelConfig.RequireXp;
			}

			this.PrepareLevelRewardItems();

			// Runs the chain immediately, so the level-up panel can appear at once unless the
			// process is blocked.
			this.CheckAutoUIProcess();
		}

		/// <summary>
		/// Adds each rare and expansion drop configured for the current level as a reward at that
		/// level, then runs UpdateGameCommand once after both lists.
		/// </summary>
		private void PrepareLevelRewardItems() {
			int level = this.UserModel.UserData.UserLevel;

			List<LevelRareDropItem> levelRareDropItemList = this.UserModel.GetLevelRareDropItemList(level);
			List<LevelExpansionDropItem> levelExpansionDropItemList = this.UserModel.GetLevelExpansionDropItemList(level);

			for (int index = 0; index < levelRareDropItemList.Count; ++index) {
				this.UserModel.AddUserRareItemReward(level, levelRareDropItemList[index].ItemId, levelRareDropItemList[index].ItemXp, levelRareDropItemList[index].ItemQuantity);
			}

			for (int index = 0; index < levelExpansionDropItemList.Count; ++index) {
				this.UserModel.AddUserExpansionItemReward(level, levelExpansionDropItemList[index].ItemId, levelExpansionDropItemList[index].ItemXp, levelExpansionDropItemList[index].ItemQuantity);
			}

			UpdateGameCommand.Execute(null);
		}

		/// <summary>
		/// PropertyChanged adapter that discards the event arguments and refreshes the bound level.
		/// </summary>
		private void UpdateUserLevel(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
			UpdateUserLevel();
		}

		private void UpdateUserLevel() {
			UserData userData = this.UserModel.UserData;
			this.UserLevel = userData.UserLevel;
		}

		/// <summary>
		/// PropertyChanged adapter that discards the event arguments and refreshes the bound XP.
		/// </summary>
		private void UpdateUserXp(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
			UpdateUserXp();
		}
	}
}
