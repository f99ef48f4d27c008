using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Cirrious.MvvmCross.ViewModels;
using EvdaFen;
using EvdaFen.Quest;
using LanteFen.Interactivity;
using LanteFen.Messages;
using LanteFen.Models;
using LanteFen.Models.DB;
using UnityEngine;

namespace LanteFen.ViewModels
{
	public partial class UserMainMenuViewModel : BaseViewModel
	{
		#region Greeting and closing dialogs

		/// <summary>
		/// A greeting is offered until the player has read it on this device.
		/// </summary>
		private bool IsGreetingSlideReadCountdownSatisfied(int questId)
		{
			var quest = UserModel.TargetSelbeTiaQuestList.FirstOrDefault(q => q.QuestId == questId);
			return quest != null && !quest.HasRead;
		}

		/// <summary>
		/// The finished quest's closing dialog group, or its reward panel when it has none.
		/// </summary>
		private void ShowClosingDialog()
		{
			var quest = UserModel.GetQuest(_currentFinishedQuestId);
			if (quest.FinishDialogGroupId > 0)
			{
				ShowDialog(quest.QuestId, quest.FinishDialogGroupId);
			}
			else
			{
				ShowViewModel<QuestRewardPanelViewModel>(new QuestRewardPanelViewModel.Parameters { QuestId = quest.QuestId, UpdateUIProcess = true });
			}
		}

		/// <summary>
		/// The closing slides of the finished cross-promotion quest; the reward follows when the
		/// dialog finishes.
		/// </summary>
		private void ShowSelbeTiaQuestClosingDialog()
		{
			var p = new DialogPanelViewModel.Parameters();
			p.SelbeTiaQuestId = _currentFinishedInitialSelbeTiaQuestId;
			p.SelbeTiaDialogType = "closing";
			p.AnimatePanel = true;
			p.UpdateUIProcess = true;
			_currentFinishedInitialSelbeTiaQuestId = 0;

			ShowViewModel<DialogPanelViewModel>(p);
		}

		#endregion

		#region Main menu items

		private void OnUserMainMenuMessage(EnableDisableBuildPanelMessage message)
		{
			ShowBuildButton = message.EnableBuild;
		}

		/// <summary>
		/// The menu buttons follow the tutorial: build from the build house step on, storage after
		/// the guest house desire step, zoom and screenshot once it has ended.
		/// </summary>
		private void CheckShowMainMenuItem()
		{
			ShowBuildButton = UserModel.IsUserTutorialStarted(TutorialId.BuildHouse) || UserModel.IsUserTutorialFinished(TutorialId.BuildHouse);
			ShowStorageButton = UserModel.IsUserTutorialFinished(TutorialId.GuestHouseDesire) && ShowUserMainMenu;
			ShowZoomButton = UserModel.IsTutorialEnded() && ShowUserMainMenu;
			ShowScreenshotButton = ShowZoomButton;
			StartTutorialCompleted = UserModel.IsUserTutorialFinished(TutorialId.StartTutorial);
			UpdateOrderBoardStatus();
		}

		/// <summary>
		/// A started tutorial brings what it waits for: an arrival its boat, the event tutorial
		/// "FacilityEvent1", every other tutorial from the start tutorial on its first dialog
		/// ("StartTutorial1", "BuildHouse1"...) but removing the obstacle, which goes on from the
		/// start tutorial's last.
		/// </summary>
		private void OnUserTutorialStateChanged(object sender, UserTutorialStateChangedEventArgs e)
		{
			CheckShowMainMenuItem();
			if (e.State == "started")
			{
				if (e.TutorialId == TutorialId.StoryIntroYouArrival || e.TutorialId == TutorialId.GuestArrival || e.TutorialId == TutorialId.GuestArrival2)
				{
					UserModel.SpawnGuestProcess(e.TutorialId);
				}
				else if (e.TutorialId == TutorialId.StartEventTutorial)
				{
					Publish(new TutorialDialogMessage(this) { TutorialDialogName = "FacilityEvent1" });
				}
				else if (e.TutorialId >= TutorialId.StartTutorial && e.TutorialId != TutorialId.RemoveObstacle)
				{
					Publish(new TutorialDialogMessage(this) { TutorialDialogName = e.TutorialId + "1" });
				}
			}
		}

