/*
 * Drives a character placed by an ImoTrigger. Init loads the trigger, its optional finish spot and
 * the camera-focus flags. When the character appears during a map cutscene, Init marks the
 * cutscene started and may open its dialog. A weak subscription to IsMapCutsceneStarted hides the
 * character during any map cutscene whenever it is a quest requirement. A tap either opens the
 * trigger's dialog or updates the quest requirement, and CheckMapCutsceneFinished can end the
 * cutscene.
 */
using System;
using Cirrious.CrossCore.Core;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.ViewModels;

using LanteFen.Interactivity;
using LanteFen.Messages;
using LanteFen.Models.DB;
using LanteFen.Models;
using System.ComponentModel;
using System.Windows.Input;
using System.Linq;
using UnityEngine;

namespace LanteFen.ViewModels
{
	public class ImoCharacterViewModel : UserCharacterViewModel
	{
		private bool _isQuestImoRequirement;
		private bool _hiddenByMapCutscene;
		private InteractionRequest<string> _playCharacterAnimationRequest;

		public ImoCharacterViewModel ()
		{
		}

		#region Properties
		public ImoTrigger ImoTrigger { get; set; }

		public ImoSpot FinishImoSpot { get; set; }

		/// <summary>
		/// This setter and HiddenByMapCutscene skip equal values, so the repeated updates from the
		/// cutscene subscription raise no extra notifications.
		/// </summary>
		public bool IsQuestImoRequirement {
			get {
				return _isQuestImoRequirement;
			}
			set {
				if (_isQuestImoRequirement == value) {
					return;
				}
				_isQuestImoRequirement = value;
				RaisePropertyChanged (() => IsQuestImoRequirement);
			}
		}

		public bool HiddenByMapCutscene {
			get {
				return _hiddenByMapCutscene;
			}
			set {
				if (_hiddenByMapCutscene == value) {
					return;
				}
				_hiddenByMapCutscene = value;
				RaisePropertyChanged (() => HiddenByMapCutscene);
			}
		}

		public InteractionRequest<string> PlayCharacterAnimationRequest {
			get {
				return _playCharacterAnimationRequest ?? (_playCharacterAnimationRequest = new InteractionRequest<string> ());
			}
		}
		#endregion

		public override void Init (Parameters parameters)
		{
			base.Init (parameters);

			ImoTrigger = UserModel.GetImoTrigger (UserCharacter.ImoTriggerId);
			// Any positive AppearQuestId makes the character a quest requirement, which is what
			// lets map cutscenes hide it.
			IsQuestImoRequirement = ImoTrigger.AppearQuestId > 0;
			if (!string.IsNullOrEmpty (ImoTrigger.FinishImoSpotName)) {
				FinishImoSpot = UserModel.GetImoSpot (ImoTrigger.FinishImoSpotName);
			} else {
				FinishImoSpot = null;
			}

			// Only the exact values "once" and "continue" turn focusing on; any other value leaves
			// both flags false.
			FocusCamera = ImoTrigger.CameraFocusType.Equals ("once");
			ContinueFocusCamera = ImoTrigger.CameraFocusType.Equals ("continue");
			if (UserCharacter.DuringMapCutscene) {
				UpdateMapCutsceneStarted (true);

				// The cutscene dialog opens only when no UI panel is open and its dialog group has
				// at least one dialog, starting from DialogId 0. The quest is found through the
				// same dialog group id.
				if (!UserModel.UserData.IsUIPanelOpened) {
					var mapCutscene = UserModel.GetMapCutscene (ImoTrigger.AppearMapCutsceneName);
					var dialogs = UserModel.GetDialogByDialogGroupId (mapCutscene.DialogGroupId).ToList ();
					if (dialogs.Count > 0) {
						var quest = UserModel.GetQuestByDialogGroupId (mapCutscene.DialogGroupId);
						var parameters2 = new DialogPanelViewModel.Parameters () {
							QuestId = quest.QuestId,
							DialogGroupId = mapCutscene.DialogGroupId,
							DialogId = 0,
							AnimatePanel = true,
							UpdateUIProcess = true,
						};
						ShowViewModel<DialogPanelViewModel> (parameters2, true);
					}
				}
			}
			// Applied once for the current state, then kept current by the weak subscription,
			// which AddDisposable ties to this view model's lifetime.
			OnMapCutsceneStateChanged ();
			AddDisposable (UserModel.UserData.WeakSubscribe (() => UserModel.UserData.IsMapCutsceneStarted, OnMapCutsceneStateChanged));
		}

		protected override void Dispose (bool disposing)
		{
			if (disposing) {	
			}

			base.Dispose (disposing);
		}

		#region Override BaseViewModel methods
		protected override void DoCharacterClick ()
		{
			base.DoCharacterClick ();
			// A trigger with a dialog group opens the dialog unless a UI panel is already open.
			// Without one, the tap counts toward the quest requirement only when the character
			// stands inside a user tile group.
			if (ImoTrigger.DialogGroupId > 0) {
				if (UserModel.UserData.IsUIPanelOpened)
					return;
				var parameters = new DialogPanelViewModel.Parameters {
					ImoTriggerId = ImoTrigger.ImoTriggerId,
					DialogGroupId = ImoTrigger.DialogGroupId,
					AnimatePanel = true,
					UpdateUIProcess = true,
				};
				ShowViewModel<DialogPanelViewModel> (parameters, true);
			} else {
				var userTileGroup = UserModel.GetUserTileGroup (UserCharacter.PositionX, UserCharacter.PositionZ);
				if (userTileGroup != null) {
					UserModel.UpdateUserQuestImoRequirement (ImoTrigger.ImoTriggerId);
				}
			}
		}
		#endregion

		#region Check end cutscene commands
		private ICommand _checkMapCutsceneFinishedCommand;

		public ICommand CheckMapCutsceneFinishedCommand {
			get {
				return _checkMapCutsceneFinishedCommand ?? (_checkMapCutsceneFinishedCommand = new MvxCommand (CheckMapCutsceneFinished));
			}
		}

		private void CheckMapCutsceneFinished ()
		{
			// Only triggers flagged to end the map cutscene do so; they also stop continuous
			// camera focus first.
			if (ImoTrigger.FinishEndMapCutscene) {
				ContinueFocusCamera = false;
				UserModel.FinishMapCutscene (ImoTrigger.AppearMapCutsceneName);
			}
		}
		#endregion

		public void OnCharacterAnimation (CharacterAnimationMessage message)
		{
			RaiseRequest (PlayCharacterAnimationRequest, message.AnimationName);
		}

		void OnMapCutsceneStateChanged (object sender, PropertyChangedEventArgs e)
		{
			OnMapCutsceneStateChanged ();
		}

		/// <summary>
		/// Hidden only when a map cutscene is running and the character is a quest requirement;
		/// every other case shows it.
		/// </summary>
		private void OnMapCutsceneStateChanged ()
		{
			if (UserModel.UserData.IsMapCutsceneStarted && IsQuestImoRequirement) {
				HiddenByMapCutscene = true;
			} else {
				HiddenByMapCutscene = false;
			}
		}
	}
}
