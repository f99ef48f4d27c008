/*
 * Drives the market sell panel, binding an item list, the selected item's details, quantity and
 * price controls, and a hot-item banner with a countdown to a MarketSellItemPanelViewModel. Two
 * containers share the selected item: the detail container shows while SelectedItem is set, and
 * the hot-item container shows while it is null. Add and Reduce buttons are re-enabled whenever
 * SellQuantity changes. Closing fades the backdrop and slides the panel down before the view
 * model's close command runs.
 */
using EvdaFen;
using Cirrious.MvvmCross.Unity.Views;
using Cirrious.CrossCore.Unity.Views;
using Cirrious.MvvmCross.Binding.Unity.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.CrossCore.WeakSubscription;
using LanteFen.ViewModels;
using LanteFen.Models.DB;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using UnityEngine;

using System;
using System.Linq.Expressions;
using System.ComponentModel;

[MvxUnityView("Views/UserInterfaces/MarketSellItemPanelView")]
public class MarketSellItemPanelView : BaseCollectionViewController, IMvxModalUnityView {
    public UIButton CloseButton;
    public UIButton BackButton;
    public UICollectionView ItemList;
    public GameObject MarketSellItemPanelContainer;
    public UITexture BlackBase;

    public GameObject SelectedItemContainer;
    public UISprite SelectedItemSprite;
    public UILabel SelectedItemNameLabel;
    public UILabel SelectedItemQuantityLabel;
    public UIButton AddButton;
    public UIButton ReduceButton;
    public UILabel SellPriceLabel;
    public UIButton SellItemButton;
    public GameObject MarketHotItemContainer;
    public UISprite MarketHotItemSprite;
    public UILabel MarketHotItemLabel;
    public UILabel HotItemTimerLabel;

    /// <summary>
    /// Shared converter that formats the hot item's remaining time on every FixedUpdate, so it is
    /// created once rather than per tick.
    /// </summary>
    private TimerTextConverter _timerText = new TimerTextConverter();

    public MarketSellItemPanelViewModel ViewModel {
        get {
            return (MarketSellItemPanelViewModel) base.ViewModel;
        }
        set {
            base.ViewModel = value;
        }
    }
    
    protected override void ViewDidLoad() {
        base.ViewDidLoad();
        var set = this.CreateBindingSet<MarketSellItemPanelView, MarketSellItemPanelViewModel>();

        //MarketSellItem list
        var itemListAdapter = new MvxCollectionViewSource(ItemList);
        ItemList.Source = itemListAdapter;
        set.Bind(itemListAdapter).To(vm => vm.ItemList);

        //Market selected item
        set.Bind(SelectedItemContainer).To(vm => vm.SelectedItem).WithConversion(Converters.NotNull);
        set.Bind(SelectedItemSprite).To(vm => vm.SelectedItem.ItemSpriteName);
        set.Bind(SelectedItemNameLabel).To(vm => vm.SelectedItem.ItemName);
        // Quantity shows as "x3" for a quantity of 3.
        set.Bind(SelectedItemQuantityLabel).To(vm => vm.SellQuantity).WithConversion(Converters.StringFormat, "x{0}");
        set.Bind(SellPriceLabel).To(vm => vm.SellPrice).WithConversion(Converters.StringFormat, "Sell for [coin] {0}");
        set.Bind(AddButton).To(vm => vm.AddQuantityCommand);
        set.Bind(ReduceButton).To(vm => vm.ReduceQuantityCommand);
        set.Bind(SellItemButton).To(vm => vm.SellItemCommand);

        //MarketHotItem
        set.Bind(MarketHotItemContainer).To(vm => vm.SelectedItem).WithConversion(Converters.IsNull);
        set.Bind(MarketHotItemSprite).To(vm => vm.Item.ItemSpriteName);
        set.Bind(MarketHotItemLabel).To(vm => vm.MarketHotItem.HotItemDescription);

        //Close button
        UIEventListener.Get(CloseButton.gameObject).onClick += OnCloseButtonClick;
        set.Bind(BackButton).To(vm => vm.BackCommand);
        set.Apply();

        // Half-transparent backdrop, which the close animation later fades to zero.
        BlackBase.alpha = 0.5f;
        // Sets the initial button state, since the weak subscription below only fires on later
        // SellQuantity changes.
        OnSellQuantityChanged();
        AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.SellQuantity, OnSellQuantityChanged));
    }
    
    /// <summary>
    /// Detaches itself before animating so repeated clicks cannot start a second close tween or run
    /// CloseCommand twice.
    /// </summary>
    private void OnCloseButtonClick(GameObject go) {
        ViewModel.IMvxSound.Play("ClosePanel");
        UIEventListener.Get(CloseButton.gameObject).onClick -= OnCloseButtonClick;
        UIEventListener.Get(BackButton.gameObject).onClick -= OnCloseButtonClick;
        TweenAlpha.Begin(BlackBase.gameObject, 0.4f, 0);
        // CloseCommand runs only after the 0.4 s slide to y = -370 completes, so the panel
        // finishes its exit animation first.
        HOTween.To(MarketSellItemPanelContainer.transform, 0.4f, new TweenParms()
            .Prop("localPosition", new Vector3(0, -370, 0))
            .OnComplete((data) => {
                ViewModel.CloseCommand.Execute();
            }));
    }
    
    protected override void Dispose(bool disposing) {
        if (disposing) {
            UIEventListener.Get(CloseButton.gameObject).onClick -= OnCloseButtonClick;
        }
        base.Dispose(disposing);
    }

    private void OnSellQuantityChanged(object sender, PropertyChangedEventArgs e) {
        OnSellQuantityChanged();
    }
    
    private void OnSellQuantityChanged() {
        // Without a selected user item, AddButton keeps whatever enabled state it already had.
        if (ViewModel.SelectedUserItem != null) {
            // Quantity is capped at 10 and at the owned count, so owning 3 with 3 selected
            // disables Add, and owning 20 with 10 selected also disables it.
            AddButton.isEnabled = (ViewModel.SellQuantity < 10 && ViewModel.SellQuantity < ViewModel.SelectedUserItem.Quantity);
        }
        // A quantity of at least 1 is kept: Reduce turns off at 1.
        ReduceButton.isEnabled = ViewModel.SellQuantity > 1;
    }
    
    private void FixedUpdate() {
        // Remaining time is the last hot-item refresh plus the item's period, minus the current
        // game time, recomputed on every physics tick.
        var marketHotItemRemainTime = ViewModel.UserModel.UserData.MarketHotItemLastUpdateTime + ViewModel.MarketHotItem.Period - EvdaFen.GameTime.CurrentGameTime;
        HotItemTimerLabel.text = "[timer]" + (string) _timerText.Convert(marketHotItemRemainTime, typeof(string), 2, null);

    }
}
