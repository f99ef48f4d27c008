/*
 * Sets up the main-menu view model each time the main menu is entered, and handles what happens to
 * it while it is running. Init repairs and refreshes user data, subscribes to model property
 * changes, model events and messenger messages, and pushes the current values to the bound
 * properties once. It then decides whether to open a greeting dialog, the story intro or the
 * automatic UI process. A repeating timer drives periodic work and is stopped on pause, quit and
 * dispose. Handlers for announcements, polls, storage and rare items store pending data and set
 * countdown fields, which the timer-driven code reads.
 */
#define EVDAFEN_DEBUG_TRACE

using System;
using System.Threading;
using System.Collections.Generic;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.CrossCore.WeakSubscription;
using System.Windows.Input;
using System.Linq;
using System.ComponentModel;
using LanteFen.Messages;
using EvdaFen;
using EvdaFen.SelbeTia;
using EvdaFen.SelbeTia.Announcement;
using EvdaFen.Quest;
using LanteFen.Models;
using LanteFen.Models.DB;
using LanteFen.Services;
using UnityEngine;

namespace LanteFen.ViewModels
{
	public partial class UserMainMenuViewModel : BaseViewModel
	{
		#region Constructors and Inits

		public void Init()
		{
			// Pending popups and flags are cleared first, so that state left from an earlier visit
			// to the main menu cannot trigger them again.
			_announcementData = null;

			_levelUpFlag = false;
			_levelBundleFlag = false;
			dailyBonusFlag = UserModel.UpdateDailyBonus(DateTime.Now);

			_uiProcessCountDown = 0;
			_currentFinishedQuestId = 0;

            // process NotificationOpen/DeferredDeeplink event from AppsFlyer
            InvokeOnMainThread(() =>
            {
                //  we don't subscribe unless the game is running on the device -- to save testing time
                if (Application.isEditor == false)
                {
                    // only subscribe in MainMenuController

                    this.Subscribe<AppsflyerOnNotificationOpenMessage>(OnAppsFlyerOnNotificationOpen);
                    // These subscriptions are made only on a device, never in the Unity editor.
                    // They are registered before RegisterForAppsFlyerMessages so that events
                    // raised by that call have a listener.
                    this.Subscribe<AppsflyerOnDeferredDeeplinkMessage>(OnAppsFlyerOnDeferredDeeplink);

                    // trigger a NotificationOpen/DeferredDeeplink event from AppsFlyer
                    EvdaFen.EvdaFenDebugTrace.TaggedTrace(typeof(AppsflyerOnNotificationOpenMessage).Name, "try to register for AppsFlyer messages" );
                    AppsFlyer.RegisterForAppsFlyerMessages();
                }
            });

            var userData = UserModel.UserData;

			UpdateUIPanelOpened(false);
			UpdateEditMode(false);

			// The boat vehicle is looked up by the current pier rating, and guest spawning is
			// started at the current game time. The CheckIncorrect* calls after it repair saved
			// data before any of it is bound to the UI.
			var boat = UserModel.GetVehicle("Boat", UserModel.GetPierRating());

			UserModel.InitSpawnGuestProcess(boat, GameTime.CurrentGameTime);
			UserModel.CheckIncorrectOrderBoat();
			UserModel.CheckIncorrectUserXp();
			UserModel.CheckIncorrectCurrency();
			UserModel.CheckIncorrectUserItemOrder();
			UserModel.CheckIncorrectUserCharacterAction();
			UserModel.CheckIncorrectUserQuests();
			UserModel.CheckRemoveUserDynamicQuest();
			UserModel.CheckGenerateUserBoardOrders();

			// 準備向 NPC 打招呼

			if (UserModel.TargetSelbeTiaQuestList.Count(q => q.GreetingSlideList.Count > 0 && IsGreetingSlideReadCountdownSatisfied(q.QuestId)) > 0)
			{
				// This is the first target quest that has greeting slides and whose greeting
				// countdown is satisfied. It uses the same test as the Count above, so it is not
				// null here. When no quest passes, GreetingTargetSelbeTiaQuest is left unset and
				// the finished-quest scan runs instead.
				GreetingTargetSelbeTiaQuest = UserModel.TargetSelbeTiaQuestList.FirstOrDefault(q => q.GreetingSlideList.Count > 0 && IsGreetingSlideReadCountdownSatisfied(q.QuestId));
			}
			else
			{
				// 都和 NPC 打完招呼了, 掃一次 InitialSelbeTiaQuest
				UserModel.CheckAllTargetSelbeTiaQuestFinished();
			}
      
			// note: 打招呼要等 UIStateProcess
			_isDuringAutoUIProcess = false;

			// UIPanelSearchHints

			SearchHintState = string.Empty; // when we return to main menu, this should be reset

			UpdateNewStructureCount();
			DoCloseSearchHintPanel();

			_resortInfoPanelCountDown = 0;
			ResortInfoPanelText = string.Empty;
			_storageFullHintCountDown = 0;
			_storageCountHintCountDown = 0;
			_rareItemHintCountDown = 0;

			// Listening to UserModel

			AddDisposable(userData.WeakSubscribe(()=> userData.UserLevel, UpdateUserLevel));
			// Each subscription only fires when its property changes, so the explicit Update calls
			// below are needed to show the values that already exist. UserLevel is subscribed
			// twice, so a level change refreshes both the level and the next-level XP.
			AddDisposable(userData.WeakSubscribe(()=> userData.UserXp, UpdateUserXp));
			AddDisposable(userData.WeakSubscribe(()=> userData.UserLevel, UpdateNextLevelXp));
			AddDisposable(userData.WeakSubscribe(()=> userData.UserCoin, UpdateUserCoin));
			AddDisposable(userData.WeakSubscribe(()=> userData.UserGem, UpdateUserGem));
			AddDisposable(userData.WeakSubscribe(()=> userData.IsMapCutsceneStarted, OnMapCutsceneStateChanged));
			AddDisposable(userData.WeakSubscribe(()=> userData.IsPanelHideMainMenu, OnPanelHideMainMenu));
			AddDisposable(userData.WeakSubscribe(()=> userData.IsUIPanelOpened, UpdateShowBonusGem));
			// The weak subscriptions are kept in the disposables list so that they end when this
			// view model is disposed.
			AddDisposable(UserModel.UserData.WeakSubscribe(()=> UserModel.UserData.StorageCount, UpdateStorageCount));

			AddDisposable(LanteFen.Models.EventObjectExtensionMethods.WeakSubscribe<UserItemQuantityChangedEventArgs>(UserModel.UserItemQuantityChanged, OnUserItemQuantityChanged));
			AddDisposable(LanteFen.Models.EventObjectExtensionMethods.WeakSubscribe<UserItemStorageHintEventArgs>(UserModel.UserItemStorageHint, OnUserItemStorageHint));

			// Remember to Reflesh UserData
			UpdateStorageCount(null, null);
			// Pushes the current user values into the bound properties once. The handlers that
			// take an event signature are called with null sender and args.
			UpdateUserLevel();
			UpdateUserXp();
			UpdateNextLevelXp();
			UpdateUserCoin();
			UpdateUserGem();
			OnMapCutsceneStateChanged();
			OnPanelHideMainMenu();
			UpdateShowBonusGem(null, null);
			UpdateGuestInteractionHack();

			// initialize UserFactoryData if no matching UserStructure

			UserModel.CheckIncorrectUserFactoryData(GameTime.CurrentGameTime);

			// Timer

			SendOrderBoat = false;

			// The order boat button hint is shown only when the user level equals the first unlock
			// level exactly. For example, with an unlock level of 5 it shows at level 5 but not at
			// level 6.
			RegisterUserOrderBoat();

			if (UserLevel == UserModel.GetOrderBoatFirstUnlockedLevel())
			{
				ShowOrderBoatButtonHint = true;
			}

			// Starts the tick timer, or leaves it running if it already exists. It is started
			// before the application messages are subscribed, so a later pause or resume message
			// finds it in a known state.
			ResumeTimer();

			// we changed the shared view model to the BaseConfirmationView (windows need the back button functionality)
			//  we need to listen to messages from BaseConfirmationController

			this.Subscribe<ApplicationQuitMessage>(OnApplicationQuit);
			this.Subscribe<ApplicationPauseMessage>(OnApplicationPause);
			this.Subscribe<ApplicationResumeMessage>(OnApplicationResume);
			this.Subscribe<SearchHintMessage>(OnSearchHint);
			this.Subscribe<StorageFullMessage>(OnStorageFull);
			this.Subscribe<CameraTapMessage>(OnCameraTapMessage);
			this.Subscribe<PayForStorageMessage>(OnPayForStorageMessage);
			this.Subscribe<FinishDialogGroupMessage>(OnFinishDialogGroupMessage);
			this.Subscribe<FinishSelbeTiaDialogMessage>(OnFinishSelbeTiaDialogMessage);
			this.Subscribe<TutorialDialogMessage>(OnTutorialDialogMessage);
			this.Subscribe<EnableDisableBuildPanelMessage>(OnUserMainMenuMessage);

			AddDisposable(LanteFen.Models.EventObjectExtensionMethods.WeakSubscribe<UserLevelUpEventArgs>(UserModel.UserLevelUp, OnUserLevelUp));

			AddDisposable(LanteFen.Models.EventObjectExtensionMethods.WeakSubscribe<NewQuestReadEventArgs>(UserModel.NewQuestRead, OnNewQuestRead));
			AddDisposable(LanteFen.Models.EventObjectExtensionMethods.WeakSubscribe<UserQuestAddedEventArgs>(UserModel.UserQuestAdded, OnUserQuestAdded));
			AddDisposable(LanteFen.Models.EventObjectExtensionMethods.WeakSubscribe<UserQuestProgressedEventArgs>(UserModel.UserQuestProgressed, OnUserQuestProgressed));
			AddDisposable(LanteFen.Models.EventObjectExtensionMethods.WeakSubscribe<UserQuestFinishedEventArgs>(UserModel.UserQuestFinished, OnUserQuestFinished));
			AddDisposable(LanteFen.Models.EventObjectExtensionMethods.WeakSubscribe<UserQuestRewardedEventArgs>(UserModel.UserQuestRewarded, OnUserQuestRewarded));
			AddDisposable(LanteFen.Models.EventObjectExtensionMethods.WeakSubscribe<InitialSelbeTiaQuestFinishedEventArgs>(UserModel.InitialSelbeTiaQuestFinished, OnInitialSelbeTiaQuestFinished));
			AddDisposable(LanteFen.Models.EventObjectExtensionMethods.WeakSubscribe<InitialSelbeTiaQuestRewardedEventArgs>(UserModel.InitialSelbeTiaQuestRewarded, OnInitialSelbeTiaQuestRewarded));
			AddDisposable(LanteFen.Models.EventObjectExtensionMethods.WeakSubscribe<UserNewStructureRecordRemovedEventArgs>(UserModel.UserNewStructureRecordRemoved, OnUserNewStructureRecordRemoved));
			AddDisposable(UserModel.UserCharacterList.WeakSubscribe(OnUserCharacterCollectionChanged));
			AddDisposable(LanteFen.Models.EventObjectExtensionMethods.WeakSubscribe<UserStructureBuiltEventArgs>(UserModel.UserStructureBuilt, OnUserStructureBuilt));
			AddDisposable(LanteFen.Models.EventObjectExtensionMethods.WeakSubscribe<UserStructureUpgradedEventArgs>(UserModel.UserStructureUpgraded, OnUserStructureUpgraded));
			AddDisposable(LanteFen.Models.EventObjectExtensionMethods.WeakSubscribe<UserTutorialStateChangedEventArgs>(UserModel.UserTutorialStateChanged, OnUserTutorialStateChanged));
			AddDisposable(LanteFen.Models.EventObjectExtensionMethods.WeakSubscribe<NewQuestImoTriggeredEventArgs>(UserModel.NewQuestImoTriggered, OnNewQuestImoTriggered));
			AddDisposable(LanteFen.Models.EventObjectExtensionMethods.WeakSubscribe<MapCutsceneGroupFinishedEventArgs>(UserModel.MapCutsceneGroupFinished, OnMapCutsceneGroupFinished));
			AddDisposable(LanteFen.Models.EventObjectExtensionMethods.WeakSubscribe<NewUserItemAddedEventArgs>(UserModel.NewUserItemAdded, OnNewUserItemAdded));
			var announcementService = Mvx.Resolve<AnnouncementService>();
			// The subscription handles changes that arrive after this point. The direct call below
			// handles announcement data the service already holds.
			AddDisposable(announcementService.WeakSubscribe(()=> announcementService.AnnouncementData, OnAnnouncementDataChanged));
			// The start asks for the announcement before the main menu exists, so one already held
			// is read once here as well.
			OnAnnouncementDataChanged();

			UpdateResortCapacityText();

			// reset or skip craft tutorial
			if (!UserModel.IsUserTutorialFinished(TutorialId.FactoryCrafting))
			{
				// If either craft tutorial step has been started but FactoryCrafting is not
				// finished, the craft tutorial is reset so that it starts over on the next visit.
				if (UserModel.IsUserTutorialStarted(TutorialId.StartCraftTutorial) || UserModel.IsUserTutorialStarted(TutorialId.FactoryCrafting))
				{
					// reset the craft tutorial next time if come across a stage where craft tutorial has been used
					UserModel.ResetCraftTutorial();
				}
				else if (UserModel.IsUserTutorialStarted(TutorialId.FactoryCrafting))
				{
					UserModel.SkipCraftTutorial();
				}
			}

			// reset event tutorial next time if come across a stage where event tutorial has been used
			if (UserModel.IsUserTutorialStarted(TutorialId.StartEventTutorial))
			{
				UserModel.ResetEventTutorial();
			}

			CheckShowMainMenuItem();

			// to prevent unpaused game while the achievement popup is just shown
			UpdateQuestVariables(true);

			// Greeting And Main Menu UIState

			if (!UserModel.IsTutorialEnded())
			{
				// While the tutorial has not ended, the screen opens with the greeting if there is
				// one. Otherwise it skips the story intro when the feature switch allows it, or
				// shows the intro.
				IStatisticsService.LogTutorialComplete(-2, "MainMenuIntialized");

				if (GreetingTargetSelbeTiaQuest != null && GreetingTargetSelbeTiaQuest.GreetingSlideList.Count > 0)
				{
					var p = new DialogPanelViewModel.Parameters();
					p.SelbeTiaQuestId = GreetingTargetSelbeTiaQuest.QuestId;
					p.SelbeTiaDialogType = "greeting";
					p.AnimatePanel = true;
					p.UpdateUIProcess = true;

					ShowViewModel<DialogPanelViewModel>(p);

					// The quest is marked as read as soon as the dialog is requested, not when the
					// dialog closes.
					GreetingTargetSelbeTiaQuest.HasRead = true;
				}
				else if (FeatureSwitch.CurrentSettings.CanSkipStoryIntro == true)
				{
					UserModel.SkipStoryIntro();
					UserModel.CheckUserTutorialUnlocked(TutorialId.StartTutorial);
				}
				else
				{
					ShowStoryIntro = true;
				}

			}
			else
			{
				// After the tutorial, the greeting is shown only while the target client quest has
				// no user quest yet, or its state string equals "started". In every other case the
				// level and finish checks run, the return voice-over plays, and the automatic UI
				// process is checked.
				UserQuest initialSelbeTiaUserQuest = (GreetingTargetSelbeTiaQuest == null ? null : UserModel.GetUserQuest(GreetingTargetSelbeTiaQuest.TargetClientQuestId));

				if (GreetingTargetSelbeTiaQuest != null && GreetingTargetSelbeTiaQuest.GreetingSlideList.Count > 0
						&& (initialSelbeTiaUserQuest == null || initialSelbeTiaUserQuest.State == QuestState.started.ToString()))
				{
					var p = new DialogPanelViewModel.Parameters();
					p.SelbeTiaQuestId = GreetingTargetSelbeTiaQuest.QuestId;
					p.SelbeTiaDialogType = "greeting";
					p.AnimatePanel = true;
					p.UpdateUIProcess = true;

					ShowViewModel<DialogPanelViewModel>(p);
					GreetingTargetSelbeTiaQuest.HasRead = true;
				}
				else
				{
					// 開始檢查 not started 的 selbetia quest 的 achieved condition
					UserModel.CheckAndStartUserQuestsByLevel();
					// 檢查 unfinished 的 selbetia quest 的 finish condition
					UserModel.CheckCanFinishVisibleQuests();
					
					IVoiceOverService.Play("returngame");
					
					CheckAutoUIProcess();
				}
			}

			PrepareForIap();

			// IAP preparation and SDK setup come after the screen decision, so they do not delay
			// the greeting or intro request.
			InitSDK();
			
			// zoom out more if it's ipad
			if (((float)Screen.height / Screen.width) > 0.7f)
			{
				// ipad
				GameObject.FindGameObjectWithTag("CameraPivot").GetComponent<CameraController>().minZoomAmount = -12f;
			}

			// The camera zooms out further on tall screens. For example, 768/1024 = 0.75 is above
			// 0.7 and sets minZoomAmount to -12, while 1080/1920 = 0.5625 leaves it unchanged.
			if (UserModel.HasUserStructure(52))
			{
				// The order board button is visible only while the user owns structure 52. It is
				// recomputed on each Init.
				ShowOrderBoardButton = true;
			}
			else
			{
				ShowOrderBoardButton = false;
			}
			
			this.Subscribe<SpawnObstaclesMessage>(OnSpawnObstaclesMessage);

		}

