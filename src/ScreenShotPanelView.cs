/*
 * Captures the whole screen and shows it with save, Facebook, Twitter and close buttons bound to
 * view model commands. ViewDidLoad binds the buttons and gives the view model the main camera's
 * ScreenCapturer. ViewDidAppear hides the panel's children and starts DoScreenshot, which after
 * one second shows the platform watermark, waits two end-of-frames and captures. The capture
 * callback stores the texture on the view model, shows it in Preview, brings back the children and
 * hides both watermarks.
 */
using System.Collections;
using System.Collections.Generic;
using EvdaFen;
using LanteFen.Controllers;
using LanteFen.Models.DB;
using LanteFen.ViewModels;
using UnityEngine;

using Cirrious.MvvmCross.Unity.Views;
using Cirrious.MvvmCross.Binding.BindingContext;

[MvxUnityView("Views/UserInterfaces/ScreenShotPanelView")]
public class ScreenShotPanelView : BaseCollectionViewController, IMvxModalUnityView
{
	public UIButton SaveButton;
	public UIButton FacebookButton;
	public UIButton TwitterButton;
	public UIButton CloseButton;
	public UITexture Preview;
	public GameObject WatermarkIOS;
	public GameObject WatermarkAndroid;
	public UIPanel SnapshotEffect;

	public new ScreenShotPanelViewModel ViewModel
	{
		get { return (ScreenShotPanelViewModel)base.ViewModel; }
		set { base.ViewModel = value; }
	}

	protected override void ViewDidLoad ()
	{
		base.ViewDidLoad();

		var set = this.CreateBindingSet<ScreenShotPanelView, ScreenShotPanelViewModel>();
		set.Bind(SaveButton).To(vm => vm.SaveToDeviceCommand);
		set.Bind(FacebookButton).To(vm => vm.FacebookShareCommand);
		set.Bind(TwitterButton).To(vm => vm.TwitterShareCommand);
		set.Bind(CloseButton).To(vm => vm.CloseCommand);
		set.Apply();

		SnapshotEffect.alpha = 0.0f;

		// The capturer must exist on the main camera before DoScreenshot runs, since the capture
		// goes through it.
		ViewModel.Capturer = Camera.main.GetComponent<ScreenCapturer>();
	}

	public override void ViewDidAppear(bool animated)
	{
		base.ViewDidAppear(animated);

		// Hiding the panel's children keeps the panel itself out of the captured image.
		NGUITools.SetActiveChildren(gameObject, false);
		StartCoroutine(DoScreenshot());
	}

	public IEnumerator DoScreenshot()
	{
		yield return new WaitForSeconds(1);
		// iOS gets its own watermark; every other platform gets the Android one.
		if (BuildPlatform.GetCurrentPlatform(true) == BuildPlatform.Platform.ios)
		{
			NGUITools.SetActiveChildren(WatermarkIOS, true);
		}
		else
		{
			NGUITools.SetActiveChildren(WatermarkAndroid, true);
		}

		// Two end-of-frame waits let the watermark activation render before the screen is read.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		ViewModel.Capturer.CaptureWholeScreen(texture =>
		                                      {
			ViewModel.Screenshot = texture;
			// The texture is stored on the view model even when Preview is absent.
			if (Preview != null)
			{
				Preview.mainTexture = texture;
			}

			NGUITools.SetActiveChildren(gameObject, true);
			NGUITools.SetActiveChildren(WatermarkIOS, false);
			NGUITools.SetActiveChildren(WatermarkAndroid, false);

			this.OpenAnimate();
		}, null);
	}

	void OpenAnimate()
	{

	}

	void CloseAnimate()
	{

	}
}
