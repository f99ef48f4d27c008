/*
 * Modal store panel that fills its list from the view model, switches product type through toggle
 * clicks and shows a success panel once a purchase product is set. Opening fades in a backdrop and
 * slides the panel up, and only then wires the close button. Closing plays reverse tweens and runs
 * the close command when the fade ends, and TryShowAds is kept false while the panel is open.
 */
using System;
using System.Collections.Generic;

using Cirrious.MvvmCross.Unity.Views;
using Cirrious.CrossCore.Unity.Views;
using Cirrious.MvvmCross.Binding.Unity.Views;
using Cirrious.MvvmCross.Binding;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Bindings.Target.Construction;
using Cirrious.CrossCore.Unity;

using EvdaFen.MvvmCross.Binding.Unity.Views;

using Cirrious.CrossCore.Core;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Unity;

using UnityEngine;
using LanteFen.Models;
using LanteFen.ViewModels;
using LanteFen.Models.DB;
using System.ComponentModel;

using Holoville.HOTween;
using Holoville.HOTween.Core;

[MvxUnityView("Views/UserInterfaces/IapProductPanelView")]
public class IapProductPanelView : BaseCollectionViewController, IMvxModalUnityView
{
    public UIButton CloseButton;
    public UICollectionView IapProductList;
    public UIToggle CoinToggle;
    public UIToggle GemToggle;
    public UIButton FreeGemButton;

    public UIPanel ProductPanel;
    public UIPanel SuccessPanel;
    public UIPanel BlackBase;

    public UILabel SuccessPanelTitleLabel;
    public UILabel SuccessPanelLabel;
    public UILabel DescriptionLabel;
    public UIButton SuccessPanelConfirmButton;

	public new IapProductPanelViewModel ViewModel
	{
		get { return (IapProductPanelViewModel)base.ViewModel; }
		set { base.ViewModel = value; }
	}

    protected override void ViewDidLoad()
    {
        base.ViewDidLoad();

        var set = this.CreateBindingSet<IapProductPanelView, IapProductPanelViewModel>();

        // The collection source is created and attached to IapProductList before binding, so the
        // List binding has a target to fill.
        var source = new MvxCollectionViewSource(IapProductList);
        IapProductList.Source = source;
        set.Bind(source).To(vm => vm.List);

        // Both panels follow the same PurchaseProduct property through the IsNull and NotNull
        // converters, so the product list and the success panel are switched from one property.
        set.Bind(ProductPanel.gameObject).To(vm => vm.PurchaseProduct).WithConversion(Converters.IsNull, null);
        set.Bind(SuccessPanel.gameObject).To(vm => vm.PurchaseProduct).WithConversion(Converters.NotNull, null);

        set.Bind(SuccessPanelConfirmButton).To(vm => vm.CloseCommand);

        //Binding to Toggles doesn't work because "value" is read only (tried to use "Value" as well). so here we listen to the "onClick"
        set.Bind(CoinToggle).For("onClick").To(vm => vm.SelectIapProductCommand).CommandParameter("coin");
        set.Bind(GemToggle).For("onClick").To(vm => vm.SelectIapProductCommand).CommandParameter("gem");
        set.Bind(FreeGemButton).For("onClick").To(vm => vm.SelectIapProductCommand).CommandParameter("Ad");

        set.Bind(DescriptionLabel).To(vm => vm.DescriptionText);

        set.Apply();

        // This direct call makes the toggles match the starting selection, since the subscription
        // below reacts only to later changes.
        OnSelectedProductTypeChanged();
        AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.SelectedProductType, OnSelectedProductTypeChanged));
        AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.PurchaseProduct, OnPurchaseProductChanged));

        BlackBase.alpha = 0;
        TweenAlpha.Begin(BlackBase.gameObject, 0.4f, 0.5f);

        // From animates the panel from 370 units lower back to its placed position with an
        // overshooting ease; its completion handler attaches the close click.
        HOTween.From(ProductPanel.transform, 0.4f, new TweenParms().Prop("localPosition", new Vector3(0, -370, 0)).Ease(EaseType.EaseOutBack, 0.6f).OnComplete(OnOpenAnimelComplete, null));

        ViewModel.TryShowAds = false;
    }

    void OnCloseButtonClick(GameObject go)
    {
        // Close clicks are ignored while the view model reports PurchaseBlocked.
        if (ViewModel.PurchaseBlocked)
            return;

        ViewModel.IMvxSound.Play("ClosePanel");

        // The handler unhooks itself so repeated clicks during the fade can't start the closing
        // animation again.
        UIEventListener.Get(CloseButton.gameObject).onClick -= OnCloseButtonClick;

        ViewModel.TryShowAds = true;
        TweenAlpha.Begin(BlackBase.gameObject, 0.3f, 0);
        HOTween.To(ProductPanel.transform, 0.2f, new TweenParms().Prop("localPosition", new Vector3(0, -150, 0)));
        // The close command waits for this 0.3 second alpha fade, the longest of the three tweens,
        // so the panel is gone before the view model closes it.
        HOTween.To(ProductPanel, 0.3f, new TweenParms().Prop("alpha", 0f).OnComplete(OnCloseAnimationComplete, new object[0]));
    }

    void OnCloseAnimationComplete(TweenEvent data)
    {
        ViewModel.CloseCommand.Execute(null);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
        }
        base.Dispose(disposing);
    }

    void OnOpenAnimelComplete(TweenEvent data)
    {
        UIEventListener.Get(CloseButton.gameObject).onClick += OnCloseButtonClick;
    }

    void OnSelectedProductTypeChanged(object sender, PropertyChangedEventArgs e)
    {
        OnSelectedProductTypeChanged();
    }

    void OnSelectedProductTypeChanged()
    {
        // Any other value, such as Ad, turns both toggles off.
        CoinToggle.value = ViewModel.SelectedProductType == "coin" ? true : false;
        GemToggle.value = ViewModel.SelectedProductType == "gem" ? true : false;
    }

    void OnPurchaseProductChanged(object sender, PropertyChangedEventArgs e)
    {
        // Only coin and gem products rewrite the success labels, and any other type leaves the
        // earlier text. For example, coin with amount 100 gives the title Coins Added and "[coin]
        // 100".
        if (ViewModel.PurchaseProduct != null)
        {
            if (ViewModel.PurchaseProduct.Type == "coin")
            {
                SuccessPanelTitleLabel.text = "Coins Added";
                SuccessPanelLabel.text = "[coin] " + ViewModel.PurchaseProduct.Amount;
            }
            else if (ViewModel.PurchaseProduct.Type == "gem")
            {
                SuccessPanelTitleLabel.text = "Gems Added";
                SuccessPanelLabel.text = "[gem] " + ViewModel.PurchaseProduct.Amount;
            }
        }
    }
}
