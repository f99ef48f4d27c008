/*
 * Drives one guest character's on-screen state and the actions the player can take on that guest.
 * Init reads the guest's house, facility and item-order desires from UserModel and fills the
 * display properties. It then subscribes weakly to the character's state properties and to model
 * events, so the satisfied and rejected flags recompute whenever they change. Taps enter through
 * DoCharacterClick, which dispatches on the ActionType string, while tutorial state read from
 * UserModel blocks or redirects most actions. Rewards are shown through InteractionRequest objects
 * whose after-effect callbacks do the actual earning, and an order serve runs
 * CompleteUserItemOrderMessage → OnCompleteUserItemOrder → give-item effect → RewardUserItemOrder.
 */
#define EVDAFEN_DEBUG_TRACE

using System;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.CrossCore;
using Cirrious.CrossCore.WeakSubscription;
using UnityEngine;
using EvdaFen;
using LanteFen.Interactivity;
using LanteFen.Models;
using LanteFen.Models.DB;
using LanteFen.Messages;
using LanteFen.Services;

namespace LanteFen.ViewModels
{
    public class GuestViewModel : UserCharacterViewModel
	{
		/// <summary>
		/// Gem cost shown for rushing an interaction. Init, OnActionChanged and
		/// ShowRushPanelButtonClick each overwrite it, and DoAssignGuestInteract forwards it to the
		/// no-free-staff panel. DoRushButtonClick does not read it and computes its own time-scaled
		/// price instead.
		/// </summary>
		int _rushCost;
		public int RushCost {
			get { return _rushCost; }
			set { 
				_rushCost = value;
				RaisePropertyChanged(() => RushCost);
			}
		}

		/// <summary>
		/// Filled together with InteractionName from the GuestInteraction record whenever the guest
		/// is, or becomes, "interact".
		/// </summary>
		string _interactionIconName;
		public string InteractionIconName {
			get { return _interactionIconName; }
			set { 
				_interactionIconName = value;
				RaisePropertyChanged(() => InteractionIconName);
			}
		}

		string _interactionName;
		public string InteractionName {
			get { return _interactionName; }
			set { 
				_interactionName = value;
				RaisePropertyChanged(() => InteractionName);
			}
		}

		float _remainingTime;
		public float RemainingTime {
			get { return _remainingTime; }
			set { 
				_remainingTime = value;
				RaisePropertyChanged(() => RemainingTime);
			}
		}

		/// <summary>
		/// Nested view model for the guest's active item order. Init creates it only when the order
		/// record exists, and RewardUserItemOrder or OnUserItemOrderDropped set it back to null.
		/// Most order handlers check it for null and do nothing without it.
		/// </summary>
		UserItemOrderViewModel _userItemOrderViewModel;
		public UserItemOrderViewModel UserItemOrderViewModel {
			get { return _userItemOrderViewModel; }
			set { 
				_userItemOrderViewModel = value;
				RaisePropertyChanged(() => UserItemOrderViewModel);
			}
		}

		/// <summary>
		/// Set when a matching completion message is handled and cleared by RewardUserItemOrder or
		/// OnUserItemOrderDropped. While it is true, DoItemOrderButtonClicked will not start
		/// another serve of the same order.
		/// </summary>
		bool _isGiving;

		/// <summary>
		/// Set by OnUserCharacterDesireStructureHinted for this guest. While it is non-null,
		/// tapping an idle or leaving guest that is not tipping opens the hint panel instead of the
		/// desire panel.
		/// </summary>
		StructureRating _hintedDesireStructureRating;
		public StructureRating HintedDesireStructureRating {
			get { return _hintedDesireStructureRating; }
			set { 
				if (_hintedDesireStructureRating == value) return;
				_hintedDesireStructureRating = value;
				RaisePropertyChanged(() => HintedDesireStructureRating);
			}
		}

		/// <summary>
		/// Setters that have the equality guard skip the notification when the value is unchanged.
		/// Setters without it, such as ShowRushPanel, notify on every assignment, even of the same
		/// value.
		/// </summary>
		bool _showItemEffectPanel = false;
		public bool ShowItemEffectPanel {
			get { return _showItemEffectPanel; }
			set { 
				if (_showItemEffectPanel == value) return;
				_showItemEffectPanel = value;
				RaisePropertyChanged(() => ShowItemEffectPanel);
			}
		}

		bool _showRushPanel = false;
		public bool ShowRushPanel {
			get { return _showRushPanel; }
			set { 
				_showRushPanel = value;
				RaisePropertyChanged(() => ShowRushPanel);
			}
		}

		bool _showDesirePanel = false;
		public bool ShowDesirePanel {
			get { return _showDesirePanel; }
			set { 
				if (_showDesirePanel == value) return;
				_showDesirePanel = value;
				RaisePropertyChanged(() => ShowDesirePanel);
			}
		}

		/// <summary>
		/// Structure the guest wants to visit as a house. It stays null when DesireHouseStructureId
		/// is not positive, which also leaves DesireHouseRating null and skips the house branch of
		/// OnDesireStateChanged.
		/// </summary>
		Structure _desireHouse;
		public Structure DesireHouse {
			get { return _desireHouse; }
			set { 
				if (_desireHouse == value) return;
				_desireHouse = value;
				RaisePropertyChanged(() => DesireHouse);
			}
		}

		StructureRating _desireHouseRating;
		public StructureRating DesireHouseRating {
			get { return _desireHouseRating; }
			set { 
				if (_desireHouseRating == value) return;
				_desireHouseRating = value;
				RaisePropertyChanged(() => DesireHouseRating);
			}
		}

		/// <summary>
		/// Computed in OnDesireStateChanged. It is true once the house state is "served", while
		/// HouseUnsatisfied is true when staying time has reached zero with the state still
		/// "present". Both false means the desire is still open.
		/// </summary>
		bool _houseSatisfied;
		public bool HouseSatisfied {
			get { return _houseSatisfied; }
			set { 
				_houseSatisfied = value;
				RaisePropertyChanged(() => HouseSatisfied);
			}
		}

		bool _houseUnsatisfied;
		public bool HouseUnsatisfied {
			get { return _houseUnsatisfied; }
			set { 
				_houseUnsatisfied = value;
				RaisePropertyChanged(() => HouseUnsatisfied);
			}
		}

		/// <summary>
		/// Facility counterpart of DesireHouse, with the same null rules driven by
		/// DesireFacilityStructureId.
		/// </summary>
		Structure _desireFacility;
		public Structure DesireFacility {
			get { return _desireFacility; }
			set { 
				if (_desireFacility == value) return;
				_desireFacility = value;
				RaisePropertyChanged(() => DesireFacility);
			}
		}

		StructureRating _desireFacilityRating;
		public StructureRating DesireFacilityRating {
			get { return _desireFacilityRating; }
			set { 
				if (_desireFacilityRating == value) return;
				_desireFacilityRating = value;
				RaisePropertyChanged(() => DesireFacilityRating);
			}
		}

		/// <summary>
		/// Same rules as HouseSatisfied and HouseUnsatisfied, but read from DesireFacilityState.
		/// </summary>
		bool _facilitySatisfied;
		public bool FacilitySatisfied {
			get { return _facilitySatisfied; }
			set { 
				_facilitySatisfied = value;
				RaisePropertyChanged(() => FacilitySatisfied);
			}
		}

		bool _facilityUnsatisfied;
		public bool FacilityUnsatisfied {
			get { return _facilityUnsatisfied; }
			set { 
				_facilityUnsatisfied = value;
				RaisePropertyChanged(() => FacilityUnsatisfied);
			}
		}

		/// <summary>
		/// Rating of the structure the guest was sent to by a desire button.
		/// ShowForceAIStructureButton is the flag OnStopForceAI checks to know a send is active.
		/// </summary>
		StructureRating _forceAIStructureRating;
		public StructureRating ForceAIStructureRating {
			get { return _forceAIStructureRating; }
			set { 
				_forceAIStructureRating = value;
				RaisePropertyChanged(() => ForceAIStructureRating);
			}
		}

		/// <summary>
		/// One token shared by the not-available alert and both no-staff alerts. Each new Subscribe
		/// overwrites it, and whichever handler fires unsubscribes the token stored at that moment.
		/// </summary>
		MvxSubscriptionToken _onButtonClickedToken;
		/// <summary>
		/// Stored just before the not-available alert opens, so GoToNotAvailableUserStructure can
		/// look up the structure after the Go click.
		/// </summary>
		StructureRating _notAvailableStructureRating;

		bool _showForceAIStructureButton;
		public bool ShowForceAIStructureButton {
			get { return _showForceAIStructureButton; }
			set { 
				_showForceAIStructureButton = value;
				RaisePropertyChanged(() => ShowForceAIStructureButton);
			}
		}

		/// <summary>
		/// Hidden whenever the guest leaves idle, opens a desire or order panel, or is sent to a
		/// structure. OnStopForceAI shows it again only while staying time remains.
		/// </summary>
		bool _showForceAIThoughtBubble;
		public bool ShowForceAIThoughtBubble {
			get { return _showForceAIThoughtBubble; }
			set { 
				_showForceAIThoughtBubble = value;
				RaisePropertyChanged(() => ShowForceAIThoughtBubble);
			}
		}

		/// <summary>
		/// Item requested by the guest's order. Init sets it only when the order record exists, and
		/// a non-null value enables the item branch of OnDesireStateChanged.
		/// </summary>
		Item _desireItem;
		public Item DesireItem {
			get { return _desireItem; }
			set { 
				if (_desireItem == value) return;
				_desireItem = value;
				RaisePropertyChanged(() => DesireItem);
			}
		}

		/// <summary>
		/// ItemSatisfied and ItemRejected are recomputed from DesireItemOrderState, being "served"
		/// or "rejected" respectively.
		/// </summary>
		bool _itemSatisfied;
		public bool ItemSatisfied {
			get { return _itemSatisfied; }
			set { 
				_itemSatisfied = value;
				RaisePropertyChanged(() => ItemSatisfied);
			}
		}

		bool _itemRejected;
		public bool ItemRejected {
			get { return _itemRejected; }
			set { 
				_itemRejected = value;
				RaisePropertyChanged(() => ItemRejected);
			}
		}

