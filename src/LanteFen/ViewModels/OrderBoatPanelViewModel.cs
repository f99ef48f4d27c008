/*
 * Drives the order boat panel by loading the user fetcher for pierId, building one slot view model
 * per fetcher item, and mapping fetcher state changes to scroll movement, boat direction and
 * callback properties. Init must run first, because nearly every method reads UserFetcher and
 * Collection. Slot view models call back into DoSlotClick, DoLoadClick and DoCloseParentClick.
 * Loading a slot spends items and earns XP, and once every slot is loaded the fetcher state
 * becomes "sent". Collecting the last slot reward pays the boat's XP and coin, sets the state to
 * "idle" and arms a renew callback that rebuilds the slots. Statistics calls are queued with
 * InvokeOnMainThread.
 */
using UnityEngine;
using LanteFen.Services;
using LanteFen.Models;
using LanteFen.Models.DB;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;
using System.ComponentModel;
using Cirrious.CrossCore.WeakSubscription;
using WidodWeak = Cirrious.CrossCore.WeakSubscription.MvxWeakSubscriptionExtensionMethods;
using LanteFen.Messages;
using System.Windows.Input;
using Cirrious.MvvmCross.Plugins.Messenger;

namespace LanteFen.ViewModels
{
	public class OrderBoatPanelViewModel : BaseViewModel
	{
		/// <summary>
		/// Assigned only in Init, which is why the other members depend on Init having run.
		/// </summary>
		public LanteFen.Models.DB.UserFetcher UserFetcher { get; private set; }

		/// <summary>
		/// Gem cost of a rush, refreshed from GetOrderBoatRushGem whenever the fetcher's
		/// RemainActionTime changes.
		/// </summary>
		private int _RushCurrency;
		public int RushCurrency
		{
			get
			{
				return _RushCurrency;
			}

			set
			{
				_RushCurrency = value;
				RaisePropertyChanged(() => RushCurrency);
			}
		}

		/// <summary>
		/// Holds three entries in order: reward XP, reward coin and a constant 0 (see
		/// UpdateRewardList).
		/// </summary>
		private List<int> _RewardList = null;
		public List<int> RewardList
		{
			get
			{
				return _RewardList;
			}
			set
			{
				_RewardList = value;
				RaisePropertyChanged(() => RewardList);
			}
		}

		private bool _IsRemainTimeEnable = false;
		public bool IsRemainTimeEnable
		{
			get
			{
				return _IsRemainTimeEnable;
			}
			set
			{
				_IsRemainTimeEnable = value;
				RaisePropertyChanged(() => IsRemainTimeEnable);
			}
		}

		private int _RemainActionTime = 0;
		public int RemainActionTime
		{
			get
			{
				return _RemainActionTime;
			}
			set
			{
				_RemainActionTime = value;
				RaisePropertyChanged(() => RemainActionTime);
			}
		}

		private OrderBoatPanelView.BoatDirection _BoatDirection = OrderBoatPanelView.BoatDirection.None;
		public OrderBoatPanelView.BoatDirection BoatDirection
		{
			get
			{
				return _BoatDirection;
			}
			set
			{
				_BoatDirection = value;
				RaisePropertyChanged(() => BoatDirection);
			}
		}

		/// <summary>
		/// Assigned a callback that runs DoBoatRewardAction when the fetcher state becomes "back";
		/// nothing in this class invokes it.
		/// </summary>
		private Action _OnRewardAction = null;
		public Action OnBoatRewardAction
		{
			get
			{
				return _OnRewardAction;
			}

			set
			{
				_OnRewardAction = value;
				RaisePropertyChanged(() => OnBoatRewardAction);
			}
		}

		/// <summary>
		/// Armed in a slot's collect action once all slot rewards are collected; the callback runs
		/// DoOrderBoatRenewAction.
		/// </summary>
		private Action _OnRenewAction = null;
		public Action OnBoatRenewAction
		{
			get
			{
				return _OnRenewAction;
			}
			set
			{
				_OnRenewAction = value;
				RaisePropertyChanged(() => OnBoatRenewAction);
			}
		}

