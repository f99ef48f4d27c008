/*
 * Backs the map view of one placed structure, which is either a live user structure or a locked
 * placeholder, both reached through IUserStructure. Init loads the record and its catalogue
 * Structure, then copies position and rotation. UpdateValues then fills every bindable property,
 * and RegisterDisposables subscribes weakly to the record so that each later change re-runs the
 * matching Update method. Built, upgraded, spot and deduction event handlers filter by
 * UserStructureId, refresh the spot counts and raise coin or XP effects whose after-effect
 * callbacks credit the user. Commands drive edit, build, move, remove, rush and click flows, and
 * alert replies come back through the one shared _onButtonClickedToken.
 */
using System;
using UnityEngine;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.MvvmCross.Plugins.Messenger;
using System.Windows.Input;
using System.ComponentModel;
using System.Collections.Generic;
using LanteFen.Models;
using LanteFen.Models.DB;
using LanteFen.Services;
using LanteFen.Messages;
using Cirrious.CrossCore.WeakSubscription;
using System.Linq;
using LanteFen.Interactivity;
using LanteFen.Views;

namespace LanteFen.ViewModels
{
	/// <summary>
	/// Abstract base for structure view models. The virtual hooks (DoCollect, DoUpgrade, DoSearch
	/// and the DoStructureClickWhen methods) are empty here and are filled in by subclasses. At any
	/// time only one of UserStructure or LockedUserStructure is the active record.
	/// </summary>
	public abstract class UserStructureViewModel : BaseViewModel
	{
		private StructureRating _structureRating;
		private TileGroup _tileGroup;
		private int _spotCount;
		private int _occupiedSpotCount;
		private bool _isConstructing;
		private bool _canBuild;
		private int _collectCoinCap;
		private bool _showCollect;
		private bool _showHintButton;
		/// <summary>
		/// Written by OnFocusStructure before FocusCamera is set, so a binding reacting to the
		/// FocusCamera change already sees the new offset. It is a plain field and raises no change
		/// of its own.
		/// </summary>
		public float OffsetY;
		private bool _focusCamera;
		private string _processType;
		private float _processProgress;
		private bool _processFinished;
		private string _workingText;
		private bool _progressHalfPassed;
		private bool _canSearch;
		private int _removeCoin;
		private int _removeEarnXp;
		private bool _maxRating;
		private bool _editMode;
		private bool _isInvisible;
		private bool _showUIOverlay;
		private string _deductIconName;
		private int _deductValue;
		private bool _autoConfirmBuild;
		private int _remainTime;
		private int _rushGem;
		private bool _canUpgrade;

		private InteractionRequest _openInfoViewRequest;
		private InteractionRequest _closeInfoViewRequest;
		/// <summary>
		/// Protected fields behind lazily created properties; RaiseDisplayCoinRequest and
		/// RaiseDisplayXpRequest go through the properties, so the field stays null until first
		/// use.
		/// </summary>
		protected InteractionRequest<CollectEffect<int>> _displayCoinRequest;
		protected InteractionRequest<CollectEffect<int>> _displayXpRequest;

		/// <summary>
		/// A single token shared by every alert flow: each dialog subscribes and stores it here
		/// before showing, and the reply handler unsubscribes it first. A second subscription made
		/// before a reply overwrites the first.
		/// </summary>
		protected MvxSubscriptionToken _onButtonClickedToken;
		/// <summary>
		/// Total gem price of the missing build items. DoCannotBuild computes it, and
		/// ConfirmGemBuyItem reads it back when the user answers the alert, so it must survive
		/// between the two calls.
		/// </summary>
		private int _requireGem;

		private ICommand _beginEditCommand;
		private ICommand _updateCanBuildCommand;
		private ICommand _cannotBuildCommand;
		private ICommand _endEditCommand;
		private ICommand _removePreBuildCommand;
		private ICommand _buildCommand;
		private ICommand _moveCommand;
		private ICommand _removeStructureCommand;
		private ICommand _hintButtonClickCommand;
		private ICommand _structureClickCommand;
		private ICommand _rushCommand;
		private ICommand _collectCommand;
		private ICommand _upgradeCommand;
		private ICommand _searchRushCommand;
		private ICommand _searchCommand;
		private ICommand _freeAllSpotCommand;

		protected UserStructureViewModel()
		{}

		/// <summary>
		/// Points at whichever record is active, unlocked or locked. Most Update methods read
		/// through it so they also work for a locked placeholder.
		/// </summary>
		public IUserStructure IUserStructure { get; set; }

		/// <summary>
		/// Null while the structure is locked. The event handlers and most commands read
		/// UserStructure.UserStructureId directly, so they expect an unlocked record.
		/// </summary>
		public UserStructure UserStructure { get; set; }

		public LockedUserStructure LockedUserStructure { get; set; }

		public int LockedUserStructureId { get; set; }

		public Structure Structure { get; set; }

		public StructureRating StructureRating
		{
			get { return _structureRating; }
			set
			{
				if (_structureRating == value) return;
				_structureRating = value;
				RaisePropertyChanged(() => StructureRating);
			}
		}

		/// <summary>
		/// Rating one level above the current one, filled by UpdateRating; set to null once
		/// MaxRating is true.
		/// </summary>
		public StructureRating NextStructureRating { get; set; }
		
		/// <summary>
		/// Rating level 1 of this structure, loaded at the very end of Init, so it is still unset
		/// while UpdateValues runs there.
		/// </summary>
		public StructureRating FirstStructureRating { get; set; }

		/// <summary>
		/// Cached spot list. OnUserStructureSpotUpdated edits its entries in place instead of
		/// reloading it; UpdateUserStructureSpotList replaces it completely.
		/// </summary>
		private IEnumerable<UserStructureSpot> UserStructureSpotList { get; set; }

		public int SpotCount
		{
			get { return _spotCount; }
			set
			{
				if (_spotCount == value) return;
				_spotCount = value;
				RaisePropertyChanged(() => SpotCount);
			}
		}

		public int OccupiedSpotCount
		{
			get { return _occupiedSpotCount; }
			set
			{
				if (_occupiedSpotCount == value) return;
				_occupiedSpotCount = value;
				RaisePropertyChanged(() => OccupiedSpotCount);
			}
		}

		/// <summary>
		/// Y is always 0; X and Z come from the record. DoBuild writes it back to the record, and
		/// OnFocusStructure truncates it to ints to find the map tile.
		/// </summary>
		public Vector3 Position { get; set; }

		public int Rotation { get; set; }

		public bool IsConstructing
		{
			get { return _isConstructing; }
			set
			{
				if (_isConstructing == value) return;
				_isConstructing = value;
				RaisePropertyChanged(() => IsConstructing);
			}
		}

		public bool CanBuild
		{
			get { return _canBuild; }
			set
			{
				if (_canBuild == value) return;
				_canBuild = value;
				RaisePropertyChanged(() => CanBuild);
			}
		}

		public int CollectCoinCap
		{
			get { return _collectCoinCap; }
			set 
			{ 
				if (_collectCoinCap == value) return;
				_collectCoinCap = value; 
				RaisePropertyChanged(() => CollectCoinCap);
			}
		}

		public bool ShowCollect
		{
			get { return _showCollect; }
			set
			{
				if (_showCollect == value) return;
				_showCollect = value;
				RaisePropertyChanged(() => ShowCollect);
			}
		}

		public bool StructureCanMove { get; set; }
		public bool StructureCanRemove { get; set; }

		/// <summary>
		/// Unlike most setters here there is no equality check, so assigning the same value still
		/// raises a change; FocusCamera, MaxRating, the deduct properties, AutoConfirmBuild,
		/// RemainTime and RushGem behave the same way.
		/// </summary>
		public bool ShowHintButton
		{
			get { return _showHintButton; }
			set 
			{
				_showHintButton = value; 
				RaisePropertyChanged(() => ShowHintButton);
			}
		}
		
		/// <summary>
		/// Hint Icon item ID
		/// </summary>
		/// <value>The item ID.</value>
		public int HintItemId { get; set; }

		

		public bool FocusCamera
		{
			get { return _focusCamera; }
			set
			{
				_focusCamera = value;
				RaisePropertyChanged(() => FocusCamera);
			}
		}

		public string ProcessType
		{
			get { return _processType; }
			set
			{
				if (_processType == value) return;
				_processType = value;
				RaisePropertyChanged(() => ProcessType);
			}
		}

