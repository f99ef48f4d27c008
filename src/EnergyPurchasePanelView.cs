/*
 * Modal panel for buying energy: the close and confirm buttons are bound to the view model's
 * commands, and the gem cost is shown through a string-format converter. On load the panel is
 * hidden at 95% scale. When the view appears, a short delay passes before the panel is shown and
 * tweened up to full size, so ViewDidLoad must run before ViewDidAppear for the pop-in to start
 * from the shrunken, hidden state.
 */
using Cirrious.MvvmCross.Unity.Views;
using Cirrious.MvvmCross.Views;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.Binding.BindingContext;
using LanteFen.ViewModels;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using LanteFen.Models.DB;
using UnityEngine;

[MvxUnityView("Views/UserInterfaces/EnergyPurchasePanelView")]
public class EnergyPurchasePanelView : BaseCollectionViewController, IMvxModalUnityView
{
	public UIPanel EnergyPurchasePanel;
	public UIButton CloseButton;
	public UIButton ConfirmButton;
	public UILabel GemLabel;

	public new EnergyPurchasePanelViewModel ViewModel
	{
		get { return (EnergyPurchasePanelViewModel)base.ViewModel; }
		set { base.ViewModel = value; }
	}


	protected override void ViewDidLoad()
	{
		base.ViewDidLoad();

		var set = this.CreateBindingSet<EnergyPurchasePanelView, EnergyPurchasePanelViewModel>();
		set.Bind(CloseButton).To(vm => vm.CloseCommand);
		set.Bind(GemLabel).To(vm => vm.GemCost).WithConversion(Converters.StringFormat, "[gem] {0}");
		set.Bind(ConfirmButton).To(vm => vm.ConfirmCommand);
		set.Apply();

		// Starts slightly shrunk so the later tween has room to grow to 1; with EaseOutBack the
		// scale passes 1 briefly before settling on it.
		EnergyPurchasePanel.transform.localScale = new Vector3(.95f, .95f, .95f);
		EnergyPurchasePanel.gameObject.SetActive(false);
	}

    public override void ViewDidAppear(bool animated)
	{
		base.ViewDidAppear(animated);
		var Sequence = new Holoville.HOTween.Sequence();
		// The 0.2 s wait comes before activation, so the panel stays invisible for that long after
		// the view appears.
		Sequence.AppendInterval(.2f);
		Sequence.AppendCallback(delegate{
			EnergyPurchasePanel.gameObject.SetActive(true);
			HOTween.To(EnergyPurchasePanel.transform, .1f, new TweenParms().Prop("localScale", new Vector3(1, 1, 1))
				.Ease(EaseType.EaseOutBack, .6f) );
		});
		Sequence.Play();
	}

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
        }

        base.Dispose(disposing);
    }
}
