using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using EvdaFen;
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
		/// The menu buttons follow the tutorial: storage after the guest house desire step, zoom
		/// and screenshot once it has ended.
		/// </summary>
		private void CheckShowMainMenuItem()
		{
			ShowStorageButton = UserModel.IsUserTutorialFinished(TutorialId.GuestHouseDesire) && ShowUserMainMenu;
			ShowZoomButton = UserModel.IsTutorialEnded() && ShowUserMainMenu;
			ShowScreenshotButton = ShowZoomButton;
			StartTutorialCompleted = UserModel.IsUserTutorialFinished(TutorialId.StartTutorial);
			UpdateOrderBoardStatus();
		}

		private void OnUserTutorialStateChanged(object sender, UserTutorialStateChangedEventArgs e)
		{
			CheckShowMainMenuItem();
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
