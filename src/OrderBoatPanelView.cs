/*
 * Runs the boat-order panel, driving an Animator, a water animator and widget visibility from
 * view-model changes. BindView binds the inspector widgets, weak-subscribes handlers to view-model
 * properties and to the fetcher's State, then calls some handlers once to sync. Handlers set the
 * Animator integers "PierStage" and "RewardStage" and the water state. Two coroutines run the
 * timed return trip and U-turn, calling view-model actions and commands along the way. Update
 * reads _scrollBackgroundMovementType each frame to scroll the background, and the coroutines and
 * the scroll handler all write it.
 */
#region Imports

using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Cirrious.CrossCore.Converters;
using Cirrious.CrossCore.Unity.Views;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Unity.Views;
using Cirrious.MvvmCross.ExtensionMethods;
using Cirrious.MvvmCross.Unity.Views;
using LanteFen.ViewModels;
using UnityEngine;

#endregion

[MvxUnityView("Views/UserInterfaces/OrderBoatPanelView")]
[RequireComponent(typeof(Animator))]
public class OrderBoatPanelView : BaseCollectionViewController, IMvxModalUnityView
{
    #region Definition

    /// <summary>
    /// Cast to int for the Animator's "PierStage" parameter, so the explicit values must match the
    /// animator's transitions. They are not in declaration order, so reordering must keep the
    /// numbers.
    /// </summary>
    public enum PierStage
    {
        Idle = 0,
        LeavePier = 1,
        LeavedPier = 6,
        BackPier = 2,
        BackPiered = 5,
        UTurnStart = 3,
        UTurnEnd = 4
    }

    /// <summary>
    /// Sent as the "RewardStage" Animator integer: Hide is 0, Show is 1.
    /// </summary>
    public enum RewardStage
    {
        Hide = 0,
        Show
    }

    public enum BoatDirection
    {
        Left = 0,
        Right,
        None
    }

    #endregion

    #region Members

    public new OrderBoatPanelViewModel ViewModel
    {
        get
        {
            return (OrderBoatPanelViewModel)base.ViewModel;
        }
        set
        {
            base.ViewModel = value;
        }
    }

    public UICollectionView CartList;
    public Transform CargoContainer;
    public Transform RemainTimeContainer;
    public Transform ChanceToGetRewardContainer;
    public UIGrid BoatGrid;
    public UIButton CloseButton;
    public UIButton RushButton;
    public UIScrollView ScrollableBackground;
    public Transform StationIcon;
    public UILabel RemainTimeLabel;
    public UILabel RushCurrencyLabel;
    public UIPanel RewardPanel;
    public Transform RewardGrid;
    public Transform RewardCoinContainer;
    public Transform RewardXPContainer;
    public Transform RewardGemContainer;

    private string _currentBoatActionType = string.Empty;
    /// <summary>
    /// Copy of the view model's BoatDirection, refreshed by OnBoatDirectionChanged.
    /// </summary>
    private BoatDirection _BoatDirection;
    /// <summary>
    /// The last writer wins between OnScrollBackgroundMovementTypeChanged and the two coroutines;
    /// OnEnable also reads it to resume a return trip.
    /// </summary>
    private ScrollBackgroundMovementType _scrollBackgroundMovementType = ScrollBackgroundMovementType.Idle;

    /// <summary>
    /// Guaranteed by RequireComponent and fetched in Awake before anything sets parameters.
    /// </summary>
    private Animator animator;

    public OrderBoatWaterAnimator WaterAnimator;
    #endregion

    #region Core

    protected override void Awake()
    {
        animator = GetComponent<Animator>();
        // Set before base.Awake so the Animator has Show from the start.
        animator.SetBool("Show", true);
        base.Awake();
        // BindView waits for the binding context, so ViewModel is not read in Awake.
        this.DelayBind(BindView);
    }

    protected override void ViewDidLoad()
    {
        base.ViewDidLoad();
    }

    public override void ViewDidAppear(bool animated)
    {
        base.ViewDidAppear(animated);

        // The subscriptions report only changes, so these handlers are called directly to show the
        // current values.
        OnBoatDirectionChanged();
        OnRewardChanged();
        OnRemainTimeChanged();
    }
    
    public override void ViewDidDisappear(bool animated)
    {
        base.ViewDidDisappear(animated);

        ViewModel.UpdateGameCommand.Execute(null);
    }

    /// <summary>
    /// Scroll moves a fixed ±0.1 per frame, so scrolling speed follows the frame rate. Left scrolls
    /// negative and Right positive.
    /// </summary>
    public void Update()
    {
        if (_scrollBackgroundMovementType != ScrollBackgroundMovementType.Idle)
        {
            switch (_scrollBackgroundMovementType)
            {
                case ScrollBackgroundMovementType.Left:
                    ScrollableBackground.Scroll(-0.1f);
                    break;
                case ScrollBackgroundMovementType.Right:
                    ScrollableBackground.Scroll(0.1f);
                    break;
            }
        }

        // The fetcher is polled every frame, whether or not the background is moving.
        ViewModel.UpdateFetcherState();
    }