		public float ProcessProgress
		{
			get { return _processProgress; }
			set
			{
				if (_processProgress == value) return;
				_processProgress = value;
				RaisePropertyChanged(() => ProcessProgress);
			}
		}

		public bool ProcessFinished
		{
			get { return _processFinished; }
			set
			{
				if (_processFinished == value) return;
				_processFinished = value;
				RaisePropertyChanged(() => ProcessFinished);
			}
		}

		public string WorkingText
		{
			get { return _workingText; }
			set 
			{ 
				if (_workingText == value) return;
				_workingText = value; 
				RaisePropertyChanged(() => WorkingText); 
			}
		}

		public bool ProgressHalfPassed
		{
			get { return _progressHalfPassed; }
			set
			{
				if (_progressHalfPassed == value) return;
				_progressHalfPassed = value;
				RaisePropertyChanged(() => ProgressHalfPassed);
			}
		}

		public bool CanSearch
		{
			get { return _canSearch; }
			set
			{
				if (_canSearch == value) return;
				_canSearch = value;
				RaisePropertyChanged(() => CanSearch);
			}
		}

		public int RemoveCoin
		{
			get { return _removeCoin; }
			set
			{
				if (_removeCoin == value) return;
				_removeCoin = value;
				RaisePropertyChanged(() => RemoveCoin);
			}
		}

		public int RemoveEarnXp
		{
			get { return _removeEarnXp; }
			set
			{
				if (_removeEarnXp == value) return;
				_removeEarnXp = value;
				RaisePropertyChanged(() => RemoveEarnXp);
			}
		}

		public bool MaxRating
		{
			get { return _maxRating; }
			set
			{
				_maxRating = value;
				RaisePropertyChanged(() => MaxRating);
			}
		}

		public bool EditMode
		{
			get { return _editMode; }
			set
			{
				if (_editMode == value) return;
				_editMode = value;
				RaisePropertyChanged(()=>EditMode);
			}
		}

		public bool IsInvisible
		{
			get { return _isInvisible; }
			set
			{
				if (_isInvisible == value) return;
				_isInvisible = value;
				RaisePropertyChanged(() => IsInvisible);
			}
		}

		public bool ShowUIOverlay
		{
			get { return _showUIOverlay; }
			set
			{
				if (_showUIOverlay == value) return;
				_showUIOverlay = value;
				RaisePropertyChanged(() => ShowUIOverlay);
			}
		}

		public string DeductIconName
		{
			get { return _deductIconName; }
			set
			{
				_deductIconName = value;
				RaisePropertyChanged(() => DeductIconName);
			}
		}

		/// <summary>
		/// Holds the deducted amount as a negative number for display;
		/// OnUserStructureResourceDeducted sets it only for positive deductions.
		/// </summary>
		public int DeductValue
		{
			get { return _deductValue; }
			set 
			{ 
				_deductValue = value;
				RaisePropertyChanged(()=>DeductValue);
			}
		}

		public bool AutoConfirmBuild
		{
			get { return _autoConfirmBuild; }
			set
			{ 
				_autoConfirmBuild = value;
				RaisePropertyChanged(() => AutoConfirmBuild);
			}
		}

		/// <summary>
		/// Counts down in the same unit as RequirePeriod or the facility event Period;
		/// UpdateProcessType sets the full value and UpdateProcessProgress scales it by the
		/// progress left.
		/// </summary>
		public int RemainTime
		{
			get { return _remainTime; }
			set 
			{ 
				_remainTime = value;
				RaisePropertyChanged(() => RemainTime);
			}
		}

		public int RushGem
		{
			get { return _rushGem; }
			set 
			{ 
				_rushGem = value;
				RaisePropertyChanged(() => RushGem);
			}
		}

		public bool CanUpgrade
		{
			get { return _canUpgrade; }
			set
			{
				if (_canUpgrade == value) return;
				_canUpgrade = value;
				RaisePropertyChanged(() => CanUpgrade);
			}
		}

		public InteractionRequest OpenInfoViewRequest
		{
			// Created on first access, so the view binding and every RaiseRequest call share one
			// instance.
			get { return _openInfoViewRequest ?? (_openInfoViewRequest = new InteractionRequest()); }
		}

		public InteractionRequest CloseInfoViewRequest
		{
			get { return _closeInfoViewRequest ?? (_closeInfoViewRequest = new InteractionRequest()); }
		}

		public InteractionRequest<CollectEffect<int>> DisplayCoinRequest
		{
			get { return _displayCoinRequest ?? (_displayCoinRequest = new InteractionRequest<CollectEffect<int>>()); }
		}

		public InteractionRequest<CollectEffect<int>> DisplayXpRequest
		{
			get { return _displayXpRequest ?? (_displayXpRequest = new InteractionRequest<CollectEffect<int>>()); }
		}

		/// <summary>
		/// Weak property subscriptions made by RegisterDisposables. Init also passes each one to
		/// AddDisposable. UnregisterDisposables disposes them, removes them there and empties this
		/// list.
		/// </summary>
		protected List<IDisposable> disposableList = new List<IDisposable>();

		/// <summary>
		/// Navigation arguments for Init. A UserStructureId above 0, or equal to -1, selects an
		/// unlocked record; any other value falls back to LockedUserStructureId.
		/// </summary>
		public class Parameters
		{
			public int LockedUserStructureId { get; set; }
			public int UserStructureId { get; set; }
		}

		/// <summary>
		/// Example: Id 12 loads user structure 12; Id 0 with LockedUserStructureId 7 loads locked
		/// structure 7. The order matters: Structure must exist before UpdateValues reads it, and
		/// the values are filled before the subscriptions start.
		/// </summary>
		public virtual void Init(Parameters parameters)
		{
			if (parameters.UserStructureId > 0 || parameters.UserStructureId == -1)
			{
				var userStructure = UserModel.GetUserStructure(parameters.UserStructureId);
				UserStructure = userStructure;
				IUserStructure = userStructure;
			}
			else
			{
				LockedUserStructureId = parameters.LockedUserStructureId;
				var lockedUserStructure = UserModel.GetLockedUserStructure(LockedUserStructureId);
				LockedUserStructure = lockedUserStructure;
				IUserStructure = lockedUserStructure;
			}

			// Must come before UpdateValues, because UpdateShowCollect, UpdateProcessProgress and
			// the remove-cost updates all read Structure.
			Structure = UserModel.GetStructure(IUserStructure.StructureId);
			Position = new Vector3(IUserStructure.PositionX, 0, IUserStructure.PositionZ);
			Rotation = IUserStructure.Rotation;

			UpdateValues();

			RegisterDisposables();

			// Registers every subscription with the base class as well as keeping it in
			// disposableList.
			foreach (var disposable in disposableList)
			{
				AddDisposable(disposable);
			}

			// This subscription is kept outside disposableList, so it survives the unsubscribe and
			// resubscribe cycle in UnlockAs.
			AddDisposable(UserModel.UserData.WeakSubscribe(()=>UserModel.UserData.IsPanelHideMainMenu, UpdateShowUIOverlay));

			FirstStructureRating = UserModel.GetStructureRating(Structure.StructureId, 1);
		}
		
		/// <summary>
		/// When disposing, only the local list is emptied here before base disposal runs; the
		/// subscriptions themselves were handed to AddDisposable in Init.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				disposableList.Clear();
			}
			
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// The order is load-bearing. The rating must be read before ShowCollect, because it sets
		/// CollectCoinCap. Both it and ProcessType must be read before ProcessProgress, which
		/// branches on ProcessType and reads StructureRating, MaxRating and NextStructureRating.
		/// IsConstructing must be set before the edit mode is derived from it.
		/// </summary>
		private void UpdateValues()
		{
			UpdateIsConstructing();
			UpdateRating();
			UpdateShowCollect();
			UpdateProcessType();
			UpdateProcessProgress();
			UpdateCanSearch();
			UpdateRemoveCoin();
			UpdateRemoveEarnXp();
			UpdateUserStructureSpotList();
			UpdateStructureCanMove();
			UpdateStructureCanRemove();
			UpdateEditModeByIsConstructing(IsConstructing);
			UpdateIsInvisible();
			UpdateShowUIOverlay();
		}

		#region DataBinding
		
