/*
 * Modal panel that shows the gem amount from EarnGemPanelViewModel and closes on confirm; all of
 * its behaviour is set up as bindings in ViewDidLoad.
 */
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Unity.Views;
using Cirrious.MvvmCross.Views;
using LanteFen.ViewModels;

[MvxUnityView("Views/UserInterfaces/EarnGemPanelView")]
public class EarnGemPanelView : BaseCollectionViewController, IMvxModalUnityView
{
    #region INSPECTOR FIELDS

    public UILabel EarnGemLabel;

	public UIButton ConfirmButton;

    #endregion

    public new EarnGemPanelViewModel ViewModel
    {
        get { return (EarnGemPanelViewModel)base.ViewModel; }
        set { base.ViewModel = value; }
    }

    protected override void ViewDidLoad()
    {
        base.ViewDidLoad();

        // Bindings
        var set = this.CreateBindingSet<EarnGemPanelView, EarnGemPanelViewModel>();
        // EarnGem is formatted into the parameter text, e.g. 25 becomes "[gem] 25".
        set.Bind(this.EarnGemLabel).To(vm => vm.EarnGem).WithConversion(Converters.StringFormat, "[gem] {0}");
        // Confirm only runs CloseCommand; the panel has no other action.
        set.Bind(this.ConfirmButton).To(vm => vm.CloseCommand);
        set.Apply();
    }


    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
        }

        base.Dispose(disposing);
    }

}