		/// <summary>
		/// The three rare slots receive the first three expansion items listed for this guest's
		/// character. Slots without a matching item stay null, and any item past the third is not
		/// shown.
		/// </summary>
		Item _itemOrderPanelRareItem1;
		public Item ItemOrderPanelRareItem1 {
			get { return _itemOrderPanelRareItem1; }
			set { 
				if (_itemOrderPanelRareItem1 == value) return;
				_itemOrderPanelRareItem1 = value;
				RaisePropertyChanged(() => ItemOrderPanelRareItem1);
			}
		}

		Item _itemOrderPanelRareItem2;
		public Item ItemOrderPanelRareItem2 {
			get { return _itemOrderPanelRareItem2; }
			set { 
				if (_itemOrderPanelRareItem2 == value) return;
				_itemOrderPanelRareItem2 = value;
				RaisePropertyChanged(() => ItemOrderPanelRareItem2);
			}
		}

		Item _itemOrderPanelRareItem3;
		public Item ItemOrderPanelRareItem3 {
			get { return _itemOrderPanelRareItem3; }
			set { 
				if (_itemOrderPanelRareItem3 == value) return;
				_itemOrderPanelRareItem3 = value;
				RaisePropertyChanged(() => ItemOrderPanelRareItem3);
			}
		}

		/// <summary>
		/// Cleared whenever an order is served, skipped, rejected, dropped or rewarded.
		/// DoCloseItemOrderPanel also clears it, except during the item-order tutorial.
		/// </summary>
		bool _showItemOrderPanel = false;
		public bool ShowItemOrderPanel {
			get { return _showItemOrderPanel; }
			set { 
				_showItemOrderPanel = value ;
				RaisePropertyChanged(() => ShowItemOrderPanel);
			}
		}

		/// <summary>
		/// Refreshed only when the active order's item type is "crafted". For other orders, the
		/// previous value stays.
		/// </summary>
		bool _hasCraftMaterial;
		public bool HasCraftMaterial {
			get { return _hasCraftMaterial; }
			set { 
				_hasCraftMaterial = value;
				RaisePropertyChanged(() => HasCraftMaterial);
			}
		}

		/// <summary>
		/// Mirrors UserModel.CanCompleteUserItemOrder for the active order. It is refreshed in
		/// Init, on every item quantity change, and through UpdateCanCompleteCommand.
		/// </summary>
		bool _canCompleteItemOrder;
		public bool CanCompleteItemOrder {
			get { return _canCompleteItemOrder; }
			set { 
				_canCompleteItemOrder = value;
				RaisePropertyChanged(() => CanCompleteItemOrder);
			}
		}

		bool _updateInteractionUI;
		public bool UpdateInteractionUI {
			get { return _updateInteractionUI; }
			set { 
				_updateInteractionUI = value;
				RaisePropertyChanged(() => UpdateInteractionUI);
			}
		}

		/// <summary>
		/// The view listens on these lazily created requests. Each carries a CollectEffect whose
		/// OnAfterEffect callback (EarnCoin, EarnGem, EarnXp, RewardUserItemOrder) applies the
		/// actual change, so currency is not added directly where the request is raised.
		/// </summary>
		InteractionRequest<CollectEffect<int>> _displayCoinRequest;
		public InteractionRequest<CollectEffect<int>> DisplayCoinRequest
		{
			get { return _displayCoinRequest ?? (_displayCoinRequest = new InteractionRequest<CollectEffect<int>>()); }
		}

		InteractionRequest<CollectEffect<int>> _displayGemRequest;
		public InteractionRequest<CollectEffect<int>> DisplayGemRequest
		{
			get { return _displayGemRequest ?? (_displayGemRequest = new InteractionRequest<CollectEffect<int>>()); }
		}

		InteractionRequest<CollectEffect<int>> _displayXpRequest;
		public InteractionRequest<CollectEffect<int>> DisplayXpRequest
		{
			get { return _displayXpRequest ?? (_displayXpRequest = new InteractionRequest<CollectEffect<int>>()); }
		}

		InteractionRequest<CollectEffect<Item>> _displayItemRequest;
		public InteractionRequest<CollectEffect<Item>> DisplayItemRequest
		{
			get { return _displayItemRequest ?? (_displayItemRequest = new InteractionRequest<CollectEffect<Item>>()); }
		}

		InteractionRequest<CollectEffect<Item>> _displayGiveItemRequest;
		public InteractionRequest<CollectEffect<Item>> DisplayGiveItemRequest
		{
			get { return _displayGiveItemRequest ?? (_displayGiveItemRequest = new InteractionRequest<CollectEffect<Item>>()); }
		}

		/// <summary>
		/// Raised with an animation name; this class passes "Happy" after a rejection, a market
		/// entry and a tip.
		/// </summary>
		InteractionRequest<string> _playCharacterAnimationRequest;
		public InteractionRequest<string> PlayCharacterAnimationRequest
		{
			get { return _playCharacterAnimationRequest ?? (_playCharacterAnimationRequest = new InteractionRequest<string>()); }
		}

		/// <summary>
		/// Holds the subscription to the next CameraTapMessage, which closes the desire or rush
		/// panel. DoShowGuestDesire and ShowRushPanelButtonClick reassign it, and CloseDesirePanel
		/// releases it.
		/// </summary>
		MvxSubscriptionToken _closeDesirePanelToken;
		/// <summary>
		/// Created in Init. The tip gem roll and the interaction drop rolls depend on it, so both
		/// need Init to have run first.
		/// </summary>
		System.Random _random;
		/// <summary>
		/// Copied from the completion message so that RewardUserItemOrder, which runs later from
		/// the effect callback, passes the same payment mode to CompleteUserItemOrder.
		/// </summary>
		bool _buyWithGem = false;

		/// <summary>
		/// Calls the base Init before reading UserCharacter, then builds state for each desire
		/// whose id is positive. Every present desire adds a weak subscription on its state
		/// property that leads to OnDesireStateChanged. Each subscription is handed to
		/// AddDisposable.
		/// </summary>
		public override void Init(Parameters parameters)
		{	
			base.Init(parameters);
			_random = new System.Random();

			if (UserCharacter.DesireHouseStructureId > 0) {
				DesireHouse = UserModel.GetStructure(UserCharacter.DesireHouseStructureId);
				DesireHouseRating = UserModel.GetStructureRating(UserCharacter.DesireHouseStructureId, UserCharacter.DesireHouseRating);
				AddDisposable(UserCharacter.WeakSubscribe(() => UserCharacter.DesireHouseState, OnDesireStateChanged));
				// Sets ContinueFocusCamera while the house-desire tutorial runs. OnEnterStructure
				// clears it when the guest enters a structure during that tutorial.
				if(UserModel.IsUserTutorialStarted(TutorialId.GuestHouseDesire)) {
					this.ContinueFocusCamera = true;

				}
			}

			if (UserCharacter.DesireFacilityStructureId > 0) {
				DesireFacility = UserModel.GetStructure(UserCharacter.DesireFacilityStructureId);
				DesireFacilityRating = UserModel.GetStructureRating(UserCharacter.DesireFacilityStructureId, UserCharacter.DesireFacilityRating);
				AddDisposable(UserCharacter.WeakSubscribe(() => UserCharacter.DesireFacilityState, OnDesireStateChanged));
			}

			if (UserCharacter.DesireItemOrderId > 0) {
				// The order id may point at a record that cannot be found. In that case no item,
				// nested view model or quantity subscription is created, and the guest acts as if
				// it had no item desire.
				UserItemOrder userItemOrder = UserModel.GetUserItemOrder(UserCharacter.DesireItemOrderId);
				if (userItemOrder != null) {
					DesireItem = UserModel.GetItem(userItemOrder.ItemId);
					AddDisposable(UserCharacter.WeakSubscribe(() => UserCharacter.DesireItemOrderState, OnDesireStateChanged));
					UserItemOrderViewModel userItemOrderViewModel = new UserItemOrderViewModel();
					userItemOrderViewModel.Init(new BaseUserItemOrderViewModel.Parameters { UserItemOrderId = this.UserCharacter.DesireItemOrderId });
					UserItemOrderViewModel = userItemOrderViewModel;

					// i counts expansion items in list order to pick a slot. With four items, the
					// first three fill slots 1–3 and the fourth matches no branch.
					int i = 1;
					var exitems = UserModel.GetGuestExpansionItemByCharacterId(UserCharacter.CharacterId);
					foreach (var item in exitems) {
						if (i == 1) {
							ItemOrderPanelRareItem1 = UserModel.GetItem(item.ItemId);
						} else if (i == 2) {
							ItemOrderPanelRareItem2 = UserModel.GetItem(item.ItemId);
						} else if (i == 3) {
							ItemOrderPanelRareItem3 = UserModel.GetItem(item.ItemId);
						}
						i++;
					}


					// Both flags are computed here once, because the quantity subscription added
					// next reacts only to later inventory changes.
					UpdateCanCompleteItemOrder();
					UpdateHasCraftMaterial();
					AddDisposable(UserModel.UserItemQuantityChanged.WeakSubscribe(OnUserItemQuantityChanged));
				}
			}

			// With any desire present, the flags are computed right away. They are also recomputed
			// on every ActionType change, because OnDesireStateChanged hides the thought bubble
			// for non-idle actions.
			if (DesireHouseRating != null || DesireFacilityRating != null || DesireItem != null) {
				OnDesireStateChanged();
				AddDisposable(UserCharacter.WeakSubscribe(() => this.UserCharacter.ActionType, OnDesireStateChanged));
			}
			// message subscribe
			Subscribe<CompleteUserItemOrderMessage>(OnCompleteUserItemOrder);
			// These model events fire for every guest, so each handler filters on this guest's
			// ids.
			AddDisposable(UserModel.UserCharacterDesireStructureHinted.WeakSubscribe(OnUserCharacterDesireStructureHinted));
			AddDisposable(UserModel.UserItemOrderDropped.WeakSubscribe(OnUserItemOrderDropped));
			// The initial rush cost depends on whether the guest is already interacting. Later
			// actions replace it through OnActionChanged or ShowRushPanelButtonClick.
			if (UserCharacter.ActionType == "interact") {
				GuestInteraction t = UserModel.GetGuestInteraction(UserCharacter.GuestInteractionId);
				InteractionName = t.InteractText;
				InteractionIconName = t.IconName;
				RushCost = 88;
			} else {
				RushCost = 96;
			}

			// This is a second ActionType subscription, separate from the desire one. It keeps the
			// interaction name, icon and rush cost current when the guest switches to "interact".
			AddDisposable(UserCharacter.WeakSubscribe(() => UserCharacter.ActionType, OnActionChanged));
		}

