/*
 * Cell view for one order-boat slot that drives an Animator's integer State parameter and triggers
 * from its view model. Bindings and property subscriptions are set up in DelayBind, after which
 * every handler runs once to sync the initial look. Slot state strings are mapped to ViewState
 * values by OnTrainItemObjectChanged and OnHeadChanged, both going through SwitchStage, which
 * refuses some moves back to Idle.
 */
using System.ComponentModel;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.Binding.BindingContext;
using EvdaFen.MvvmCross.Binding.Unity.Views;
using LanteFen.Models;
using LanteFen.Models.DB;
using LanteFen.ViewModels;
using UnityEngine;

/// <summary>
/// Trian slot view.
/// </summary>
[RequireComponent(typeof(Animator))]
public class OrderBoatSlotView : BaseCollectionViewCell 
{
	public UIButton FunctionButton;
	public UIButton LoadButton;
	public UISprite CargoIcon;
	public UISprite CargoBackground;
	public UISprite CoverIcon;
	public UISprite TickIcon;
	public UILabel CartQuantityLabel;
	public UILabel RewardLabel;
	public GameObject DirectionContainer;
	public GameObject CartUIContainer;
	public GameObject HeadUIContainer;
	public GameObject ItemContainer;
	public GameObject CoverContainer;
	public Transform FunctionPanel;
	public UIPanel RewardPanel;
		
	/// <summary>
	/// Last slot state handled; it starts empty so the first real state passes the repeat check in
	/// OnTrainItemObjectChanged.
	/// </summary>
	private string LatestCartState = string.Empty;

	/// <summary>
	/// SwitchStage casts these to int and writes them to the Animator's State parameter.
	/// </summary>
	public enum ViewState
	{
		Hidden = -1,
		Idle = 0,
		Loaded = 1,
		LoadItem = 2,
		Reward = 3,
		Reward_Collect = 4,
		Reward_Collected = 5,
		Head = 6	// for the opening slot
	}
	
	public new OrderBoatSlotViewModel ViewModel
	{
		get { return (OrderBoatSlotViewModel)base.ViewModel; }
		set { base.ViewModel = value; }
	}
	
	private Animator animator;
	private void OnEnable()
	{
		// Cached on each enable for SwitchStage and OnShowFunctionPanelChanged.
		animator = GetComponent<Animator>();
	}
	
	private void OnDisable()
	{
		StopAllCoroutines();
	}
	
	protected override void Awake()
	{
		base.Awake();
		
		// Wait until every binding param is initailize the bind the UI
		this.DelayBind(DelayBind);
	}

