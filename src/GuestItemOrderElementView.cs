/*
 * Binds one cell of a guest's item order list to its view model: the item sprite, an optional
 * button and a quantity label.
 */
using LanteFen.ViewModels;
using Cirrious.MvvmCross.Binding.Unity.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using EvdaFen.MvvmCross.Binding.Unity.Views;

public class GuestItemOrderElementView : BaseCollectionViewCell {

	public new GuestItemOrderElementViewModel ViewModel
	{
		get { return (GuestItemOrderElementViewModel)base.ViewModel; }
		set { base.ViewModel = value; }
	}

	public UIButton ItemButton;
	public UISprite ItemSprite;
	public UILabel ItemQuantityLabel;

	protected override void Awake () {
		base.Awake ();

		this.DelayBind(() =>
		{
			var set = this.CreateBindingSet<GuestItemOrderElementView, GuestItemOrderElementViewModel>();
			
			set.Bind(ItemSprite).To(vm => vm.Item.ItemSpriteName);

			if (ItemButton != null) {
				// The button is enabled only while IsLocked is false. Its click passes the
				// button's own game object to ClickCommand.
				set.Bind(ItemButton).For("enabled").To(vm => vm.IsLocked).WithConversion(Converters.Not, null);
				set.Bind(ItemButton).To(vm => vm.ClickCommand).CommandParameter(ItemButton.gameObject);
			}

			// With RequireQuantity 0 the label reads "x" plus the owned count, for example "x4".
			// When locked, it reads, for example, "3/5". Otherwise the owned count is red below
			// the requirement and green at or above it, so 3 of 5 gives "[FF0000]3[FFFFFF]/5".
			set.Bind(ItemQuantityLabel).To("If(RequireQuantity == 0, \"x\" + UserItem.Quantity, If(IsLocked, UserItem.Quantity + '/' + RequireQuantity, Format('{0}{1}[FFFFFF]/{2}', If(UserItem.Quantity < RequireQuantity, '[FF0000]', '[43BF00]'), UserItem.Quantity, RequireQuantity)))");

			set.Apply();
		});
	}
}
