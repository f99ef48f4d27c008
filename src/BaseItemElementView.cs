/*
 * Binds an item cell's sprite, button, quantity label and tick icon to its item view model; the
 * button and tick icon are skipped when unassigned.
 */
using Cirrious.MvvmCross.Binding.BindingContext;
using EvdaFen.MvvmCross.Binding.Unity.Views;
using LanteFen.ViewModels;

public abstract partial class BaseItemElementView : BaseCollectionViewCell
{
	public new BaseItemElementViewModel ViewModel
	{
		get { return (BaseItemElementViewModel) base.ViewModel; } 
		set { base.ViewModel = value; }
	}
	
	protected override void Awake()
	{
		base.Awake();
		this.DelayBind(() => {
			var set = this.CreateBindingSet<BaseItemElementView, BaseItemElementViewModel>();
			set.Bind(ItemSprite).To(vm => vm.Item.ItemSpriteName);
			if (ItemButton != null) {
				// Enabled only while the item is not locked.
				set.Bind(ItemButton).For("enabled").To(vm => vm.IsLocked).WithConversion(Converters.Not, null);
				set.Bind(ItemButton).To(vm => vm.ClickCommand).CommandParameter(ItemButton.gameObject);
			}
			// With no requirement, 0 shows as 0 and 5 as x5; with one, a locked item shows 3/5,
			// and an unlocked item tags the count by whether it is below the requirement.
			set.Bind(ItemQuantityLabel).To("If(RequireQuantity == 0, If(UserItem.Quantity == 0, UserItem.Quantity, \"x\" + UserItem.Quantity), If(IsLocked, UserItem.Quantity + '/' + RequireQuantity, Format('{0}{1}[FFFFFF]/{2}', If(UserItem.Quantity < RequireQuantity, '[FF0000]', '[43BF00]'), UserItem.Quantity, RequireQuantity)))");
			if (TickIcon != null) {
				set.Bind(TickIcon.gameObject).To(vm => vm.ShowTickIcon);
			}
			set.Apply();
		});
	}
}
