/*
 * Adds a discard marker to a storage item element, shown or hidden through the element view
 * model's DiscardMode.
 */
using Cirrious.MvvmCross.Unity.Views;using Cirrious.MvvmCross.Views;using Cirrious.MvvmCross.ViewModels;
using UnityEngine;

using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.ExtensionMethods.WeakSubscription;

using LanteFen.ViewModels;

using System; //For binding only
using System.Linq.Expressions; //For binding only


public class StorageItemElementView : BaseItemElementView {
    
    public GameObject DiscardSprite;
    
	
    public StorageItemElementView() : base() {}

	public new LanteFen.ViewModels.StorageItemElementViewModel ViewModel
	{
		get {
			return base.ViewModel as LanteFen.ViewModels.StorageItemElementViewModel;
		}
		set {
			base.ViewModel = value;
		}
	}

    protected override void Awake()
    {
        base.Awake();
		
		// DelayBind defers this binding set until the view has a data context, so it is not built
		// in Awake against a view model that is not yet set.
		this.DelayBind( () => {
			var bindingSet = this.CreateBindingSet<StorageItemElementView, StorageItemElementViewModel>();
            
			bindingSet.Bind(DiscardSprite).To(vm => vm.DiscardMode);
            
			bindingSet.Apply(); 
		});
	}
}
