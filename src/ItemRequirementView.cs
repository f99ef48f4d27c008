/*
 * Shows one required ingredient. The text shows the owned and required counts, the background
 * changes when the requirement is met, and a tick appears when there is enough. A gem purchase
 * button runs BuyCommand. All bindings wait in DelayBind until the view model is set.
 */
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.Binding.BindingContext;
using EvdaFen.MvvmCross.Binding.Unity.Views;
using LanteFen.ViewModels;
public class ItemRequirementView : BaseCollectionViewCell 
{
	public UISprite ItemSprite;
	public UISprite BackgroundSprite;
	public UILabel ItemQuantityLabel;
	public UISprite TickIcon;
	public UIButton ItemButton;

	public UIButton BuyItemButton;
	public UILabel BuyItemLabel;

	public ItemRequirementView()
	{
	}

	public LanteFen.ViewModels.ItemRequirementViewModel ViewModel
	{ 
		get { return (LanteFen.ViewModels.ItemRequirementViewModel)base.ViewModel; }
		set
		{
			base.ViewModel = value; 
		}
	}

	protected override void Awake ()
	{
		base.Awake();

		// Do the cross platform binding @MvvmCrossUgui
		// With Delay Bind we can make sure the Bind will call after the ViewModel ready when Wrap Content is Disable.
		this.DelayBind (()=>
		                {
			var bindingSet = this.CreateBindingSet<ItemRequirementView, ItemRequirementViewModel>();
			bindingSet.Bind(ItemSprite).To(vm =>vm.Item.ItemSpriteName);
			bindingSet.Bind(BackgroundSprite).To("If(UserItem.Quantity < RequireQuantity, 'ui_item_bg1', 'ui_item_bg3')");
			// For example, owning 2 of 5 shows "2/5" in red. Owning 5 of 5 or more shows it in
			// green, and the background sprite switches at the same threshold.
			bindingSet.Bind(ItemQuantityLabel).To("Format('{0}{1}/{2}', If(UserItem.Quantity < RequireQuantity, '[FF0000]', '[43BF00]'), UserItem.Quantity, RequireQuantity)");
			bindingSet.Bind(ItemButton).To(vm => vm.ItemButtonCommand);

			bindingSet.Bind(BuyItemButton).To(vm => vm.BuyCommand);

			// For "nonrecycle" items the buy button is hidden once and never bound, so
			// ShowGemButton cannot show it again.
			if (ViewModel.Item.ItemType == "nonrecycle"){
				BuyItemButton.gameObject.SetActive(false);
			}
			else{
				bindingSet.Bind(BuyItemButton.gameObject).To(vm=>vm.ShowGemButton);
			}

			bindingSet.Bind(BuyItemLabel).To("Format('[gem] {0}', RequireGem)");
			bindingSet.Bind(TickIcon.gameObject).To(vm=>vm.HasEnoughItem);
		
			bindingSet.Apply();
							});
	}
}