	    /// <summary>
	    /// CreateBoat replaces this collection as a whole instead of editing it, so bindings see
	    /// one Collection change per rebuild.
	    /// </summary>
	    private ObservableCollection<OrderBoatSlotViewModel> _collection = new ObservableCollection<OrderBoatSlotViewModel>();
            
		public ObservableCollection<OrderBoatSlotViewModel> Collection
		{
			get
			{
				return _collection;
			}
			set
			{
				_collection = value;
				RaisePropertyChanged(() => Collection);
			}
		}

		private ScrollBackgroundMovementType _ScrollBackgroundMovementType = ScrollBackgroundMovementType.Idle;
		public ScrollBackgroundMovementType ScrollBackgroundMovementType
		{
			get
			{
				return _ScrollBackgroundMovementType;
			}
			set
			{
				_ScrollBackgroundMovementType = value;
				RaisePropertyChanged(() => ScrollBackgroundMovementType);
			}
		}

		private string _BoatActionType;
		public string BoatActionType
		{
			get
			{
				return _BoatActionType;
			}
			set
			{
				_BoatActionType = value;
				RaisePropertyChanged(() => BoatActionType);
			}
		}

		private ICommand _RushCommand;
		public ICommand RushCommand
		{
			get
			{
				// The commands are created on first access and cached, so every read returns the
				// same instance.
				return _RushCommand ?? (_RushCommand =new Cirrious.MvvmCross.ViewModels.MvxCommand(DoRush));
			}
		}

		private ICommand _BoatBackWithRewardEndCommand;
		public ICommand BoatBackWithRewardEndCommand
		{
			get
			{
				return _BoatBackWithRewardEndCommand ?? (_BoatBackWithRewardEndCommand =new Cirrious.MvvmCross.ViewModels.MvxCommand(DoOrderBoatBackWithRewardEnd));
			}
		}

		private ICommand _BoatDirectionCommand;
		public ICommand BoatDirectionCommand
		{
			get
			{
				// The generic MvxCommand passes the command parameter through as a BoatDirection.
				return _BoatDirectionCommand ?? (_BoatDirectionCommand =new Cirrious.MvvmCross.ViewModels.MvxCommand<OrderBoatPanelView.BoatDirection>(DoBoatDirection));
			}
		}

		private void DoBoatDirection(OrderBoatPanelView.BoatDirection direction)
		{
			BoatDirection = direction;
		}

		private void DoRush()
		{
			// When the gems are affordable, the remaining-time display is hidden before the rush.
			// Otherwise the gem product panel opens and nothing is rushed.
			if (UserModel.CanSpendGem(RushCurrency))
			{
				IsRemainTimeEnable = false;
				UserModel.RushUserFetcher(UserFetcher.UserFetcherId);
				InvokeOnMainThread(()=> {
					IStatisticsService.LogOrderBoatAction(StatisticsService.OrderBoatAction.rush, 0, string.Empty, 0, 0);
				});
			}
			else
			{
				var param = new LanteFen.ViewModels.IapProductPanelViewModel.Parameters();
				param.SelectedProductType = "gem";
				ShowViewModel<IapProductPanelViewModel>(param, false);
			}
		}

		private void DoOrderBoatBackWithRewardEnd()
		{
			// The fetcher state is set to "reward" before RewardList is rebuilt from UserFetcher's
			// reward values.
			UserModel.UpdateUserFetcherState(pierId, "reward");
			UpdateRewardList();
		}

		private void UpdateRewardList()
		{
			// For example, RewardXp 40 and RewardCoin 120 give a RewardList of [40, 120, 0].
			List<int> list = new List<int>();

			list.Add(UserFetcher.RewardXp);
			list.Add(UserFetcher.RewardCoin);
			list.Add(0);

			RewardList = list;
		}

