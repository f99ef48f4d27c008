/*
 * Keeps a bindable list of character view models in step with UserModel.UserCharacterList and
 * passes shared events on to each entry. Init builds one entry per user character through
 * CreateViewModel. It then weakly subscribes to collection changes, to the map cutscene and panel
 * flags on UserData, and to focus, camera tap and animation messages. When a user character is
 * added, a new entry is created; when one is removed, its entry is disposed and dropped, and both
 * kinds of list edit run on the main thread. Each entry loads its own records by id in Init,
 * watches its user character for hidden-by-imo and interaction changes, and recomputes
 * ShowUIOverlay from tutorial, cutscene and hidden state.
 */
using LanteFen.Interactivity;
using LanteFen.Messages;
using LanteFen.Models.DB;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Cirrious.CrossCore;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.ViewModels;
using UnityEngine;

namespace LanteFen.ViewModels
{
	public class UserCharacterListViewModel : BaseViewModel
	{
		/// <summary>
		/// The guest picked through UpdateCurrentGuestCommand; it becomes null when the matched
		/// entry is not a GuestViewModel.
		/// </summary>
		private GuestViewModel _current;
		private ObservableCollection<UserCharacterViewModel> _list;
		private ICommand _selectionChangedCommand;
		private ICommand _updateCurrentGuestCommand;

		public UserCharacterListViewModel()
		{
		}

		public GuestViewModel Current
		{
			get { return _current; }
			set
			{
				_current = value;
				RaisePropertyChanged(() => Current);
			}
		}

		public ObservableCollection<UserCharacterViewModel> List
		{
			get { return _list; }
			set
			{
				_list = value;
				RaisePropertyChanged(() => List);
			}
		}

		/// <summary>
		/// Clears the cutscene characters, then builds List before any subscription is made, so
		/// collection-change handlers always find an existing list to add to or remove from.
		/// </summary>
		public void Init()
		{
			// Clear Cutscene Characters List
			UserModel.ClearMapCutsceneCharacters();

			// Initialize
			List = new ObservableCollection<UserCharacterViewModel>(
				UserModel.UserCharacterList.Select(x =>
				{
					return CreateViewModel(x);
				})
			);

			// Subscribe Events
			AddDisposable(UserModel.UserCharacterList.WeakSubscribe(OnUserCharacterCollectionChanged));

			// Event - Map Cutscene
			AddDisposable(UserModel.UserData.WeakSubscribe(() => UserModel.UserData.IsMapCutsceneStarted, OnMapCutsceneStateChanged));

			// Event - Panel
			AddDisposable(UserModel.UserData.WeakSubscribe(() => UserModel.UserData.IsPanelHideMainMenu, OnPanelHideMainMenu));

			// Event - Game Events
			Subscribe<FocusUserCharacterMessage>(OnFocusUserCharacter);
			Subscribe<CameraTapMessage>(OnCameraTap);
			Subscribe<CharacterAnimationMessage>(OnCharacterAnimation);
		}

		/// <summary>
		/// A unique guest trigger always yields a GuestViewModel whatever the character type.
		/// Otherwise CharacterType "guest", "staff" or "imo_character" picks the class, and any
		/// other value throws NotImplementedException. The entry reloads its data from the id in
		/// Init, and FocusCamera is left false.
		/// </summary>
		private UserCharacterViewModel CreateViewModel(UserCharacter userCharacter)
		{
			// Create
			var character = UserModel.GetCharacter(userCharacter.CharacterId);
			UserCharacterViewModel viewModel;
			if (userCharacter.IsUniqueGuestTrigger == true) viewModel = new GuestViewModel();
			else
			{
				switch (character.CharacterType)
				{
					case "guest":
						viewModel = new GuestViewModel();
						break;

					case "staff":
						viewModel = new StaffViewModel();
						break;

					case "imo_character":
						viewModel = new ImoCharacterViewModel();
						break;

					default:
						throw new NotImplementedException(character.CharacterType + " not implemented");
				}
			}

			// Init
			viewModel.Init(new UserCharacterViewModel.Parameters
			{
				UserCharacterId = userCharacter.UserCharacterId
			});

			// Done
			return viewModel;
		}