		/// <summary>
		/// Each watched property of IUserStructure maps to its Update method. Overrides can add
		/// more tokens to disposableList. When UnlockAs calls this again, the new tokens go only
		/// into the list and are not passed to AddDisposable.
		/// </summary>
		protected virtual void RegisterDisposables()
		{
			disposableList.Add (IUserStructure.WeakSubscribe (() => IUserStructure.IsConstructing, UpdateIsConstructing));
			disposableList.Add (IUserStructure.WeakSubscribe (() => IUserStructure.Rating, UpdateRating));
			disposableList.Add (IUserStructure.WeakSubscribe (() => IUserStructure.CurrentCollectCoin, UpdateShowCollect));
			disposableList.Add (IUserStructure.WeakSubscribe (() => IUserStructure.ProcessType, UpdateProcessType));
			disposableList.Add (IUserStructure.WeakSubscribe (() => IUserStructure.ProcessProgress, UpdateProcessProgress));
			disposableList.Add (IUserStructure.WeakSubscribe (() => IUserStructure.CanSearch, UpdateCanSearch));
			disposableList.Add (IUserStructure.WeakSubscribe (() => IUserStructure.IsInvisible, UpdateIsInvisible));
		}

		/// <summary>
		/// Disposes each token, removes it from the base collection, then empties the list, so the
		/// next RegisterDisposables starts from nothing.
		/// </summary>
		private void UnregisterDisposables()
		{
			foreach (var disposable in disposableList)
			{
				disposable.Dispose();
				RemoveDisposable(disposable);
			}
			
			disposableList.Clear();
		}
		
		#endregion

		/// <summary>
		/// Switches this view model from its locked placeholder to the given unlocked record. It
		/// unsubscribes first so the old record stops driving updates. It then clears the locked
		/// fields, refreshes every value from the new record and subscribes to it.
		/// </summary>
		public void UnlockAs(UserStructure userStructure)
		{
			UnregisterDisposables();
			LockedUserStructureId = 0;
			LockedUserStructure = null;
			UserStructure = userStructure;
			IUserStructure = userStructure;

			UpdateValues();

			RegisterDisposables();

			// Obstacle structures also mark the unlock on the ObstacleViewModel subclass.
			if (Structure.StructureType == "obstacle")
			{
				(this as ObstacleViewModel).ObstacleUnlocked = true;
			}
		}
		
		/// <summary>
		/// Receives built events for every structure and ignores those for other ids. Statistics
		/// are logged on the main thread. Coins go through CollectEffect.Multiple with
		/// RaiseDisplayCoinRequest as the callback, and each raised request carries OnEarnCoin as
		/// its after-effect, so the wallet is credited there and not here.
		/// </summary>
		public void OnUserStructureBuilt(object sender, UserStructureBuiltEventArgs e)
		{
			if (UserStructure.UserStructureId != e.UserStructureId)
			{
				return;
			}

			InvokeOnMainThread (() => 
			                   {
				IStatisticsService.LogStructureBuilt (Structure.StructureName, e.EarnXp);
			}
			);

			UpdateUserStructureSpotList();
			
			if (e.EarnCoin > 0)
			{
				// The income record is written at once, independent of when the effect later
				// credits the coins.
				UserModel.UpdateUserIncomeRecord("coin", "build_structure", e.EarnCoin);
				CollectEffect.Multiple(e.EarnCoin, RaiseDisplayCoinRequest, 0f, 0);
			}
			
			if (e.EarnXp > 0)
			{
				UserModel.UpdateUserIncomeRecord("xp", "build_structure", e.EarnXp);
				RaiseDisplayXpRequest(e.EarnXp);
			}

			// The Jacuzzi hint appears only while the event tutorial has neither started nor
			// finished; the fountain branch applies only while the resource tutorial is running.
			if (Structure.StructureName == "Jacuzzi" && !UserModel.IsUserTutorialStarted(TutorialId.StartEventTutorial) && !UserModel.IsUserTutorialFinished(TutorialId.StartEventTutorial)) 
			{
				ShowHintButton = true;
			} 
			else if (Structure.StructureName == "Water Fountain" && UserModel.IsUserTutorialStarted(TutorialId.BuildRecource))
			{
				UserStructure waterFountain = UserModel.GetUserStructureByName ("Water Fountain");
				// Counts fountains of the same catalogue id. Only a count of exactly 1 publishes
				// the "BuildRecource3" dialog; the ABTest call above runs whatever the count.
				int structureCount = waterFountain != null ? UserModel.GetUserStructureCount (waterFountain.StructureId) : 0;

				IStatisticsService.ABTestGroup("ABTest");

				switch (structureCount) 
				{
				case 1:
					var waterFountainPopup = new TutorialDialogMessage (this);
					waterFountainPopup.TutorialDialogName = "BuildRecource3";
					Publish (waterFountainPopup);
					break;
				}

			}
		}

		/// <summary>
		/// Mirrors OnUserStructureBuilt for upgrades, recording income under "upgrade_structure",
		/// with no tutorial follow-up.
		/// </summary>
		public void OnUserStructureUpgraded(object sender, UserStructureUpgradedEventArgs e)
		{
			if (UserStructure.UserStructureId != e.UserStructureId)
			{
				return;
			}

			InvokeOnMainThread (() => 
			                   {
				IStatisticsService.LogStructureUpgraded (Structure.StructureName, e.EarnXp);
			}
			);

			UpdateUserStructureSpotList();

			if (e.EarnCoin > 0)
			{
				UserModel.UpdateUserIncomeRecord("coin", "upgrade_structure", e.EarnCoin);
				CollectEffect.Multiple(e.EarnCoin, RaiseDisplayCoinRequest, 0f, 0);
			}
			
			if (e.EarnXp > 0)
			{
				UserModel.UpdateUserIncomeRecord("xp", "upgrade_structure", e.EarnXp);
				RaiseDisplayXpRequest(e.EarnXp);
			}
		}

		/// <summary>
		/// A locked placeholder gets an empty list, so both SpotCount and OccupiedSpotCount drop to
		/// 0.
		/// </summary>
		private void UpdateUserStructureSpotList()
		{
			if (UserStructure == null)
			{
				UserStructureSpotList = new List<UserStructureSpot>();
			}
			else
			{
				UserStructureSpotList = UserModel.GetUserStructureSpotListForUserStructure(UserStructure.UserStructureId);
			}

			UpdateSpotCount(UserStructureSpotList);
			UpdateOccupiedSpotCount(UserStructureSpotList);
		}

		/// <summary>
		/// Only the matching cached spot is patched with the character id now stored in the model,
		/// then the occupied count is recomputed. SpotCount is left as is, since the number of
		/// spots does not change.
		/// </summary>
		public void OnUserStructureSpotUpdated(object sender, UserStructureSpotUpdatedEventArgs e)
		{
			if (UserStructure.UserStructureId != e.UserStructureId)
			{
				return;
			}

			foreach (UserStructureSpot userStructureSpot in UserStructureSpotList)
			{
				if (userStructureSpot.UserStructureSpotId == e.UserStructureSpotId)
				{
					userStructureSpot.UserCharacterId = UserModel.GetUserStructureSpot(e.UserStructureSpotId).UserCharacterId;
				}
			}

			UpdateOccupiedSpotCount(UserStructureSpotList);
		}

		private void UpdateSpotCount(IEnumerable<UserStructureSpot> userStructureSpotList)
		{
			SpotCount = userStructureSpotList.Count();
		}

		private void UpdateOccupiedSpotCount(IEnumerable<UserStructureSpot> userStructureSpotList)
		{
			// A spot counts as occupied when its UserCharacterId is above 0; for example,
			// character ids 0, 5 and 12 give 2 occupied out of 3.
			OccupiedSpotCount = userStructureSpotList.Count(x => x.UserCharacterId > 0);
		}
		
		/// <summary>
		/// Shows a deduction only when the amount is positive. Example: type "coin" and value 30
		/// set the icon name to "coin" and DeductValue to -30.
		/// </summary>
		public void OnUserStructureResourceDeducted(object sender, UserStructureResourceDeductedEventArgs e)
		{
			if (UserStructure.UserStructureId != e.UserStructureId)
			{
				return;
			}
			
			if (e.DeductValue > 0)
			{
				DeductIconName = e.DeductType;
				DeductValue = -e.DeductValue;
			}
		}
		
