/*
 * Shows the modal daily bonus panel. It binds the day list and two interaction triggers to
 * DailyBonusPanelViewModel, pops the panel in after it appears, and only then enables the Collect
 * button. Collecting unhooks the button and runs CollectCommand. The view model replies through
 * the coin or gem request, which this view turns into an effect from the current day's item sprite
 * toward the tagged main menu coin or gem icon. A change to ClosePanel fades the panel out, then
 * runs CloseCommand.
 */
using System.Collections.Generic;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Unity.Views;
using Cirrious.MvvmCross.Unity.Views;
using Cirrious.MvvmCross.Views;
using EvdaFen.MvvmCross.Binding.Unity.Views;
using LanteFen.ViewModels;
using Cirrious.CrossCore.Unity.Views;
using Cirrious.CrossCore.WeakSubscription;
using System.ComponentModel;
using LanteFen.Interactivity;
using Holoville.HOTween;
using UnityEngine;

[MvxUnityView("Views/UserInterfaces/DailyBonusPanelView")]
public class DailyBonusPanelView : BaseCollectionViewController, IMvxModalUnityView
{		
	public UIPanel DailyBonusPanel;

	public UIPanel BlackBase;
	
	public UIButton CollectButton;

	public UICollectionView DailyBonusElementList;

	public GameObject EarnCoinPrefab;

	public GameObject EarnGemPrefab;

	public InteractionRequestTrigger DisplayCollectGemTrigger = new InteractionRequestTrigger();
	public InteractionRequestTrigger DisplayCollectCoinTrigger = new InteractionRequestTrigger();

	public new DailyBonusPanelViewModel ViewModel 
	{ 
		get 
		{ 
			return base.ViewModel as DailyBonusPanelViewModel; 
		}
		set 
		{ 
			base.ViewModel = value; 
		}
	}
	
	protected override void ViewDidLoad()
    {
		base.ViewDidLoad();
		var bindingSet=this.CreateBindingSet<DailyBonusPanelView, DailyBonusPanelViewModel>();
		
		MvxCollectionViewSource dailyBonusListViewSource=new MvxCollectionViewSource (DailyBonusElementList);
		DailyBonusElementList.Source=dailyBonusListViewSource; 
		bindingSet.Bind(dailyBonusListViewSource)
			.To(vm => vm.List);

		// Each trigger is subscribed before it is bound to its view model request. AddDisposable
		// makes the view own both subscriptions.
		this.AddDisposable(DisplayCollectCoinTrigger
		                   .WeakSubscribe(ShowCoinEffect));
		bindingSet.Bind(DisplayCollectCoinTrigger)
			.To(vm=>vm.DisplayCollectCoinRequest);

		this.AddDisposable(DisplayCollectGemTrigger
		                   .WeakSubscribe(ShowGemEffect));
		bindingSet.Bind(DisplayCollectGemTrigger)
			.To(vm=>vm.DisplayCollectGemRequest);


		// ClosePanelAnimation runs on any change notification for ClosePanel and does not check
		// the new value.
		this.AddDisposable(ViewModel
		                   .WeakSubscribe(()=>ViewModel.ClosePanel,ClosePanelAnimation));

		bindingSet.Apply();


		// The panel stays hidden, shrunk to 0.8 scale, with a clear backdrop until ViewDidAppear
		// runs the entrance.
		DailyBonusPanel.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
		DailyBonusPanel.gameObject.SetActive(false);
		BlackBase.alpha = 0;
		
	}

	/// <summary>
	/// At 0.2s the panel appears, the backdrop fades to 0.5 over 0.3s and the panel scales to 1
	/// over 0.25s. At 0.5s the button gets its click handler and UpdateGameCommand runs, so clicks
	/// during the entrance do nothing.
	/// </summary>
	public override void ViewDidAppear (bool animated)
	{
		base.ViewDidAppear (animated);
		var seq=new Sequence ();
		seq.AppendInterval (0.2f);
		seq.AppendCallback(()=>{
			DailyBonusPanel.gameObject.SetActive(true);
			TweenAlpha.Begin(BlackBase.gameObject, 0.3f, 0.5f);
			HOTween.To(DailyBonusPanel.transform, 0.25f, new TweenParms()
			           .Prop("localScale",new Vector3(1, 1, 1))
			           .Ease (EaseType.EaseOutBack,2.5f));
		});   
		seq.AppendInterval (0.3f);
		seq.AppendCallback(()=>{
			UIEventListener.Get(CollectButton.gameObject).onClick += OnCollectButtonClick;
			ViewModel.UpdateGameCommand.Execute ();
		});   

		seq.Play ();
	}
	
	void OnCollectButtonClick (GameObject go)
	{
		ViewModel.IMvxSound.Play("ClosePanel");
		// Removing the handler allows only one collect per appearance.
		UIEventListener.Get(CollectButton.gameObject).onClick -= OnCollectButtonClick;
		ViewModel.CollectCommand.Execute ();
	}

	void ShowCoinEffect(object sender,InteractionRequestedEventArgs e)
	{
		// The request context must be a CollectEffect<int>, otherwise this cast throws.
		CollectEffect<int> request=(CollectEffect<int>)e.Context;

		request.CreateAfterEffect(new CollectEffectSettings<int>(){
			Source=GetIconTransform().gameObject,
			Target=GameObject.FindGameObjectWithTag("MainMenuCoinIcon"),
			AfterEffectPrefab=EarnCoinPrefab
		});
	}

	void ShowGemEffect(object sender,InteractionRequestedEventArgs e)
	{
		CollectEffect<int> request=(CollectEffect<int>)e.Context;
		request.CreateAfterEffect(new CollectEffectSettings<int>(){
			Source=GetIconTransform().gameObject,
			Target=GameObject.FindGameObjectWithTag("MainMenuGemIcon"),
			AfterEffectPrefab=EarnGemPrefab
		});
	}

	/// <summary>
	/// DayRef counts from 1, so DayRef 3 selects grid child index 2. The method returns that cell's
	/// ItemSprite child when one exists, the cell otherwise, and the panel's own transform when no
	/// cell comes back.
	/// </summary>
	Transform GetIconTransform()
	{
		var target=DailyBonusElementList.Grid.GetChild(ViewModel.DayRef-1);

		if(target==null)
		{
			target=transform;
		}
		else if(target.FindChild("ItemSprite")!=null)
		{
			target=target.FindChild("ItemSprite");
		}
		return target;
	}


	
	/// <summary>
	/// The backdrop and the panel alpha fade to 0 over 0.3s while the panel slides to y -100 in
	/// 0.2s. CloseCommand runs when the alpha fade completes.
	/// </summary>
	void ClosePanelAnimation (object sender=null,PropertyChangedEventArgs e=null)
	{		
		TweenAlpha.Begin(BlackBase.gameObject, 0.3f, 0);
		HOTween.To(DailyBonusPanel.transform, 0.2f, new TweenParms().Prop("localPosition", new Vector3(0, -100, 0)));
		HOTween.To(DailyBonusPanel, 0.3f, new TweenParms().Prop("alpha", 0f)
		           .OnComplete(delegate(TweenEvent data)
		            {
			ViewModel.CloseCommand.Execute();
		}));  
	}

	

}
