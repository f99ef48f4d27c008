/*
 * Shows a dimmed backdrop and one of three background panels, chosen by the device's aspect ratio,
 * before a poll is displayed. ViewDidLoad hides all the panels. ViewDidAppear shows the matching
 * panel, pops it into scale, and only then asks the resolved IPolljoyService to show the poll.
 */
using UnityEngine;

using Cirrious.MvvmCross.Unity.Views;
using Holoville.HOTween;

using LanteFen.ViewModels;
using EvdaFen.Services.Polljoy;
using Cirrious.CrossCore;

[MvxUnityView("Views/UserInterfaces/PolljoyBackgroundView")]
public class PolljoyBackgroundView :
	BaseCollectionViewController,
	IMvxModalUnityView
{
	public UIPanel BlackBase;
	public UIPanel Background_3x2;
	public UIPanel Background_4x3;
	public UIPanel Background_16x9;
	public new PolljoyBackgroundViewModel ViewModel
	{
		get {
			return base.ViewModel as PolljoyBackgroundViewModel;
		}
		set {
			base.ViewModel = value;
		}
	}
	
	protected override void ViewDidLoad ()
	{
		base.ViewDidLoad ();
		// All three start hidden, so only the one chosen in ViewDidAppear is ever shown.
		Background_3x2.gameObject.SetActive(false);
		Background_4x3.gameObject.SetActive(false);
		Background_16x9.gameObject.SetActive(false);
		
		BlackBase.alpha = 0f;
	}

	public override void ViewDidAppear(bool animated)
	{
		base.ViewDidAppear (animated);
		UIPanel tweenPanel;
		// 3:2 and 4:3 are checked in turn, and any other resolution falls back to the 16:9 panel.
		if(PJUtility.GetDeviceResolution() == PolljoyConstants.SCREEN_3_BY_2)
		{
			Background_3x2.gameObject.SetActive (true);
			tweenPanel = Background_3x2;
		}
		else if(PJUtility.GetDeviceResolution() == PolljoyConstants.SCREEN_4_BY_3)
		{
			Background_4x3.gameObject.SetActive (true);
			tweenPanel = Background_4x3;
		}
		else{
			Background_16x9.gameObject.SetActive (true);
			tweenPanel = Background_16x9;
		}
		
		TweenAlpha.Begin(BlackBase.gameObject, 0.30f, 0.5f);
		// Two steps: the panel overshoots to 0.98 over 0.25 s with a strong EaseOutBack (2.5),
		// then settles to 1 over 0.05 s. The poll appears only after the second step completes.
		HOTween.To (tweenPanel.transform, 0.25f, new TweenParms().Prop("localScale", new Vector3(0.98f,0.98f,0.98f)).Ease(EaseType.EaseOutBack, 2.5f).OnComplete((data)=>{
			HOTween.To (tweenPanel.transform, 0.05f, new TweenParms().Prop("localScale", new Vector3(1f,1f,1f)).OnComplete((data2)=>{
				Mvx.Resolve<IPolljoyService>().ShowPoll();
			}));
		}));
	}
}