		/// <summary>
		/// Raises one display request per call; OnEarnCoin runs as the after-effect with the same
		/// amount.
		/// </summary>
		protected void RaiseDisplayCoinRequest(int amount)
		{
			RaiseRequest(DisplayCoinRequest, new CollectEffect<int> { Value = amount, OnAfterEffect = OnEarnCoin });
		}

		/// <summary>
		/// Like the coin request, but OnEarnXp credits the XP and may close a running tutorial.
		/// </summary>
		protected void RaiseDisplayXpRequest(int value)
		{
			RaiseRequest(DisplayXpRequest, new CollectEffect<int> { Value = value, OnAfterEffect = OnEarnXp });
		}

		#region update values
		
		/// <summary>
		/// Each (sender, e) overload adapts a weak subscription callback to the parameterless
		/// Update method of the same name.
		/// </summary>
		private void UpdateIsConstructing(object sender, PropertyChangedEventArgs e)
		{
			UpdateIsConstructing();
		}
		
		private void UpdateIsConstructing()
		{
			IsConstructing = IUserStructure.IsConstructing;
		}
		
		private void UpdateRating(object sender, PropertyChangedEventArgs e)
		{
			UpdateRating();
		}
		
		/// <summary>
		/// MaxRating is computed first because it decides whether a next rating exists. Example:
		/// with a maximum of 5, rating 5 gives MaxRating true and NextStructureRating null, while
		/// rating 3 loads rating 4 as the next one. The coin cap always comes from the current
		/// rating.
		/// </summary>
		private void UpdateRating()
		{
			MaxRating = IUserStructure.Rating >= UserModel.GetMaxStructureRating(IUserStructure.StructureId);
			StructureRating = UserModel.GetStructureRating(IUserStructure.StructureId, IUserStructure.Rating);
			
			if (!MaxRating)
			{
				NextStructureRating = UserModel.GetStructureRating(IUserStructure.StructureId, IUserStructure.Rating + 1);
			}
			else
			{
				NextStructureRating = null;
			}

			CollectCoinCap = StructureRating.CollectCoinMax;
		}
		
		private void UpdateShowCollect(object sender, PropertyChangedEventArgs e)
		{
			UpdateShowCollect();
		}

		/// <summary>
		/// A House shows collect only when its coins, truncated to int, reach the cap and are
		/// positive. For example, with a cap of 100, 99.6 gives 99 and stays hidden. A Facility
		/// shows it for any positive amount. Any other structure leaves ShowCollect unchanged.
		/// </summary>
		private void UpdateShowCollect()
		{
			if (Structure is House)
			{
				ShowCollect = (int)IUserStructure.CurrentCollectCoin >= CollectCoinCap && IUserStructure.CurrentCollectCoin > 0;
			}
			else if (Structure is Facility)
			{
				ShowCollect = IUserStructure.CurrentCollectCoin > 0;
			}
		}
		
		private void UpdateProcessType(object sender, PropertyChangedEventArgs e)
		{
			UpdateProcessType();
		}
		
		/// <summary>
		/// Starts a new process display. It resets the half-passed flag and ProcessFinished and
		/// loads the full time and gem price from the rating being built, the next rating, or the
		/// facility event. An upgrade at max rating, or any other process, keeps the previous
		/// RemainTime and RushGem.
		/// </summary>
		private void UpdateProcessType()
		{
			ProcessType = IUserStructure.ProcessType;
			ProgressHalfPassed = false;
			
			if (ProcessType == StructureProcess.Build)
			{
				RemainTime = StructureRating.RequirePeriod;
				RushGem = StructureRating.RushGem;
				ProcessFinished = false;
			}
			else if (ProcessType == StructureProcess.Upgrade && !MaxRating)
			{
				RemainTime = NextStructureRating.RequirePeriod;
				RushGem = NextStructureRating.RushGem;
				ProcessFinished = false;

			} 
			else if (ProcessType == StructureProcess.Event)
			{
				UserFacilityEvent session = UserModel.GetUserFacilityEvent(UserStructure.UserStructureId);
				FacilityEvent data = UserModel.GetFacilityEvent(session.FacilityEventId);
				RemainTime = data.Period;
				RushGem = data.RushGem;
				ProcessFinished = false;
			}
		}
		
		private void UpdateProcessProgress(object sender, PropertyChangedEventArgs e)
		{
			UpdateProcessProgress();
		}
		
		/// <summary>
		/// Scales the remaining time and rush price by the share left. Example: with RequirePeriod
		/// 600, RushGem 10 and progress 0.25, RemainTime is (int)(0.75 × 600) = 450 and RushGem is
		/// ceil(7.5) = 8. Only an exact 1 marks the process finished and closes the info view.
		/// </summary>
		private void UpdateProcessProgress()
		{
			ProcessProgress = IUserStructure.ProcessProgress;
			// Half-passed switches on at exactly 0.5 and above.
			ProgressHalfPassed = ProcessProgress >= 0.5f;
			WorkingText = Structure.WorkingText;
			

			if (ProcessType == StructureProcess.Build)
			{
				RemainTime = (int)((1f - UserStructure.ProcessProgress) * StructureRating.RequirePeriod);
				RushGem = (int)Math.Ceiling(StructureRating.RushGem * (1f - ProcessProgress));
				if (ProcessProgress == 1f)
				{
					ProcessFinished = true;
					RaiseRequest(CloseInfoViewRequest);
				}
			}
			else if (ProcessType == StructureProcess.Upgrade && !MaxRating)
			{
				RemainTime = (int)((1f - UserStructure.ProcessProgress) * NextStructureRating.RequirePeriod);
				RushGem = (int)Math.Ceiling(NextStructureRating.RushGem * (1f - ProcessProgress));
				if (ProcessProgress == 1f)
				{
					ProcessFinished = true;
					RaiseRequest(CloseInfoViewRequest);
				}
			}
			else if (ProcessType == StructureProcess.Event)
			{
				UserFacilityEvent session = UserModel.GetUserFacilityEvent(UserStructure.UserStructureId);
				FacilityEvent data = UserModel.GetFacilityEvent(session.FacilityEventId);
				RemainTime = (int)((1f - UserStructure.ProcessProgress) * data.Period);
				RushGem = (int)Math.Ceiling(data.RushGem * (1f - ProcessProgress));
				if (ProcessProgress == 1f)
				{
					ProcessFinished = true;
					RaiseRequest(CloseInfoViewRequest);
				}
			}
		}

		private void UpdateCanSearch(object sender, PropertyChangedEventArgs e)
		{
			UpdateCanSearch();
		}

		private void UpdateCanSearch()
		{
			CanSearch = IUserStructure.CanSearch;
		}

		private void UpdateIsInvisible(object sender, PropertyChangedEventArgs e)
		{
			UpdateIsInvisible();
		}
		
		private void UpdateIsInvisible()
		{
			IsInvisible = IUserStructure.IsInvisible;
		}

		private void UpdateShowUIOverlay(object sender, PropertyChangedEventArgs e)
		{
			UpdateShowUIOverlay();
		}
		private void UpdateShowUIOverlay()
		{
			ShowUIOverlay = !UserModel.UserData.IsPanelHideMainMenu;
		}

		private void UpdateRemoveCoin(object sender, PropertyChangedEventArgs e)
		{
			UpdateRemoveCoin();
		}

		private void UpdateRemoveCoin()
		{

			// The cost scales with the footprint. Example: 5 coins per unit on a 2 × 3 structure
			// gives 30. The tile group is looked up from the record's own position.
			TileGroup tileGroup = UserModel.GetTileGroup(IUserStructure.PositionX, IUserStructure.PositionZ);
			RemoveCoin = tileGroup.RemoveCoinPerUnit * Structure.StructureSizeX * Structure.StructureSizeZ;
		}

		private void UpdateRemoveEarnXp(object sender, PropertyChangedEventArgs e)
		{
			UpdateRemoveEarnXp();
		}

		private void UpdateRemoveEarnXp()
		{
			TileGroup tileGroup = UserModel.GetTileGroup(IUserStructure.PositionX, IUserStructure.PositionZ);
			RemoveEarnXp = tileGroup.RemoveEarnXpPerUnit * Structure.StructureSizeX * Structure.StructureSizeZ;
		}

		/// <summary>
		/// Locked placeholders can never be moved.
		/// </summary>
		private void UpdateStructureCanMove()
		{
			if (UserStructure != null)
			{
				StructureCanMove = UserModel.CanMoveUserStructure(UserStructure.UserStructureId);
			}
			else
			{
				StructureCanMove = false;
			}
		}

