/*
 * View model for one tile group on the land grid. Init loads the group's definition, the user's
 * record and tiles, its grid position, whether it is adjacent to unlocked land and one item view
 * model per item requirement, then works out the unlock label. Selecting subscribes to button
 * clicks and opens a group panel; the next click unselects and drops the subscription. The unlock
 * command either unlocks the group through UserModel or, when coins are short, opens a coin
 * purchase panel. Public handlers for item, unlock and hint events refresh the bound properties,
 * and Selected and Unlocking together gate selecting and unselecting.
 */
#define EVDAFEN_DEBUG_TRACE

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.ViewModels;
using UnityEngine;
using LanteFen.Models;
using LanteFen.Messages;
using LanteFen.Models.DB;

namespace LanteFen.ViewModels {
public class TileGroupViewModel : BaseViewModel {

	// -----------------------------------------------------------------------
	#region Data classes for message passing
	public class Parameters {
	
		/// <summary>
		/// Key for every UserModel lookup in Init.
		/// </summary>
		public int TileGroupId {
			get; set;
		}
		
	}
	#endregion
			
	// -----------------------------------------------------------------------
	#region Members
	
	private UserTileGroup _userTileGroup;
	private bool _selected;
	private bool _showHintButton;
	private bool _showUnlockPanel;
	private bool _canUnlock;
	/// <summary>
	/// The Unlocking setter writes both this flag and the start time below.
	/// </summary>
	private bool _unlocking;
	private float _unlockingStartGameTime;
	private string _unlockMessage;
	private bool _focusCamera;
	private bool _isAdjacent;
	/// <summary>
	/// Kept so ButtonclickMessage can remove the subscription made in DoSelect.
	/// </summary>
	private MvxSubscriptionToken _onButtonClickedToken;
	
	private ICommand _selectCommand;
	private ICommand _unselectCommand;
	private ICommand _startUnlockCommand;
	private ICommand _unlockCommand;
	/// <summary>
	/// Created up front so Init can add to it directly.
	/// </summary>
	private ObservableCollection<ItemElementViewModel> _list = new ObservableCollection<ItemElementViewModel>();
	
	#endregion
	
	// -----------------------------------------------------------------------
	#region Properties
	public LanteFen.Models.DB.TileGroup TileGroup {
		get; set;
	}
	
	public LanteFen.Models.DB.UserTileGroup UserTileGroup {
		get {
			return this._userTileGroup;
		}
		
		set {
			this._userTileGroup = value;
			RaisePropertyChanged(() => UserTileGroup);
		}
	}
	
	public int PositionX {
		get; set;
	}
	
	public int PositionZ {
		get; set;
	}
	
	public bool Selected {
		get {
			return this._selected;
		}
		
		set {
			if(this._selected == value) return;
			this._selected = value;
			RaisePropertyChanged(() => Selected);
		}
	}
	
	public IEnumerable<UserTile> UserTileList {
		get; set;
	}
	
	/// <summary>
	/// Queried again on every read rather than cached, and needs TileGroup to be set, so read it
	/// only after Init.
	/// </summary>
	public IEnumerable<UserStructure> UserStructureList {
		get {
			return UserModel.GetUserStructuresByTileGroupId(TileGroup.TileGroupId);
		}
	}
	
	public bool ShowHintButton {
		get {
			return this._showHintButton;
		}
		
		set {
			if(this._showHintButton == value) return;
			this._showHintButton = value;
			RaisePropertyChanged(() => ShowHintButton);
		}
	}
	
	public bool ShowUnlockPanel {
		get {
			return this._showUnlockPanel;
		}
		
		set {
			if(this._showUnlockPanel == value) return;
			this._showUnlockPanel = value;
			RaisePropertyChanged(() => ShowUnlockPanel);
		}
	}
	
	public bool CanUnlock {
		get {
			return this._canUnlock;
		}
		
		set {
			if(this._canUnlock == value) return;
			this._canUnlock = value;
			RaisePropertyChanged(() => CanUnlock);
		}
	}
	