		#region Load Back With Rewarad
		public void DoBoatRewardAction()
		{
			// This runs only in the "reward" or "back" states; in any other state the slots are
			// left unchanged.
			if (UserFetcher.State == "reward" || UserFetcher.State == "back") {
				List<FetcherItemObject> list = UserModel.GetFetcherItemObjecList(pierId);
				// A count mismatch is logged but does not stop the method; the loops run over
				// Collection.Count.
				if (list.Count != Collection.Count) {
					var ex = new Exception ("DoBoatRewardAction Exception:" + list.Count + ":" + Collection.Count);
					Debug.LogException (ex);
				}
				// Every slot is marked IsNone first. A slot keeps that mark when its item has
				// RewardItemId 0, or when no list entry exists at its index.
				for (int i = 0; i < Collection.Count; i++) {
					Collection [i].IsNone = true;
				}
				for (int i = 0; i < Collection.Count; i++) {
					// If the list is shorter than Collection, list[i] throws, and the catch logs
					// the error so the later indexes still run. For example, with 3 items and 4
					// slots, slot 3 stays IsNone.
					try {
						FetcherItemObject obj = list [i];
						if (obj.RewardItemId != 0) {
							Collection [i].FetcherItemObject = obj;
						}
					}
					catch (Exception ex) { 
						Debug.LogException (ex);
					}
				} // for
			} // if
		}
		#endregion Load Back With Rewarad

		#region Load Renew
		private void DoOrderBoatRenewAction()
		{
			CreateBoat();
			// Renewing rebuilds the slots from fresh fetcher items and then points the boat Left.
			BoatDirection = OrderBoatPanelView.BoatDirection.Left;
		}
		#endregion Load Renew