		/// <summary>
		/// Only the NotValidType bit decides this flag, and the boolean result is not used. Other
		/// reasons such as missing coins or guests inside still leave it true and are reported
		/// later, in ConfirmRemoveUserStructure.
		/// </summary>
		private void UpdateStructureCanRemove()
		{
			if (UserStructure != null)
			{
				CannotRemoveStructureReason reason;
				UserModel.CanRemoveUserStructure(UserStructure.UserStructureId, out reason);
				StructureCanRemove = (reason & CannotRemoveStructureReason.NotValidType) == 0;
			}
			else
			{
				StructureCanRemove = false;
			}
		}

		/// <summary>
		/// Construction forces edit mode and hides the spot UI. When not constructing, EditMode is
		/// cleared but UpdateEditMode(false) is not called.
		/// </summary>
		private void UpdateEditModeByIsConstructing(bool isConstructing)
		{
			EditMode = isConstructing;

			if (EditMode)
			{
				UpdateEditMode(true);
			}
		}

		#endregion

		/// <summary>
		/// The hint flag and item id are applied only when the tile under this structure belongs to
		/// a user tile group. The offset and camera focus are always applied, offset first.
		/// </summary>
		public void OnFocusStructure(FocusStructureMessage message)
		{
			UserTile userTile = UserModel.GetUserTileByRowColumn(IUserStructure.MapId, (int)Position.x, (int)Position.z);
			UserTileGroup userTileGroup = UserModel.GetUserTileGroup (userTile.TileGroupId);
			if (userTileGroup != null)
			{

				ShowHintButton = message.ShowHintButton;
				HintItemId = message.ItemId;
			}

			OffsetY = message.OffsetY;
			FocusCamera = message.FocusCamera;
		}


		#region Commands

		/// <summary>
		/// Every command here is created once, on first access, and then reused.
		/// </summary>
		public ICommand BeginEditCommand { get { return _beginEditCommand ?? (_beginEditCommand = new MvxCommand(DoBeginEdit)); } }
			
		private void DoBeginEdit()
		{
			EditMode = true;
			
			// Freeing the spots here means the UI and the model agree that no character is placed
			// while editing.
			UserModel.FreeAllUserStructureSpot (UserStructure);//User card no longer occupy the spot, ready for next rating
			
			// Hide spot UI
			UpdateEditMode(true);
		}
		
		public ICommand UpdateCanBuildCommand { get { return _updateCanBuildCommand ?? (_updateCanBuildCommand = new MvxCommand(DoUpdateCanBuild)); } }
		
		/// <summary>
		/// Refreshes CanBuild only while the structure is under construction; otherwise the last
		/// value stays.
		/// </summary>
		public void DoUpdateCanBuild()
		{
			if (IsConstructing)
			{
				CanBuild = UserModel.CanBuildStructure(Structure.StructureId);
			}
		}


		public ICommand CannotBuildCommand { get { return _cannotBuildCommand ?? (_cannotBuildCommand = new MvxCommand(DoCannotBuild)); } }
		
		/// <summary>
		/// Handles a blocked build by reason, in priority order: missing coins, then gems, then
		/// items, each opening the matching store or alert. For items, any missing non-recycle
		/// quest item ends the flow with an information alert. Otherwise the missing items are
		/// totalled and offered for gems.
		/// </summary>
		private void DoCannotBuild()
		{
			Mvx.Trace("UserStructureViewModel: DoCannotBuild");

			BuildUpgradeFailReason structureBuildReason;
			if (!UserModel.CanBuildStructure(Structure.StructureId, out structureBuildReason))
			{
				if ((structureBuildReason & BuildUpgradeFailReason.NotEnoughCoin) != 0)
				{
					var parameters = new  IapProductPanelViewModel.Parameters{ SelectedProductType = "coin" };
					ShowViewModel<IapProductPanelViewModel>(parameters, false);
				}
				else if ((structureBuildReason & BuildUpgradeFailReason.NotEnoughGem) != 0)
				{
					var parameters = new  IapProductPanelViewModel.Parameters{ SelectedProductType = "gem" };
					ShowViewModel<IapProductPanelViewModel>(parameters, false);
				}
				else if ((structureBuildReason & BuildUpgradeFailReason.ItemRequirement) != 0)
				{
					// This first pass only looks for non-recycle items the user is short of;
					// held-enough items are skipped by continue.
					foreach (var itemRequirement in UserModel.GetItemRequirementListForStructure(Structure.StructureId, 1))
					{
						if (UserModel.GetItem(itemRequirement.ItemId).ItemType == ItemType.Nonrecycle)
						{
							var userItem = UserModel.GetUserItem(itemRequirement.ItemId);
							
							if (userItem != null && userItem.Quantity >= itemRequirement.Quantity)
							{
								continue;
							}
							
							_onButtonClickedToken = Subscribe<ButtonClickMessage>(ConfirmAlertMessage);
							
							var parameters = new AlertViewModel.Parameters
							{
								Message = "You need to collect quest item/s first. Tap them for details.",
								ConfirmButtonText = "OK"
							};
							
							ShowViewModel<AlertViewModel>(parameters, false);
							
							return;
						}
					}

					// Builds parallel comma-separated lists, each entry ending with a comma.
					// Example: needing 3 of an item priced 4 gems while holding 1 adds "x 2," and
					// 8 gems.
					string itemSpriteNames = string.Empty;
					string itemIconTexts = string.Empty;
					_requireGem = 0;

					foreach (var itemRequirement in UserModel.GetItemRequirementListForStructure(Structure.StructureId, 1))
					{
						Item item = UserModel.GetItem(itemRequirement.ItemId);

						UserItem userItem = UserModel.GetUserItem(itemRequirement.ItemId);
						int userItemQuantity = userItem == null ? 0 : userItem.Quantity;
						
						if (userItemQuantity < itemRequirement.Quantity)
						{
							itemSpriteNames += item.ItemSpriteName + ",";
							itemIconTexts += "x " + (itemRequirement.Quantity - userItemQuantity) + ",";

							_requireGem += (itemRequirement.Quantity - userItemQuantity) * item.BuyGem;
						}
					}
										
					_onButtonClickedToken = Subscribe<ButtonClickMessage>(ConfirmGemBuyItem);
					

					var parameters1 = new AlertViewModel.Parameters
						{
							Message = "you need the following items to build",
							ItemSpriteNames = itemSpriteNames,
							ItemIconTexts = itemIconTexts,
							ConfirmButtonText = "Buy all for [gem] " + _requireGem
						};
					
					ShowViewModel<AlertViewModel>(parameters1, false);
				}
			}

		}
		
		/// <summary>
		/// Unsubscribes first, so only one reply is handled. On confirm with enough gems, it
		/// recomputes each shortfall from current holdings, buys exactly that amount and sets
		/// AutoConfirmBuild. Without enough gems it opens the gem store instead; any other button
		/// does nothing.
		/// </summary>
		void ConfirmGemBuyItem(ButtonClickMessage message)
		{
			Unsubscribe(_onButtonClickedToken);
			
			if (message.ButtonAction == "Confirm")
			{
				if (UserModel.CanSpendGem(_requireGem))
				{
					InvokeOnMainThread ( () => 
					IStatisticsService.LogGemUse(StatisticsService.GemAction.buyAll, _requireGem, Structure.StructureName, 1, string.Empty, string.Empty)
					);
				
					foreach (var itemRequirement in UserModel.GetItemRequirementListForStructure(Structure.StructureId, 1))
					{
						Item item = UserModel.GetItem(itemRequirement.ItemId);

						UserItem userItem = UserModel.GetUserItem(itemRequirement.ItemId);
						int userItemQuantity = userItem == null ? 0 : userItem.Quantity;
						
						if (userItemQuantity < itemRequirement.Quantity)
						{

							// Declared inside the loop body, so each logging lambda captures its
							// own shortfall value.
							int quantityChange = itemRequirement.Quantity - userItemQuantity;
							InvokeOnMainThread(() => 
							IStatisticsService.LogIapActionSequence("gem", 0, "buy_" + quantityChange + "_" + item.ItemSpriteName + "for_build_" + StructureRating.StructureSpriteName, item.BuyGem * quantityChange, string.Empty)
							);

							UserModel.BuyItemWithGem (itemRequirement.ItemId, itemRequirement.Quantity - userItemQuantity);
						}
					}

					AutoConfirmBuild = true;
				}
				else
				{
					var parameters = new  IapProductPanelViewModel.Parameters{ SelectedProductType = "gem" };
					ShowViewModel<IapProductPanelViewModel>(parameters, false);
				}
			}
		}