		#endregion

		#region Handlers

		private void OnSpawnObstaclesMessage(SpawnObstaclesMessage message)
		{
		}

		private void OnApplicationResume(ApplicationResumeMessage message)
		{
			// Resuming restarts the timer only if it was killed, so repeated resume messages never
			// create a second timer.
			ResumeTimer();
		}

		private void OnApplicationQuit(ApplicationQuitMessage message)
		{
			// Game state is updated through UpdateGameCommand before the timer is stopped, so no
			// tick runs after the final update has started.
			UpdateGameCommand.Execute(null);
			KillTimer();
		}

		private void OnApplicationPause(ApplicationPauseMessage message)
		{
			// Ends the statistics session. The next resume calls InitSessionStart again.
			IStatisticsService.SessionPause();			

			KillTimer();
		}

		#endregion


		#region Private Methods

		private void ResumeTimer()
		{
			// The statistics session start is logged on every call, even when the timer already
			// exists.
			IStatisticsService.InitSessionStart();
			
			if (_tickTimer == null)
			{
				// A System.Threading.Timer calls TickCallback on a thread-pool thread, first after
				// 0.05 s and then every 0.05 s, which is about 20 callbacks per second.
				_tickTimer = new Timer(TickCallback, null, TimeSpan.FromSeconds(0.05f), TimeSpan.FromSeconds(0.05f));
				AddDisposable(_tickTimer);
			}
		}

