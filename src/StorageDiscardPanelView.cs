/*
 * Shows a storage item's details, with actions bound to StorageDiscardPanelViewModel, and chooses
 * the layout once after binding. Items whose ItemType is nonrecycle get only their description and
 * a close button. Other items get the action text, structure icon, Go button and buy button. The
 * structure parts are hidden when the view model has no Structure, and the buy button then moves
 * into the Go button's place.
 */
using Cirrious.MvvmCross.Unity.Views;using Cirrious.MvvmCross.Views;using Cirrious.MvvmCross.ViewModels;
using UnityEngine;
using LanteFen.ViewModels;
using Cirrious.MvvmCross.Binding.BindingContext;

using Cirrious.MvvmCross.ExtensionMethods.WeakSubscription;

using System; //For binding only
using System.Linq.Expressions; //For binding only

[MvxUnityView("Views/UserInterfaces/BuyItemPanelView")]
public class StorageDiscardPanelView : BaseViewController, IMvxModalUnityView {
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
	
	public StorageDiscardPanelView() : base () {}
	
	public new StorageDiscardPanelViewModel ViewModel {
		get { return base.ViewModel as StorageDiscardPanelViewModel; }
		set { base.ViewModel = value; }
	}
	
	protected override void ViewDidLoad()
	{
		base.ViewDidLoad();
		
		var set = this.CreateBindingSet<StorageDiscardPanelView, StorageDiscardPanelViewModel>();
		
		set.Bind(CloseButton).To (vm => vm.CloseCommand);
        set.Bind(ItemNameLabel).To (vm => vm.Item.ItemName);
        set.Bind(ActionLabel).To (vm => vm.ActionText);
        set.Bind(StructureIcon).To (vm => vm.StructureRating.IconPath);
        set.Bind(GoLabel).To (vm => vm.GoText);
        set.Bind(GoButton).To (vm => vm.GoCommand);
        
        
        //BuyItem Button
        set.Bind(BuyItemLabel).To (vm => vm.Item.BuyGem).WithConversion(Converters.StringFormat, "Buy 1 for [gem] {0}");
        set.Bind(BuyItemButton).To (vm => vm.BuyItemCommand);

        //Non Recyclable Items
        set.Bind(NonRecycleLabel).To (vm => vm.Item.ItemDescription);
        // Both the close button and this button run CloseCommand.
        set.Bind(NonRecycleButton).To (vm => vm.CloseCommand);

		set.Apply();
		
        // Any type other than nonrecycle keeps the normal layout; nonrecycle also hides the buy
        // button, which lies outside the swapped containers.
        if(ViewModel.Item.ItemType != "nonrecycle") {
            NormalContainer.SetActive(true);
            NonRecycleContainer.SetActive(false);    
        } else {
            NormalContainer.SetActive(false);
            NonRecycleContainer.SetActive(true);
            BuyItemButton.gameObject.SetActive(false);
        }
        
        //Hide structure
        if(ViewModel.Structure == null) {
            GoButton.gameObject.SetActive(false);    
            // With Go hidden, the buy button moves to x = 0, keeping its y and z.
            BuyItemButton.transform.localPosition = new Vector3(0, BuyItemButton.transform.localPosition.y, BuyItemButton.transform.localPosition.z);
        }

        StructureIcon.gameObject.SetActive(ViewModel.Structure != null);
        
    }
    
    /// <summary>
    /// Only forwards to the base disposal.
    /// </summary>
    protected override void Dispose(bool disposing)    {
		base.Dispose(disposing);
	}
}
