using Cirrious.MvvmCross.Binding.BindingContext;
using EvdaFen.MvvmCross.Binding.Unity.Views;
using LanteFen.ViewModels;

/// <summary>
/// Cell for one structure a task or recipe needs: its sprite, built over required count and a tick
/// once enough are built. StructureButton and TickIcon may be left unassigned.
/// </summary>
public abstract class BaseStructureElementView : BaseCollectionViewCell
{
	public UIButton StructureButton;
	public UISprite StructureSprite;
	public UILabel StructureQuantityLabel;
	public UISprite TickIcon;

	/// <summary>
	/// The cast throws if a view model of another type is assigned.
	/// </summary>
	public new BaseStructureElementViewModel ViewModel
	{
		get { return (BaseStructureElementViewModel) base.ViewModel; }
		set { base.ViewModel = value; }
	}

	protected override void Awake()
	{
		base.Awake();
		this.DelayBind(() => {
			var set = this.CreateBindingSet<BaseStructureElementView, BaseStructureElementViewModel>();
			set.Bind(StructureSprite).To(vm => vm.StructureRating.StructureSpriteName);
			if (StructureButton != null) {
				set.Bind(StructureButton).To(vm => vm.ClickCommand).CommandParameter(StructureButton.gameObject);
			}
			// 1 built of 2 shows a red "1" and 2 of 2 a green "2", each followed by a white "/2".
			set.Bind(StructureQuantityLabel.gameObject).To(vm => vm.ShowQuantityLabel);
			set.Bind(StructureQuantityLabel).To("Format('{0}{1}[FFFFFF]/{2}', If(StructureCount < RequireQuantity, '[FF0000]', '[43BF00]'), StructureCount, RequireQuantity)");
			if (TickIcon != null) {
				set.Bind(TickIcon.gameObject).To(vm => vm.ShowTickIcon);
			}
			set.Apply();
		});
	}
}