		private void KillTimer()
		{
			if (_tickTimer != null)
			{
				// The timer is removed from the disposables list before it is disposed. This way
				// the list no longer holds it once it is set to null, and ResumeTimer can create a
				// fresh one.
				RemoveDisposable(_tickTimer);
				_tickTimer.Dispose();
				_tickTimer = null;
			}
		}

		protected override void Dispose (bool disposing)
		{
			if (disposing)
			{
				// Timers are released only when disposing from managed code. The base class then
				// disposes the subscriptions collected through AddDisposable.
				DisposeAllTimer();
			}

			base.Dispose (disposing);
		}

		private void OnAnnouncementDataChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
            Cirrious.CrossCore.Mvx.TaggedTrace(typeof(AnnouncementService).Name, "OnAnnouncementDataChanged");
			OnAnnouncementDataChanged();
		}
        
		private void OnAnnouncementDataChanged()
		{
			// Reads the service's current value, not the event args, so both callers share one
			// path.
			AnnouncementData newAnnouncementData = Cirrious.CrossCore.Mvx.Resolve<AnnouncementService>().AnnouncementData;
			
			if (newAnnouncementData == null)
			{
				// A null value returns early and keeps any announcement that is already pending.
				return;
			}
		
            Cirrious.CrossCore.Mvx.TaggedTrace(typeof(AnnouncementService).Name, "Pending for announcement");

			_announcementData = newAnnouncementData;
			// Marks an announcement as pending and sets the UI process countdown to 10.
			// OnPollIsReady uses the same countdown.
			_uiProcessCountDown = 10;
		}

