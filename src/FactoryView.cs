/*
 * Drives the map art of a crafting structure from its view model. It binds the collect button
 * command and the more-items icon. It also mirrors up to three collectable items onto three
 * buttons, each shown with the item's sprite while its item is set and hidden when it is null.
 * While the view model reports crafting, the art pulses vertically and any child particle system
 * plays. When a collected item is announced, a copy of its icon flies from the first collect
 * button to the storage button, and then a PickUpItemMessage is published. Property-change
 * subscriptions are weak and registered as disposables.
 */
using UnityEngine;
using System;
using System.ComponentModel;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.ViewModels;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;
using LanteFen.Models.DB;
using LanteFen.ViewModels;
using LanteFen.Messages;

public class FactoryView : StructureView {

	/// <summary>
	/// This looping pulse plays while crafting. It is kept in a field so that a pulse already
	/// running is not started a second time.
	/// </summary>
	private Sequence _tweenSequence;
	private Sequence _tweenScaleSequence;

	public UIButton CollectItemButton;
	public UISprite CollectItemSprite;

	public GameObject CollectItemButton2;
	public UISprite CollectItemSprite2;

	public GameObject CollectItemButton3;
	public UISprite CollectItemSprite3;

	public GameObject MoreItemIcon;

	public GameObject PickUpItemEffectPrefab;

	/// <summary>
	/// Base Y scale of the art. The pulse grows it to 1.05 times this value and then returns to it.
	/// </summary>
	private float _factorySize = 1f; 

	public new FactoryViewModel ViewModel
	{
		get { return (FactoryViewModel)base.ViewModel; }
		set { base.ViewModel = value; }
	}