		/// <summary>
		/// Guests in the resort against the number it can hold, e.g. "12/20".
		/// </summary>
		private void UpdateResortCapacityText()
		{
			ResortCapacityText = string.Format("{0}/{1}", UserModel.GetTotalGuestCount(), UserModel.GetResortCapacity());
		}

		private void OnUserCharacterCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			UpdateResortCapacityText();
		}

		private void OnUserStructureBuilt(object sender, UserStructureBuiltEventArgs e)
		{
			UpdateResortCapacityText();
			UpdateNewStructureCount();
			UpdateOrderBoardStatus();
		}

		private void OnUserStructureUpgraded(object sender, UserStructureUpgradedEventArgs e)
		{
			UpdateResortCapacityText();
			UpdateOrderBoardStatus();
		}

		#endregion

		#region Effects

		private void EarnGem(int amount)
		{
			UserModel.EarnGem(amount, "MaxLevelBonus", string.Empty);
		}

		/// <summary>
		/// The coins, gems and XP of a rewarded quest fly from the quest button to their counters
		/// and are earned when they arrive. The income is recorded before each effect starts.
		/// </summary>
		private void RaiseQuestRewardEffects(int rewardXp, int rewardCoin, int rewardGem)
		{
			if (rewardXp > 0)
			{
				UserModel.UpdateUserIncomeRecord("xp", "quest_reward", rewardXp);
				this.RaiseRequest(DisplayQuestXpRequest, new CollectEffect<int> { Value = rewardXp, OnAfterEffect = EarnQuestXp });
			}
			if (rewardCoin > 0)
			{
				UserModel.UpdateUserIncomeRecord("coin", "quest_reward", rewardCoin);
				this.RaiseRequest(DisplayQuestCoinRequest, new CollectEffect<int> { Value = rewardCoin, OnAfterEffect = EarnQuestCoin });
			}
			if (rewardGem > 0)
			{
				UserModel.UpdateUserIncomeRecord("gem", "quest_reward", rewardGem);
				this.RaiseRequest(DisplayQuestGemRequest, new CollectEffect<int> { Value = rewardGem, OnAfterEffect = EarnQuestGem });
			}
		}

		private void EarnQuestXp(int amount)
		{
			UserModel.EarnXp(amount);
		}

		private void EarnQuestCoin(int amount)
		{
			UserModel.EarnCoin(amount, "QuestReward", string.Empty);
		}

		private void EarnQuestGem(int amount)
		{
			UserModel.EarnGem(amount, "QuestReward", string.Empty);
		}

		#endregion

		#region Quest commands

		public ICommand QuestCommand
		{
			get { return _questCommand ?? (_questCommand = new MvxCommand(DoQuest)); }
		}

		/// <summary>
		/// The quest, new-quest and progress buttons all open the quest list.
		/// </summary>
		public void DoQuest()
		{
			Publish(new CameraTapMessage(this));
			if (UserModel.UserData.IsUIPanelOpened)
			{
				return;
			}
			ShowViewModel<QuestPanelViewModel>(new QuestPanelViewModel.Parameters { AnimatePanel = true, UpdateUIProcess = true });
		}

		/// <summary>
		/// Run by the view a second after the reward panel of a story quest closes.
		/// </summary>
		public ICommand QuestRewardCommand
		{
			get { return _questRewardCommand ?? (_questRewardCommand = new MvxCommand<QuestRewardMessage>(DoQuestReward)); }
		}

		public void DoQuestReward(QuestRewardMessage message)
		{
			UserModel.RewardUserQuest(message.QuestId);
			RaiseQuestRewardEffects(message.RewardXp, message.RewardCoin, message.RewardGem);
		}

		/// <summary>
		/// Run by the view a second after the reward panel of a cross-promotion quest closes.
		/// </summary>
		public ICommand InitialSelbeTiaQuestRewardCommand
		{
			get { return _initialSelbeTiaQuestRewardCommand ?? (_initialSelbeTiaQuestRewardCommand = new MvxCommand<InitialSelbeTiaQuestRewardMessage>(DoInitialSelbeTiaQuestReward)); }
		}

		public void DoInitialSelbeTiaQuestReward(InitialSelbeTiaQuestRewardMessage message)
		{
			UserModel.RewardInitialSelbeTiaQuest(message.InitialSelbeTiaQuestId);
			RaiseQuestRewardEffects(message.RewardXp, message.RewardCoin, message.RewardGem);
		}