		// Poll Joy Msg
		private void OnPollNotAvailable (PJResponseStatus status)
		{
		}

		private void OnPollIsReady(List<PJPoll> polls)
		{
			// Only the first poll is kept, and the list must hold at least one element. A new
			// ready callback replaces any poll that is still pending.
			_polljoyQuestionData = polls[0];
			_uiProcessCountDown = 10;
		}

		// Poll Msg
		private void OnPollResponded(PJPoll poll)
		{
			// string.Equals is ordinal and case-sensitive. For example, ("gem", 5) records income
			// and earns 5 gems, while "Coin", or "coin" with an amount of 0, falls through to the
			// warning.
			if (poll.VirtualCurrency.Equals("coin") && poll.VirtualAmount > 0)
			{
				UserModel.UpdateUserIncomeRecord("coin", "poll_reward", poll.VirtualAmount);
				UserModel.EarnCoin(poll.VirtualAmount, "Poll");
			}
			else if (poll.VirtualCurrency.Equals("gem") && poll.VirtualAmount > 0)
			{
				UserModel.UpdateUserIncomeRecord("gem", "poll_reward",  poll.VirtualAmount);
				UserModel.EarnGem(poll.VirtualAmount, "Poll");
			}
			else
			{
				EvdaFenDebugTrace.TaggedWarning(this.GetType().Name, "wrong virtual currency name - {0}, please use coin or gem instead", poll.VirtualCurrency);
			}
		}