		public ICommand SelectionChangedCommand
		{
			get
			{
				return _selectionChangedCommand
					?? (_selectionChangedCommand = new MvxCommand<UserCharacterViewModel>(item =>
					{
						// Only logs the selected item; selection does not change Current.
						Debug.Log(item);
					}));
			}
		}

		private void OnUserCharacterCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// List edits are pushed to the main thread, where bound views read the collection.
			InvokeOnMainThread(() =>
			{
				// Only Add and Remove are handled; Replace, Move and Reset leave List unchanged.
				switch (e.Action)
				{
					case NotifyCollectionChangedAction.Add:
						var newItems = e.NewItems.Cast<UserCharacter>();
						foreach (var userCharacter in newItems)
						{
							List.Add(CreateViewModel(userCharacter));
						}
						break;

					case NotifyCollectionChangedAction.Remove:
						var oldItems = e.OldItems.Cast<UserCharacter>();
						foreach (var userCharacter in oldItems)
						{
							// Matches the removed record by reference; a record with no entry is
							// skipped, and a found entry is disposed before it leaves the list.
							var viewModel = List.FirstOrDefault(x => x.UserCharacter == userCharacter);
							if (viewModel == null) continue;
							viewModel.Dispose();
							List.Remove(viewModel);
						}
						break;
				}
			});
		}

