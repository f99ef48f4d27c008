/*
 * Shows a modal panel for unlocking a structure. Once bound, it fills the title, the unlock
 * message, the item requirement list and one resource cost. It then slides the container up from
 * below while a dark backdrop fades in. The slide-in starts when the item list reports its
 * progress as complete, or at once if the list is empty. When the slide ends, the subscribe-close
 * and update-game commands run. Closing plays a sound and reverses the animation before the close
 * command runs.
 */
using Cirrious.MvvmCross.Unity.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using LanteFen.ViewModels;
using Cirrious.CrossCore.Converters;
using Cirrious.MvvmCross.Binding.Unity.Views;
using Cirrious.CrossCore.Unity.Views;
using Holoville.HOTween;
using System.ComponentModel;
using System;
using Holoville.HOTween.Core;
using UnityEngine;

[MvxUnityView("Views/UserInterfaces/FactoryUpgradePanelView")]
public class FactoryUpgradePanelView : BaseCollectionViewController, IMvxModalUnityView {

	public new FactoryUpgradePanelViewModel ViewModel {
		get { return (FactoryUpgradePanelViewModel)base.ViewModel; }
		set { base.ViewModel = value; }
	}

	public GameObject FactoryUpgradePanelContainer;
	public UIButton CloseButton;
	public UILabel TitleLabel;
	public UILabel UnlockMessageLabel;
	public UICollectionView ItemRequirementList;
	public UIButton UpgradeButton;
	public UILabel ResourceRequirementLabel;
	public UISprite BlackBase;


	protected override void ViewDidLoad() {
		base.ViewDidLoad();

		this.DelayBind(() => {

			var set = this.CreateBindingSet<FactoryUpgradePanelView, FactoryUpgradePanelViewModel>();

			set.Bind(UnlockMessageLabel).To(vm => vm.UnlockMessage);

			var source = new MvxCollectionViewSource(ItemRequirementList);
			ItemRequirementList.Source = source;

			set.Bind(source).To(vm => vm.ItemList);

			set.Bind(UpgradeButton).To(vm => vm.UpgradeCommand);
			set.Bind(UpgradeButton.gameObject).To(vm => vm.CanUpgrade);
			set.Bind(TitleLabel).To(vm => vm.Structure.DisplayName).WithConversion(Converters.StringFormat, "Unlock {0}");

			// The cost label shows coins when RequireCoin is above zero and gems otherwise, so
			// RequireCoin 0 with RequireGem 5 reads "[gem] 5". The choice is made once, at bind
			// time.
			if (ViewModel.NextStructureRating.RequireCoin > 0) {
				set.Bind(ResourceRequirementLabel).To(vm => vm.NextStructureRating.RequireCoin).WithConversion(Converters.StringFormat, "[coin] {0}");
			}
			else {
				set.Bind(ResourceRequirementLabel).To(vm => vm.NextStructureRating.RequireGem).WithConversion(Converters.StringFormat, "[gem] {0}");
			}

			// An empty list has nothing to load, so the show animation starts directly instead of
			// waiting for ProgressCompleted.
			if (ViewModel.ItemList.Count == 0) {
				OnItemListCompleted(this, null);
			}

			// This is the start state for the show animation: the container sits 350 units below
			// its rest position and the backdrop is fully transparent.
			FactoryUpgradePanelContainer.transform.localPosition = new Vector3(0, -350);
			BlackBase.alpha = 0;
			ItemRequirementList.ProgressCompleted += OnItemListCompleted;
			UIEventListener.Get(CloseButton.gameObject).onClick += OnCloseButtonClick;
			set.Apply();
		});
	}

	void OnItemListCompleted (object sender, EventArgs e)
	{
		// Fades the backdrop to alpha 0.5 over 0.4 s. At the same time the container moves from y
		// -350 to 0, overshooting slightly through EaseOutBack.
		TweenAlpha.Begin(BlackBase.gameObject, 0.4f, 0.5f);

		HOTween.To(
			FactoryUpgradePanelContainer.transform, 
			0.4f, 
			new TweenParms()
				.Prop("localPosition", new Vector3(0, 0))
				.Ease(EaseType.EaseOutBack, 0.6f)
				.OnComplete(data => {
					// Unsubscribes so that a later ProgressCompleted does not replay the animation
					// or run the commands again.
					ItemRequirementList.ProgressCompleted -= OnItemListCompleted;
					this.ViewModel.SubscribeCloseCommand.Execute(null);
					this.ViewModel.UpdateGameCommand.Execute(null);
				}));
	}

	protected override void Dispose(bool disposing) {
		if (disposing) {
			// Drops the list handler on dispose so the list no longer calls back into this view.
			ItemRequirementList.ProgressCompleted -= OnItemListCompleted;
		}
		base.Dispose(disposing);
	}

	private void OnCloseButtonClick (GameObject go)
	{
		ViewModel.IMvxSound.Play("ClosePanel");

		// Mirrors the show animation: the backdrop fades to 0 and the container slides back to y
		// -350. The close command runs only when the slide ends.
		TweenAlpha.Begin(BlackBase.gameObject, 0.4f, 0);

		HOTween.To(
			FactoryUpgradePanelContainer.transform, 
			0.4f, 
			new TweenParms()
				.Prop("localPosition", new Vector3(0, -350)).OnComplete(data => {
					this.ViewModel.CloseCommand.Execute(null);
				}));
	}

}