		/// <summary>
		/// Reacts only to a switch into "interact"; any other action leaves the interaction fields
		/// as they were. The default null argument lets it be called without event data.
		/// </summary>
		protected virtual void OnActionChanged(object sender, PropertyChangedEventArgs e = null)
		{
			if (UserCharacter.ActionType == "interact") {
				GuestInteraction t = UserModel.GetGuestInteraction(UserCharacter.GuestInteractionId);
				InteractionName = t.InteractText;
				InteractionIconName = t.IconName;
				RushCost = 69;
			}
		}

		/// <summary>
		/// Any inventory change can alter whether the order is craftable or completable, so both
		/// flags are recomputed. The event arguments are not inspected.
		/// </summary>
		protected virtual void OnUserItemQuantityChanged(object sender, UserItemQuantityChangedEventArgs e)
		{
			if (UserItemOrderViewModel == null)
				return;

			UpdateHasCraftMaterial();
			UpdateCanCompleteItemOrder();
		}

		void UpdateHasCraftMaterial()
		{
			if (UserItemOrderViewModel != null && UserItemOrderViewModel.Item.ItemType == "crafted")
				HasCraftMaterial = UserModel.HasCraftMaterial(UserItemOrderViewModel.Item.ItemId);
		}

		/// <summary>
		/// Lets the view trigger UpdateCanCompleteItemOrder on demand. The command does nothing
		/// while there is no active order.
		/// </summary>
		System.Windows.Input.ICommand _updateCanCompleteCommand;
		public ICommand UpdateCanCompleteCommand {
			get {
				return _updateCanCompleteCommand ?? (_updateCanCompleteCommand = new MvxCommand(() =>
					{
						UpdateCanCompleteItemOrder();
					}));
			}
		}

		void UpdateCanCompleteItemOrder()
		{
			if (UserItemOrderViewModel != null)
				CanCompleteItemOrder = UserModel.CanCompleteUserItemOrder(UserItemOrderViewModel.UserItemOrder.UserItemOrderId);
		}

		/// <summary>
		/// Forwards to the base Dispose; the disposing branch adds no work of its own.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing) {
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Dispatches a tap by ActionType. "order" goes to the order button flow. "leaving" or
		/// "idle" tips if the guest is leaving and fully satisfied, otherwise shows a pending hint
		/// or the desire panel. "request_interact" asks for staff, and an "interact" whose
		/// ProcessProgress is still below 1.0 opens the rush panel. Any other state, including a
		/// completed interaction, is only traced.
		/// </summary>
		protected override void DoCharacterClick()
		{
			base.DoCharacterClick();
			if (UserCharacter.ActionType == "order")
				DoItemOrderButtonClicked();
			else if (UserCharacter.ActionType == "leaving" || UserCharacter.ActionType == "idle") {
				if (IsGuestFullySatisfied() && UserCharacter.ActionType == "leaving") {
					DoGiveTips();
				} else if (HintedDesireStructureRating != null) {
					DoDesireStructureHint();
				} else {
					DoShowGuestDesire();
				}
			} else if (UserCharacter.ActionType == "request_interact") {
				DoAssignGuestInteract();
			} else if (UserCharacter.ActionType == "interact" && UserCharacter.ProcessProgress < 1.0f) {
				ShowRushPanelButtonClick();
			}
			else
			{
				EvdaFenDebugTrace.TaggedTrace(GetType().Name, "Character ActionType = {0}", UserCharacter.ActionType);
			}
		}

		/// <summary>
		/// Completion messages reach every guest, so only the one whose order id matches this
		/// guest's active order is handled. Payment happens here, before the give-item animation:
		/// items are spent normally, or ItemOrderSkipGem gems when BuyWithGem is set. The reward
		/// waits until the animation calls RewardUserItemOrder.
		/// </summary>
		void OnCompleteUserItemOrder(CompleteUserItemOrderMessage message)
		{
			if (UserItemOrderViewModel != null && message.UserItemOrderId == UserItemOrderViewModel.UserItemOrder.UserItemOrderId) {
				_isGiving = true;
				// Serving the "Ice" order after FactoryCrafting is finished, with BuildFactory not
				// yet started, unlocks BuildFactory. Any other serve instead publishes a message
				// that closes the tutorial dialog panel.
				if (UserModel.IsUserTutorialFinished(TutorialId.FactoryCrafting) &&  UserItemOrderViewModel.Item.ItemId == UserModel.GetItem("Ice").ItemId && !UserModel.IsUserTutorialStarted(TutorialId.BuildFactory)) {
					Debug.LogError("Completed item order ice!!!!");
					UserModel.CheckUserTutorialUnlocked(TutorialId.BuildFactory);
					UserModel.IsUserTutorialStarted(TutorialId.BuildFactory);
				} else {
					TutorialDialogMessage msg = new TutorialDialogMessage(this)
					{
						ClosePanel = true				
					};
					Publish(msg);
				}
				IMvxSound.Play("ServeItem");
				// Stored before payment so the deferred RewardUserItemOrder reports the same mode
				// to UserModel.
				_buyWithGem = message.BuyWithGem;
				if(_buyWithGem == false)
					UserModel.SpendItem(UserItemOrderViewModel.Item.ItemId, UserItemOrderViewModel.UserItemOrder.Quantity);
				else {
					// Only the statistics logging is marshalled to the main thread; the gem spend
					// below runs on the calling thread.
					InvokeOnMainThread(() =>
					{
						IStatisticsService.LogGemUse(StatisticsService.GemAction.restock, UserItemOrderViewModel.Item.ItemOrderSkipGem, string.Empty, 0, UserItemOrderViewModel.Item.ItemName, string.Empty);
						IStatisticsService.LogIapActionSequence("gem", 0, "skip_item_order_" + UserItemOrderViewModel.Item.ItemSpriteName, UserItemOrderViewModel.Item.ItemOrderSkipGem, string.Empty);
					});
					UserModel.SpendGem(UserItemOrderViewModel.Item.ItemOrderSkipGem, "GuestSkipOrder");
				}
				// Stays true while the give-item effect plays; RewardUserItemOrder clears it first
				// thing.
				ShowItemEffectPanel = true;
				RaiseRequest(DisplayGiveItemRequest, new CollectEffect<Item>
				{
					Value = UserItemOrderViewModel.Item,
					OnAfterEffect = RewardUserItemOrder
				});
				IStatisticsService.IncrementCounter("guest_item_served");
			}
		}

		/// <summary>
		/// Adapter with the event-handler signature used by the weak property subscriptions. It
		/// ignores its arguments and recomputes every flag.
		/// </summary>
		void OnDesireStateChanged(object sender, PropertyChangedEventArgs e)
		{
			OnDesireStateChanged();
		}

		/// <summary>
		/// Only desires that exist are recomputed, so flags for absent desires keep their default
		/// false. Example: RemainStayingTime 0 with house state "present" gives HouseSatisfied
		/// false and HouseUnsatisfied true. With "served", the house is satisfied whatever the
		/// time.
		/// </summary>
		void OnDesireStateChanged()
		{
			if (DesireHouseRating != null) {
				HouseSatisfied = UserCharacter.DesireHouseState == "served";
				HouseUnsatisfied = UserCharacter.RemainStayingTime == 0 && UserCharacter.DesireHouseState == "present";
			}
			if (DesireFacilityRating != null) {
				FacilitySatisfied = UserCharacter.DesireFacilityState == "served";
				FacilityUnsatisfied = UserCharacter.RemainStayingTime == 0 && UserCharacter.DesireFacilityState == "present";
			}
			if (DesireItem != null) {
				ItemSatisfied = UserCharacter.DesireItemOrderState == "served";
				ItemRejected = UserCharacter.DesireItemOrderState == "rejected";
			}
			// A non-idle action hides the thought bubble. Returning to idle does not show it again
			// here.
			if (UserCharacter.ActionType != "idle") {
				ShowForceAIThoughtBubble = false;
			}
		}

		ICommand _houseDesireCommand;
		public ICommand HouseDesireCommand {
			get {
				return _houseDesireCommand ?? (_houseDesireCommand = new MvxCommand(() => {
					OnHouseDesireButton();
				}));
			}
		}

		/// <summary>
		/// Ignored during the craft tutorials. If the wanted house at that rating is not owned, the
		/// build panel opens with the house hinted. If it is owned, the desire is still open and
		/// the guest is idle, the guest is sent there. When no owned instance is currently
		/// available, an alert offering "Go" is shown instead.
		/// </summary>
		void OnHouseDesireButton()
		{
			if (UserModel.IsUserTutorialStarted(TutorialId.StartCraftTutorial) || UserModel.IsUserTutorialStarted(TutorialId.FactoryCrafting)) {
				return;
			}
			if (DesireHouseRating != null) {
				if (!UserModel.IsOwnedStructure(DesireHouseRating.StructureId, DesireHouseRating.Rating)) {
					ShowViewModel<BuildStructurePanelViewModel>(new BuildStructurePanelViewModel.Parameters
					{
						StructureType = "house",
						HintedStructureId = DesireHouseRating.StructureId,
						UpdateUIProcess = true
					}, true);
				} else
				if (HouseSatisfied == false && HouseUnsatisfied == false && UserCharacter.ActionType == "idle") {
					Publish(new CameraTapMessage(this));
					if (!UserModel.HasAvailableUserStructure(DesireHouseRating.StructureId)) {
						// The rating must be stored before subscribing, because
						// GoToNotAvailableUserStructure reads it when the alert button is clicked.
						_notAvailableStructureRating = DesireHouseRating;
						_onButtonClickedToken = Subscribe<ButtonClickMessage>(GoToNotAvailableUserStructure);
						ShowViewModel<AlertViewModel>(new AlertViewModel.Parameters
						{
							Message = "Your " + DesireHouse.DisplayName + " is either being built or upgraded.",
							ButtonTexts = "Go",
							UpdateUIProcess = true
						}, true);
					} else {
						Structure structure = UserModel.GetStructure(DesireHouseRating.StructureId);
						InvokeOnMainThread(() =>
						{
							IStatisticsService.LogGuestOutsideFactory(StatisticsService.GuestOutsideFactoryAction.send, structure.StructureName, string.Empty, (Character as LanteFen.Models.DB.Guest).Tier);
						});
						// ForceAIState "house" marks the send; OnStopForceAI undoes it by writing
						// "none" and hiding the stop button.
						UserCharacter.ForceAIState = "house";
						ForceAIStructureRating = DesireHouseRating;
						ShowForceAIStructureButton = true;
						ShowForceAIThoughtBubble = false;
					}
				}
			}
		}