		#region Handle SlotItemViewModel
		public void DoSlotClick(OrderBoatSlotViewModel vm)
		{
			// Dispatches on the slot's SlotState string; states not listed do nothing.
			switch (vm.FetcherItemObject.SlotState)
			{
			case "idle":
				if (vm.FetcherItemObject.SlotState == "loaded") {
					EvdaFen.EvdaFenDebugTrace.Trace (GetType ().Name, "<size=20><color=orange> Shake Cart </color></size>");
					vm.IsShakeCart = true;
				} else {
					if (!NewUIAB) {
					// Clicking a slot whose panel is open closes it. Otherwise this slot's panel
					// opens and every other slot's panel closes, so at most one panel is open.
					if (vm.ShowFunctionPanel) {
						vm.ShowFunctionPanel = false;
					} else {
						foreach (OrderBoatSlotViewModel itemVM in Collection) {
							if (itemVM == vm) {
								itemVM.ShowFunctionPanel = true;
							} else {
								itemVM.ShowFunctionPanel = false;
							}
						}
					}
					}
				}
                break;
			case "loaded":
				Debug.Log ("Slot loaded");
				break;
			case "reward":
				// The collect action set below earns the slot's item, once.
				vm.OnCollectItemAction = () => {
					UserModel.EarnRewardItemBySlot(vm.FetcherItemObject, vm.FetcherItemObject.Slot);
					// The boat-level XP and coin are paid only when the last slot reward is
					// collected, after the fetcher is set to "idle" and the renew callback is
					// armed.
					if (UserModel.IsAllSlotRewardCollected())
					{
						UserModel.UpdateUserFetcherState(pierId, "idle");
						OnBoatRenewAction = () => { DoOrderBoatRenewAction();};
						UserModel.EarnXp(UserFetcher.RewardXp);
						UserModel.EarnCoin(UserFetcher.RewardCoin, "OrderBoat",string.Empty);

						UserModel.UpdateUserIncomeRecord ("coin", "order_boat_coin_reward", UserFetcher.RewardCoin);
						UserModel.UpdateUserIncomeRecord ("xp", "order_boat_xp_reward", UserFetcher.RewardXp);

						InvokeOnMainThread(()=> {
							IStatisticsService.LogOrderBoatAction(StatisticsService.OrderBoatAction.collect, 0, string.Empty, 0, 0);
							IStatisticsService.LogOrderBoatAction(StatisticsService.OrderBoatAction.payout, 0, "Coin", UserFetcher.RewardCoin, 0);
							IStatisticsService.LogOrderBoatAction(StatisticsService.OrderBoatAction.payout, 0, "Xp", UserFetcher.RewardXp, 0);
						});
					}
				};
                break;
			case "reward_collected":
				break;
			}
		}
		public void DoCloseParentClick(OrderBoatSlotViewModel vm)
		{
			DoClose();
		}
		public void DoLoadClick(OrderBoatSlotViewModel vm)
		{
			Debug.Log ("Load Click");
			EvdaFen.EvdaFenDebugTrace.Trace (GetType ().Name, "<size=20><color=orange>DoLoadClick()</color></size>");
			// The function panel closes whether or not the load succeeds.
			vm.ShowFunctionPanel = false;
			EvdaFen.EvdaFenDebugTrace.Trace (GetType ().Name, "<size=20><color=orange>DoLoadClick() : {0} Item - {1}, Qty = {2} </color></size>", vm.FetcherItemObject.CanSpendItem?"Can spend":"NOT ENOUGH", UserModel.GetItem(vm.FetcherItemObject.RequestItemId).ItemName,  vm.FetcherItemObject.RequestItemQuantity);

			if (vm.FetcherItemObject.CanSpendItem) {
				Debug.Log ("Can spend item:XP:"+ vm. RewardXP + ":" + vm.FetcherItemObject.RequestItemQuantity + ":" + UserModel.GetItem (vm.FetcherItemObject.RequestItemId).ItemName);
				// The slot's RewardXp is copied onto the view model and then earned before the
				// requested items are spent.
				vm. RewardXP = vm.FetcherItemObject.RewardXp;
				UserModel.EarnXp (vm. RewardXP);
				UserModel.SpendItemByFetcherItemObject (vm.FetcherItemObject);
				foreach (OrderBoatSlotViewModel slot in Collection) {
					// Each slot's FetcherItemObject is assigned to itself, which runs every slot's
					// setter again after the inventory change.
					slot.FetcherItemObject = slot.FetcherItemObject;
				}
				InvokeOnMainThread(()=> {
					// isAllLoaded is 1 when this load filled the last slot and 0 otherwise. In the
					// 1 case a separate "send" event is queued in a nested main-thread call.
					int isAllLoaded = 0;
					if (UserModel.IsAllSlotLoaded()) {
						isAllLoaded = 1;
						InvokeOnMainThread(()=> {
							IStatisticsService.LogOrderBoatAction(StatisticsService.OrderBoatAction.send, 0, string.Empty, 0, 0);
						});
					}
					IStatisticsService.LogOrderBoatAction(StatisticsService.OrderBoatAction.load, vm.FetcherItemObject.RequestItemId, UserModel.GetItem(vm.FetcherItemObject.RequestItemId).ItemName, vm.FetcherItemObject.RequestItemQuantity, isAllLoaded);
				});
            }else {
				EvdaFen.EvdaFenDebugTrace.Trace (GetType ().Name, "<size=20><color=orange> Cannot spend item </color></size>");
            }
			// This check also runs when nothing was spent. Once every slot is loaded, the fetcher
			// becomes "sent" and the background scrolls Left.
			if (UserModel.IsAllSlotLoaded()) {
				UserModel.UpdateUserFetcherState (pierId, "sent");
				ScrollBackgroundMovementType = ScrollBackgroundMovementType.Left;
			}
		}
		#endregion Handle SlotItemViewModel

		public void UpdateFetcherState()
		{
		}
		/// <summary>
		/// Structure id passed to every UserModel fetcher lookup and state update in this class.
		/// </summary>
		public int pierId = 55;

		public string SelectedStructureType = string.Empty; 

		/// <summary>
		/// Never reassigned here, so it stays true. While it is true, CreateViewModel sets panel
		/// visibility and DoSlotClick skips its toggle branch.
		/// </summary>
		bool NewUIAB = true;