	public bool Unlocking {
		get {
			return this._unlocking;
		}
		
		// Raises a change even when the value is the same. Setting true stamps
		// UserModel.CurrentGameTime, and setting false resets the stamp to 0.
		set {
			this._unlocking = value;
			this._unlockingStartGameTime = value? UserModel.CurrentGameTime : 0f;
			RaisePropertyChanged(() => Unlocking);
		}
	}
	
	/// <summary>
	/// Read-only; it changes only through the Unlocking setter.
	/// </summary>
	public float UnlockingStartGameTime {
		get {
			return this._unlockingStartGameTime;
		}
	}
	
	public string UnlockMessage {
		get {
			return _unlockMessage;
		}
		
		set {
			if(_unlockMessage == value) return;
			_unlockMessage = value;
			RaisePropertyChanged(() => UnlockMessage);
		}
	}
	
	public bool FocusCamera {
		get {
			return this._focusCamera;
		}
		
		// No equality check, so setting true again notifies the view again.
		set {
			this._focusCamera = value;
			RaisePropertyChanged(() => FocusCamera);
		}
	}
	
	public bool IsAdjacent {
		get {
			return this._isAdjacent;
		}
		
		set {
			var oldValue = this._isAdjacent;
			this._isAdjacent = value;
			// Passes both the old and the new value with the change notification, even when they
			// are equal.
			RaisePropertyChanged(() => IsAdjacent, oldValue, value);
		}
	}
	
	public ObservableCollection<ItemElementViewModel> List {
		get {
			return _list;
		}
		
		set {
			_list = value;
			RaisePropertyChanged(() => List);
		}
	}
	
	#endregion
	
	// -----------------------------------------------------------------------
	
	public void Init (Parameters parameters) {
		this.TileGroup = UserModel.GetTileGroup(parameters.TileGroupId);
		this.UserTileGroup = UserModel.GetUserTileGroup(parameters.TileGroupId);
		this.UserTileList = UserModel.GetUserTileListByTileGroupId(parameters.TileGroupId);
		// Group ids are 1-based and fill rows left to right. With 4 columns and a size of 10 on
		// each axis, id 6 gives (5 % 4) * 10 = 10 for X and (5 / 4) * 10 = 10 for Z, using integer
		// division.
		this.PositionX = (this.TileGroup.TileGroupId - 1) % UserModel.TileGroupColumns * UserModel.TileGroupSizeX;
		this.PositionZ = (this.TileGroup.TileGroupId - 1) / UserModel.TileGroupColumns * UserModel.TileGroupSizeZ;
		this.IsAdjacent = UserModel.HasAdjacentTileGroup(parameters.TileGroupId);
		
		// Items are appended and List is not cleared first.
		foreach (var tileGroupItemRequirement in UserModel.GetTileGroupItemRequirementByTileGroupId(parameters.TileGroupId)) {
			List.Add(CreateViewModel(tileGroupItemRequirement));
		}
		
		// Must come after TileGroup is set, because UpdateUnlockMessage reads its id and unlock
		// level.
		UpdateUnlockMessage();
	}
	
	/// <summary>
	/// Maps a requirement row's ItemId and Quantity onto the item view model's ItemId and
	/// RequireQuantity.
	/// </summary>
	private ItemElementViewModel CreateViewModel(TileGroupItemRequirement tileGroupItemRequirement) {
		var viewModel = new ItemElementViewModel();
		viewModel.Init(new BaseItemElementViewModel.Parameters {
			ItemId = tileGroupItemRequirement.ItemId,
			RequireQuantity = tileGroupItemRequirement.Quantity,
		});
		return viewModel;
	}
	
	// -----------------------------------------------------------------------
	protected override void Dispose (bool disposing) {
		if(disposing) {
		}
		
		base.Dispose(disposing);
	}
	
	#region Event handler
	// -----------------------------------------------------------------------
	// Events
	
	public void OnUserItemQuantityChanged (object sender, UserItemQuantityChangedEventArgs e) {
		// Item counts feed the item requirement check, so the label and CanUnlock are recomputed
		// on each change.
		UpdateUnlockMessage();
		if(ShowUnlockPanel) {
			UpdateUnlockMessage();
		}
	}
	
