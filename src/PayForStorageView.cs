/*
 * Modal view offering to discard an item or upgrade storage; once loaded it binds the item's
 * sprite name and three buttons to the view model.
 */
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Unity.Views;
using LanteFen.ViewModels;

/// <summary>
/// Pay for storage view.
/// </summary>
[MvxUnityView("Views/UserInterfaces/PayForStorageView")]
public class PayForStorageView : BaseViewController, IMvxModalUnityView
{
	public UIButton CloseButton;
	public UISprite ItemSprite;
	public UIButton DiscardButton;
	public UIButton UpgradeButton;
	
	public new PayForStorageViewModel ViewModel
	{
		get { return (PayForStorageViewModel)base.ViewModel; }
		set { base.ViewModel = value; }
	}

	/// <summary>
	/// Views the did load.
	/// </summary>
	protected override void ViewDidLoad()
	{
		base.ViewDidLoad();

		var bindingSet = this.CreateBindingSet<PayForStorageView, PayForStorageViewModel>();
		// Binds through the nested Item property, so the sprite follows ItemSpriteName of the view
		// model's current Item.
		bindingSet.Bind(ItemSprite).To(vm => vm.Item.ItemSpriteName);
		bindingSet.Bind(CloseButton).To(vm => vm.CloseCommand);
		bindingSet.Bind(DiscardButton).To(vm => vm.DiscardCommand);
		bindingSet.Bind(UpgradeButton).To(vm => vm.UpgradeCommand);
		bindingSet.Apply();
	}

	/// <summary>
	/// Adds nothing beyond the base disposal.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		base.Dispose(disposing);

	}
}