		public ICommand EndEditCommand { get { return _endEditCommand ?? (_endEditCommand = new MvxCommand(DoEndEdit)); } }
		
		/// <summary>
		/// Leaves edit mode and restores the spot UI; the model is not touched.
		/// </summary>
		private void DoEndEdit()
		{
			EditMode = false;

			// Show spot UI
			UpdateEditMode(false);
		}
		
		public ICommand RemovePreBuildCommand { get { return _removePreBuildCommand ?? (_removePreBuildCommand = new MvxCommand(DoRemovePreBuild)); } }
		
		/// <summary>
		/// Drops the not-yet-built structure from the model and restores the spot UI.
		/// </summary>
		public void DoRemovePreBuild()
		{
			UserModel.RemovePreBuildStructure(UserStructure);

			UpdateEditMode(false);
		}

		public ICommand BuildCommand { get { return _buildCommand ?? (_buildCommand = new MvxCommand(DoBuild)); } }
		
		/// <summary>
		/// Position and rotation are written back to the record before BuildUserStructure, so the
		/// model stores the final placement. Afterwards the tutorial branches run in order. A
		/// running house tutorial publishes its next dialog. A running resource tutorial picks a
		/// dialog by fountain count 1, 2 or 3. Otherwise, once all tutorials have ended and the
		/// factory tutorial has not started, the camera focuses the new building.
		/// </summary>
		public void DoBuild()
		{
			IUserStructure.PositionX = Position.x;
			IUserStructure.PositionZ = Position.z;
			IUserStructure.Rotation = Rotation;
			UserModel.BuildUserStructure(UserStructure);
			Mvx.Resolve<MgrScheduledNotificationService>().ScheduleNotifications();

			if (UserModel.IsUserTutorialStarted(TutorialId.BuildHouse))
			{
				IStatisticsService.LogTutorialComplete(603, TutorialAdditionalStat.BuildStructure.ToString());
				var popup2 = new TutorialDialogMessage(this);
				popup2.TutorialDialogName = "BuildHouse3";
				Publish(popup2);
			}
			else if (UserModel.IsUserTutorialStarted(TutorialId.BuildRecource))	
			{
				UserStructure waterFountain = UserModel.GetUserStructureByName ("Water Fountain");
				int structureCount = waterFountain != null ? UserModel.GetUserStructureCount (waterFountain.StructureId) : 0;
				switch (structureCount) {
				case 1:
					IStatisticsService.LogTutorialComplete(1301, TutorialAdditionalStat.BuildResource1.ToString());
					var waterFountainPopup = new TutorialDialogMessage (this);
					waterFountainPopup.TutorialDialogName = "BuildRecourceZoom4";
					Publish (waterFountainPopup);
					break;
				case 2:
					IStatisticsService.LogTutorialComplete(1302, TutorialAdditionalStat.BuildResource2.ToString());
					var waterFountainPopup2 = new TutorialDialogMessage (this);
					waterFountainPopup2.TutorialDialogName = "BuildRecourceZoom7";
					Publish (waterFountainPopup2);
					break;
				case 3:
					IStatisticsService.LogTutorialComplete(1303, TutorialAdditionalStat.BuildResource3.ToString());
					var waterFountainPopup3 = new TutorialDialogMessage (this);
					waterFountainPopup3.TutorialDialogName = "BuildRecource2";
					Publish (waterFountainPopup3);
					break;
				}
			}
			else if(!UserModel.IsUserTutorialStarted(TutorialId.BuildFactory))
			{
				if (UserModel.IsTutorialEnded())
				{
					var message = new FocusStructureMessage(this)
					{
						UserStructureId = UserStructure.UserStructureId,
						FocusCamera = true
					};
					
					Publish(message);	
				}
			}
		}

		/// <summary>
		/// Move structure finished
		/// </summary>
		public ICommand MoveCommand { get { return _moveCommand ?? (_moveCommand = new MvxCommand(DoMove)); } }
		
		/// <summary>
		/// Clears the hint, then commits the current view-model position and rotation to the model.
		/// </summary>
		public void DoMove()
		{
			ShowHintButton = false;
			UserModel.MoveUserStructure(UserStructure.UserStructureId, Position.x, Position.z, Rotation);
		}

		public ICommand RemoveStructureCommand { get { return _removeStructureCommand ?? (_removeStructureCommand = new MvxCommand(DoRemoveStructure)); } }
		
		/// <summary>
		/// The boolean result is again unused; only a NotValidType reason blocks removal up front
		/// with an information alert. Every other case asks for confirmation, and the real check
		/// repeats in ConfirmRemoveUserStructure.
		/// </summary>
		private void DoRemoveStructure()
		{
			CannotRemoveStructureReason reason;

			UserModel.CanRemoveUserStructure(UserStructure.UserStructureId, out reason);
			
			if ((reason & CannotRemoveStructureReason.NotValidType) != 0)
			{
				_onButtonClickedToken = Subscribe<ButtonClickMessage>(ConfirmAlertMessage);
				
				var parameters = new AlertViewModel.Parameters
				{
					Message = "You can't remove this structure type",
					ButtonTexts = "OK",
					UpdateUIProcess = true
				};
				
				ShowViewModel<AlertViewModel>(parameters, true);
			}
			else
			{
				_onButtonClickedToken = Subscribe<ButtonClickMessage>(ConfirmRemoveUserStructure);
				
				var parameters = new AlertViewModel.Parameters
				{
					Message = "Confirm remove structure?",
					ButtonTexts = "Cancel,OK",
					UpdateUIProcess = true
				};
				
				ShowViewModel<AlertViewModel>(parameters, true);
			}
		}

		public ICommand HintButtonClickCommand { get { return _hintButtonClickCommand ?? (_hintButtonClickCommand = new MvxCommand(DoHintButtonClick)); } }

		public ICommand StructureClickCommand { get { return _structureClickCommand ?? (_structureClickCommand = new MvxCommand(DoStructureClick)); } }
		
