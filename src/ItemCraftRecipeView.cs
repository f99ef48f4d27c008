/*
 * Displays one craft recipe cell: the item sprite, the item name, the recipe quantity, and the
 * unlock level when the recipe is locked. Bindings are created in DelayBind so that the view model
 * is set first. UpdateIsSelected rebuilds the scale, tint, glow and craftable indicator from
 * IsSelected, IsLocked and CanCraft. It runs once after binding, and again on every IsSelected or
 * CanCraft change through weak subscriptions that are disposed with the cell.
 */
using Cirrious.CrossCore.Core;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.ExtensionMethods;
using EvdaFen.MvvmCross.Binding.Unity.Views;
using LanteFen.ViewModels;
using Holoville.HOTween;

public class ItemCraftRecipeView : BaseCollectionViewCell
{

	public UIButtonMessage CraftItemButton;
	public UISprite CraftItemSprite;
	public UISprite CraftableIndicatorSprite;
	public UISprite SelectedGlow;
	public UILabel ItemNameLabel;
	public UILabel OwnQuantityLabel;
	public UILabel UnlockLabel;
	private bool _mIsDragging;
	private bool _mSticky;
	private UnityEngine.Transform _mParent;
	private bool _isItemOver;
	private bool _enablePlaceItem;

	public ItemCraftRecipeView()
	{
	}

	public LanteFen.ViewModels.ItemCraftRecipeViewModel ViewModel
	{ 
		get { return (LanteFen.ViewModels.ItemCraftRecipeViewModel)base.ViewModel; }
		set
		{
			base.ViewModel = value; 
		}
	}
	
	protected override void Awake ()
	{
		base.Awake ();
		// Do the cross platform binding @MvvmCrossUgui
		// With Delay Bind we can make sure the Bind will call after the ViewModel ready when Wrap Content is Disable.
		this.DelayBind(()=>
		               {
			
			var bindingSet = this.CreateBindingSet<ItemCraftRecipeView, ItemCraftRecipeViewModel>();
			bindingSet.Bind(CraftItemButton).To(vm => vm.SelectItemCommand);
			bindingSet.Bind(CraftItemSprite).To(vm =>vm.Item.ItemSpriteName);
			bindingSet.Bind(ItemNameLabel).To(vm => vm.Item.ItemName);
			// The quantity label reads "x3" for a quantity of 3, and is empty for a quantity of 1
			// or less.
			bindingSet.Bind(OwnQuantityLabel).To("If(ItemCraftRecipe.Quantity>1,\"x\"+ItemCraftRecipe.Quantity,\"\")");
			// An UnlockLevel of 5 gives "Unlock at", a line break, then "Level 5". The label
			// object is active only while IsLocked is true.
			bindingSet.Bind(UnlockLabel).To(vm=>vm.ItemCraftRecipe.UnlockLevel).WithConversion(Converters.StringFormat, "Unlock at\nLevel {0}");
			bindingSet.Bind(UnlockLabel.gameObject).To(vm=>vm.IsLocked);
			
			// The locked tint is set at bind time and reapplied by UpdateIsSelected whenever
			// selection or craftability changes.
			if (ViewModel.IsLocked){
				CraftItemSprite.color = new UnityEngine.Color(0f,0f,0f);
				CraftItemSprite.alpha = 0.5f;
			}
			
			bindingSet.Apply();
			
			// The first call sets the visuals for the initial state, because the subscriptions
			// only fire on later changes.
			UpdateIsSelected();
			
			AddDisposable(ViewModel.WeakSubscribe(()=>ViewModel.IsSelected, UpdateIsSelected));
			AddDisposable(ViewModel.WeakSubscribe(()=>ViewModel.CanCraft, UpdateIsSelected));
			               });
	}
	Holoville.HOTween.Tweener SelectedTweener;
	private void UpdateIsSelected(object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null)
	{
		UnityEngine.Vector3 newScale = new UnityEngine.Vector3(1f, 1f, 1f);
		// The name label is hidden on every update, whatever the state.
		NGUITools.SetActive(ItemNameLabel.gameObject, false);
		if (ViewModel.IsSelected){
			// A selected cell scales to 1.3 over 0.3 s with full colour and the glow on. An
			// unselected cell scales back to 1, is tinted grey at 0.75 and has the glow off.
			HOTween.To(CraftItemButton.transform, 0.3f, new TweenParms()
				.Prop("localScale", new UnityEngine.Vector3(1.3f,1.3f,1.3f))
			           );

			CraftItemSprite.alpha = 1f;
			CraftItemSprite.color = new UnityEngine.Color(1f,1f,1f);
			SelectedGlow.alpha = 1f;
		}
		else{
			if(SelectedTweener != null){
				SelectedTweener.Kill();
				SelectedTweener = null;
			}
			HOTween.To(CraftItemButton.transform, 0.3f, new TweenParms()
				.Prop("localScale", new UnityEngine.Vector3(1f,1f,1f))
				);
			CraftItemSprite.alpha = 1f;
			CraftItemSprite.color = new UnityEngine.Color(0.75f,0.75f,0.75f);
			SelectedGlow.alpha = 0f;
		}
		// This runs after the selection branch, so a locked cell stays black at half alpha even
		// when it is selected.
		if (ViewModel.IsLocked){
			CraftItemSprite.color = new UnityEngine.Color(0f,0f,0f);
			CraftItemSprite.alpha = 0.5f;
		}
		
		// The craftable indicator is shown only when the item can be crafted and the cell is not
		// selected.
		if(ViewModel.CanCraft){
			NGUITools.SetActive(CraftableIndicatorSprite.gameObject, !ViewModel.IsSelected);
		}
		else{
			NGUITools.SetActive(CraftableIndicatorSprite.gameObject, false);
		}
	}
}
