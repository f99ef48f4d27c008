/*
 * Shows a modal panel with the pier's next upgrade: the boat icon, rating, required items, a coin
 * or gem cost, and either an unlock level or an upgrade time. ViewDidLoad binds these fields and
 * places the panel off screen. OnItemListCompleted then slides it in, either when the item list
 * raises ProgressCompleted or at once if the list is empty. When the slide ends, it unhooks itself
 * and runs the subscribe-close and update-game commands. The close button reverses the animation
 * and runs CloseCommand once the fade ends.
 */
using System;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Cirrious.MvvmCross.Unity.Views;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Unity.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Unity.Views;

using LanteFen.ViewModels;
using LanteFen.Models.DB;

using Cirrious.MvvmCross.Views;
using Holoville.HOTween;
using Cirrious.CrossCore.Core;

[MvxUnityView("Views/UserInterfaces/PierPanelView")]
public class PierPanelView :
	BaseCollectionViewController,
	IMvxModalUnityView
{
	public UIPanel		PierPanel;
	public UIPanel		BlackBase;
	public UIButton		CloseButton;

	public UILabel		UpgradeTimerLabel;
	public UILabel		RatingLabel;
	public UITexture	BoatIcon;
	public UICollectionView	ItemRequirementList;
	public UIButton		UpgradeButton;
	public UILabel		ResourceRequirementLabel;

	public new PierPanelViewModel	ViewModel
	{
		get {
			return base.ViewModel as PierPanelViewModel;
		}
		set {
			base.ViewModel = value;
		}
	}

	protected override void ViewDidLoad ()
	{
		base.ViewDidLoad ();
		// Every binding is added to this set, and none takes effect until set.Apply at the end of
		// the method.
		var set = this.CreateBindingSet<PierPanelView, PierPanelViewModel> ();
		set.Bind<UITexture>(BoatIcon)			.To (vm => vm.Vehicle.IconPath);
		set.Bind<UILabel>(RatingLabel)			.To (vm => vm.NextStructureRating.Rating)						.WithConversion(Converters.RatingText);
		var itemSource = new MvxCollectionViewSource(ItemRequirementList);
		ItemRequirementList.Source = itemSource;
		set.Bind<MvxCollectionViewSource>(itemSource)	.To (vm => vm.ItemList);
		set.Bind<UIButton>(UpgradeButton)			.To (vm => vm.UpgradeCommand);
		set.Bind<GameObject>(UpgradeButton.gameObject)	.To (vm => vm.IsLevelLocked)						.WithConversion(Converters.Not);

		// Coin wins over gem: with RequireCoin 100 and RequireGem 5, the label shows the coin
		// cost. If both are zero, the label is left unbound.
		if(ViewModel.NextStructureRating.RequireCoin > 0)
		{
			set.Bind<UILabel>(ResourceRequirementLabel)	.To (vm => vm.NextStructureRating.RequireCoin)	.WithConversion(Converters.StringFormat, "[coin] {0}");
		}
		else if(ViewModel.NextStructureRating.RequireGem > 0)
		{
			set.Bind<UILabel>(ResourceRequirementLabel)	.To (vm => vm.NextStructureRating.RequireGem)	.WithConversion(Converters.StringFormat, "[gem] {0}");
		}
		
		// An empty list has nothing to load, so the entry animation starts here instead of waiting
		// for ProgressCompleted.
		if(ViewModel.ItemList.Count == 0)
			OnItemListCompleted(this, null);
		
		if(ViewModel.IsLevelLocked)
		{
			// A locked level shows the level that unlocks it, and an open one shows the upgrade
			// time. The choice is made once, from the state at load.
			set.Bind<UILabel>(UpgradeTimerLabel)	.To ("Format('Unlock at level {0}', NextStructureRating.UnlockLevel)");
		}
		else
		{
			set.Bind<UILabel>(UpgradeTimerLabel)	.To ("Format('Time to upgrade: {0}', TimerText(NextStructureRating.RequirePeriod))");
		}
		
		// The panel starts 350 units below its resting point with the backdrop hidden.
		// OnItemListCompleted tweens both into view.
		PierPanel.transform.localPosition = new Vector3(0, -350, 0);
		BlackBase.alpha = 0;
		
		ItemRequirementList.ProgressCompleted += OnItemListCompleted;
		UIEventListener.Get (CloseButton.gameObject).onClick += OnCloseButtonClick;

		set.Apply();
	}

	private void OnItemListCompleted(object sender, EventArgs e)
	{
		TweenAlpha.Begin(BlackBase.gameObject, 0.4f, 0.5f);
		
		// EaseOutBack with 0.6 overshoots the origin slightly before settling.
		HOTween.To (PierPanel.transform, 0.4f, new TweenParms().Prop("localPosition", new Vector3(0, 0, 0)).Ease(EaseType.EaseOutBack, 0.6f).OnComplete ((data)=>{
			// Unhooking here makes the entry sequence run once, even if the list reports
			// completion again.
			this.ItemRequirementList.ProgressCompleted -= OnItemListCompleted;
			this.ViewModel.SubscribeCloseCommand.Execute(null);
			this.ViewModel.UpdateGameCommand.Execute(null);
		}));
	}
	
	protected override void Dispose (bool disposing)
	{
		if (disposing) {
			// Removes the handler in case the entry animation never finished and never removed it
			// itself.
			ItemRequirementList.ProgressCompleted -= OnItemListCompleted;
		}
		
		base.Dispose (disposing);
	}

	private void OnCloseButtonClick(GameObject go)
	{
		ViewModel.IMvxSound.Play("ClosePanel");
		
		TweenAlpha.Begin(BlackBase.gameObject, 0.3f, 0);
		HOTween.To (PierPanel.transform, 0.2f, new TweenParms().Prop("localPosition", new Vector3(0, -150, 0)));
		// This 0.3 s fade matches the backdrop fade and outlasts the 0.2 s slide, so CloseCommand
		// runs only after all the visuals have finished.
		HOTween.To (PierPanel, 0.3f, new TweenParms ().Prop("alpha", 0f).OnComplete ((data)=>{
			this.ViewModel.CloseCommand.Execute(null);
		}));
	}
}
