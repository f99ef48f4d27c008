/*
 * Shows a modal restart panel: the black backdrop fades from 0 to 0.5 alpha while the panel slides
 * in from 370 units below, both over 0.4 s. The close listener is attached only once the slide
 * completes, and a click plays a sound, detaches itself and runs CloseCommand.
 */
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Unity.Views;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using LanteFen.ViewModels;
using UnityEngine;

[MvxUnityView("Views/UserInterfaces/RestartPanelView")]
public class RestartPanelView : BaseCollectionViewController, IMvxModalUnityView
{
	public UIButton CloseButton;
	public UISprite BlackBase;
	public GameObject RestartPanelContainer;

	public new RestartPanelViewModel ViewModel
	{
		get { return (RestartPanelViewModel)base.ViewModel; }
		set { base.ViewModel = value; }
	}

	protected override void ViewDidLoad()
	{
		base.ViewDidLoad();

		BlackBase.alpha = 0.0f;
		TweenAlpha.Begin(BlackBase.gameObject, 0.4f, 0.5f);
		// HOTween.From moves from the given position to the panel's current one, so the panel ends
		// where it was laid out.
		HOTween.From(RestartPanelContainer.transform, 0.4f,
		             new TweenParms().Prop("localPosition", new Vector3(0.0f, -370.0f, 0.0f))
		             .OnComplete((data) =>
		{
			UIEventListener.Get(CloseButton.gameObject).onClick += this.OnCloseButtonClick;
		}));
	}

	private void OnCloseButtonClick(GameObject go)
	{
		ViewModel.IMvxSound.Play("ClosePanel");
		// Detaching before running the command keeps further clicks from executing CloseCommand
		// again.
		UIEventListener.Get(CloseButton.gameObject).onClick -= this.OnCloseButtonClick;
		ViewModel.CloseCommand.Execute();
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
		}
		base.Dispose(disposing);
	}
}