		private void OnPollDismiss(PJPoll poll)
		{
			// Dismissing a poll only publishes ClosePollMessage. No reward is given.
			Publish(new ClosePollMessage(this));
		}

		private void OnPollShowCustomBackground()
		{
		}

		private void OnSearchHint(SearchHintMessage message)
		{
			if (message.OpenPanel)
			{
				if (IsCheatEnabled == true)
				{
					// With cheats enabled, a search hint grants 5 of the item directly and does
					// not open the hint panel.
					UserModel.EarnItem(message.ItemId, 5, false);
				}
				else
				{
					AssignSearchHintItem(message.Position, message.ItemId, message.BubbleLeft);
				}
			}
			else
			{
				DoCloseSearchHintPanel();
			}
		}

		private void OnStorageFull(StorageFullMessage message)
		{
			// The guard means repeated storage-full messages while the hint is visible do not
			// restart its 60 countdown.
			if (StorageFullHint == false)
			{
				StorageFullHint = true;
				_storageFullHintCountDown = 60;
			}
		}

		protected void OnNewUserItemAdded(object sender, NewUserItemAddedEventArgs e)
		{
			var rareItemUpgradeMessage = UserModel.GetRareItemUpgradeMessage(e.ItemId);

			if (!string.IsNullOrEmpty(rareItemUpgradeMessage))
			{
				// The rare-item hint appears only for items that have a non-empty upgrade message.
				// It stays for a countdown of 120, twice the storage-full hint.
				RareItem = UserModel.GetItem(e.ItemId);
				RareItemNoticeText = rareItemUpgradeMessage;

				RareItemHint = true;
				_rareItemHintCountDown = 120;
			}
		}