	protected override void Awake ()
	{
		base.Awake();

		_tweenSequence = null;
		_tweenScaleSequence = null;

		this.DelayBind (() => {
			var set = this.CreateBindingSet<FactoryView, FactoryViewModel> ();
			set.Bind (CollectItemButton).To (vm => vm.CollectItemCommand);
			set.Bind (MoreItemIcon.gameObject).To (vm => vm.ShowMoreItem);
			set.Apply ();

			// Applies the current items once, because the weak subscriptions below fire only on
			// later changes.
			UpdateCollectItem();
			UpdateCollectItem2();
			UpdateCollectItem3();

			AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.IsCrafting, UpdateCraftingAnimation));
			AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.CurrentCollectItem, UpdateCollectItem));
			AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.CurrentCollectItem2, UpdateCollectItem2));
			AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.CurrentCollectItem3, UpdateCollectItem3));
			AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.EffectCollectItem, OnItemCollect));

			// Every structure except the one named "Cafe" has its three collect buttons and the
			// more-items icon shifted 24 units right of their placed positions.
			if (!ViewModel.Structure.StructureName.Equals("Cafe")) {
				var collectItemPos = CollectItemButton.transform.localPosition;
				CollectItemButton.transform.localPosition = new Vector3(collectItemPos.x+24, collectItemPos.y, collectItemPos.z);
				
				collectItemPos = CollectItemButton2.transform.localPosition;
				CollectItemButton2.transform.localPosition = new Vector3(collectItemPos.x+24, collectItemPos.y, collectItemPos.z);
				
				collectItemPos = CollectItemButton3.transform.localPosition;
				CollectItemButton3.transform.localPosition = new Vector3(collectItemPos.x+24, collectItemPos.y, collectItemPos.z);

				collectItemPos = MoreItemIcon.transform.localPosition;
				MoreItemIcon.transform.localPosition = new Vector3(collectItemPos.x+24, collectItemPos.y, collectItemPos.z);
			}
		});
	}

	protected override void OnStructureLoaded() {
		base.OnStructureLoaded ();

		// Starts or stops the pulse once the structure art is loaded, so a factory that is already
		// crafting animates without waiting for a change notification.
		UpdateCraftingAnimation();
	}

	public void UpdateCraftingAnimation (object sender, PropertyChangedEventArgs e) {
		UpdateCraftingAnimation();
	}

	public void UpdateCraftingAnimation () {
		if (ViewModel.IsCrafting) {
			// A new pulse is built only when none exists or the last one has finished. This keeps
			// repeated IsCrafting notifications from stacking sequences on the same transform.
			if (_tweenSequence == null || _tweenSequence.isComplete) {

				// Resets the Y scale to the base size before building the pulse, so the pulse
				// starts from the base size even if an earlier one stopped part-way.
				structureArt.transform.localScale = new Vector3(structureArt.transform.localScale.x, _factorySize, structureArt.transform.localScale.z);

				_tweenSequence = new Sequence();
				
				// One cycle grows Y to 1.05 over 0.5 s, holds 0.2 s, shrinks back over 0.5 s and
				// holds 0.2 s, 1.4 s in all. Setting loops to -1 repeats the cycle without end.
				_tweenSequence.Append(HOTween.To(structureArt.transform, 0.5f, new TweenParms().Prop("localScale", new PlugVector3Y(_factorySize * 1.05f, EaseType.Linear, false))));
				_tweenSequence.AppendInterval(0.2f);
				_tweenSequence.Append(HOTween.To(structureArt.transform, 0.5f, new TweenParms().Prop("localScale", new PlugVector3Y(_factorySize, EaseType.Linear, false))));
				_tweenSequence.AppendInterval(0.2f);
				_tweenSequence.loops = -1;

				_tweenSequence.Play();
			}

			ParticleSystem particle = structureArt.GetComponentInChildren<ParticleSystem>();
			if (particle != null) {
				particle.Play();
			}

		} else {

			if (_tweenSequence != null) {
				// The sequence is not killed here. When crafting resumes, a new one is built only
				// after this one reports isComplete.
				_tweenSequence.loops = 1;
			}

			ParticleSystem particle = structureArt.GetComponentInChildren<ParticleSystem>();
			if (particle != null) {
				particle.Stop();
			}
		}
	}

	private void UpdateCollectItem (object sender, PropertyChangedEventArgs e) {
		UpdateCollectItem();
	}

	/// <summary>
	/// Shows the first collect button with the item's sprite when an item is present and hides it
	/// when the item is null. UpdateCollectItem2 and UpdateCollectItem3 do the same for the second
	/// and third slots.
	/// </summary>
	private void UpdateCollectItem () {
		if (ViewModel.CurrentCollectItem != null) {

			CollectItemSprite.spriteName = ViewModel.CurrentCollectItem.ItemSpriteName;
			NGUITools.SetActive(CollectItemButton.gameObject, true);
		}
		else {

			NGUITools.SetActive(CollectItemButton.gameObject, false);
		}
	}

	private void UpdateCollectItem2 (object sender, PropertyChangedEventArgs e) {
		UpdateCollectItem2();
	}

	private void UpdateCollectItem2 () {
		if (ViewModel.CurrentCollectItem2 != null) {
			
			CollectItemSprite2.spriteName = ViewModel.CurrentCollectItem2.ItemSpriteName;
			NGUITools.SetActive(CollectItemButton2.gameObject, true);
		}
		else {
			NGUITools.SetActive(CollectItemButton2.gameObject, false);
		}
	}

	private void UpdateCollectItem3 (object sender, PropertyChangedEventArgs e) {
		UpdateCollectItem3();
	}

	private void UpdateCollectItem3 () {
		if (ViewModel.CurrentCollectItem3 != null) {
			
			CollectItemSprite3.spriteName = ViewModel.CurrentCollectItem3.ItemSpriteName;
			NGUITools.SetActive(CollectItemButton3.gameObject, true);
		}
		else {
			NGUITools.SetActive(CollectItemButton3.gameObject, false);
		}
	}

	public void OnItemCollect (object sender, PropertyChangedEventArgs e) {

		// The effect is parented under the object tagged UIEffectOverlay, and its first child
		// sprite takes the collected item's sprite.
		GameObject collectEffect = NGUITools.AddChild (GameObject.FindGameObjectWithTag("UIEffectOverlay"), PickUpItemEffectPrefab);

		UISprite storageSprite = collectEffect.GetComponentInChildren<UISprite>();
		if (storageSprite != null) {
			storageSprite.spriteName = ViewModel.EffectCollectItem.ItemSpriteName;
		}

		// Converts the first collect sprite's position from the overlay camera to the UI camera
		// through viewport coordinates, so the effect appears over that button. The z value is
		// then set to 0.
		Vector3 viewportPoint = _overlayCamera.WorldToViewportPoint(CollectItemSprite.transform.position);
		Vector3 worldPoint = _uiCamera.ViewportToWorldPoint(viewportPoint);

		collectEffect.transform.position = new Vector3(worldPoint.x, worldPoint.y, 0);

		GameObject storageButton = GameObject.FindGameObjectWithTag ("StorageButton");

		GameObject storageContainer = GameObject.FindGameObjectWithTag ("StorageButtonContainer");
		// Raises the storage button panel's sorting order to 1 while the effect is in flight.
		// RemoveCollectItemButton sets it back to 0.
		storageContainer.GetComponent<UIPanel> ().sortingOrder = 1;

		// Over 1 s, X eases out quadratically while Y moves linearly, which curves the path toward
		// the storage button. The effect object is passed along to the completion callback.
		HOTween.To (collectEffect.transform, 1f, new TweenParms ()
			.Prop("position", new PlugVector3X(storageButton.transform.position.x, EaseType.EaseOutQuad))
		    .Prop("position", new PlugVector3Y(storageButton.transform.position.y, EaseType.Linear))
	              .OnComplete(RemoveCollectItemButton, collectEffect.gameObject)
		);
	}

	private void RemoveCollectItemButton (TweenEvent data) {
		// parms[0] is the effect object that was given to OnComplete. It is destroyed before the
		// pickup message is published.
		UnityEngine.Object.Destroy(data.parms[0] as GameObject);
		this.Publish(new PickUpItemMessage(this));
		GameObject storageContainer = GameObject.FindGameObjectWithTag ("StorageButtonContainer");
		storageContainer.GetComponent<UIPanel> ().sortingOrder = 0;
	}

}
