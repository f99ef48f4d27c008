using LanteFen.ViewModels;

using Cirrious.MvvmCross.Unity.Views;
using Cirrious.MvvmCross.Binding.BindingContext;

/// <summary>
/// Not enough currency panel view.
/// </summary>
[MvxUnityView("Views/UserInterfaces/NotEnoughCurrencyPanelView")]

public partial class NotEnoughCurrencyPanelView : BaseViewController, IMvxModalUnityView
{
	public UIButton CloseButton;

	public UILabel TitleLabel;

	public UILabel DescriptionLabel;

	public UITexture StructureIcon;
	public UISprite ItemIcon;
    public UISprite LandIcon;
	public UISprite StorageIcon;

	public UIButton GoButton;

	public UIPanel BlackBase;
    /// <summary>
    /// Gets or sets the view model.
    /// </summary>
    /// <value>
    /// The view model.
    /// </value>
    public new NotEnoughCurrencyPanelViewModel ViewModel
    {
        get { return (NotEnoughCurrencyPanelViewModel)base.ViewModel; }
        set { base.ViewModel = value; }
    }

    /// <summary>
    /// Views the did load.
    /// </summary>
    protected override void ViewDidLoad()
    {
        base.ViewDidLoad();

     
        //bind the view and vm
        var bindingSet = this.CreateBindingSet<NotEnoughCurrencyPanelView, NotEnoughCurrencyPanelViewModel>();

        bindingSet.Bind(CloseButton).To(vm => vm.CloseCommand);

        bindingSet.Bind(TitleLabel).To(vm => vm.TitleText);

        bindingSet.Bind(DescriptionLabel).To(vm => vm.DescriptionText);

        bindingSet.Bind(StructureIcon).To(vm => vm.StructureRating.IconPath);
		
		bindingSet.Bind(ItemIcon).To(vm => vm.Item.ItemSpriteName);

        bindingSet.Bind(GoButton).To(vm => vm.GoCommand);

        //apply binding
        bindingSet.Apply();

        //decide where to show the icon
        if (ViewModel.Structure != null && ViewModel.StructureRating != null)
        {
            StructureIcon.gameObject.SetActive(true);
        }
		else if (ViewModel.Item != null)
        {
			ItemIcon.gameObject.SetActive(true);
        }
		else if (ViewModel.ActionType == "upgrade_storage")
		{
			StorageIcon.gameObject.SetActive(true);
		}
		else if (ViewModel.ActionType == "buy_land")
		{
			LandIcon.gameObject.SetActive(true);
		}
		
		// The black backdrop starts transparent and fades to half opacity over 0.2 seconds.
		BlackBase.alpha = 0f;
		TweenAlpha.Begin(BlackBase.gameObject, 0.2f,0.5f);
    }


    /// <summary>
    /// Dispose the specified disposing.
    /// </summary>
    /// <param name='disposing'>
    /// Disposing.
    /// </param>
    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
    }
}
