/*
 * Drives the storage panel: it binds the item list, storage count label and bar, filter toggles
 * and upgrade panel to StoragePanelViewModel, and keeps the widgets in sync through weak property
 * subscriptions. ViewDidLoad sets up the bindings and parks both containers off screen. Once the
 * item list reports its load is done, or at once if the list is empty, OnItemListCompleted slides
 * them in. When that slide ends, it subscribes to camera taps and removes the Blocker. A tap
 * slides the panel back out before CloseCommand runs. Dispose detaches the click handlers and the
 * camera subscription.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Core;
using Cirrious.CrossCore.Unity.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Unity.Views;
using Cirrious.MvvmCross.Unity.Views;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.CrossCore.WeakSubscription;
using Holoville.HOTween;
using LanteFen.Messages;
using LanteFen.ViewModels;
using UnityEngine;
using Cirrious.MvvmCross.ViewModels;

[MvxUnityView("Views/UserInterfaces/StoragePanelView")]
public class StoragePanelView : BaseCollectionViewController
{
	public GameObject StorageContainer;
	public GameObject UpgradeContainer;

	public UIToggle CheatButton;
	public UICollectionView ItemList;
	public GameObject StoragePanelContainer;
	public GameObject BottomContainer;
	public UIToggle DiscardToggle;
	public UIToggle RawToggle;
	public UIToggle CraftedToggle;
	public UIToggle NonrecycleToggle;
	public UIButton ToggleUpgradeButton;
	public GameObject MaxRatingBlock;
	public UILabel StorageCountLabel;
	public UISlider StorageCountBar;
	public UIScrollView DragPanel;
	public GameObject EarnCoinEffectPrefab;
	public GameObject EarnTextEffectPrefab;
	public UILabel NextStorageCountLabel;
	public UILabel RequireLevelLabel;
	public UICollectionView UpgradeItemList;
	public GameObject StorageUpgradePanel;
	public UISprite BlackBase;
	public UIButton CloseUpgradeButton;
	public UIButton UpgradeButton;
	public UILabel UpgradeCoinLabel;
	public UILabel SpecialItemLabel;
	
	/// <summary>
	/// Assigned only when the slide-in tween completes, so it is still null if the view goes away
	/// earlier; Dispose checks for that.
	/// </summary>
	private MvxSubscriptionToken _cameraTapToken;
	public UIGrid UpgradeUIGrid;
	public GameObject Blocker;
	
	#region View model property
	public new StoragePanelViewModel ViewModel
	{
		get { return (StoragePanelViewModel)base.ViewModel; }
		set { base.ViewModel = value; }
	}
	#endregion
	
	#region Life cycle
	protected override void ViewDidLoad()
	{
	    base.ViewDidLoad();
		
		var set = this.CreateBindingSet<StoragePanelView, StoragePanelViewModel>();
	    
		set.Bind(UpgradeContainer).To(vm => vm.ShowUpgradeContainer);
		
		// The cheat button is bound only when the feature switch is on; otherwise it keeps
		// whatever state the scene gives it.
		if(FeatureSwitch.CurrentSettings.CheatEnabled)
		{
			set.Bind(CheatButton.gameObject).To(vm => vm.IsCheatEnabled);
		}
		
		var itemListSource = new MvxCollectionViewSource(ItemList);
		ItemList.Source = itemListSource;
		set.Bind(itemListSource).To(vm => vm.ItemList);
		// The binding engine evaluates this format string, so ItemCount 12 and CurrentStorageCount
		// 20 show "12/20".
		set.Bind(StorageCountLabel).To("Format('{0}/{1}', ItemCount, CurrentStorageCount)");
		
		// Registered as a disposable so the weak subscription is released together with the view.
		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.ItemCount, UpdateStorageCountEffect));
		
		set.Bind(StorageCountBar).To(vm => vm.ItemCountFill);
		// All three filter toggles share one handler, which tells them apart by GameObject name.
		UIEventListener.Get(RawToggle.gameObject).onClick += OnSelectButtonClick;
		UIEventListener.Get(CraftedToggle.gameObject).onClick += OnSelectButtonClick;
		UIEventListener.Get(NonrecycleToggle.gameObject).onClick += OnSelectButtonClick;
		
		// The open and close buttons both run the same toggle command, so either one flips the
		// same view model state.
		set.Bind(ToggleUpgradeButton).To(vm => vm.ToggleContainerCommand);
		set.Bind(DiscardToggle).To(vm => vm.DiscardMode);
		set.Bind(CloseUpgradeButton).To(vm => vm.ToggleContainerCommand);
		
		set.Bind(NextStorageCountLabel).To(vm => vm.NextStorageCapacityRating.Capacity).WithConversion(Converters.StringFormat, "Store {0} items");
        
		var upgradeItemListSource = new MvxCollectionViewSource(UpgradeItemList);
		UpgradeItemList.Source = upgradeItemListSource;
		set.Bind(upgradeItemListSource).To(vm => vm.UpgradeItemList);
		
		set.Bind(UpgradeButton).To(vm => vm.AddCapacityCommand);
		set.Bind(UpgradeCoinLabel).To(vm => vm.NextStorageCapacityRating.RequireCoin).WithConversion(Converters.StringFormat, "[coin] {0}");
		
		// Start positions are off screen: the bottom bar sits 200 units down and the panel 350 to
		// the right, and OnItemListCompleted tweens both to the origin.
		BottomContainer.transform.localPosition = new Vector3(0f, -200f, 0f);
		StoragePanelContainer.transform.localPosition = new Vector3(350f, 0f, 0f);
		ItemList.ProgressCompleted += OnItemListCompleted;
		set.Apply();

		// Called once by hand to set the initial state, since the subscriptions below react only
		// to later property changes.
		UpdateUpgradePanel();
		OnSelectedItemTypeChanged();
		
		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.ShowUpgradeContainer, UpdateStorageUpgradePanel));
		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.IsMaxRating, UpdateUpgradePanel));
		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.SelectedItemType, OnSelectedItemTypeChanged));
		ViewModel.IMvxSound.Play("InventoryOpen");

		// With no items the handler is called directly, so the panel still slides in and the
		// Blocker is still cleared.
		if(ViewModel.ItemList.Count == 0)
		{
			OnItemListCompleted(this, null);
		}

		var storageContainerPanel = StorageContainer.GetComponent<UIPanel>();
		var upgradeContainerPanel = UpgradeContainer.GetComponent<UIPanel>();
		if ((storageContainerPanel != null) && (upgradeContainerPanel != null))
		{
			// A higher NGUI panel depth draws on top, so a storage depth of 5 gives the upgrade
			// panel 8.
			upgradeContainerPanel.depth = storageContainerPanel.depth + 3;
		}
		else
		{
			Debug.Log("Can't find it!!!");
		}
	}
	
	public override void ViewDidAppear(bool animated)
	{
		base.ViewDidAppear(animated);
		// Re-checks the upgrade-button pulse on every appearance, not only when ItemCount changes.
		UpdateStorageCountEffect();
	}
	
	private void OnItemListCompleted(object sender, EventArgs e)
	{
		// Unsubscribing first makes this a one-shot, whether the event or ViewDidLoad called it.
		ItemList.ProgressCompleted -= OnItemListCompleted;
		HOTween.To(BottomContainer.transform, 0.2f, new TweenParms().Prop("localPosition", new Vector3(0f, 0f, 0f)));
		// The camera tap subscription, SubscribeCloseCommand and removing the Blocker all wait for
		// the 0.4 s slide to end, so a tap during the animation cannot start the slide-out.
		HOTween.To(StoragePanelContainer.transform, 0.4f, new TweenParms().Prop("localPosition", new Vector3(0f, 0f, 0f)).Ease(EaseType.EaseOutBack, 0.6f).OnComplete(data => 
		{
			ItemList.ProgressCompleted -= OnItemListCompleted;
			_cameraTapToken = this.Subscribe<CameraTapMessage>(OnCameraTap);
			ViewModel.SubscribeCloseCommand.Execute(null);
			Blocker.SetActive(false);
		}));
		// Opening straight into the upgrade view runs at once, not after the tween, and only if
		// the container is not already shown.
		if(ViewModel.InitShowUpgrade && !ViewModel.ShowUpgradeContainer)
		{
			ViewModel.ToggleContainerCommand.Execute(null);
		}
	}
	
	protected override void Dispose(bool disposing)
	{
		if(disposing)
		{
			UIEventListener.Get(RawToggle.gameObject).onClick -= OnSelectButtonClick;
			UIEventListener.Get(CraftedToggle.gameObject).onClick -= OnSelectButtonClick;
			UIEventListener.Get(NonrecycleToggle.gameObject).onClick -= OnSelectButtonClick;
			ItemList.ProgressCompleted -= OnItemListCompleted;
			
			if(_cameraTapToken != null)
				Unsubscribe(_cameraTapToken);
		}
		
		base.Dispose(disposing);
	}
	#endregion
	
	#region Camera tap
	/// <summary>
	/// A message with no gesture closes at once through CloseCommand, with no slide-out. A
	/// TapGesture plays the slide-out first. Any other gesture type leaves the subscription in
	/// place.
	/// </summary>
	private void OnCameraTap(CameraTapMessage message)
	{
		if(message.Gesture == null)
		{
			Unsubscribe(_cameraTapToken);
			ViewModel.CloseCommand.Execute(null);
			return;
		}
		
		if(message.Gesture is TapGesture)
		{
			Unsubscribe(_cameraTapToken);
			OnCloseButtonClick(null);
		}
	}
	#endregion
	
	#region Event handler
	private void OnCloseButtonClick(GameObject go)
	{
		// Tweens back to the off-screen offsets set in ViewDidLoad; CloseCommand runs only after
		// the 0.4 s panel tween completes.
		HOTween.To(BottomContainer.transform, 0.2f, new TweenParms().Prop("localPosition", new Vector3(0f, -200f, 0f)));
		HOTween.To(StoragePanelContainer.transform, 0.4f, new TweenParms().Prop("localPosition", new Vector3(350f, 0f, 0f)).OnComplete(data => 
		{
			ViewModel.CloseCommand.Execute(null);
		}));
	}
	
	private void OnSelectButtonClick(GameObject go)
	{
		// Matching is by substring, checked in order: a name containing "Raw" wins over "Crafted",
		// and a name containing neither loads "nonrecycle".
		if(go.name.Contains("Raw"))
		{
			ViewModel.LoadItemCommand.Execute("raw");
		}
		else if(go.name.Contains("Crafted"))
		{
			ViewModel.LoadItemCommand.Execute("crafted");
		}
		else
		{
			ViewModel.LoadItemCommand.Execute("nonrecycle");
		}
	}
	
	private void UpdateStorageUpgradePanel(object sender, PropertyChangedEventArgs e)
	{
		// Only opening is animated. The black base fades from 0 to 0.5, and HOTween.From moves the
		// panel from 350 units below up to its current position.
		if(ViewModel.ShowUpgradeContainer)
		{
			BlackBase.alpha = 0f;
			TweenAlpha.Begin(BlackBase.gameObject, 0.4f, 0.5f);
			HOTween.From(StorageUpgradePanel.transform, 0.4f , new TweenParms().Prop("localPosition", new Vector3(0f, -350f, 0f)).Ease(EaseType.EaseOutBack, 0.6f));
		}
	}
	
	private void UpdateUpgradePanel(object sender, PropertyChangedEventArgs e)
	{
		UpdateUpgradePanel();
	}
	
	private void UpdateUpgradePanel()
	{
		// At max rating the upgrade container is forced shut, and the button, label and grid
		// updates are skipped.
		if(ViewModel.IsMaxRating)
		{
			ViewModel.ShowUpgradeContainer = false;
			return;
		}
		
		if(!ViewModel.IsLevelLocked)
		{
			UpgradeButton.gameObject.SetActive(true);
		}
		else
		{
			UpgradeButton.gameObject.SetActive(false);
		}

		// NextStorageCapacityRating is dereferenced here, so it must be non-null whenever
		// IsMaxRating is false.
		RequireLevelLabel.text = "Requires level " + ViewModel.NextStorageCapacityRating.UnlockLevel;

		// Re-lays out the grid, because the upgrade button may just have been shown or hidden.
		UpgradeUIGrid.Reposition();
	}
	
	/// <summary>
	/// The default parameters let this serve both as a PropertyChanged handler and as a plain call.
	/// </summary>
	private void UpdateStorageCountEffect(object sender = null, PropertyChangedEventArgs e = null)
	{
		var scaleComponent = ToggleUpgradeButton.GetComponent<TweenScale>();
        if(scaleComponent != null)
		{
			// Pulses when three or fewer slots are free: capacity 20 with 17 items leaves 3, so it
			// is on, while 16 items leaves 4, so it is off. A full or overfull store also gives a
			// difference of 3 or less, so it pulses too.
			scaleComponent.enabled = ((ViewModel.CurrentStorageCount - ViewModel.ItemCount <= 3) ? true : false);
		}
	}
	
	private void OnSelectedItemTypeChanged(object sender, PropertyChangedEventArgs e)
	{
		OnSelectedItemTypeChanged();
	}
	
	private void OnSelectedItemTypeChanged()
	{
		// A known type turns exactly one toggle on; any other value clears all three.
		RawToggle.value = (ViewModel.SelectedItemType == "raw");
		CraftedToggle.value = (ViewModel.SelectedItemType == "crafted");
		NonrecycleToggle.value = (ViewModel.SelectedItemType == "nonrecycle");
		ToggleUpgradeButton.gameObject.SetActive(!ViewModel.IsMaxRating);
		SpecialItemLabel.gameObject.SetActive(false);
		// The max-rating block appears only for raw or crafted at max rating, never for
		// nonrecycle.
		MaxRatingBlock.SetActive((ViewModel.SelectedItemType == "raw" || ViewModel.SelectedItemType == "crafted") && ViewModel.IsMaxRating);
		// Scrolls the list back to its start whenever the selected type changes.
		DragPanel.ResetPosition();
	}
	#endregion
}