		/// <summary>
		/// Runs in three phases. First come the gates: during the event tutorial only the Jacuzzi
		/// responds, outside it the info view closes, and a running map cutscene stops everything.
		/// Then, after all tutorials have ended and while the craft tutorial has not started, it
		/// may publish a camera-focus message. Finally it dispatches on ProcessType to the matching
		/// hook.
		/// </summary>
		private void DoStructureClick()
		{
			// hide jacuzzi tutorial
			IStatisticsService.LogBreadCrumb ("Do Structure Click");
			if (UserModel.IsUserTutorialStarted (TutorialId.StartEventTutorial) && Structure.StructureName != "Jacuzzi") {
				return;
			} else if (!UserModel.IsUserTutorialStarted (TutorialId.StartEventTutorial)) {
				RaiseRequest (CloseInfoViewRequest);
			}

			if (UserModel.UserData.IsMapCutsceneStarted) {
				return;
			}

			IStatisticsService.LogBreadCrumb ("Do Structure Click:Checking Next");

			if (UserModel.IsTutorialEnded() && !UserModel.IsUserTutorialStarted(TutorialId.StartCraftTutorial))
			{
				if (Structure.StructureType == "factory")
				{
					// Factories focus at offset 0.5 while upgrading; otherwise they focus only
					// when rating 2 is unlocked at the user's level and the craft tutorial is
					// finished.
					StructureRating secondRating = UserModel.GetStructureRating(Structure.StructureId, 2);
					if (UserStructure!= null && UserStructure.ProcessType == "upgrade")
					{
						var message = new FocusStructureMessage(this)
						{
							UserStructureId = UserStructure.UserStructureId,
								ShowHintButton = ShowHintButton,
							FocusCamera = true,
							ItemId = HintItemId,
							OffsetY = 0.5f
						};
						
						Publish(message);	
					}
					else if (secondRating.UnlockLevel <= UserModel.UserData.UserLevel && 
								UserModel.IsUserTutorialFinished(TutorialId.StartCraftTutorial))
					{
						if (UserStructure != null)
						{
							var message = new FocusStructureMessage(this)
							{
								UserStructureId = UserStructure.UserStructureId,
									ShowHintButton = ShowHintButton,
								FocusCamera = true,
								ItemId = HintItemId,
							};
							
							Publish(message);	
						}
						else if (LockedUserStructure != null)
						{
							var message = new FocusStructureMessage(this)
							{
								UserStructureId = LockedUserStructure.LockedUserStructureId,
									ShowHintButton = ShowHintButton,
								FocusCamera = true,
								ItemId = HintItemId,
							};

							Publish(message);	
						}
					}
				}
				else if (Structure.StructureType != "obstacle"
				         && Structure.StructureType != "imo_structure"
				         && Structure.StructureType != "landmark"
				         && Structure.StructureType != "resource")
				{
					if (Structure.StructureType == "decoration")
					{
						var message = new FocusStructureMessage(this)
						{
							UserStructureId = UserStructure.UserStructureId,
							FocusCamera = true
						};
						
						Publish(message);	
					}
					else if(IUserStructure.CurrentCollectCoin <= 0 || IUserStructure.CurrentCollectCoin < CollectCoinCap)
					{
						float offsetY = 0.5f;
						
						if (Structure.StructureType == "facility")
						{
							offsetY = 0.55f;
						}
						
						if (UserStructure != null)
						{
							var message = new FocusStructureMessage(this)
							{
								UserStructureId = UserStructure.UserStructureId,
									ShowHintButton = ShowHintButton,
								FocusCamera = true,
								ItemId = HintItemId,
								OffsetY = offsetY
							};
							
							Publish(message);	
						}
						else if (LockedUserStructure != null)
						{
							var message = new FocusStructureMessage(this)
							{
								UserStructureId = LockedUserStructure.LockedUserStructureId,
									ShowHintButton = ShowHintButton,
								FocusCamera = true,
								ItemId = HintItemId,
								OffsetY = offsetY
							};

							Publish(message);
						}
					}
				}
			}

			IStatisticsService.LogBreadCrumb ("Do Structure Click:Checking Process");

			// Cleared only after the focus messages above have copied the old value.
			ShowHintButton = false;

			// Re-reads the catalogue entry by the record's StructureId.
			Structure userStructureOwener = UserModel.GetStructure(IUserStructure.StructureId);

			switch (ProcessType)
			{
				case StructureProcess.None:

				// Obstacles and resources need a free staff member: an idle one, or at least one
				// more staff than are interacting. Otherwise, if anyone is interacting, a
				// no-free-staff panel offers to rush the guest who will finish first. Example: 3
				// staff with 3 interacting opens the panel.
				if(userStructureOwener.StructureType == "obstacle" || userStructureOwener.StructureType == "resource")
				{
					Mvx.TaggedTrace("UserStructureViewModel", "{0} DoStructureClickWhenNone", GetType().Name);
					if(UserModel.HaveIdleStaff())
					{
						DoStructureClickWhenNone();
					}
					else if(UserModel.StaffCount() - UserModel.InteractingStaffCount() >= 1)
					{
						DoStructureClickWhenNone();
					}
					else if(UserModel.HaveInteractingStaff())
					{
						_onButtonClickedToken = Subscribe<ButtonClickMessage>(ConfirmAlertMessage);
				
						int fastestGuestId = UserModel.GetInteractingCharacterLowestCompletionTime();
						UserCharacter fastestUserCharacter = UserModel.GetUserCharacter(fastestGuestId);
						GuestInteraction fastestGuestInteraction = UserModel.GetGuestInteraction(fastestUserCharacter.GuestInteractionId);
						

						string InteractText = fastestGuestInteraction.InteractText;
						string IconName = fastestGuestInteraction.IconName;
						
						int InteractRush = fastestGuestInteraction.InteractRush;
						
						UserCharacter tempuc = UserModel.GetUserCharacter(fastestGuestId);

						int StaffUserCharacterID = tempuc.StaffUserCharacterId;
						// A zero staff id is logged and replaced by 1 before the panel is shown.
						if (StaffUserCharacterID == 0)
						{
							Debug.LogError("Rushing but no staff!!!");
							StaffUserCharacterID = 1;
						}
						
						var parameters = new  NoFreeStaffPanelViewModel.Parameters{
							Message = "Sorry, no staff is available.",
							ButtonTexts = "OK",
							FastestGuestId = fastestGuestId,
							GuestID = fastestUserCharacter.UserCharacterId,
							RushCost = InteractRush,
							StaffID = StaffUserCharacterID
						};

						ShowViewModel<NoFreeStaffPanelViewModel>(parameters, false);
					}
					else
					{
						DoStructureClickWhenNone();
					}

				}
				else
				{	
					DoStructureClickWhenNone();
				}

				break;

				case StructureProcess.Build:
					Mvx.TaggedTrace("UserStructureViewModel", "{0} DoStructureClickWhenBuild", GetType().Name);
					DoStructureClickWhenBuild();
					break;

				case StructureProcess.Upgrade:
					Mvx.TaggedTrace("UserStructureViewModel", "{0} DoStructureClickWhenUpgrade", GetType().Name);
					DoStructureClickWhenUpgrade();
					break;

				// An idle staff member opens the search hook, while free staff by count routes to
				// DoStructureClickWhenNone. If everyone is busy the no-free-staff panel appears;
				// with no staff at all nothing happens.
				case StructureProcess.Search:
				Mvx.TaggedTrace("UserStructureViewModel", "{0} DoStructureClickWhenSearch", GetType().Name);
				if(UserModel.HaveIdleStaff())
				{
					DoStructureClickWhenSearch();
				}
				else if(UserModel.StaffCount() - UserModel.InteractingStaffCount() >= 1)
				{
					DoStructureClickWhenNone();
				}
				else if(UserModel.HaveInteractingStaff())
				{
					_onButtonClickedToken = Subscribe<ButtonClickMessage>(ConfirmAlertMessage);
					
					int fastestGuestId = UserModel.GetInteractingCharacterLowestCompletionTime();
					UserCharacter fastestUserCharacter = UserModel.GetUserCharacter(fastestGuestId);
					GuestInteraction fastestGuestInteraction = UserModel.GetGuestInteraction(fastestUserCharacter.GuestInteractionId);
					
					
					string InteractText = fastestGuestInteraction.InteractText;
					string IconName = fastestGuestInteraction.IconName;
					
					int InteractRush = fastestGuestInteraction.InteractRush;
					
					UserCharacter tempuc = UserModel.GetUserCharacter(fastestGuestId);
					
					int StaffUserCharacterID = tempuc.StaffUserCharacterId;
					if (StaffUserCharacterID == 0)
					{
						StaffUserCharacterID = 1;
					}
					
					var parameters = new  NoFreeStaffPanelViewModel.Parameters{
						Message = "Sorry, no staff is available.",
						ButtonTexts = "OK",
						FastestGuestId = fastestGuestId,
						GuestID = fastestUserCharacter.UserCharacterId,
						RushCost = InteractRush,
						StaffID = StaffUserCharacterID
					};
					
					ShowViewModel<NoFreeStaffPanelViewModel>(parameters, false);
				}


					break;

				case StructureProcess.Locked:
					Mvx.TaggedTrace("UserStructureViewModel", "{0} DoStructureClickWhenLocked", GetType().Name);
					DoStructureClickWhenLocked();
					break;

				case StructureProcess.Event:
					Mvx.TaggedTrace("UserStructureViewModel", "{0} DoStructureClickWhenEvent", GetType().Name);
					DoStructureClickWhenEvent();
					break;
			}

			IStatisticsService.LogBreadCrumb ("Do Structure Click:Done");
		}
		
		/// <summary>
		/// Unsubscribes first. On "OK" it re-checks the removal and removes the structure if
		/// allowed; otherwise it shows one alert, for missing coins before guests inside. Any other
		/// button returns without action.
		/// </summary>
		protected void ConfirmRemoveUserStructure(ButtonClickMessage message)
		{
			Unsubscribe(_onButtonClickedToken);
			
			switch (message.ButtonAction)
			{
				case "OK":
					{
						CannotRemoveStructureReason reason;

						if (UserModel.CanRemoveUserStructure(UserStructure.UserStructureId, out reason))
						{
							UserModel.RemoveUserStructure(UserStructure.UserStructureId);
						}
						else if ((reason & CannotRemoveStructureReason.NotEnoughCoin) != 0)
						{
							_onButtonClickedToken = Subscribe<ButtonClickMessage>(ConfirmAlertMessage);
							
							var parameters = new AlertViewModel.Parameters
							{
								Message = "Not enough coin",
								ButtonTexts = "OK",
								UpdateUIProcess = true
							};
							
							ShowViewModel<AlertViewModel>(parameters, true);
						}
						else if ((reason & CannotRemoveStructureReason.GuestInside) != 0)
						{
							_onButtonClickedToken = Subscribe<ButtonClickMessage>(ConfirmAlertMessage);
							
							var parameters = new AlertViewModel.Parameters
							{
								Message = "Cannot remove structure with people inside",
								ButtonTexts = "OK",
								UpdateUIProcess = true
							};
							
							ShowViewModel<AlertViewModel>(parameters, true);
						}

						break;
					}
				
				default:
					return;
			}
		}