		private void OnBoatUserFetcherChanged(object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null)
		{
			// The remaining-time display is reset first, so only the "sent" state shows it. States
			// outside the four cases leave everything else unchanged.
			IsRemainTimeEnable = false;
			switch (UserFetcher.State)
			{
			case "idle":
				ScrollBackgroundMovementType = ScrollBackgroundMovementType.Idle;
				break;
			case "sent":
				IsRemainTimeEnable = true;
				ScrollBackgroundMovementType = ScrollBackgroundMovementType.Left;
				break;
			case "back":
				ScrollBackgroundMovementType = ScrollBackgroundMovementType.Idle;
				OnBoatRewardAction = () => {
					DoBoatRewardAction();
				};
				break;
			case "reward":
				BoatDirection = OrderBoatPanelView.BoatDirection.Right;
				break;
			}
		}
		private void OnBoatRemainActionTimeChanged(object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null)
		{
			// The rush price is recomputed each time the remaining action time changes.
			RushCurrency = UserModel.GetOrderBoatRushGem(pierId);
		}

		public void Init()
		{
			// Must run before CreateBoat, because CreateBoat calls DoBoatRewardAction, which reads
			// UserFetcher.State.
			UserFetcher = UserModel.GetUserFetcherByStructureId(pierId);

			CreateBoat();

			if (UserFetcher.State == "reward" || UserFetcher.State == "back") {
				BoatDirection = OrderBoatPanelView.BoatDirection.Right;
			}

			AddDisposable(UserFetcher.WeakSubscribe(() => UserFetcher.State, OnBoatUserFetcherChanged));
			AddDisposable(UserFetcher.WeakSubscribe(() => UserFetcher.RemainActionTime, OnBoatRemainActionTimeChanged));
			// Called directly because the weak subscriptions fire only on later changes; this
			// applies the current state once.
			OnBoatUserFetcherChanged ();

			UpdateRewardList();
            // Turns on the XP display in the shared user data while the panel is initialized.
            UserModel.UserData.ShowXPDisplay = true;

		}

		private void CreateBoat()
		{
			ObservableCollection<OrderBoatSlotViewModel> collection = new ObservableCollection<OrderBoatSlotViewModel>();
            
			List<FetcherItemObject> list = UserModel.GetFetcherItemObjecList(pierId);
			EvdaFen.EvdaFenDebugTrace.Trace (GetType ().Name, "<size=20><color=orange>>> CreateBoat : number of carts {0}</color></size>", list.Count);
			for (int i = 0; i < list.Count; i++)
			{
                collection.Add(CreateViewModel(list[i], false));
			}

			Collection = collection;
			// Reapplies reward items to the new slots when the state is "reward" or "back".
			DoBoatRewardAction();
		}

		OrderBoatSlotViewModel CreateViewModel(FetcherItemObject BoatItemObject, bool isHead)
		{
			OrderBoatSlotViewModel vm;
            // Each slot's click, load and close callbacks are wired to this panel's handlers.
            vm = new OrderBoatSlotViewModel {
                FetcherItemObject = BoatItemObject,
                OnClickDelegate = DoSlotClick,
                OnLoadDelegate = DoLoadClick,
                OnCloseDelegate = DoCloseParentClick,
            };

			if (NewUIAB) {
				try{
					vm.ShowFunctionPanel = true;
					// With NewUIAB set, the panel starts shown except for slots that are "loaded"
					// or "reward". An exception here is logged and the panel keeps whatever value
					// was last set.
					if(BoatItemObject.SlotState == "loaded" || BoatItemObject.SlotState == "reward") {
						Debug.Log("switching off function panel");
						vm.ShowFunctionPanel = false;
					}
				}catch(Exception)
				{
				Debug.LogError("Exception");
				}
			}
			return vm;
		}

		protected override bool DoClose() {
			base.DoClose ();
			// After the base close, the panel reports itself closed through
			// UpdateUIPanelOpened(false); the method always returns true.
			UpdateUIPanelOpened (false);
			return true;
		}


		public class Parameters : BaseViewModelParameters
		{
		}
	}

}