		public ICommand HideResortInfoButtonCommand
		{
			get { return _hideResortInfoButtonCommand ?? (_hideResortInfoButtonCommand = new MvxCommand(DoHideResortInfoButton)); }
		}

		public void DoHideResortInfoButton()
		{
			_resortInfoPanelCountDown = 0;
			ResortInfoPanelText = string.Empty;
		}

		#endregion

		#region Cheats

		public ICommand CheatQuestCommand
		{
			get { return _cheatQuestCommand ?? (_cheatQuestCommand = new MvxCommand(DoCheatQuest)); }
		}

		/// <summary>
		/// Finishes the quest the quest button shows, whatever its requirements.
		/// </summary>
		public void DoCheatQuest()
		{
			var userQuest = UserModel.VisibleUserQuestList.OrderBy(x => x.QuestId).FirstOrDefault(x => x.State == QuestState.started.ToString());
			if (userQuest != null)
			{
				UserModel.FinishUserQuest(userQuest.QuestId);
			}
		}

		public ICommand SkipAllQuestTutorialCommand
		{
			get { return _skipAllQuestTutorialCommand ?? (_skipAllQuestTutorialCommand = new MvxCommand(DoSkipAllQuestTutorial)); }
		}

		/// <summary>
		/// Skips the story intro and every tutorial, as the skip-tutorial button does for the
		/// tutorials after it.
		/// </summary>
		public void DoSkipAllQuestTutorial()
		{
			UserModel.SkipStoryIntro();
			DoSkipTutorial();
			CheckShowMainMenuItem();
		}

		public ICommand TestCrossPromoQuestCommand
		{
			get { return _testCrossPromoQuestCommand ?? (_testCrossPromoQuestCommand = new MvxCommand(DoTestCrossPromoQuest)); }
		}

		/// <summary>
		/// Plays the greeting of the first cross-promotion quest that has one, read or not.
		/// </summary>
		public void DoTestCrossPromoQuest()
		{
			var quest = UserModel.TargetSelbeTiaQuestList.FirstOrDefault(q => q.GreetingSlideList.Count > 0);
			if (quest == null)
			{
				return;
			}

			var p = new DialogPanelViewModel.Parameters();
			p.SelbeTiaQuestId = quest.QuestId;
			p.SelbeTiaDialogType = "greeting";
			p.AnimatePanel = true;
			p.UpdateUIProcess = true;

			ShowViewModel<DialogPanelViewModel>(p);
		}

		public ICommand ResetCrossPromoCommand
		{
			get { return _resetCrossPromoCommand ?? (_resetCrossPromoCommand = new MvxCommand(DoResetCrossPromo)); }
		}

		/// <summary>
		/// Drops this device's cross-promotion quest states and read marks.
		/// </summary>
		public void DoResetCrossPromo()
		{
			UserModel.CrossPromoService.ResetCrossPromoQuest(() =>
			{
				EvdaFenDebugTrace.TaggedTrace(GetType().Name, "Cross promotion quests reset");
			});
		}

		#endregion

		#region Tutorial

		/// <summary>
		/// Waits until a guest wants Ice and then runs the crafting tutorial step again.
		/// </summary>
		private IEnumerator WaitCharacterWithIce()
		{
			var iceItemId = UserModel.GetItem("Ice").ItemId;
			while (UserModel.GetUserCharacterByItemDesire(iceItemId) == null)
			{
				yield return new WaitForSeconds(1f);
			}

			OnTutorialDialogMessage(new TutorialDialogMessage(this) { TutorialDialogName = "BuildRecource3" });
		}

		#endregion

		#region AppsFlyer

		private void OnAppsFlyerOnNotificationOpen(AppsflyerOnNotificationOpenMessage message)
		{
			EvdaFenDebugTrace.TaggedTrace(GetType().Name, "AppsFlyer notification open: {0}", message.Attributes == null ? 0 : message.Attributes.Count);
		}

		private void OnAppsFlyerOnDeferredDeeplink(AppsflyerOnDeferredDeeplinkMessage message)
		{
			EvdaFenDebugTrace.TaggedTrace(GetType().Name, "AppsFlyer deferred deep link: {0}", message.Attributes == null ? 0 : message.Attributes.Count);
		}

		#endregion
	}
}