		ICommand _facilityDesireCommand;
		public ICommand FacilityDesireCommand {
			get {
				return _facilityDesireCommand ?? (_facilityDesireCommand = new MvxCommand(() => {
					OnFacilityDesireButton();
				}));
			}
		}

		/// <summary>
		/// Same flow as OnHouseDesireButton, applied to the facility desire. It is additionally
		/// ignored while the event tutorial runs.
		/// </summary>
		void OnFacilityDesireButton()
		{
			if (UserModel.IsUserTutorialStarted(TutorialId.StartCraftTutorial) || UserModel.IsUserTutorialStarted(TutorialId.FactoryCrafting)) {
				return;
			}
			if (UserModel.IsUserTutorialStarted(TutorialId.StartEventTutorial)) {
				return;
			}
			if (DesireFacilityRating != null) {
				if (!UserModel.IsOwnedStructure(DesireFacilityRating.StructureId, DesireFacilityRating.Rating)) {
					ShowViewModel<BuildStructurePanelViewModel>(new BuildStructurePanelViewModel.Parameters
					{
						StructureType = "facility",
						HintedStructureId = DesireFacilityRating.StructureId,
						UpdateUIProcess = true
					}, true);
				} else
				if (FacilitySatisfied == false && FacilityUnsatisfied == false && UserCharacter.ActionType == "idle") {
					Publish(new CameraTapMessage(this));
					if (!UserModel.HasAvailableUserStructure(DesireFacilityRating.StructureId)) {
						_notAvailableStructureRating = DesireFacilityRating;
						_onButtonClickedToken = Subscribe<ButtonClickMessage>(GoToNotAvailableUserStructure);
						ShowViewModel<AlertViewModel>(new AlertViewModel.Parameters
						{
							Message = "Your " + DesireFacility.DisplayName + " is either being built or upgraded.",
							ButtonTexts = "Go",
							UpdateUIProcess = true
						}, true);
					} else {
						Structure structure = UserModel.GetStructure(DesireFacilityRating.StructureId);
						InvokeOnMainThread(() =>
						{
							IStatisticsService.LogGuestOutsideFactory(StatisticsService.GuestOutsideFactoryAction.send, structure.StructureName, string.Empty, (Character as LanteFen.Models.DB.Guest).Tier);
						});
						UserCharacter.ForceAIState = "facility";
						ForceAIStructureRating = DesireFacilityRating;
						ShowForceAIStructureButton = true;
						ShowForceAIThoughtBubble = false;
					}
				}
			}
		}

		/// <summary>
		/// Runs on the next ButtonClickMessage from any source and unsubscribes first, so it fires
		/// once. It focuses the camera only when the button was "Go" and a user structure with the
		/// stored id and rating is found.
		/// </summary>
		void GoToNotAvailableUserStructure(ButtonClickMessage message)
		{
			Unsubscribe(_onButtonClickedToken);
			if (message.ButtonAction == "Go") {
				UserStructure userStructure = UserModel.GetUserStructure(_notAvailableStructureRating.StructureId, _notAvailableStructureRating.Rating, string.Empty, 0.0f);
				if (userStructure != null) {
					Publish(new FocusStructureMessage(this)
					{
						UserStructureId = userStructure.UserStructureId,
						FocusCamera = true
					});
				}
			}
		}

		ICommand _itemDesireCommand;
		public ICommand ItemDesireCommand {
			get {
				return _itemDesireCommand ?? (_itemDesireCommand = new MvxCommand(OnItemDesireButton));
			}
		}

		/// <summary>
		/// The camera tap is published before the tutorial checks. A blocked press therefore still
		/// reaches CameraTapMessage subscribers such as CloseDesirePanel.
		/// </summary>
		void OnItemDesireButton()
		{
			Publish(new CameraTapMessage(this));
			if (UserModel.IsUserTutorialStarted(TutorialId.StartCraftTutorial) || UserModel.IsUserTutorialStarted(TutorialId.FactoryCrafting)) {
				return;
			}
			if (UserModel.IsUserTutorialStarted(TutorialId.StartEventTutorial)) {
				return;
			}
			ShowViewModel<BuyItemPanelViewModel>(new BuyItemPanelViewModel.Parameters
			{
				ItemId = DesireItem.ItemId,
				UpdateUIProcess = true
			}, true);
		}

		/// <summary>
		/// Events for other guests are ignored. A hint type other than "house" or "facility" clears
		/// the current hint.
		/// </summary>
		void OnUserCharacterDesireStructureHinted(object sender, UserCharacterDesireStructureHintedEventArgs e)
		{
			if (UserCharacter.UserCharacterId != e.UserCharacterId)
				return;
			if (e.DesireHintStructureType == "house") {
				HintedDesireStructureRating = UserModel.GetStructureRating(UserCharacter.DesireHouseStructureId, UserCharacter.DesireHouseRating);
			} else if (e.DesireHintStructureType == "facility") {
				HintedDesireStructureRating = UserModel.GetStructureRating(UserCharacter.DesireFacilityStructureId, UserCharacter.DesireFacilityRating);
			} else {
				HintedDesireStructureRating = null;
			}
		}

		ICommand _stopForceAICommand;
		public ICommand StopForceAICommand {
			get {
				return _stopForceAICommand ?? (_stopForceAICommand = new MvxCommand(() => {
					OnStopForceAI();
				}));
			}
		}

		/// <summary>
		/// Acts only while a send is active. The thought bubble comes back only if the guest still
		/// has staying time.
		/// </summary>
		void OnStopForceAI()
		{
			if (ShowForceAIStructureButton) {
				UserCharacter.ForceAIState = "none";
				ShowForceAIStructureButton = false;
				if (UserCharacter.RemainStayingTime > 0) {
					ShowForceAIThoughtBubble = true;
				}
			}
		}

		/// <summary>
		/// Fetches the dropped order by id to read its owner, so the record must still be
		/// retrievable when the event fires. If it belongs to this guest, all order UI state is
		/// reset.
		/// </summary>
		void OnUserItemOrderDropped(object sender, UserItemOrderDroppedEventArgs e)
		{
			Mvx.Trace("GuestViewModel: OnUserItemOrderDropped");
			UserItemOrder userItemOrder = UserModel.GetUserItemOrder(e.UserItemOrderId);
			if (userItemOrder.UserCharacterId == UserCharacter.UserCharacterId) {
				UserItemOrderViewModel = null;
				ShowItemOrderPanel = false;
				_isGiving = false;
			}
		}

		/// <summary>
		/// Raises a single coin effect whose callback earns the coins. CollectEffect.Multiple
		/// receives it together with a coin total.
		/// </summary>
		protected void RaiseDisplayCoinRequest(int amount)
		{
			RaiseRequest(DisplayCoinRequest, new CollectEffect<int>
			{
				Value = amount,
				OnAfterEffect = EarnCoin
			});
		}