	/// <summary>
	/// Clears the selection, the panel and unlocking, which also zeroes the start time. It then
	/// reloads the user's record so bindings see the group's new state.
	/// </summary>
	public void OnUserTileGroupUnlocked () {
		Mvx.TaggedTrace (GetType().Name, "OnUserTileGroupUnlocked");
		Selected = false;
		Mvx.TaggedTrace (GetType().Name, "Selected=false");
		ShowUnlockPanel = false;
		Mvx.TaggedTrace (GetType().Name, "ShowUnlockPanel=false");
		Unlocking = false;
		Mvx.TaggedTrace (GetType().Name, "Unlocking=false");
		UserTileGroup userTileGroup = UserModel.GetUserTileGroup(TileGroup.TileGroupId);
		Mvx.TaggedTrace (GetType().Name, "GetUserTileGroup");
		UserTileGroup = userTileGroup;
		Mvx.TaggedTrace (GetType().Name, "OnUserTileGroupUnlocked Finished");
	}
	
	public void OnAdjacentUserTileGroupUnlocked () {
		Mvx.TaggedTrace (GetType().Name, "OnAdjacentUserTileGroupUnlocked");
		// Unlocking a neighbour can make this group adjacent, so the flag is queried again.
		bool isAdjacent = UserModel.HasAdjacentTileGroup(TileGroup.TileGroupId);
		Mvx.TaggedTrace (GetType().Name, "HasAdjacentTileGroup");
		IsAdjacent = isAdjacent;
		Mvx.TaggedTrace (GetType().Name, "OnAdjacentUserTileGroupUnlocked Finished");
	}
	#endregion
	
	// -----------------------------------------------------------------------
	#region Commands
	public ICommand SelectCommand {
		get {
			// Created on first access; later reads return the same command.
			_selectCommand = _selectCommand ?? new MvxCommand(DoSelect);
			return _selectCommand;
		}
	}
	
	private void DoSelect () {
		Debug.Log("Selecting");
		Mvx.TaggedTrace (GetType().Name, "DoSelect Selected={0} Unlocking={1}", Selected, Unlocking);
		// Stops a second selection, and with it a second button click subscription, and blocks
		// selection while an unlock is running.
		if(Selected || Unlocking) return;
		
		// while in tutorial the tiles may not be selected
		if(!UserModel.IsTutorialEnded() || !UserModel.IsUserTutorialFinished(TutorialId.FactoryCrafting)) return;
		
		// No selecting while another UI panel is open.
		if(UserModel.UserData.IsUIPanelOpened) return;
		
		
		// These checks only log; the tutorial guard above has already returned when the tutorial
		// is unfinished.
		if(UserModel.IsUserTutorialFinished(TutorialId.FactoryCrafting)){
			Debug.Log("Factory crafting tutorial is done");
		}
		
		Debug.Log("Tutorial seems to be finished!!");
		
		Mvx.TaggedTrace (GetType().Name, "DoSelect");
		Selected = true;
		ShowHintButton = false;
		
		// Subscribes before the panel opens, so the next ButtonClickMessage, from any button,
		// unselects this group.
		_onButtonClickedToken = this.Subscribe<ButtonClickMessage>(ButtonclickMessage, null);
		this.ShowViewModel<TileGroupPanelViewModel>(new TileGroupPanelViewModel.Parameters {
			TileGroupId = TileGroup.TileGroupId,
			UpdateUIProcess = true,
		}, true);
	}
	
	/// <summary>
	/// Unsubscribes after the first click, so each selection handles exactly one click.
	/// </summary>
	private void ButtonclickMessage (ButtonClickMessage message) {
		DoUnselect();
		Unsubscribe(_onButtonClickedToken);
	}
	
	public ICommand UnselectCommand {
		get {
			_unselectCommand = _unselectCommand ?? new MvxCommand(DoUnselect);
			return _unselectCommand;
		}
	}
	
	private void DoUnselect () {
		Mvx.TaggedTrace (GetType().Name, "DoUnselect Selected={0} Unlocking={1}", Selected, Unlocking);
		// Does nothing while unselected or while an unlock is running.
		if(!Selected || Unlocking) return;
		Mvx.TaggedTrace (GetType().Name, "DoUnselect");
		Selected = false;
		ShowUnlockPanel = false;
	}
	