		/// <summary>
		/// A cutscene starting or ending can change ShowUIOverlay for every entry, so all entries
		/// recompute.
		/// </summary>
		private void OnMapCutsceneStateChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			foreach (var item in List)
			{
				item.UpdateShowCharacter();
			}
		}

		/// <summary>
		/// UpdateShowCharacter does not read IsPanelHideMainMenu; this change only triggers a
		/// recompute from the current tutorial, hidden and cutscene state.
		/// </summary>
		private void OnPanelHideMainMenu(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			foreach (var item in List)
			{
				item.UpdateShowCharacter();
			}
		}

		/// <summary>
		/// Every entry gets the message, and each one ignores it unless the id is its own.
		/// </summary>
		private void OnFocusUserCharacter(FocusUserCharacterMessage message)
		{
			foreach (var item in List)
			{
				item.OnFocusUserCharacter(message);
			}
		}

		private void OnCameraTap(CameraTapMessage message)
		{
			foreach (var item in List)
			{
				item.OnCameraTap(message);
			}
		}

		private void OnCharacterAnimation(CharacterAnimationMessage message)
		{
			foreach (var item in List)
			{
				// Only imo character entries react to animation messages.
				if (item is ImoCharacterViewModel) (item as ImoCharacterViewModel).OnCharacterAnimation(message);
			}
		}

		#region Commands

		public ICommand UpdateCurrentGuestCommand
		{
			get
			{
				return _updateCurrentGuestCommand
					?? (_updateCurrentGuestCommand = new MvxCommand<int>(DoUpdateCurrentGuest));
			}
		}

		/// <summary>
		/// With no matching id, Current keeps its old value; a match that is not a guest sets
		/// Current to null through the as-cast.
		/// </summary>
		private void DoUpdateCurrentGuest(int userCharacterId)
		{
			var viewModel = List.FirstOrDefault(x => x.UserCharacter.UserCharacterId == userCharacterId);
			if (viewModel != null) this.Current = viewModel as GuestViewModel;
		}

		#endregion
	}

	/// <summary>
	/// Base of the guest, staff and imo character entries; UserCharacter and Character are null
	/// until Init runs, and most members dereference them.
	/// </summary>
	public abstract class UserCharacterViewModel : BaseViewModel
	{
		private UserCharacter _userCharacter;
		private GuestInteraction _guestInteraction;
		private bool _focusCamera;
		private bool _continueFocusCamera;
		private float _offsetY;
		private bool _showUIOverlay;

		// Guest Hint
		private bool _showHintButton;

		// Character Hit Flash Effect
		private InteractionRequest _playCharacterFlashEffectRequest;

		// Init
		public class Parameters
		{
			public int UserCharacterId { get; set; }

			public bool FocusCamera { get; set; }
		}

		// Commands
		public class CharacterParameters
		{
			public int ActionUserStructureId { get; set; }

			public int Spot { get; set; }

			public float PositionX { get; set; }

			public float PositionZ { get; set; }

			public float Rotation { get; set; }

			public int GuestId { get; set; }
		}

		protected UserCharacterViewModel()
		{
		}

		public Character Character { get; set; }

		public UserCharacter UserCharacter
		{
			get { return _userCharacter; }
			set
			{
				_userCharacter = value;
				RaisePropertyChanged(() => UserCharacter);
			}
		}

		public GuestInteraction GuestInteraction
		{
			get { return _guestInteraction; }
			set
			{
				_guestInteraction = value;
				RaisePropertyChanged(() => GuestInteraction);
			}
		}

		public bool FocusCamera
		{
			get { return _focusCamera; }
			set
			{
				_focusCamera = value;
				RaisePropertyChanged(() => FocusCamera);
			}
		}

		public bool ContinueFocusCamera
		{
			get { return _continueFocusCamera; }
			set
			{
				_continueFocusCamera = value;
				RaisePropertyChanged(() => ContinueFocusCamera);
			}
		}

		public float OffsetY
		{
			get { return _offsetY; }
			set
			{
				_offsetY = value;
				RaisePropertyChanged(() => OffsetY);
			}
		}

		public bool ShowUIOverlay
		{
			get { return _showUIOverlay; }
			set
			{
				// Returns early on an unchanged value because UpdateShowCharacter assigns this on
				// every recompute, which would otherwise notify each time.
				if (_showUIOverlay == value) return;

				_showUIOverlay = value;
				RaisePropertyChanged(() => ShowUIOverlay);
			}
		}

		// Guest Hint
		public bool ShowHintButton
		{
			get { return _showHintButton; }
			set
			{
				if (_showHintButton == value) return;

				_showHintButton = value;
				RaisePropertyChanged(() => ShowHintButton);
			}
		}

		// Character Hit Flash Effect
		public InteractionRequest PlayCharacterFlashEffectRequest
		{
			get
			{
				return _playCharacterFlashEffectRequest
					?? (_playCharacterFlashEffectRequest = new InteractionRequest());
			}
		}

		/// <summary>
		/// Order matters: UserCharacter must be loaded before Character, UpdateShowCharacter and
		/// UpdateGuestInteraction, which all dereference it. The weak subscriptions are added last,
		/// after the first computed values.
		/// </summary>
		public virtual void Init(Parameters parameters)
		{
			// Guest Hint
			ShowHintButton = false;

			// Register
			UserCharacter = UserModel.GetUserCharacter(parameters.UserCharacterId);
			Character = UserModel.GetCharacter(UserCharacter.CharacterId);

			// Init
			FocusCamera = parameters.FocusCamera;

			UpdateShowCharacter();
			UpdateGuestInteraction();

			// Events
			AddDisposable(UserCharacter.WeakSubscribe(() => UserCharacter.HiddenByImo, OnUpdateHiddenByImo));
			AddDisposable(UserCharacter.WeakSubscribe(() => UserCharacter.GuestInteractionId, UpdateGuestInteraction));
		}

		private void OnUpdateHiddenByImo(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			UpdateShowCharacter();
		}

		/// <summary>
		/// The default arguments let Init call this directly while it also serves as the
		/// GuestInteractionId change handler.
		/// </summary>
		private void UpdateGuestInteraction(object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null)
		{
			GuestInteraction = UserModel.GetGuestInteraction(UserCharacter.GuestInteractionId);
		}

		public void OnFocusUserCharacter(FocusUserCharacterMessage message)
		{
			// For example, a message carrying id 7 updates only the entry whose UserCharacterId is
			// 7; every other entry returns here.
			if (UserCharacter.UserCharacterId != message.UserCharacterId) return;
			OffsetY = message.OffsetY;
			FocusCamera = message.FocusCamera;
			// Assigned only when different, so no notification is raised for an unchanged value.
			if (ContinueFocusCamera != message.ContinueFocusCamera) ContinueFocusCamera = message.ContinueFocusCamera;
			ShowHintButton = message.ShowHint;
		}

		public void OnCameraTap(CameraTapMessage message)
		{
			// Clears continuous focus on any tap while the guest-house desire tutorial is started,
			// or once tutorials have ended and no map cutscene runs; otherwise focus is kept.
			if (UserModel.IsUserTutorialStarted(TutorialId.GuestHouseDesire)
				|| (UserModel.IsTutorialEnded() && UserModel.UserData.IsMapCutsceneStarted == false))
				ContinueFocusCamera = false;
		}

		#region Commands

		public ICommand HintButtonClickCommand
		{
			get
			{
				// The hint button and the character click run the same handler.
				return _hintButtonClickCommand
					?? (_hintButtonClickCommand = new MvxCommand(DoCharacterClick));
			}
		}

		public ICommand CharacterClickCommand
		{
			get
			{
				return _characterClickCommand
					?? (_characterClickCommand = new MvxCommand(DoCharacterClick));
			}
		}

		/// <summary>
		/// Publishes a camera tap, which UserCharacterListViewModel forwards to every entry's
		/// OnCameraTap, then hides this entry's hint button.
		/// </summary>
		protected virtual void DoCharacterClick()
		{
			Publish(new CameraTapMessage(this));

			// Guest Hint
			ShowHintButton = false;
			Mvx.Trace("UserCharacterViewModel DoCharacterClick");
		}

		private ICommand _hintButtonClickCommand;
		private ICommand _characterClickCommand;

		#endregion

		#region Commands

		public ICommand UpdatePositionCommand
		{
			get
			{
				return _updatePositionCommand
					?? (_updatePositionCommand = new MvxCommand<CharacterParameters>(OnUpdatePosition));
			}
		}

		/// <summary>
		/// Only the position and rotation are written, under this entry's own id; the structure,
		/// spot and guest fields of the parameters are not read here.
		/// </summary>
		private void OnUpdatePosition(CharacterParameters parameters)
		{
			UserModel.UpdateUserCharacterPosition(UserCharacter.UserCharacterId,
				parameters.PositionX, parameters.PositionZ, parameters.Rotation);
		}

		private ICommand _updatePositionCommand;

		#endregion

		// Map
		public void UpdateShowCharacter()
		{
			// Story Case 1-1 - Tutorial
			if (UserModel.IsUserTutorialFinished(TutorialId.StoryIntroYouArrival) == false
				&& Character.CharacterName.Equals("You"))
			{
				// Decision order: the "You" character has no overlay until the arrival tutorial
				// finishes. Otherwise hidden-by-imo hides it. During a map cutscene only imo
				// characters that are not quest requirements stay shown. With no cutscene the
				// overlay is shown.
				ShowUIOverlay = false;
			}
			else
			{
				// Imo Hidden Cases
				if (UserCharacter.HiddenByImo)
				{
					ShowUIOverlay = false;
				}
				else if (UserModel.UserData.IsMapCutsceneStarted == true)
				{
					if (this is ImoCharacterViewModel)
					{
						if ((this as ImoCharacterViewModel).IsQuestImoRequirement == false) ShowUIOverlay = true;
						else ShowUIOverlay = false;
					}
					else ShowUIOverlay = false;
				}
				else ShowUIOverlay = true;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Only logs when disposing.
				Debug.Log("UserCharacterViewModel Dispose");
			}
		}
	}
}