		#endregion


		#region Commands

		public ICommand UninstallCommand
		{
			get
			{
				// Each command is created lazily on first access and then reused.
				return _uninstallCommand ?? (_uninstallCommand = new MvxCommand(DoUninstallGame));
			}
		}

		private void DoUninstallGame()
		{
			// The uninstall, reset and exit dialogs share _onButtonClickedToken. Each confirm
			// handler unsubscribes it on the first button press, so it handles only one click.
			_onButtonClickedToken = this.Subscribe<ButtonClickMessage>(ConfirmUninstall);
			this.ShowViewModel<AlertViewModel>(new AlertViewModel.Parameters { Message = "Confirm uninstall game?", ButtonTexts = "Cancel,OK", UpdateUIProcess = true }, true);
		}

		private void ConfirmUninstall(ButtonClickMessage message)
		{
			Unsubscribe(_onButtonClickedToken);
			string buttonAction = message.ButtonAction;
			
			// Only the exact text "OK" acts. Any other button, such as "Cancel", just closes the
			// subscription.
			if (buttonAction  == "OK")
			{
				Publish(new UninstallMessage(this));
			}
		}

		public ICommand ResetGameCommand
		{
			get
			{
				return _resetGameCommand ?? (_resetGameCommand = new MvxCommand(DoResetGame));
			}
		}