		/// <summary>
		/// Runs as the give-item effect's after-effect. It completes the order in UserModel, then
		/// rewards XP, coin and gem, each only when the order's amount is positive. XP and coin are
		/// scaled by a structure boost; gem is not. It ends with the expansion reward check and
		/// clears the order state.
		/// </summary>
		public void RewardUserItemOrder(Item item)
		{
			ShowItemEffectPanel = false;
			UserModel.CompleteUserItemOrder(UserItemOrderViewModel.UserItemOrder.UserItemOrderId, _buyWithGem);
			if (UserModel.IsUserTutorialStarted(TutorialId.GuestItemOrderDesire)) {
				Publish(new TutorialDialogMessage(this)
				{
					TutorialDialogName = "GuestItemOrderDesire3"
				});
			}

			if (UserItemOrderViewModel.UserItemOrder.EarnXp > 0) {
				// The boost uses the player's "xp" boost on the structure that produces the item,
				// multiplied by that structure's configured multiplier. Without a player boost,
				// boostRating stays 0. Example: EarnXp 40, BoostRating 2, multiplier 0.25 →
				// boostRating 0.5 → 40 × 1.5 = 60 XP.
				float boostRating = 0.0f;
				UserStructureBoost userStructureBoost = UserModel.UserStructureBoostList.Where(x => x.BoostType == "xp" 
				                                                                                && x.StructureId == item.ItemOrderStructureId).FirstOrDefault();
				if (userStructureBoost != null) {
					StructureBoost structureBoost = UserModel.StructureBoostList.Where(x => x.StructureId == item.ItemOrderStructureId && x.StructureBoostType == "xp").FirstOrDefault();

					if (structureBoost != null) {
						boostRating = userStructureBoost.BoostRating * structureBoost.BoostMultiplier;
					} else {
						Debug.LogError("Structure boost error!!!");
					}
				}
			
				// Math.Round rounds halves to even by default. For example, 3 × 1.5 = 4.5 gives 4,
				// and 5 × 1.5 = 7.5 gives 8.
				int xpAmount = (int)Math.Round(UserItemOrderViewModel.UserItemOrder.EarnXp * (1 + boostRating));
                // The income record stores the boosted amount now, while EarnXp itself runs later
                // from the effect callback.
                UserModel.UpdateUserIncomeRecord("xp", "serve_guest", xpAmount);
				RaiseRequest(DisplayXpRequest, new CollectEffect<int>
				{
					Value = xpAmount,
					OnAfterEffect = EarnXp
				});
			}
		
			if (UserItemOrderViewModel.UserItemOrder.EarnCoin > 0) {
				float boostRating = 0.0f;
				// The coin boost follows the same lookup as XP, with type "coin"; a missing
				// configured boost logs an error and leaves the bonus at 0.
				UserStructureBoost userStructureBoost = UserModel.UserStructureBoostList.Where(x => x.BoostType == "coin" 
				                                                                                && x.StructureId == item.ItemOrderStructureId).FirstOrDefault();
				if (userStructureBoost != null) {
					StructureBoost structureBoost = UserModel.StructureBoostList.Where(x => x.StructureId == item.ItemOrderStructureId && x.StructureBoostType == "coin").FirstOrDefault();
				
					if (structureBoost != null) {
						boostRating = userStructureBoost.BoostRating * structureBoost.BoostMultiplier;
					} else {
						Debug.LogError("Structure boost error!!!");
					}
				}
			
				int coinAmount = (int)Math.Round(UserItemOrderViewModel.UserItemOrder.EarnCoin * (1 + boostRating));
                UserModel.UpdateUserIncomeRecord("coin", "serve_guest", coinAmount);
				// Coins go through CollectEffect.Multiple with RaiseDisplayCoinRequest, and each
				// raised request earns through EarnCoin.
				CollectEffect.Multiple(coinAmount, RaiseDisplayCoinRequest);
			}
			
			if (UserItemOrderViewModel.UserItemOrder.EarnGem > 0) {
                UserModel.UpdateUserIncomeRecord("gem", "serve_guest", UserItemOrderViewModel.UserItemOrder.EarnGem);
				RaiseRequest(DisplayGemRequest, new CollectEffect<int>
				{
					Value = UserItemOrderViewModel.UserItemOrder.EarnGem,
					OnAfterEffect = EarnGem
				});
			}
			
			// Expansion rewards are skipped until all tutorials have ended. The order's unboosted
			// EarnXp is what gets passed in.
			if(UserModel.IsTutorialEnded()) {
				CheckUserExpansionItemReward(UserItemOrderViewModel.UserItemOrder.EarnXp);
			}
			
			// Cleared last because every step above reads UserItemOrderViewModel.
			UserItemOrderViewModel = null;
			ShowItemOrderPanel = false;
			_isGiving = false;
		}

		/// <summary>
		/// Considers only the first available reward. It is granted when the player is above its
		/// level, or exactly at its level with current XP plus earnXP reaching its XP. Example:
		/// reward at level 5 needing 300 XP, player at level 5 with 280 XP: earnXP 30 → 310,
		/// granted; earnXP 10 → 290, not granted.
		/// </summary>
		private void CheckUserExpansionItemReward(int earnXP)
		{
			// expansion pack item
			// check first user item reward is claimable?
			UserExpansionItemReward userExpansionItemReward = UserModel.GetFirstAvailableUserExpansionItemReward();
		
			if (userExpansionItemReward != null && userExpansionItemReward.Level <= UserModel.UserData.UserLevel) {
				Item expansionItem = UserModel.GetItem(userExpansionItemReward.ItemId);
				// check it's payable
				if (UserModel.UserData.UserLevel > userExpansionItemReward.Level || UserModel.UserData.UserLevel == userExpansionItemReward.Level 
				    && UserModel.UserData.UserXp + earnXP >= userExpansionItemReward.Xp) {
					// create user item reward
					bool result = UserModel.SendUserExpansionItemReward(userExpansionItemReward.UserExpansionItemRewardId);
					// The item effect is raised only after UserModel confirms the reward was sent.
					// TryCollectItem is passed as the collect callback and adds the items, and the
					// pick-up message follows the effect.
					if (result) {
						RaiseRequest(DisplayItemRequest, new CollectEffect<Item>
                         {
							Value = expansionItem,
							Quantity = userExpansionItemReward.Quantity,
							OnCollectWithQuantity = TryCollectItem,
							OnAfterEffect = PublishPickUpItemMessage,
							ShowRareEffect = true
						});
						InvokeOnMainThread(() =>
						{
							IStatisticsService.LogExpansionDrop(expansionItem.ItemName, "Guest");
						});
					} else {
						EvdaFenDebugTrace.TaggedWarning(GetType().Name, "GuestViewModel : cannot get expansion Item, CheckUserExpansionItemReward = {0}", userExpansionItemReward.UserExpansionItemRewardId);
					}
				}
			}
		}

		ICommand _showBuyItemPanelCommand;
		public ICommand ShowBuyItemPanelCommand {
			get {
				return _showBuyItemPanelCommand ?? (_showBuyItemPanelCommand = new MvxCommand(DoShowBuyItemPanel));
			}
		}

		/// <summary>
		/// Does nothing when the guest has no item desire.
		/// </summary>
		void DoShowBuyItemPanel()
		{
			if (DesireItem != null)
			{
				ShowViewModel<BuyItemPanelViewModel>(new BuyItemPanelViewModel.Parameters { 
					ItemId = DesireItem.ItemId,
					UpdateUIProcess = true
				}, true);
			}
		}

		ICommand _itemOrderButtonCommand;
		public ICommand ItemOrderButtonCommand {
			get {
				return _itemOrderButtonCommand ?? (_itemOrderButtonCommand = new MvxCommand(DoItemOrderButtonClicked));
			}
		}

		/// <summary>
		/// Runs an order tap through a chain of tutorial gates before the normal flow. Each gate
		/// that handles the tap returns immediately.
		/// </summary>
		void DoItemOrderButtonClicked()
		{
			Publish(new CameraTapMessage(this));

			// This branch handles the first "Ice" order before the craft tutorial has started or
			// finished. It rotates the camera, unlocks the craft tutorial and tops up recipe
			// materials. Example: recipe needs 3 of a material and 1 is owned → 3 − 1 = 2 are
			// granted. With none owned, 3 are granted; with 3 or more owned, nothing is.
			if (UserItemOrderViewModel != null && UserItemOrderViewModel.UserItemOrder.ItemId == UserModel.GetItem("Ice").ItemId && !UserModel.IsUserTutorialStarted(TutorialId.StartCraftTutorial) && !UserModel.IsUserTutorialFinished(TutorialId.StartCraftTutorial)) { 

				if (UserModel.UserData.IsUIPanelOpened) {
					return;
				}
				// Finds the camera by the "CameraPivot" tag; that object must exist and carry a
				// CameraController component.
				GameObject.FindGameObjectWithTag("CameraPivot").GetComponent<CameraController>().RotateAmount = 45.0f;
				Debug.Log("Check is craft tutorial is strted if not start it!!!!");
				UserModel.CheckUserTutorialUnlocked(TutorialId.StartCraftTutorial);
				foreach (ItemCraftMaterial itemCraftMaterial in UserModel.GetItemCraftMaterialListForRecipe(UserItemOrderViewModel.UserItemOrder.ItemId)) {
					UserItem userItem = UserModel.GetUserItem(itemCraftMaterial.MaterialItemId);
				
					int ownedQuantity = userItem != null ? itemCraftMaterial.Quantity - userItem.Quantity : itemCraftMaterial.Quantity;
				
					if (ownedQuantity > 0) {
						UserModel.EarnItem(itemCraftMaterial.MaterialItemId, ownedQuantity);
					}
				}

				return;
			}

			// Each started tutorial here is finished by this tap, which ends the handler, so one
			// tap advances one tutorial step.
			if (UserModel.IsUserTutorialStarted(TutorialId.SecondGuestZoom)) {
				UserModel.FinishUserTutorial(TutorialId.SecondGuestZoom);
				return;
			} 

			if (UserModel.IsUserTutorialStarted(TutorialId.StartCraftTutorial)) {
				UserModel.FinishUserTutorial(TutorialId.StartCraftTutorial);
				return;
			} 

			// Once FactoryCrafting counts as started, the tap continues only if that tutorial is
			// unfinished and the order's ItemId is 201. Every other case returns here.
			if (UserModel.IsUserTutorialStarted(TutorialId.FactoryCrafting)) {
				if (!UserModel.IsUserTutorialFinished(TutorialId.FactoryCrafting) && UserItemOrderViewModel != null && UserItemOrderViewModel.UserItemOrder.ItemId == 201) {
					Debug.Log("Factory crafting started and item clicked");
				} else {
					Debug.Log("Not letting it finish");
					return;
				}
			}

			// Normal flow, reached once the item-order tutorial has begun or finished. It focuses
			// the camera on the guest and logs the order type. Then it either completes the order
			// directly when possible, or opens the order panel.
			if (UserModel.IsUserTutorialStarted(TutorialId.GuestItemOrderDesire) || UserModel.IsUserTutorialFinished(TutorialId.GuestItemOrderDesire)) {
				if (UserItemOrderViewModel != null && UserItemOrderViewModel.Item != null && _isGiving == false) {
					Publish(new FocusUserCharacterMessage(this)
					{
						UserCharacterId = UserCharacter.UserCharacterId,
						FocusCamera = true,
						OffsetY = 0.2f
					});
					InvokeOnMainThread(() =>
					{
						if (UserItemOrderViewModel.Item.ItemType == "raw") {
							IStatisticsService.LogActionOnRawOrder(StatisticsService.OrderAction.init);
						} else {
							IStatisticsService.LogActionOnCraftedOrder(StatisticsService.OrderAction.init);
						}
					});

					if (UserModel.IsUserTutorialStarted(TutorialId.GuestItemOrderDesire)) {
						Publish(new TutorialDialogMessage(this)
						{
							TutorialDialogName = "GuestItemOrderDesire2"
						});
					}

					// A direct completion publishes CompleteUserItemOrderMessage with BuyWithGem
					// false. This same view model receives it in OnCompleteUserItemOrder, which
					// spends the items and starts the give effect.
					bool canComplete = UserModel.CanCompleteUserItemOrder(UserCharacter.DesireItemOrderId);
				
				
					if (canComplete) {
						UserItemOrder userItemOrder = UserModel.GetUserItemOrder(UserCharacter.DesireItemOrderId);
						Debug.Log("We have it!!!!!!!");
						if (UserModel.IsUserTutorialStarted(TutorialId.FactoryCrafting) && !UserModel.IsUserTutorialFinished(TutorialId.FactoryCrafting)  && UserItemOrderViewModel.UserItemOrder.ItemId == 201) {
							UserModel.FinishUserTutorial(TutorialId.FactoryCrafting);
						}
						Publish(new CompleteUserItemOrderMessage(this)
						{
							UserItemOrderId = userItemOrder.UserItemOrderId,
							BuyWithGem = false
						});
					} else {
						DoShowItemOrderPanel();
					}
				} else {
					// The third traced value is !_isGiving, so it prints true when no serve is in
					// progress.
					EvdaFenDebugTrace.TaggedTrace(GetType().Name, "GuestViewModel : UserItemOrderViewModel = {0}\nUserItemOrderViewModel.Item = {1}\n_isGiving = {2}", (UserItemOrderViewModel != null), (UserItemOrderViewModel != null && UserItemOrderViewModel.Item != null), !_isGiving);
				}
			} 
		}

