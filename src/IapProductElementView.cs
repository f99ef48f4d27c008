/*
 * One product cell in a bindable collection. Once its view model is set, it binds the purchase
 * button, the sprite and two labels to that model's product.
 */
using System;

using Cirrious.MvvmCross.Unity.Views;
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

public class IapProductElementView : BaseCollectionViewCell
{
    public UIButton PurchaseButton;
    public UILabel AmountLabel;
    public UILabel PurchaseCostLabel;
    public UISprite ProductSprite;

	public new IapProductElementViewModel ViewModel
	{
		get { return (IapProductElementViewModel)base.ViewModel; }
		set { base.ViewModel = value; }
	}

    protected override void Awake()
    {
        base.Awake();

        // DelayBind defers these bindings until a data context exists, so the cell can be created
        // before the collection assigns its item.
        this.DelayBind(() =>
        {
            var set = this.CreateBindingSet<IapProductElementView, IapProductElementViewModel>();
            set.Bind(PurchaseButton).To(vm => vm.PurchaseCommand);
            set.Bind(ProductSprite).To(vm => vm.IapProduct.SpriteName);
            // A string expression combines type and amount into one label; for example, type gem
            // with amount 50 gives "[gem] 50".
            set.Bind(AmountLabel).To("Format('[{0}] {1}', IapProduct.Type, IapProduct.Amount)");
            set.Bind(PurchaseCostLabel).To(vm => vm.IapProduct.PurchaseCost).WithConversion(Converters.StringFormat, "${0}");
            set.Apply();
        });
    }
}