    /// <summary>
    /// Stopping coroutines can leave the scroll type at Right mid-return, which OnEnable picks up.
    /// A stopped U-turn is not resumed, because it sets Idle at its start.
    /// </summary>
    protected void OnDisable()
    {
        StopAllCoroutines();
    }

    protected void OnEnable()
    {
        // A return trip cut off by OnDisable runs again from its start, so the reward panel shows
        // and the trip's end is reached.
        if (_scrollBackgroundMovementType == ScrollBackgroundMovementType.Right)
        {
            StartCoroutine(_BoatHeadBackPier());
        }
    }

    #endregion

    #region Logic

    private void OnRushCurrencyChanged(object sender = null, PropertyChangedEventArgs e = null)
    {
    }

    /// <summary>
    /// A null sender means a direct call, such as the sync from BindView. That shows the settled
    /// stage (LeavedPier, or BackPiered with the reward panel). A live change to "sent" plays
    /// LeavePier instead. For live "back" or "reward" only the water resets, since the trip itself
    /// comes through OnBoatRewardAction.
    /// </summary>
    private void OnBoatStateChanged(object sender = null, PropertyChangedEventArgs e = null)
    {
        bool isSender = (sender == null);

        switch(ViewModel.UserFetcher.State)
        {
            case "idle":
                SwitchBoatStage(PierStage.Idle);
                break;
            case "sent":
                if (!isSender)
                {
                    SwitchBoatStage(PierStage.LeavePier);
                }
                else 
                {
                    SwitchBoatStage(PierStage.LeavedPier);
                    NGUITools.SetActive(StationIcon.gameObject, true);
                }
                break;
            case "back":
            case "reward":
                if (isSender) 
                {
                    NGUITools.SetActive(StationIcon.gameObject, true);
                    SwitchBoatStage(PierStage.BackPiered);
                    TriggerRewardPanel(RewardStage.Show);
                }
                WaterAnimator.State = 1;
                break;
            case "locked":
                break;
        }

        // The rush button shows only while State is "sent"; "locked" and unknown states fall
        // through to this line.
        NGUITools.SetActive(RushButton.gameObject, ViewModel.UserFetcher.State == "sent");
    }

    /// <summary>
    /// A null list hides the panel. Otherwise entries 0, 1 and 2 fill XP, coin and gem, so the list
    /// needs at least three entries.
    /// </summary>
    private void OnRewardChanged(object sender = null, PropertyChangedEventArgs e = null)
    {
        if (ViewModel.RewardList == null)
        {
            NGUITools.SetActive(RewardPanel.gameObject, false);
            return;
        }
        
        // Left nearly transparent but non-zero instead of deactivated.
        RewardPanel.alpha = 0.01f;

        UpdateRewardPanel("[exp]", ViewModel.RewardList[0], RewardXPContainer);
        UpdateRewardPanel("[coin]", ViewModel.RewardList[1], RewardCoinContainer);
        UpdateRewardPanel("[gem]", ViewModel.RewardList[2], RewardGemContainer);
    }

    /// <summary>
    /// For example, "[coin]" with 150 gives "[coin] 150" at alpha 0.01, while 0 or a negative
    /// amount blanks the label at alpha 0. A missing container or child UILabel leaves things
    /// unchanged.
    /// </summary>
    private void UpdateRewardPanel(string iconStr, int amount, Transform container)
    {
        if (container == null)
            return;
        
        UILabel label = container.gameObject.GetComponentInChildren<UILabel>();

        if (label == null)
            return;
        
        if (amount > 0)
        {
            if (label != null)
                label.text = string.Format("{0} {1}", iconStr, amount);

            label.alpha = 0.01f;
        }
        else
        {
            label.text = string.Empty;
            label.alpha = 0.0f;
        }
    }

    private void OnBoatRewardActionChanged(object sender = null, PropertyChangedEventArgs e = null)
    {
        // Stopping first keeps a running U-turn from racing this trip over the scroll type and
        // Animator.
        StopAllCoroutines();
        StartCoroutine(_BoatHeadBackPier());
    }

    private void OnBoatRenewActionChanged(object sender = null, PropertyChangedEventArgs e = null)
    {
        // As with the reward action, any running trip is stopped so only one sequence drives the
        // stage.
        StopAllCoroutines();
        StartCoroutine(_OnBoatRenewActionChanged());
    }

    private void OnScrollBackgroundMovementTypeChanged(object sender = null, PropertyChangedEventArgs e = null)
    {
        _scrollBackgroundMovementType = ViewModel.ScrollBackgroundMovementType;

        // The rush button is re-checked against the fetcher State whenever scrolling changes.
        NGUITools.SetActive(RushButton.gameObject, ViewModel.UserFetcher.State == "sent");
    }

    private void OnBoatDirectionChanged(object sender = null, PropertyChangedEventArgs e = null)
    {
        _BoatDirection = ViewModel.BoatDirection;
    }

    private void OnRemainTimeChanged(object sender = null, PropertyChangedEventArgs e = null)
    {
        // Exactly one of the remaining-time and reward-chance containers is visible.
        NGUITools.SetActive(RemainTimeContainer.gameObject, ViewModel.IsRemainTimeEnable);

        NGUITools.SetActive(ChanceToGetRewardContainer.gameObject, !ViewModel.IsRemainTimeEnable);
    }