		/// <summary>
		/// Opens the dedicated order panel for the guest's order, unless another UI panel is
		/// already open or the item-order tutorial has not yet begun.
		/// </summary>
		private void DoShowItemOrderPanel()
		{
			if (UserModel.IsUserTutorialStarted(TutorialId.GuestItemOrderDesire) || UserModel.IsUserTutorialFinished(TutorialId.GuestItemOrderDesire)) {
				if (UserModel.UserData.IsUIPanelOpened) {
					return;
				}
				ShowViewModel<GuestItemOrderPanelViewModel>(new BaseUserItemOrderViewModel.Parameters
				{
					UserItemOrderId = UserCharacter.DesireItemOrderId,
					UpdateUIProcess = true
				}, true);
				ShowForceAIThoughtBubble = false;
			}
		}

		ICommand _closeItemOrderPanelCommand;
		public ICommand CloseItemOrderPanelCommand {
			get {
				return _closeItemOrderPanelCommand ?? (_closeItemOrderPanelCommand = new MvxCommand(DoCloseItemOrderPanel));
			}
		}

		/// <summary>
		/// Closing is blocked while the item-order tutorial is running.
		/// </summary>
		void DoCloseItemOrderPanel()
		{
			if (UserModel.IsUserTutorialStarted(TutorialId.GuestItemOrderDesire)) {
				return;
			}
			if (ShowItemOrderPanel) {
				ShowItemOrderPanel = false;
			}
		}

		ICommand _rejectItemOrderCommand;
		public ICommand RejectItemOrderCommand {
			get {
				return _rejectItemOrderCommand ?? (_rejectItemOrderCommand = new MvxCommand(DoRejectItemOrder));
			}
		}

		/// <summary>
		/// Rejection is delegated to the nested view model's RejectCommand; the guest then plays
		/// "Happy".
		/// </summary>
		void DoRejectItemOrder()
		{
			if (UserItemOrderViewModel != null) {
				ShowItemOrderPanel = false;
				UserItemOrderViewModel.RejectCommand.Execute(null);
				RaiseRequest(PlayCharacterAnimationRequest, "Happy");
			}
		}

		ICommand _serveItemOrderCommand;
		public ICommand ServeItemOrderCommand {
			get {
				return _serveItemOrderCommand ?? (_serveItemOrderCommand = new MvxCommand(DoServeItemOrder));
			}
		}

		/// <summary>
		/// Requires enough of the item in inventory; serving is delegated to the nested view
		/// model's SellCommand. Serving item 201 during FactoryCrafting also finishes that
		/// tutorial.
		/// </summary>
		void DoServeItemOrder()
		{
			if (UserItemOrderViewModel != null && UserModel.CanSpendItem(UserItemOrderViewModel.UserItemOrder.ItemId, UserItemOrderViewModel.UserItemOrder.Quantity)) {
				Debug.Log("Serving item");

				if (UserModel.IsUserTutorialStarted(TutorialId.FactoryCrafting) &&  UserItemOrderViewModel.UserItemOrder.ItemId == 201) {
					UserModel.FinishUserTutorial(TutorialId.FactoryCrafting);
				}
				ShowItemOrderPanel = false;
				UserItemOrderViewModel.SellCommand.Execute(null);
			}
		}

		ICommand _skipItemOrderCommand;
		public ICommand SkipItemOrderCommand {
			get {
				return _skipItemOrderCommand ?? (_skipItemOrderCommand = new MvxCommand(DoSkipItemOrder));
			}
		}

		/// <summary>
		/// A skip costs the item's ItemOrderSkipGem. Without enough gems, the purchase panel opens
		/// asking for the shortfall: a skip cost of 10 with 4 gems owned requests 6.
		/// </summary>
		void DoSkipItemOrder()
		{
			if (UserItemOrderViewModel != null) {
				if (UserModel.CanSpendGem(UserItemOrderViewModel.Item.ItemOrderSkipGem)) {
					ShowItemOrderPanel = false;
					UserItemOrderViewModel.SkipCommand.Execute(null);
				} else {
					ShowViewModel<IapProductPanelViewModel>(
						new IapProductPanelViewModel.Parameters
					{
						GemAmount = UserItemOrderViewModel.Item.ItemOrderSkipGem - UserModel.UserData.UserGem,
						ItemId = UserItemOrderViewModel.Item.ItemId,
						ActionType = "restock_guest",
						SelectedProductType = "gem",
						UpdateUIProcess = false
					}, false);
				}
			}
		}

		/// <summary>
		/// Effect callback for XP. It adds XP, and any XP earned while the house-desire tutorial
		/// runs also finishes that tutorial.
		/// </summary>
		void EarnXp(int amount)
		{
			UserModel.EarnXp(amount);
			if (UserModel.IsUserTutorialStarted(TutorialId.GuestHouseDesire)) {
				UserModel.FinishUserTutorial(TutorialId.GuestHouseDesire);
			}
		}

		/// <summary>
		/// Coin and gem callbacks tag their source as "Guest" when earning.
		/// </summary>
		void EarnCoin(int amount)
		{
			UserModel.EarnCoin(amount, "Guest");
		}

		void EarnGem(int amount)
		{
			UserModel.EarnGem(amount, "Guest");
		}

		ICommand _requestInteractionCommand;
		public ICommand RequestInteractionCommand {
			get {
				return _requestInteractionCommand ?? (_requestInteractionCommand = new MvxCommand<UserCharacterViewModel.CharacterParameters>(RequestInteraction));
			}
		}

		/// <summary>
		/// Resets the character to "request_interact" with structure and spot 0, then stores the
		/// position the view reported.
		/// </summary>
		void RequestInteraction(UserCharacterViewModel.CharacterParameters parameters)
		{
			UserModel.UpdateUserCharacter(UserCharacter.UserCharacterId, "request_interact", 0, 0);
			UserModel.UpdateUserCharacterPosition(UserCharacter.UserCharacterId, parameters.PositionX, parameters.PositionZ, parameters.Rotation);
		}

		ICommand _enterStructureCommand;
		public ICommand EnterStructureCommand {
			get {
				return _enterStructureCommand ?? (_enterStructureCommand = new MvxCommand<UserCharacterViewModel.CharacterParameters>(OnEnterStructure));
			}
		}

		/// <summary>
		/// Maps the entered structure's type to the new action: "factory" becomes "order", "market"
		/// becomes "market" if the market has an item, and anything else becomes "serving". An
		/// empty market returns early, so panels and character state stay untouched.
		/// </summary>
		void OnEnterStructure(CharacterParameters parameters)
		{
			UserStructure userStructure = UserModel.GetUserStructure(parameters.ActionUserStructureId);
			Structure structure = UserModel.GetStructure(userStructure.StructureId);
			string actionType = "serving";
			if (structure.StructureType == "factory") {
				actionType = "order";
			} else if (structure.StructureType == "market") {
				if (UserModel.MarketHasItem()) {
					actionType = "market";
					RaiseRequest(PlayCharacterAnimationRequest, "Happy");
					IMvxSound.Play("MarketBuyItem");
				}
				else
					return;
			}
			ShowDesirePanel = false;
			ShowForceAIStructureButton = false;
			if (UserModel.IsUserTutorialStarted(TutorialId.GuestHouseDesire) && UserCharacter.DesireHouseStructureId > 0) {
				this.ContinueFocusCamera = false;
				Publish(new TutorialDialogMessage(this)
				{
					TutorialDialogName = "GuestHouseDesire2"
				});
			}
			// The action, structure id and spot are written first, then the position.
			UserModel.UpdateUserCharacter(UserCharacter.UserCharacterId, actionType, parameters.ActionUserStructureId, parameters.Spot);
			UserModel.UpdateUserCharacterPosition(UserCharacter.UserCharacterId, parameters.PositionX, parameters.PositionZ, parameters.Rotation);
		}

		ICommand _leaveStructureCommand;
		public ICommand LeaveStructureCommand {
			get {
				return _leaveStructureCommand ?? (_leaveStructureCommand = new MvxCommand(OnLeaveStructure));
			}
		}

		/// <summary>
		/// During the house-desire or item-order tutorial, the guest goes back to idle. Otherwise,
		/// zero remaining staying time makes it "leaving", and any time left makes it idle.
		/// </summary>
		void OnLeaveStructure()
		{
			if (UserModel.IsUserTutorialStarted(TutorialId.GuestHouseDesire)) {
				Publish(new TutorialDialogMessage(this)
				{
					TutorialDialogName = "GuestHouseDesire3"
				});
				UserModel.UpdateUserCharacter(UserCharacter.UserCharacterId, "idle", 0, 0);
				return;
			}
			if (UserModel.IsUserTutorialStarted(TutorialId.GuestItemOrderDesire)) {
				UserModel.UpdateUserCharacter(UserCharacter.UserCharacterId, "idle", 0, 0);
				return;
			}
			if (UserCharacter.RemainStayingTime == 0) {
				UserModel.UpdateUserCharacter(UserCharacter.UserCharacterId, "leaving", 0, 0);
			} else {
				UserModel.UpdateUserCharacter(UserCharacter.UserCharacterId, "idle", 0, 0);
			}
		}

