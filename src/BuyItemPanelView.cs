/*
 * Sets up a modal Unity panel for buying one item by binding its widgets to a
 * BuyItemPanelViewModel and then choosing which parts to show. ViewDidLoad first applies all
 * bindings, then reads the view model's Item and Structure to toggle containers and buttons.
 * Visibility is decided once, at load, so later changes to those two properties do not re-layout
 * the panel.
 */
using Cirrious.CrossCore;
using Cirrious.CrossCore.Converters;
using Cirrious.CrossCore.Platform;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.Unity.Views;
using LanteFen.Messages;
using LanteFen.ViewModels;
using UnityEngine;

[MvxUnityView("Views/UserInterfaces/BuyItemPanelView")]
public class BuyItemPanelView : BaseViewController, IMvxModalUnityView
{
	public UIButton CloseButton;

	public UILabel ItemNameLabel;

	public GameObject NormalContainer;

	public UILabel ActionLabel;

	public UITexture StructureIcon;

	public UIButton GoButton;
	public UILabel GoLabel;

	public UIButton BuyItemButton;
	public UILabel BuyItemLabel;

	public GameObject NonRecycleContainer;
	public UIButton NonRecycleButton;
	public UILabel NonRecycleLabel;

	/// <summary>
	/// Hides the base property with a typed cast, so assigning any other view model type makes this
	/// getter throw InvalidCastException.
	/// </summary>
	public new BuyItemPanelViewModel ViewModel
	{
		get { return (BuyItemPanelViewModel) base.ViewModel; }
		set { base.ViewModel = value; }
	}

	protected override void ViewDidLoad ()
	{
		base.ViewDidLoad ();

        var bindingSet = this.CreateBindingSet<BuyItemPanelView, BuyItemPanelViewModel>();
        bindingSet.Bind(CloseButton).To(vm => vm.CloseCommand);
		bindingSet.Bind(ItemNameLabel).To(vm => vm.Item.ItemName);
		bindingSet.Bind(ActionLabel).To(vm => vm.ActionText);
		bindingSet.Bind(StructureIcon).To(vm => vm.StructureRating.IconPath);
		bindingSet.Bind(GoLabel).To(vm => vm.GoText);
		bindingSet.Bind(GoButton).To(vm => vm.GoCommand);
		// The gem price is inserted into the format string, so a BuyGem of 5 displays as "Buy 1
		// for [gem] 5".
		bindingSet.Bind(BuyItemLabel).To(vm => vm.Item.BuyGem).WithConversion(Converters.StringFormat, "Buy 1 for [gem] {0}");
		bindingSet.Bind(BuyItemButton).To(vm => vm.BuyItemCommand);
		bindingSet.Bind(NonRecycleLabel).To(vm => vm.Item.ItemDescription);
		bindingSet.Bind(NonRecycleButton).To(vm => vm.CloseCommand);
		bindingSet.Apply();

		// Any item type other than "nonrecycle" shows the normal layout; a "nonrecycle" item shows
		// only the description container and hides the buy button. Item must be non-null here.
		if (ViewModel.Item.ItemType != "nonrecycle")
		{
			NormalContainer.SetActive(true);
			NonRecycleContainer.SetActive(false);
		}
		else 
		{
			NormalContainer.SetActive(false);
			NonRecycleContainer.SetActive(true);
			BuyItemButton.gameObject.SetActive(false);
		}

		// Without a structure the Go button is hidden and the buy button is moved to x 0, keeping
		// its y and z.
		if (ViewModel.Structure == null)
		{
			GoButton.gameObject.SetActive(false);
			BuyItemButton.transform.localPosition = new Vector3(0, 
				BuyItemButton.transform.localPosition.y,
				BuyItemButton.transform.localPosition.z);
		}

		StructureIcon.gameObject.SetActive(ViewModel.Structure != null);
	}

	protected override void Dispose (bool disposing)
	{
		base.Dispose (disposing);
	}
}