		/// <summary>
		/// Hook for a click while idle; empty here.
		/// </summary>
		protected virtual void DoStructureClickWhenNone()
		{
			// override
		}

		/// <summary>
		/// Opens the info view while building. Once progress reaches 1, it finishes the build, and
		/// during the house tutorial it closes the tutorial panel.
		/// </summary>
		protected virtual void DoStructureClickWhenBuild()
		{
			if (ProcessProgress < 1)
			{
				RaiseRequest(OpenInfoViewRequest);
			}
			else
			{
				UserModel.FinishBuildProcess(UserStructure);

				if (UserModel.IsUserTutorialStarted(TutorialId.BuildHouse))
				{
					IStatisticsService.LogTutorialComplete (605, TutorialAdditionalStat.ConfirmBuildStructureComplete.ToString ());
					var popup2 = new TutorialDialogMessage (this);
					popup2.ClosePanel = true;
					Publish (popup2);
				}
			}
		}

		public ICommand RushCommand { get { return _rushCommand ?? (_rushCommand = new MvxCommand(DoRush)); } }
		
		/// <summary>
		/// Acts only while the process is unfinished. During the event tutorial it first grants
		/// RushGem gems, so the spend check that follows passes. Build and upgrade rushes are
		/// checked once more by the model; an event rush goes straight through. The info view is
		/// closed in every case.
		/// </summary>
		private void DoRush()
		{
			if (UserModel.IsUserTutorialStarted(TutorialId.BuildHouse))
			{
				IStatisticsService.LogTutorialComplete (604, TutorialAdditionalStat.RushBuildStructure.ToString ());
			}
			if (ProcessProgress < 1)
			{
				if (UserModel.IsUserTutorialStarted (TutorialId.StartEventTutorial)) 
				{
					UserModel.EarnGem (RushGem, "RushStructure", string.Empty);
				}
				if (UserModel.CanSpendGem(RushGem))
				{
					if (ProcessType == StructureProcess.Build)
					{
						if (UserModel.CanRushBuildUserStructure(UserStructure.UserStructureId, RushGem))
						{
							UserModel.RushBuildUserStructure(UserStructure.UserStructureId, RushGem);
						}
					}
					else if (ProcessType == StructureProcess.Upgrade)
					{
						if (UserModel.CanRushUpgradeUserStructure(UserStructure.UserStructureId, RushGem))
						{
							UserModel.RushUpgradeUserStructure(UserStructure.UserStructureId, RushGem);
						}
					} 
					else if (ProcessType == StructureProcess.Event)
					{
						if (UserModel.IsUserTutorialStarted(TutorialId.StartEventTutorial))
						{
							TutorialDialogMessage popup = new TutorialDialogMessage(this);
							popup.TutorialDialogName = "FacilityEvent5";
							Publish(popup);
						}
						UserModel.RushUserFacilityEvent(UserStructure.UserStructureId, RushGem);
					}
				}
				else
				{
					string actionType = string.Empty;

					switch (ProcessType)
					{
					case StructureProcess.Build:
						actionType = "rush_build";
						break;
					case StructureProcess.Upgrade:
						actionType = "rush_upgrade";
						break;
					case StructureProcess.Event:
						actionType = "rush_event";
						break;
					}

					// Opens the gem store for the shortfall. Example: RushGem 8 with 3 gems held
					// asks for 5. An upgrade reports the next rating, while other processes report
					// the current one.
					var parameters = new  IapProductPanelViewModel.Parameters
						{ 
							GemAmount = RushGem - UserModel.UserData.UserGem,
							StructureId = Structure.StructureId,
							Rating = ProcessType != StructureProcess.Upgrade ? UserStructure.Rating : NextStructureRating.Rating,
							ActionType = actionType,
							SelectedProductType = "gem",
							UpdateUIProcess = false
						};
										
					ShowViewModel<IapProductPanelViewModel>(parameters, false);
				}
			}
			
			RaiseRequest(CloseInfoViewRequest);
		}

		/// <summary>
		/// Reply handler for acknowledge-only alerts: it only releases the subscription.
		/// </summary>
		public void ConfirmAlertMessage(ButtonClickMessage message)
		{
			Unsubscribe(_onButtonClickedToken);
		}

		public ICommand CollectCommand { get { return _collectCommand ?? (_collectCommand = new MvxCommand(DoCollect)); } }
		
		public ICommand UpgradeCommand { get { return _upgradeCommand ?? (_upgradeCommand = new MvxCommand(DoUpgrade)); } }
		
		public ICommand SearchRushCommand { get { return _searchRushCommand ?? (_searchRushCommand = new MvxCommand(DoSearchRush)); } }
		
		public ICommand SearchCommand { get { return _searchCommand ?? (_searchCommand = new MvxCommand(DoSearch)); } }

		/// <summary>
		/// Upgrade clicks are ignored until every tutorial has ended; after that it behaves like
		/// the build click, finishing the upgrade at full progress.
		/// </summary>
		protected virtual void DoStructureClickWhenUpgrade()
		{
			if (!UserModel.IsTutorialEnded())
			{
				return;
			}

			if (ProcessProgress < 1)
			{
				RaiseRequest(OpenInfoViewRequest);
			}
			else
			{
				UserModel.FinishUpgradeProcess(UserStructure);
			}
		}

		protected virtual void DoCollect()
		{
			// override
		}

		protected virtual void DoUpgrade()
		{
			// override
		}

		protected virtual void DoSearch()
		{
			// override
		}

		protected virtual void DoSearchRush()
		{
			// override
		}

		protected virtual void DoStructureClickWhenSearch()
		{
			// override
		}

		protected virtual void DoStructureClickWhenLocked()
		{
			// override
		}
		
		protected virtual void DoStructureClickWhenEvent()
		{
			// override
		}

		/// <summary>
		/// Clears the hint before running the normal click, so the focus messages built there carry
		/// ShowHintButton as false.
		/// </summary>
		protected virtual void DoHintButtonClick()
		{
			ShowHintButton = false;
			DoStructureClick();
		}
		
		/// <summary>
		/// After-effect of an XP display request. It credits the XP, then finishes at most one
		/// running tutorial, checked in the order remove-obstacle, build-house, build-factory.
		/// </summary>
		protected void OnEarnXp(int earnXp)
		{
			UserModel.EarnXp(earnXp);
			if (UserModel.IsUserTutorialStarted(TutorialId.RemoveObstacle))
			{
				UserModel.FinishUserTutorial(TutorialId.RemoveObstacle);
			}
			else if (UserModel.IsUserTutorialStarted(TutorialId.BuildHouse))
			{
				UserModel.FinishUserTutorial(TutorialId.BuildHouse);
			}
			else if (UserModel.IsUserTutorialStarted(TutorialId.BuildFactory))
			{
				UserModel.FinishUserTutorial(TutorialId.BuildFactory);
			}
		}
		
		/// <summary>
		/// After-effect of a coin display request; this is where the displayed coins reach the
		/// wallet.
		/// </summary>
		protected void OnEarnCoin(int earnCoin)
		{
			UserModel.EarnCoin(earnCoin, "Structure", string.Empty);
		}

		public ICommand FreeAllSpotCommand
		{
			get { return _freeAllSpotCommand ?? (_freeAllSpotCommand = new MvxCommand(DoFreeAllSlots)); }
		}

		/// <summary>
		/// Frees every spot of this structure in the model; the cached spot list is refreshed only
		/// by the spot events.
		/// </summary>
		public void DoFreeAllSlots()
		{
			UserModel.FreeAllUserStructureSpot (UserStructure);
		}

		#endregion
	}
}
