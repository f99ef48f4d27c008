/*
 * A modal panel for one item binds labels and buttons to DiscardItemPanelViewModel. It then sets
 * which controls are visible from the item's type and whether a structure is attached. The discard
 * label and button state follow ItemQty and are refreshed through a weak subscription whenever it
 * changes.
 */
using System.ComponentModel;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Unity.Views;
using Cirrious.MvvmCross.Views;
using LanteFen.ViewModels;
using UnityEngine;

[MvxUnityView("Views/UserInterfaces/DiscardItemPanelView")]
public class DiscardItemPanelView : BaseViewController, IMvxModalUnityView
{
    #region INSPECTOR FIELDS

	public UIButton CloseButton;

	public UILabel ItemNameLabel;

    public GameObject NormalContainer;

    public UILabel ActionLabel;
    public UITexture StructureIcon;

    public UISprite ItemSprite;

    public UISprite GuestSprite;

    public UIButton GoButton;
    public UIButton SearchOrCraft;
    public UILabel GoLabel;

    public UIButton BuyItemButton;
    public UILabel BuyItemLabel;

    public UIButton DiscardItemButton;
    public UILabel DiscardItemLabel;
    public UILabel ItemQuantityLabel;

    public GameObject NonRecycleContainer;
    public UIButton NonRecycleButton;
    public UILabel NonRecycleLabel;

    #endregion

    #region INITIALIZERS

	public new DiscardItemPanelViewModel ViewModel
	{
		get { return (DiscardItemPanelViewModel)base.ViewModel; }
		set { base.ViewModel = value; }
	}

    protected override void ViewDidLoad()
    {
        base.ViewDidLoad();

        // Bindings
        var set = this.CreateBindingSet<DiscardItemPanelView, DiscardItemPanelViewModel>();
        set.Bind(this.CloseButton).To(vm => vm.CloseCommand);
        set.Bind(this.ItemNameLabel).To(vm => vm.Item.ItemName);
        set.Bind(this.ActionLabel).To(vm => vm.ActionText);
        set.Bind(this.StructureIcon).To(vm => vm.StructureRating.IconPath);
        set.Bind(this.GoLabel).To(vm => vm.GoText);
        set.Bind(this.GoButton).To(vm => vm.GoCommand);
		// SearchOrCraft runs the same GoCommand as GoButton; the two differ only in when the code
		// below hides them.
		set.Bind(this.SearchOrCraft).To (vm => vm.GoCommand);
        // The StringFormat converter puts BuyGem into the parameter text, e.g. 3 becomes "Buy 1
        // for [gem] 3".
        set.Bind(this.BuyItemLabel).To(vm => vm.Item.BuyGem).WithConversion(Converters.StringFormat, "Buy 1 for [gem] {0}");
        set.Bind(this.BuyItemButton).To(vm => vm.BuyItemCommand);
        set.Bind(this.DiscardItemButton).To(vm => vm.DiscardItemCommand);
        set.Bind(this.ItemSprite).To(vm => vm.Item.ItemSpriteName);
        // Expression binding: a quantity of 0 shows as "0", any other value gets an "x" prefix,
        // e.g. 4 becomes "x4".
        set.Bind(this.ItemQuantityLabel).To("If(ItemQty == 0, ItemQty, \"x\" + ItemQty)");
        set.Bind(this.NonRecycleLabel).To(vm => vm.Item.ItemDescription);
        set.Bind(this.NonRecycleButton).To(vm => vm.CloseCommand);

        set.Apply();

		// Expansion and nonrecycle items hide the search or craft button entirely; every other
		// type enables it.
		if (ViewModel.Item.ItemType != "expansion" && ViewModel.Item.ItemType != "nonrecycle" ) {
			SearchOrCraft.isEnabled = true;
		} else {
			Debug.Log("Disabling search button");
			SearchOrCraft.gameObject.SetActive(false);
		}

		// Without a structure, both the Go button and the structure icon are hidden.
		if (ViewModel.Structure == null)
        {
            GoButton.gameObject.SetActive(false);
        }

        StructureIcon.gameObject.SetActive(ViewModel.Structure != null);
        // The guest sprite shows only when there is no structure, the item is not a rare resource
        // and it is not nonrecycle.
        GuestSprite.gameObject.SetActive(ViewModel.Structure == null && !ViewModel.IsResourceRareItem && ViewModel.Item.ItemType != "nonrecycle");

        // Fills the label once now, because the subscription below reacts only to later changes.
        UpdateDiscardLabel();

        // Observers
        AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.ItemQty, UpdateDiscardLabel));
    }

    #endregion

    #region OVERRIDABLE METHODS

    private void UpdateDiscardLabel(object sender = null, PropertyChangedEventArgs e = null)
    {
        // E.g. ItemQty 3 gives "Discard 3" and an enabled button; at 0 or below the button is
        // disabled.
        DiscardItemLabel.text = string.Format("Discard {0}", ViewModel.ItemQty);

        if (ViewModel.ItemQty > 0)
        {
            DiscardItemButton.isEnabled = true;
        }
        else
        {
            DiscardItemButton.isEnabled = false;
        }
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
    }

    #endregion
}