		/// <summary>
		/// Shows the desire panel only after all tutorials have ended, outside the craft and event
		/// tutorials, and not while a send is active. At least one desire must exist. The panel
		/// closes on the next CameraTapMessage through CloseDesirePanel.
		/// </summary>
		void DoShowGuestDesire()
		{
			if (!UserModel.IsTutorialEnded()) {
				return;
			}

			if (UserModel.IsUserTutorialStarted(TutorialId.StartCraftTutorial) || UserModel.IsUserTutorialStarted(TutorialId.FactoryCrafting)) {
				return;
			}
			if (UserModel.IsUserTutorialStarted(TutorialId.StartEventTutorial)) {
				return;
			}
			if (ShowForceAIStructureButton)
				return;
			if (DesireHouse != null || DesireFacility != null || DesireItem != null) {
				Publish(new CameraTapMessage(this));
				Publish(new OpenGuestInfoMessage(this)
				{
					UserCharacterId = UserCharacter.UserCharacterId
				});
				InvokeOnMainThread(() =>
				{
					IStatisticsService.LogGuestOutsideFactory(StatisticsService.GuestOutsideFactoryAction.tapGuest, string.Empty, string.Empty, (Character as LanteFen.Models.DB.Guest).Tier);	
				});
				ShowForceAIThoughtBubble = false;
				ShowDesirePanel = true;
				_closeDesirePanelToken = Subscribe<CameraTapMessage>(CloseDesirePanel);
			}
		}

		ICommand _satisfactionButtonClickCommand;
		public ICommand SatisfactionButtonClickCommand {
			get {
				return _satisfactionButtonClickCommand ?? (_satisfactionButtonClickCommand = new MvxCommand(DoSatisfactionButtonClick));
			}
		}

		/// <summary>
		/// A leaving, fully satisfied guest tips; in every other state, the button shows the desire
		/// panel, subject to its own checks.
		/// </summary>
		void DoSatisfactionButtonClick()
		{
			if (IsGuestFullySatisfied() && UserCharacter.ActionType == "leaving")
				DoGiveTips();
			else
				DoShowGuestDesire();
		}

		ICommand _doRushClickCommand;
		public ICommand DoRushClickCommand {
			get {
				return _doRushClickCommand ?? (_doRushClickCommand = new MvxCommand(DoRushButtonClick));
			}
		}

		/// <summary>
		/// The price scales with the remaining interaction time: InteractRush × (end time − now) /
		/// InteractPeriod, rounded, with a floor of 2. Example: InteractRush 10 with 30 of 120 left
		/// → 2.5 → 2; with 90 left → 7.5 → 8. Gems are spent only after the rush succeeds;
		/// otherwise the purchase panel asks for the shortfall.
		/// </summary>
		void DoRushButtonClick()
		{
			UserCharacter userCharacter = UserModel.GetUserCharacter(UserCharacter.UserCharacterId);
			GuestInteraction guestInteraction = UserModel.GetGuestInteraction(userCharacter.GuestInteractionId);
			float remainingRatio = (userCharacter.InteractEndGameTime - UserModel.CurrentGameTime) / guestInteraction.InteractPeriod;
			int rushCost = (int)Math.Round(guestInteraction.InteractRush * remainingRatio);
			if (rushCost < 2)
				rushCost = 2;
			
			if (UserModel.CanSpendGem(rushCost)) {
				UserModel.RushGuestInteraction(UserCharacter.UserCharacterId);
				UserModel.SpendGem(rushCost, "RushInteraction");
				UserModel.AssignStaffToSearch();
			} else {
				ShowViewModel<IapProductPanelViewModel>(
					new IapProductPanelViewModel.Parameters
				{
					GemAmount = rushCost - UserModel.UserData.UserGem,
					ActionType = "rush_interaction",
					SelectedProductType = "gem",
					UpdateUIProcess = false
				}, false);
			}
		}

		ICommand _showRushClickCommand;
		public ICommand ShowRushPanelClickCommand {
			get {
				return _showRushClickCommand ?? (_showRushClickCommand = new MvxCommand(ShowRushPanelButtonClick));
			}
		}

		/// <summary>
		/// RushCost is set to the full InteractRush for display. The price actually charged comes
		/// from DoRushButtonClick's time-scaled formula. The camera tap is published before the
		/// close subscription is made.
		/// </summary>
		void ShowRushPanelButtonClick()
		{
			GuestInteraction guestInteraction = UserModel.GetGuestInteraction(UserCharacter.GuestInteractionId);
			this.InteractionName = guestInteraction.InteractText;
			this.InteractionIconName = guestInteraction.IconName;
			this.RushCost = guestInteraction.InteractRush;
			Publish(new FocusUserCharacterMessage(this)
			{
				UserCharacterId = UserCharacter.UserCharacterId,
				FocusCamera = true,
				OffsetY = 0.5f
			});
			Publish(new CameraTapMessage(this));
			Publish(new OpenGuestInfoMessage(this)
			{
				UserCharacterId = UserCharacter.UserCharacterId
			});
			_closeDesirePanelToken = Subscribe<CameraTapMessage>(CloseDesirePanel);
		}

		ICommand _giveTipsCommand;
		public ICommand GiveTipsCommand {
			get {
				return _giveTipsCommand ?? (_giveTipsCommand = new MvxCommand(DoGiveTips));
			}
		}

		/// <summary>
		/// Only a leaving, fully satisfied guest tips. The guest is set back to idle both locally
		/// and in UserModel, so a second tap finds it no longer leaving. The XP tip is raised even
		/// when BudgetTipsXp is zero, while coins need a positive amount.
		/// </summary>
		void DoGiveTips()
		{
			if (IsGuestFullySatisfied() && UserCharacter.ActionType == "leaving") {
				RaiseRequest(PlayCharacterAnimationRequest, "Happy");
				UserCharacter.ActionType = "idle";
				UserModel.UpdateUserCharacter(UserCharacter.UserCharacterId, "idle", 0, 0);
				GuestBudget guestBudget = UserModel.GetGuestBudgetByCharacterId(UserCharacter.CharacterId);
				// NextDouble returns a value in [0, 1). A unique guest with BudgetTipsGemChance
				// 0.1 pays gems when the roll is at most 0.1, about one tip in ten.
				float chanceToEarnGem = (float)_random.NextDouble();
				if ((Character as LanteFen.Models.DB.Guest).IsUnique && chanceToEarnGem <= guestBudget.BudgetTipsGemChance && guestBudget.BudgetTipsGem > 0) {
                    UserModel.UpdateUserIncomeRecord("gem", "guest_tips", guestBudget.BudgetTipsGem);
					RaiseRequest(DisplayGemRequest, new CollectEffect<int>
					{
						Value = guestBudget.BudgetTipsGem,
						OnAfterEffect = EarnGem
					});	
				}
                UserModel.UpdateUserIncomeRecord("xp", "guest_tips", guestBudget.BudgetTipsXp);
				RaiseRequest(DisplayXpRequest, new CollectEffect<int>
				{
					Value = guestBudget.BudgetTipsXp,
					OnAfterEffect = EarnXp
				});
				if (guestBudget.BudgetTipsCoin > 0) {
                    UserModel.UpdateUserIncomeRecord("coin", "guest_tips", guestBudget.BudgetTipsCoin);
					CollectEffect.Multiple(guestBudget.BudgetTipsCoin, RaiseDisplayCoinRequest);
				}
				if (UserModel.IsUserTutorialStarted(TutorialId.GuestHouseDesire)) {
					Publish(new TutorialDialogMessage(this)
					{
						TutorialDialogName = "GuestHouseDesire4"
					});					
				}else if(UserModel.IsUserTutorialStarted(TutorialId.GuestItemOrderDesire)) {
					this.ContinueFocusCamera = false;
				}
			}
		}

		/// <summary>
		/// A desire whose id is not positive counts as met, so a guest with no desires is fully
		/// satisfied.
		/// </summary>
		public bool IsGuestFullySatisfied()
		{
			if (UserCharacter.DesireHouseStructureId > 0 && UserCharacter.DesireHouseState != "served") {
				return false;
			} 
			if (UserCharacter.DesireFacilityStructureId > 0 && UserCharacter.DesireFacilityState != "served") {
				return false;
			}
			if (UserCharacter.DesireItemOrderId > 0 && UserCharacter.DesireItemOrderState != "served") {
				return false;
			} 
			return true;
		}

		ICommand _hideSatisfactionBubbleCommand;
		public ICommand HideSatisfactionBubbleCommand {
			get {
				return _hideSatisfactionBubbleCommand ?? (_hideSatisfactionBubbleCommand = new MvxCommand(DoHideSatisfactionButton));
			}
		}

		/// <summary>
		/// Writes idle to both the in-memory character and UserModel.
		/// </summary>
		void DoHideSatisfactionButton()
		{
			UserCharacter.ActionType = "idle";
			UserModel.UpdateUserCharacter(UserCharacter.UserCharacterId, "idle", 0, 0);
		}

		ICommand _desireStructureHintCommand;
		public ICommand DesireStructureHintCommand {
			get {
				return _desireStructureHintCommand ?? (_desireStructureHintCommand = new MvxCommand(DoDesireStructureHint));
			}
		}

		/// <summary>
		/// Reads StructureId and Rating from HintedDesireStructureRating, so that must be non-null.
		/// DoCharacterClick checks this before calling.
		/// </summary>
		void DoDesireStructureHint()
		{
			Publish(new AutoPopUpPanelMessage(this));
			ShowViewModel<DesireStructureHintPanelViewModel>(new DesireStructureHintPanelViewModel.Parameters
			{
				StructureId = HintedDesireStructureRating.StructureId,
				Rating = HintedDesireStructureRating.Rating,
				UpdateUIProcess = true
			}, true);
		}

		ICommand _hideDesireStructureHintCommand;
		public ICommand HideDesireStructureHintCommand {
			get {
				return _hideDesireStructureHintCommand ?? (_hideDesireStructureHintCommand = new MvxCommand(DoHideDesireStructureHint));
			}
		}