	private void DelayBind()
	{
		// UI Bing Data
		var bindingSet = this.CreateBindingSet<OrderBoatSlotView, OrderBoatSlotViewModel>();
		bindingSet.Bind(FunctionButton).To(vm => vm.FunctionCommand);
		bindingSet.Bind(LoadButton).To(vm => vm.LoadCommand);
		bindingSet.Apply();
		
		// IsHead and IsNone share one handler because both decide between the Head, Hidden and
		// slot-state stages.
		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.IsHead, (s, e) => { OnHeadChanged(); }));
		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.IsNone, (s, e) => { OnHeadChanged(); }));
		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.ShowFunctionPanel, OnShowFunctionPanelChanged));
		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.FetcherItemObject, (s, e) => { OnTrainItemObjectChanged(false); }));
		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.OnCollectItemAction, (s, e) => { OnCollectItemChange(); }));
		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.RewardXP, (s, e) => { OnRewardChanged(); }));
		
		// Applies current view-model values once, since the subscriptions only fire on later
		// changes; a failure is logged rather than thrown.
		try
		{
			OnHeadChanged();
			OnShowFunctionPanelChanged();
			OnTrainItemObjectChanged(true);
			OnRewardChanged();
		}
		catch (System.Exception ex)
		{
			UnityEngine.Debug.LogError("Problem!!!");
			UnityEngine.Debug.LogException(ex);
		}
	}
	
	private void OnRewardChanged()
	{
		// Empty when there is no positive XP; 40 XP shows "[exp] 40".
		RewardLabel.text = ViewModel.RewardXP > 0 ? "[exp] " + ViewModel.RewardXP : string.Empty;
	}
	
	private void OnHeadChanged()
	{
		// Head takes priority over None; otherwise only the two reward states are set here, the
		// rest being left to OnTrainItemObjectChanged.
		if(ViewModel.IsHead)
			SwitchStage(ViewState.Head);
		else if(ViewModel.IsNone)
			SwitchStage(ViewState.Hidden);
		else
		{
			// 更新目前物品狀態
			if(ViewModel.FetcherItemObject.SlotState == "reward")
				SwitchStage(ViewState.Reward);
			else if(ViewModel.FetcherItemObject.SlotState == "reward_collected")
				SwitchStage(ViewState.Reward_Collected);
		}
	}
	
	private void OnShowFunctionPanelChanged(object sender = null, PropertyChangedEventArgs e = null)
	{
		if(ViewModel.ShowFunctionPanel)
			animator.SetTrigger("ShowFunctionPanel");
		else
			animator.SetTrigger("HideFunctionPanel");
	}

	/// <summary>
	/// Refreshes the quantity label on every call, but changes the cargo icon and stage only when
	/// SlotState differs from the last handled state.
	/// </summary>
	private void OnTrainItemObjectChanged(bool IsInit = false)
	{
		if(ViewModel.FetcherItemObject == null)
			return;
		
		Item requestItem = ViewModel.UserModel.GetItem(ViewModel.FetcherItemObject.RequestItemId);
		Item rewardItem = null;
		 
		// A reward id of zero or less means no reward item, leaving rewardItem null.
		if(ViewModel.FetcherItemObject.RewardItemId > 0)
			rewardItem = ViewModel.UserModel.GetItem(ViewModel.FetcherItemObject.RewardItemId);
		
		UserItem userItem = ViewModel.UserModel.GetUserItem(requestItem.ItemId);
		
		// Red when the player holds fewer than required or none, green otherwise; holding 3 of 5
		// gives "[FF0000]3[-]/5".
		CartQuantityLabel.text = string.Format("{0}{1}[-]/{2}", 
		                                       userItem == null || userItem.Quantity < ViewModel.FetcherItemObject.RequestItemQuantity ? "[FF0000]" : "[43BF00]", 
		                                       userItem != null ? userItem.Quantity : 0,
		                                       ViewModel.FetcherItemObject.RequestItemQuantity);
		
		if(ViewModel.FetcherItemObject.SlotState == LatestCartState)
			return;
		
		switch(ViewModel.FetcherItemObject.SlotState)
		{
			case "loaded":
				CargoIcon.spriteName = requestItem.ItemSpriteName;
				// During the initial sync a loaded slot goes straight to Loaded; a later change
				// plays the LoadItem stage.
				SwitchStage(IsInit ? ViewState.Loaded : ViewState.LoadItem);
				break;
			case "idle":
				CargoIcon.spriteName = requestItem.ItemSpriteName;
				SwitchStage(ViewState.Idle);
				break;
			case "reward":
				CargoIcon.spriteName = rewardItem == null ? string.Empty : rewardItem.ItemSpriteName;
				SwitchStage(ViewState.Reward);
				// In reward state the label shows the reward count instead, e.g. "x2", or nothing
				// for zero.
				CartQuantityLabel.text = ViewModel.FetcherItemObject.RewardItemQuantity != 0 ? "x" + ViewModel.FetcherItemObject.RewardItemQuantity : string.Empty;
				break;
			case "reward_collected":
				// Without a reward item there is nothing collected to show, so the slot hides.
				SwitchStage(ViewModel.FetcherItemObject.RewardItemId > 0 ? ViewState.Reward_Collected : ViewState.Hidden);
				break;
		}
		
		LatestCartState = ViewModel.FetcherItemObject.SlotState;
	}
	
	// Update Animator State Parameter
	private void SwitchStage(ViewState state)
	{
		// Idle requests are ignored while the animator is in Loaded, LoadItem or Head; with State
		// 1, asking for Idle leaves it at 1.
		var cstate = (ViewState)animator.GetInteger("State");
		if(state == ViewState.Idle)
			if(cstate == ViewState.Loaded || cstate == ViewState.LoadItem || cstate == ViewState.Head)
				return;

		animator.SetInteger("State", (int)state); 
	}
	
	private void OnCollectItemChange()
	{
		// Plays the collect stage first, then runs the view model's action if one is set.
		SwitchStage(ViewState.Reward_Collect);
		
		if(ViewModel.OnCollectItemAction != null)
			ViewModel.OnCollectItemAction();
	}
}
