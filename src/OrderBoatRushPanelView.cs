/*
 * Modal view for rushing an order boat with gems: on load it binds the close and rush buttons and
 * the price label, hides the panel at 95% scale, and closes itself once the rush cost reaches
 * zero. When the view appears, a short delay precedes a pop-in scale tween of the panel.
 */
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Unity.Views;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using LanteFen.ViewModels;
using UnityEngine;

/// <summary>
/// Order boat rush panel view.
/// </summary>
[MvxUnityView("Views/UserInterfaces/OrderBoatRushPanelView")]
public class OrderBoatRushPanelView : BaseViewController, IMvxModalUnityView
{
	public UIButton CloseButton;
	public UIPanel OrdetBoatRushPanel;
	public UIButton RushButton;
	public UILabel RushGemLabel;
	
	public new OrderBoatRushPanelViewModel ViewModel
	{
		get { return (OrderBoatRushPanelViewModel)base.ViewModel; }
		set { base.ViewModel = value; }
	}

	/// <summary>
	/// Views the did load.
	/// </summary>
	protected override void ViewDidLoad()
	{
		base.ViewDidLoad();
		
		var bindingSet = this.CreateBindingSet<OrderBoatRushPanelView, OrderBoatRushPanelViewModel>();
		bindingSet.Bind(CloseButton).To(vm => vm.CloseCommand);
		bindingSet.Bind(RushButton).To(vm => vm.RushCommand);
		// The converter fills {0} with RushCurrency, so a cost of 12 reads "Rush Order Boat for
		// [gem] 12".
		bindingSet.Bind(RushGemLabel).To(vm => vm.RushCurrency).WithConversion(Converters.StringFormat, "Rush Order Boat for [gem] {0}");
		bindingSet.Apply();
		
		// Initialize the panel
		OrdetBoatRushPanel.transform.localScale = new Vector3(0.95f, 0.95f, 0.95f);
		// The panel starts hidden and slightly shrunk so ViewDidAppear can pop it in.
		OrdetBoatRushPanel.gameObject.SetActive(false);

		// Listens on UserOrderBoat for changes to the RushCurrency property; the subscription
		// token goes to AddDisposable.
		AddDisposable(ViewModel.UserOrderBoat.WeakSubscribe(() => ViewModel.RushCurrency, OnCurrentRushGemChanged));
	}

	/// <summary>
	/// Raises the current rush gem changed event.
	/// </summary>
	/// <param name="sender">Sender.</param>
	/// <param name="e">The alpha component.</param>
	private void OnCurrentRushGemChanged(object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null)
	{	
		// Close window
		if(ViewModel.RushCurrency == 0)
		{
			// A cost of zero leaves nothing to pay, so the panel closes through the same command
			// as the close button.
			ViewModel.CloseCommand.Execute();
		}
	}
	
	/// <summary>
	/// Views the did appear.
	/// </summary>
	/// <param name="animated">If set to <c>true</c> animated.</param>
	public override void ViewDidAppear(bool animated)
	{
		base.ViewDidAppear(animated);
		
		Sequence sequence = new Sequence();
		// After 0.2 s the callback activates the panel, then scales it from 0.95 to 1 over 0.1 s
		// with an EaseOutBack overshoot of 0.6.
		sequence.AppendInterval(0.2f);
		sequence.AppendCallback(new TweenDelegate.TweenCallback(() =>
				{
			OrdetBoatRushPanel.gameObject.SetActive(true);
			HOTween.To(OrdetBoatRushPanel.transform, 0.1f, new TweenParms().Prop("localScale", new Vector3(1, 1, 1)).Ease(EaseType.EaseOutBack, 0.6f));
		}));
		sequence.Play();
	}

	protected override void Dispose(bool disposing)
	{
		base.Dispose(disposing);

	}
}