		private void DoResetGame()
		{
			// Subscribes before showing the alert, so the button message cannot arrive before
			// there is a listener.
			_onButtonClickedToken = this.Subscribe<ButtonClickMessage>(ConfirmResetGame);
			this.ShowViewModel<AlertViewModel>(new AlertViewModel.Parameters { Message = "Reset game? All progress will be lost", ButtonTexts = "Cancel,OK", UpdateUIProcess = true }, true);
		}

		private void ConfirmResetGame(ButtonClickMessage message)
		{
			Unsubscribe(_onButtonClickedToken);
			string buttonAction = message.ButtonAction;
			
			if (buttonAction  == "OK")
			{
				// The reset itself is left to whoever receives ResetGameMessage. This view model
				// only publishes it.
				Publish(new ResetGameMessage(this));
			}
		}

		public ICommand ExitGameCommand
		{
			get
			{
				return _exitGameCommand ?? (_exitGameCommand = new MvxCommand(DoExitGame));
			}
		}

		private void DoExitGame()
		{
			_onButtonClickedToken = this.Subscribe<ButtonClickMessage>(ConfirmExitGame);
			this.ShowViewModel<AlertViewModel>(new AlertViewModel.Parameters { Message = "Confirm exit game?", ButtonTexts = "Cancel,OK", UpdateUIProcess = true }, true);
		}

		private void ConfirmExitGame(ButtonClickMessage message)
		{
			Unsubscribe(_onButtonClickedToken);
			string buttonAction = message.ButtonAction;
			
			if (buttonAction  == "OK")
			{
				// The database is committed before Application.Quit, so that current progress is
				// written before the player exits.
				UserModel.CommitDatabase();
				Application.Quit();
			}
		}
		#endregion
	}
}