    private void OnGestureEvent(Gesture gesture)
    {
        // Any tap closes the panel, wherever it lands.
        if (gesture is TapGesture)
        {
            ViewModel.CloseCommand.Execute(null);
        }
    }

    private void OnSelectButtonClick(GameObject go)
    {
    }

    /// <summary>
    /// Only the leave stages set water state 2 and Idle sets 1. For the back and U-turn stages the
    /// caller sets the water. Every stage reaches the Animator.
    /// </summary>
    private void SwitchBoatStage(PierStage stage)
    {
        switch (stage)
        {
            case PierStage.LeavePier:
            case PierStage.LeavedPier:
                WaterAnimator.State = 2;
                break;
            case PierStage.UTurnEnd:
                break;
            case PierStage.Idle:
                WaterAnimator.State = 1;
                break;
        }

        animator.SetInteger("PierStage", (int)stage);
    }

    void TriggerRewardPanel(RewardStage stage)
    {
        animator.SetInteger("RewardStage", (int)stage);
    }

    /// <summary>
    /// Timeline: at 0s it sets BackPier, scrolls right, sets direction Right and invokes
    /// OnBoatRewardAction. After 2.5s it shows rewards, stops scrolling, runs
    /// BoatBackWithRewardEndCommand and resets the water. A restart from OnEnable invokes the
    /// action again.
    /// </summary>
    IEnumerator _BoatHeadBackPier()
    {
        float duration = 2.5f;

        SwitchBoatStage(PierStage.BackPier);
        _scrollBackgroundMovementType = ScrollBackgroundMovementType.Right;
        ViewModel.BoatDirectionCommand.Execute(BoatDirection.Right);

        if (ViewModel.OnBoatRewardAction != null)
        {
            ViewModel.OnBoatRewardAction.Invoke();
        }

        yield return new WaitForSeconds(duration);

        TriggerRewardPanel(RewardStage.Show);
        _scrollBackgroundMovementType = ScrollBackgroundMovementType.Idle;
        ViewModel.BoatBackWithRewardEndCommand.Execute(null);
        WaterAnimator.State = 1;
    }

    /// <summary>
    /// Timeline: at 0s it hides rewards, starts the U-turn and stops scrolling. At 3s it invokes
    /// OnBoatRenewAction and sets UTurnEnd. At 6s the water returns to state 1.
    /// </summary>
    IEnumerator _OnBoatRenewActionChanged()
    {
        TriggerRewardPanel(RewardStage.Hide);
        float duration = 3f;

        SwitchBoatStage(PierStage.UTurnStart);
        WaterAnimator.State = 2;
        _scrollBackgroundMovementType = ScrollBackgroundMovementType.Idle;

        yield return new WaitForSeconds(duration);

        if (ViewModel.OnBoatRenewAction != null)
        {
            ViewModel.OnBoatRenewAction.Invoke();
        }

        SwitchBoatStage(PierStage.UTurnEnd);

        yield return new WaitForSeconds(duration);
        WaterAnimator.State = 1;
    }

    #endregion

    #region Binding

    private void BindView()
    {
		var set = this.CreateBindingSet<OrderBoatPanelView, OrderBoatPanelViewModel>();
		
		var cartSource = new MvxCollectionViewSource(CartList);
		CartList.Source = cartSource;
		set.Bind(cartSource).To(vm => vm.Collection);
		// Parameter 2 is passed through to Converters.TimerText unchanged.
		set.Bind(RemainTimeLabel).To(vm => vm.UserFetcher.RemainActionTime).WithConversion(Converters.TimerText, 2);
		// For example, RushCurrency 5 shows "Rush [gem] 5".
		set.Bind(RushCurrencyLabel).To(vm => vm.RushCurrency).WithConversion(Converters.StringFormat, "Rush [gem] {0}");
		set.Bind(CloseButton).To(vm => vm.CloseCommand);
		set.Bind(RushButton).To(vm => vm.RushCommand);
		set.Apply();
		
		// Each subscription is added to the disposables so it ends with the view.
		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.ScrollBackgroundMovementType, OnScrollBackgroundMovementTypeChanged));
		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.OnBoatRewardAction, OnBoatRewardActionChanged));
		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.OnBoatRenewAction, OnBoatRenewActionChanged));
		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.BoatDirection, OnBoatDirectionChanged));
		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.IsRemainTimeEnable, OnRemainTimeChanged));
		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.RewardList, OnRewardChanged));
		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.RushCurrency, OnRushCurrencyChanged));
		// Subscribes on the UserFetcher instance read at bind time.
		AddDisposable(ViewModel.UserFetcher.WeakSubscribe(() => ViewModel.UserFetcher.State, OnBoatStateChanged));
		// These direct calls pass a null sender, so OnBoatStateChanged takes its settled-stage
		// path.
		OnScrollBackgroundMovementTypeChanged(null, null);
		OnRushCurrencyChanged(null, null);
		OnBoatStateChanged(null, null);
    }
    
    #endregion
}
