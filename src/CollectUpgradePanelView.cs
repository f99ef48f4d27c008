/*
 * Shows a modal upgrade panel for a structure. It binds the icon, rating, required items, upgrade
 * command, cost and timing text to CollectUpgradePanelViewModel, then slides the panel in once the
 * required-item list reports completion, or at once when the list is empty. When the slide-in
 * finishes, it unhooks the list handler and runs the view model's SubscribeCloseCommand and
 * UpdateGameCommand. Closing plays a sound, fades and lowers the panel, and runs CloseCommand only
 * after the alpha fade ends.
 */
using System;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Unity.Views;
using Cirrious.MvvmCross.Unity.Views;
using Cirrious.MvvmCross.Views;
using EvdaFen.MvvmCross.Binding.Unity.Views;
using LanteFen.ViewModels;
using Cirrious.CrossCore.Unity.Views;
using Holoville.HOTween;
using UnityEngine;

[MvxUnityView("Views/UserInterfaces/CollectUpgradePanelView")]
public class CollectUpgradePanelView : BaseCollectionViewController, IMvxModalUnityView
{		
	public UIPanel UpgradePanel;
	public UIPanel BlackBase;
	public UIButton CloseButton;
	public UILabel IncomeInfoLabel;
	public UILabel UpgradeTimerLabel;
	public UILabel RatingLabel;
	public UITexture StructureIcon;
	public UICollectionView ItemRequirementList;
	public UIButton UpgradeButton;
	public UILabel ResourceRequirementLabel;
	


	public new CollectUpgradePanelViewModel ViewModel 
	{ 
		get 
		{ 
			return base.ViewModel as CollectUpgradePanelViewModel; 
		}
		set 
		{ 
			base.ViewModel = value; 
		}
	}
	
	protected override void ViewDidLoad()
    {
		base.ViewDidLoad();
		var bindingSet=this.CreateBindingSet<CollectUpgradePanelView, CollectUpgradePanelViewModel>();

		// Devices reporting more than 512 system memory get the next rating's icon. All others
		// reuse the first rating's icon.
		if(EvdaFen.SystemInfo.SystemMemorySize>512)
		{
			bindingSet.Bind(StructureIcon)
	            .To(vm => vm.NextStructureRating.IconPath);
		}
		else
		{
			bindingSet.Bind(StructureIcon)
	            .To(vm => vm.FirstStructureRating.IconPath);
		}

		// Facilities pass the extra argument 3 to the RatingText converter. Other structures use
		// the converter without it.
		if(ViewModel.Structure is LanteFen.Models.DB.Facility)
		{
			bindingSet.Bind(RatingLabel)
	            .To(vm => vm.NextStructureRating.Rating)
				.WithConversion("RatingText",3);
		}
		else
		{
			bindingSet.Bind(RatingLabel)
	            .To(vm => vm.NextStructureRating.Rating)
				.WithConversion("RatingText");
		}
		
		MvxCollectionViewSource itemRequirementListViewSource=new MvxCollectionViewSource (ItemRequirementList);
		ItemRequirementList.Source=itemRequirementListViewSource;
		bindingSet.Bind(itemRequirementListViewSource)
			.To(vm => vm.ItemList);
		
		bindingSet.Bind(UpgradeButton)
			.To(vm=>vm.UpgradeCommand);
		// Only one cost is shown. Coin wins when both costs are positive, and when neither is, the
		// label gets no binding.
		if(ViewModel.NextStructureRating.RequireCoin>0)
		{
			bindingSet.Bind(ResourceRequirementLabel)
				.To(vm=>vm.NextStructureRating.RequireCoin)
				.WithConversion("StringFormat","[coin] {0}");
		}
		else if(ViewModel.NextStructureRating.RequireGem>0)
		{
			bindingSet.Bind(ResourceRequirementLabel)
				.To(vm=>vm.NextStructureRating.RequireGem)
				.WithConversion("StringFormat","[gem] {0}");
		}
		
		// An empty list is never counted as loaded, so the entrance animation is started here
		// directly.
		if(ViewModel.ItemList.Count == 0)
		{
			OnItemListCompleted(this, null);
		} 

		
		

		//Structure Type
		if(ViewModel.Structure is LanteFen.Models.DB.House)
		{
			bindingSet.Bind(IncomeInfoLabel)
				.To("Format('earn [coin] {0} every {1}', NextStructureRating.CollectCoinMax, TimerText(NextStructureRating.CollectCoinMaxPeriod))");
		}
		else
		{
			IncomeInfoLabel.text="Upgrade to unlock new activities";
		}
		bindingSet.Bind(UpgradeTimerLabel)
			.To("Format('Time to upgrade: {0}', TimerText(NextStructureRating.RequirePeriod))");

		



		// This is the start state for the entrance: the panel sits 350 units below its rest
		// position and the backdrop is clear. OnItemListCompleted tweens them to (0,0,0) and alpha
		// 0.5.
		UpgradePanel.transform.localPosition = new Vector3(0, -350, 0);
		BlackBase.alpha = 0;
		
		
		
		ItemRequirementList.ProgressCompleted += new System.ComponentModel.ProgressChangedEventHandler(OnItemListCompleted);
		UIEventListener.Get(CloseButton.gameObject).onClick += OnCloseButtonClick;
		bindingSet.Apply();
	}

	/// <summary>
	/// The backdrop fades to 0.5 over 0.4s while the panel eases up with an overshoot. When the
	/// move completes, the handler removes itself so later progress events cannot replay the
	/// entrance.
	/// </summary>
	void OnItemListCompleted(object sender, EventArgs e)
	{
		TweenAlpha.Begin(BlackBase.gameObject, 0.4f, 0.5f);
		HOTween.To(UpgradePanel.transform, 0.4f, new TweenParms().Prop("localPosition",new Vector3(0, 0, 0)).Ease(EaseType.EaseOutBack,0.6f)
		          .OnComplete(delegate(TweenEvent data){
					ItemRequirementList.ProgressCompleted -= OnItemListCompleted;
					ViewModel.SubscribeCloseCommand.Execute();
					ViewModel.UpdateGameCommand.Execute();
		}));

	}

	protected override void Dispose (bool disposing)
	{
		if(disposing)
		{
			// This detaches the list's completion handler so the list stops calling back into a
			// disposed view.
			ItemRequirementList.ProgressCompleted -= OnItemListCompleted;
		}
		base.Dispose (disposing);
	}
	
	/// <summary>
	/// All three tweens start together: the backdrop fades in 0.3s, the panel drops 150 units in
	/// 0.2s and its alpha fades in 0.3s. CloseCommand waits on the alpha tween, which is the
	/// longest.
	/// </summary>
	void OnCloseButtonClick (GameObject go)
	{
		ViewModel.IMvxSound.Play("ClosePanel");
		TweenAlpha.Begin(BlackBase.gameObject, 0.3f, 0);
		HOTween.To(UpgradePanel.transform, 0.2f, new TweenParms().Prop("localPosition",new Vector3(0, -150, 0)));

		HOTween.To (UpgradePanel, 0.3f, new TweenParms ().Prop ("alpha", 0f)
		           .OnComplete (delegate(TweenEvent data) {
			ViewModel.CloseCommand.Execute ();
		}));
	}


}
