/*
 * A modal market panel that lists slots through a collection source bound to UserMarketSlotList.
 * It opens either animated or at once, depending on WithAnimation. Either way,
 * SubscribeCloseCommand and then UpdateGameCommand run once the panel is in place. In the animated
 * case that is after a 0.4 second slide up from y -350 while the backdrop fades to 0.5. Closing
 * plays a sound, reverses the slide and fade, and runs CloseCommand when the slide ends.
 */
using UnityEngine;
using LanteFen.ViewModels;
using Cirrious.MvvmCross.Unity.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.CrossCore.Unity.Views;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Cirrious.MvvmCross.Binding.Unity.Views;

[MvxUnityView("Views/UserInterfaces/MarketPanelView")]
public class MarketPanelView : BaseCollectionViewController, IMvxModalUnityView
{
	public GameObject MarketPanelContainer;
	public UIButton CloseButton;
	public UICollectionView UserMarketSlotList;
	public UISprite BlackBase;

	new public MarketPanelViewModel ViewModel
	{
		get { return (MarketPanelViewModel)base.ViewModel; }
		set { base.ViewModel = value; }
	}

	protected override void ViewDidLoad()
	{
		base.ViewDidLoad();

		var bindingSet = this.CreateBindingSet<MarketPanelView, MarketPanelViewModel>();

		var userMarketSlotViewSource = new MvxCollectionViewSource(UserMarketSlotList);
		UserMarketSlotList.Source = userMarketSlotViewSource;
		bindingSet.Bind(userMarketSlotViewSource).To(vm => vm.UserMarketSlotList);

		// WithAnimation is read during ViewDidLoad, so it must be set on the view model before the
		// view loads.
		if(ViewModel.WithAnimation){
			this.BlackBase.alpha = 0f;
			MarketPanelContainer.transform.localPosition = new Vector3(0f, -350f, 0f);
			TweenAlpha.Begin(BlackBase.gameObject, .4f, 0.5f);
			HOTween.To(this.MarketPanelContainer.transform, 0.4f, new TweenParms()
		           .Prop("localPosition", new Vector3(0f, 0f, 0f))
			       .Ease(EaseType.EaseOutBack, 0.6f)
			       .OnComplete(delegate(TweenEvent data){
					ViewModel.SubscribeCloseCommand.Execute(null);
					ViewModel.UpdateGameCommand.Execute(null);
			       }));
		} else {
			// Skips the fade and starts at the same 0.5 backdrop alpha the animated path ends at.
			this.BlackBase.alpha = 0.5f;
			ViewModel.SubscribeCloseCommand.Execute(null);
			ViewModel.UpdateGameCommand.Execute(null);
		}

		// Attached immediately, so the close button already responds while the opening slide is
		// still running.
		UIEventListener.Get(this.CloseButton.gameObject).onClick += OnCloseButtonClick;

		bindingSet.Apply();
	}

	protected override void Dispose(bool disposing)
	{
		base.Dispose(disposing);
	}

	private void OnCloseButtonClick(GameObject go){
		ViewModel.IMvxSound.Play("ClosePanel");
		TweenAlpha.Begin(BlackBase.gameObject, .4f, 0f);
		// Returns to the -350 start position in 0.4 seconds, matching the backdrop fade;
		// CloseCommand waits for the slide to complete.
		HOTween.To(MarketPanelContainer.transform, 0.4f, new TweenParms()
	           .Prop("localPosition", new Vector3(0f, -350f, 0f))
		       .OnComplete(delegate(TweenEvent data){
					ViewModel.CloseCommand.Execute(null);
		       }));
	}
}