		void DoHideDesireStructureHint()
		{
			// Clearing the hint returns later taps to the desire panel flow.
			HintedDesireStructureRating = null;
		}

		/// <summary>
		/// Refuses when UserModel says the item cannot be earned, unless forced. If the player owns
		/// no record of the item yet, a voice line plays first, chosen by whether the item is
		/// edible. Then the quantity is added.
		/// </summary>
		bool TryCollectItem(Item item, int quantity, bool forced, bool manualClicked)
		{
			if (UserModel.CanEarnItem(item.ItemId, quantity) == false && forced == false)
				return false;

			if (UserModel.GetUserItem(item.ItemId) == null) {
				if (item.Edible)
					IVoiceOverService.Play("edibleitem");
				else
					IVoiceOverService.Play("nonedibleitem");
			}
			
			UserModel.EarnItem(item.ItemId, quantity, true);
			return true;
		}

		void PublishPickUpItemMessage(Item item)
		{
			Publish(new PickUpItemMessage(this));
		}

		/// <summary>
		/// Unsubscribes so it handles a single tap, then closes both the desire and rush panel
		/// flags.
		/// </summary>
		void CloseDesirePanel(CameraTapMessage message)
		{
			Unsubscribe(_closeDesirePanelToken);
			ShowDesirePanel = false;
			ShowRushPanel = false;
		}

		ICommand _finishUserTutorialCommand;
		public ICommand FinishUserTutorialCommand {
			get {
				return _finishUserTutorialCommand ?? (_finishUserTutorialCommand = new MvxCommand(DoFinishUserTutorial));
			}
		}

		void DoFinishUserTutorial()
		{
			if (UserModel.IsUserTutorialStarted(TutorialId.StoryIntroCheer)) {
				UserModel.FinishUserTutorial(TutorialId.StoryIntroCheer);
			}
		}

		ICommand _guestInteractCommand;
		public ICommand GuestInteractCommand {
			get {
				return _guestInteractCommand ?? (_guestInteractCommand = new MvxCommand(DoAssignGuestInteract));
			}
		}

		/// <summary>
		/// Three cases. With no idle staff but someone interacting, the no-free-staff panel
		/// receives the interacting guest with the lowest completion time, its staff, and RushCost.
		/// With no idle staff and nobody interacting, a plain alert appears. Otherwise an
		/// interaction is assigned, unless staff is already attached to this guest.
		/// </summary>
		void DoAssignGuestInteract()
		{
			if (UserModel.HaveIdleStaff() == false) {
				Debug.LogError ("No idle staff!!!!");
			}
			if(UserModel.HaveInteractingStaff() && UserModel.HaveIdleStaff() == false) {
				_onButtonClickedToken = Subscribe<ButtonClickMessage>(ConfirmAlertMessage);

				int fastestGuestId = UserModel.GetInteractingCharacterLowestCompletionTime();
				UserCharacter StaffSearchingSearchPast =  UserModel.GetUserCharacter(fastestGuestId);
				int fastestStaffId = StaffSearchingSearchPast.StaffUserCharacterId;
				if(fastestStaffId == 0) {
					Debug.LogError("Rushing but no staff!!!");
					fastestStaffId = 2;
				}

				ShowViewModel<NoFreeStaffPanelViewModel>(
					new NoFreeStaffPanelViewModel.Parameters
				{
					Message = "Sorry, no staff is available.",
					ButtonTexts = "OK",
					FastestGuestId = fastestGuestId,
					GuestID = UserCharacter.UserCharacterId,
					RushCost = RushCost,
					StaffID = fastestStaffId
				}, false);
			} else if (UserModel.HaveIdleStaff() == false) {
				_onButtonClickedToken = Subscribe<ButtonClickMessage>(ConfirmAlertMessage);
				ShowViewModel<AlertViewModel>(new AlertViewModel.Parameters
				{
					Message = "Sorry, no staff is available.",
					ButtonTexts = "OK"
				}, false );
			} else {
				if (UserCharacter.StaffUserCharacterId == 0) {
					UserModel.AssignGuestInteraction(UserCharacter.UserCharacterId);
				} else {
					Debug.LogError("Already assigned!!!");
				}
			}
		}

		/// <summary>
		/// Only releases the shared token; the click itself is not inspected.
		/// </summary>
		public void ConfirmAlertMessage(ButtonClickMessage message)
		{
			Unsubscribe(_onButtonClickedToken);
		}

		System.Windows.Input.ICommand _collectCommand;
		public ICommand CollectCommand {
			get {
				return _collectCommand ?? (_collectCommand = new MvxCommand(DoCollect));
			}
		}

		/// <summary>
		/// Pays out a finished interaction: an XP effect, coin effects and one dropped item. It
		/// also stops the staff animation and finishes the interaction in UserModel. Logging and
		/// income records run on the main thread.
		/// </summary>
		void DoCollect()
		{
			InvokeOnMainThread(() =>
			{
				IStatisticsService.LogGuestInteraction(GuestInteraction.InteractText, true, GuestInteraction.EarnXp, GuestInteraction.EarnCoin);
                UserModel.UpdateUserIncomeRecord("coin", "guest_interaction", GuestInteraction.EarnCoin);
                UserModel.UpdateUserIncomeRecord("xp", "guest_interaction", GuestInteraction.EarnXp);
			});
			RaiseRequest(DisplayXpRequest, new CollectEffect<int>
			{
				Value = GuestInteraction.EarnXp,
				OnAfterEffect = EarnXp
			});
		
			//Check drop item for this interact
			// Drop specials
			float dropSpecialChance = GuestInteraction.InteractDropSpecialChance;
			// One roll picks the drop category from cumulative bounds: up to the special chance
			// gives a special item, up to special plus raw gives a random raw item, and anything
			// higher gives a crafted item. Raw and crafted items are drawn up to the interaction's
			// unlock level. Example: special 0.05, raw 0.6 → roll 0.03 special, 0.4 raw, 0.8
			// crafted.
			float dropRawChance = dropSpecialChance + GuestInteraction.InteractDropRawChance;
			float randomChance = (float)_random.NextDouble();
			
			int tmpLevel = GuestInteraction.UnlockLevel;
			Item tmpItem = null;
			bool showRareItem = false;
			if (randomChance >= 0.0f && randomChance <= dropSpecialChance) {
				int itemId = 101;

				// A fresh roll picks the special item from cumulative bands. Chances 0.3, 0.3 and
				// 0.2 give bounds 0.3, 0.6 and 0.8, so a roll of 0.7 selects item 3. A roll above
				// the sixth bound falls to item 7.
				float specialItemChance1 = GuestInteraction.InteractDropSpecialItem1Chance;
				float specialItemChance2 = specialItemChance1 + GuestInteraction.InteractDropSpecialItem2Chance; 
				float specialItemChance3 = specialItemChance2 + GuestInteraction.InteractDropSpecialItem3Chance; 
				float specialItemChance4 = specialItemChance3 + GuestInteraction.InteractDropSpecialItem4Chance; 
				float specialItemChance5 = specialItemChance4 + GuestInteraction.InteractDropSpecialItem5Chance; 
				float specialItemChance6 = specialItemChance5 + GuestInteraction.InteractDropSpecialItem6Chance;
				
				randomChance = (float)_random.NextDouble();
				var itemName = String.Empty;
				
				if(randomChance <= specialItemChance1) {
					itemName = GuestInteraction.InteractDropSpecialItem1;
				}
				else if (randomChance >specialItemChance1 && randomChance <= specialItemChance2) {
					itemName = GuestInteraction.InteractDropSpecialItem2;
				}
				else if (randomChance > specialItemChance2 && randomChance <= specialItemChance3) {
					itemName = GuestInteraction.InteractDropSpecialItem3;
				}
				else if (randomChance > specialItemChance3 && randomChance <= specialItemChance4) {
					itemName = GuestInteraction.InteractDropSpecialItem4;
				}
				else if (randomChance > specialItemChance4 && randomChance <= specialItemChance5) {
					itemName = GuestInteraction.InteractDropSpecialItem5;
				}
				else if (randomChance > specialItemChance5 && randomChance <= specialItemChance6) {
					itemName = GuestInteraction.InteractDropSpecialItem6;
				}
				else {
					itemName = GuestInteraction.InteractDropSpecialItem7;
				}

				// Maps the drop name to an item id; an unknown name is logged and keeps the
				// default id assigned above.
				switch (itemName) {
					case "Clam": itemId = 12; break;
					case "Shell": itemId = 11; break;
					case "Pink Pearl": itemId = 10; break;
					case "Plans": itemId = 4; break;
					case "Hammer": itemId = 3; break;
					case "Life Jacket": itemId = 2; break;
					case "Shovel": itemId = 1; break;
					default:
						Debug.Log("Interaction drop item problem!!!!");
						break;
				}

				tmpItem = UserModel.GetItem(itemId);
				showRareItem = true;
			} else if (randomChance > dropSpecialChance && randomChance <= dropRawChance) {
				int itemId = UserModel.GetRandomItemUpToLevel(tmpLevel, "raw");
				tmpItem = UserModel.GetItem(itemId);
			} else {
				int itemId = UserModel.GetRandomItemUpToLevel(tmpLevel, "crafted");
				tmpItem = UserModel.GetItem(itemId);
			}
		
			CollectEffect.Multiple(GuestInteraction.EarnCoin, RaiseDisplayCoinRequest);
		
			Publish(new StaffStopAnimationMessage(this)
			{
				StaffUserCharacterId = UserCharacter.StaffUserCharacterId
			});
		
			// The interaction is finished in UserModel before the item effect is raised. The item
			// is added only when the effect's collect callback, TryCollectItem, runs.
			UserModel.FinishGuestInteraction(UserCharacter.UserCharacterId);
		
			// Only special drops get the rare effect; raw and crafted drops use the plain one.
			RaiseRequest(DisplayItemRequest, new CollectEffect<Item>
            {
				Value = tmpItem,
				Quantity = 1,
				OnCollectWithQuantity = TryCollectItem,
				ShowRareEffect = showRareItem
			});
		}
	}
}