	public ICommand StartUnlockCommand {
		get {
			_startUnlockCommand = _startUnlockCommand ?? new MvxCommand(DoStartUnlock);
			return _startUnlockCommand;
		}
	}
	
	private void DoStartUnlock () {
	}
	
	public ICommand UnlockCommand {
		get {
			_unlockCommand = _unlockCommand ?? new MvxCommand(DoUnlock);
			return _unlockCommand;
		}
	}
	
	/// <summary>
	/// Checks the reason flags in a fixed order, and the first set flag decides the label. For
	/// example, NotEnoughLevel together with ItemRequirement shows the level message. When only
	/// NotEnoughCoin is set, the button stays enabled as "Unlock" so DoUnlock can offer coins. If
	/// no listed flag is set, the message keeps its previous text and CanUnlock stays false.
	/// </summary>
	public void UpdateUnlockMessage () {
		CannotUnlockTileReason cannotUnlockReason;
		CanUnlock = UserModel.CanUnlockUserTileGroup(TileGroup.TileGroupId, out cannotUnlockReason);
		if(CanUnlock) {
			UnlockMessage = "Unlock";
			CanUnlock = true;
		}
		else if((cannotUnlockReason & CannotUnlockTileReason.NotAvailable) != 0) {
			UnlockMessage = "Can't unlock this land yet";
			CanUnlock = false;
		}
		else if((cannotUnlockReason & CannotUnlockTileReason.QuestRequirement) != 0) {
			UnlockMessage = "Locked by quest";
			CanUnlock = false;
		}
		else if((cannotUnlockReason & CannotUnlockTileReason.NoAdjacentTileGroup) != 0) {
			UnlockMessage = "Unlock a land nearby first";
			CanUnlock = false;
		}
		else if((cannotUnlockReason & CannotUnlockTileReason.NotEnoughLevel) != 0) {
			UnlockMessage = "Need level " + TileGroup.UnlockLevel + " to unlock";
			CanUnlock = false;
		}
		else if((cannotUnlockReason & CannotUnlockTileReason.ItemRequirement) != 0) {
			UnlockMessage = "Not enough items";
			CanUnlock = false;
		}
		else if((cannotUnlockReason & CannotUnlockTileReason.NotEnoughCoin) != 0) {
			UnlockMessage = "Unlock";
			CanUnlock = true;
		}
	}
	
	private void DoUnlock () {
		Mvx.TaggedTrace (GetType().Name, "DoUnlock");
		CannotUnlockTileReason cannotUnlockReason;
		// Checks again at click time, because items or coins may have changed since the label was
		// built.
		if(UserModel.CanUnlockUserTileGroup(TileGroup.TileGroupId, out cannotUnlockReason)) {
			UserModel.UnlockUserTileGroup(TileGroup.TileGroupId);
		}
		else if((cannotUnlockReason & CannotUnlockTileReason.NotEnoughCoin) != 0) {
			// Asks for the shortfall. For example, a price of 500 and a balance of 320 gives 180
			// coins.
			this.ShowViewModel<IapProductPanelViewModel>(new IapProductPanelViewModel.Parameters {
				CoinAmount = this.TileGroup.BuyCoin - UserModel.UserData.UserCoin,
				ActionType = "buy_land",
				SelectedProductType = "coin",
				UpdateUIProcess = false,
			}, false);
			// Resets the tile so it can be selected again once the purchase panel is shown. For
			// other reasons nothing happens.
			Selected = false;
			Mvx.TaggedTrace (GetType().Name, "Selected=false");
			ShowUnlockPanel = false;
			Mvx.TaggedTrace (GetType().Name, "ShowUnlockPanel=false");
			Unlocking = false;
			Mvx.TaggedTrace (GetType().Name, "Unlocking=false");
		}
	}
	#endregion
	
	public void OnTileGroupHint (TileGroupHintMessage message) {
		// Hint messages are broadcast, so messages for other groups are ignored.
		if(TileGroup.TileGroupId != message.TileGroupId) return;
		ShowHintButton = message.ShowHintButton;
		FocusCamera = message.FocusCamera;
	}
}
}
