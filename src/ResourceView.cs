/*
 * Keeps a resource structure's look and pickup effects in step with its view model. Awake waits
 * for the data context, then subscribes weakly to view model and user-structure changes.
 * CanSearch, ProcessType and IsWaitingForSearch changes redraw the waiting marker and tint,
 * IsSearching starts or stops a bounce loop, and the staff id publishes a staff job.
 * DisplayItemRequest is bound to a trigger whose handler flies item buttons and effects toward the
 * storage button. Opening the info view binds the item sprite and rush cost, and each subscription
 * is registered as a disposable of this view.
 */
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.Binding.BindingContext;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using LanteFen.Controllers;
using LanteFen.Interactivity;
using LanteFen.Models.DB;
using LanteFen.ViewModels;
using UnityEngine;

public class ResourceView : StructureView
{
	/// <summary>
	/// Shown only while ProcessType is "none" and the structure is either waiting for a search or
	/// has a staff character (id above 0).
	/// </summary>
	public GameObject WaitingSearchContainer;
	public GameObject PickUpItemButtonPrefab;
	public GameObject PickUpItemEffectPrefab;

	public new ResourceViewModel ViewModel
	{
		get { return (ResourceViewModel) base.ViewModel; }
		set { base.ViewModel = value; }
	}

	/// <summary>
	/// The bounce tween now playing; each pass of the bounce loop kills an unfinished one before
	/// building the next.
	/// </summary>
	private Sequence _bounceSequence;

	protected override void Awake()
	{
		base.Awake();

		// Deferred until the data context is set, because the subscriptions below dereference
		// ViewModel and ViewModel.UserStructure.
		this.DelayBind(() =>
		{
			this.AddDisposable(DisplayItemTrigger.WeakSubscribe(ShowItemEffect));
			// Each request the view model raises on DisplayItemRequest reaches ShowItemEffect,
			// with the effect to show as its context.
			this.CreateBinding(DisplayItemTrigger).To<ResourceViewModel>(vm => vm.DisplayItemRequest).Apply();

			// These three properties share one handler because the container's visibility and the
			// tint depend on all of them together.
			this.AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.CanSearch, UpdateResourceAppearance));
			this.AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.ProcessType, UpdateResourceAppearance));
			this.AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.IsWaitingForSearch, UpdateResourceAppearance));
			this.AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.IsSearching, SearchEffect));
			// Subscribes on the user structure itself, so staff assignment changes are seen there
			// rather than through the view model.
			this.AddDisposable(ViewModel.UserStructure.WeakSubscribe(() => ViewModel.UserStructure.StaffUserCharacterId, PublishStaffJobMessage));
		});
	}

	// UI event handling
	// method signature pattern could be found at http://msdn.microsoft.com/en-us/library/dd783448(v=vs.110).aspx
	public InteractionRequestTrigger DisplayItemTrigger = new InteractionRequestTrigger();

	protected override void OnStructureInfoViewOpened(object sender, InteractionRequestedEventArgs e)
	{
		base.OnStructureInfoViewOpened(sender, e);

		// The "InfoView" clear key groups these bindings so they can be removed together under
		// that key; a SearchRushGem of 5 shows as "Rush [gem] 5".
		var set = this.CreateBindingSet<ResourceView, ResourceViewModel>();
		set.Bind(infoView.ResourceItemSprite)
			.To(vm => vm.ResourceItem.ItemSpriteName)
			.WithClearBindingKey("InfoView");
		set.Bind(infoView.SearchRushGemLabel)
			.To(vm => ((Resource)vm.Structure).SearchRushGem)
			.WithConversion(Converters.StringFormat, "Rush [gem] {0}")
			.WithClearBindingKey("InfoView");
		set.Apply();
	}

	protected override void OnStructureLoaded()
	{
		base.OnStructureLoaded();
		// The property handlers only fire on later changes, so the look is applied once here after
		// loading.
		UpdateResourceAppearance();
	}

	private void ShowItemEffect(object sender, InteractionRequestedEventArgs e)
	{
		string tutorialDialog = string.Empty;
		// Only while the Searching tutorial is started does the effect carry the "Searching2"
		// dialog name.
		if (ViewModel.UserModel.IsUserTutorialStarted(TutorialId.Searching))
		{
			tutorialDialog = "Searching2";
		}

		// The request context must be a CollectEffect<Item>; any other type throws
		// InvalidCastException here.
		var effect = (CollectEffect<Item>)e.Context;

		effect.CreateDropButton(new CollectEffectSettings<Item>
		{
			Source = this.structureContainer,
			Target = GameObject.FindGameObjectWithTag("StorageButton"),
			TargetContainer = GameObject.FindGameObjectWithTag("StorageButton").transform.parent.parent.gameObject,
			EffectButtonPrefab = PickUpItemButtonPrefab,
			OnEffectButtonCreated = (buttonGameObject, effectModel) =>
			{
				var spriteObject = buttonGameObject.GetComponentInChildren<UISprite>();
				if (spriteObject != null)
				{
					spriteObject.spriteName = effectModel.Value.ItemSpriteName;
				}

				// Rare pickups play the button's particles; others are cleared and stopped so
				// nothing from the prefab stays visible.
				var particleSystem = buttonGameObject.GetComponentInChildren<ParticleSystem>();
				if (effectModel.ShowRareEffect)
				{
					particleSystem.Play();
				}
				else
				{
					particleSystem.Clear();
					particleSystem.Stop();
				}
			},
			AfterEffectPrefab = PickUpItemEffectPrefab,
			OnAfterEffectCreated = (effectGameObject, effectModel) =>
			{
				var spriteObject = effectGameObject.GetComponentInChildren<UISprite>();
				if (spriteObject != null)
				{
					spriteObject.spriteName = effectModel.Value.ItemSpriteName;
				}
			},
			TextAfterEffectPrefab = EarnTextEffectPrefab,
			OnTextAfterEffectCreated = (effectGameObject, effectModel) =>
			{
				// An item named "Stone" with Quantity 3 reads "Stone +3".
				effectGameObject.GetComponentInChildren<UILabel>().text = effectModel.Value.ItemName + " +" + effectModel.Quantity;
			},
			TutorialDialogName = tutorialDialog
		});
	}

	#region Wait for Search Effect
	/// <summary>
	/// The coroutine is started by name so StopCoroutine with the same name can end it when
	/// IsSearching turns false.
	/// </summary>
	private void SearchEffect(object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		if (ViewModel.IsSearching)
		{
			StartCoroutine("_SearchEffect");
		}
		else
		{
			StopCoroutine("_SearchEffect");
		}
	}

	/// <summary>
	/// Each pass scales the art's Y to 1.1 over 0.2 s and back to 1 over 0.2 s, then waits 0.5 s
	/// plus an end of frame, leaving about 0.1 s of rest per bounce.
	/// </summary>
	private System.Collections.IEnumerator _SearchEffect()
	{
		while (true)
		{
			// kill the active one (wish it weren't possible, but since there's no state to allow such check....)
			if (_bounceSequence != null && !_bounceSequence.isComplete)
			{
				_bounceSequence.Kill();
				_bounceSequence = null;
			}

			// build the sequence
			_bounceSequence = new Sequence();
			_bounceSequence.Append(
				HOTween.To(
					structureArt, // make sure target == structureArt
					0.2f,
					new TweenParms().Prop("localScale", new PlugVector3Y(1.1f))));
			_bounceSequence.Append(
				HOTween.To(
					structureArt, // make sure target == structureArt
					0.2f,
					new TweenParms().Prop("localScale", new PlugVector3Y(1))));

			// play it
			_bounceSequence.Play();

			yield return new WaitForSeconds(0.5f);

			yield return new WaitForEndOfFrame();
		}
	}
	#endregion

	/// <summary>
	/// After redrawing, a visible waiting marker gets its UIOverlay CameraFacing enabled once and
	/// turned to the camera at once.
	/// </summary>
	private void UpdateResourceAppearance(object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		UpdateResourceAppearance();

		if (this.WaitingSearchContainer.activeSelf)
		{
			var labelBase = this.transform.FindChild("UIOverlay");
			if (!labelBase.GetComponent<CameraFacing>().enabled)
			{
				labelBase.GetComponent<CameraFacing>().enabled = true;
				labelBase.GetComponent<CameraFacing>().FaceCamera();
			}
		}
	}

	private void UpdateResourceAppearance()
	{
		NGUITools.SetActive(this.WaitingSearchContainer, ViewModel.ProcessType == "none" && (ViewModel.IsWaitingForSearch || ViewModel.UserStructure.StaffUserCharacterId > 0));

		if (this.structureArt != null)
		{
			// Searchable structures get their stored materials back by renderer instance id;
			// others are tinted dark through renderer.materials, which in Unity gives per-renderer
			// copies and leaves the shared materials untouched.
			foreach (var renderer in this.structureArt.GetNonBlobRenderers())
			{
				if (ViewModel.CanSearch)
				{
					Material[] materials;
					// Renderers with no stored defaults keep whatever materials they have.
					if (this.defaultMaterials.TryGetValue(renderer.GetInstanceID(), out materials))
					{
						renderer.sharedMaterials = materials;
					}
				}
				else
				{
					var tintMaterials = renderer.materials;
					foreach (var tintMaterial in tintMaterials)
					{
						// Materials without a _Color property are left untinted.
						if (tintMaterial.HasProperty("_Color"))
						{
							tintMaterial.color = new Color(0.4f, 0.3f, 0.4f, 1f);
						}
					}
				}
			}
		}

		// Published only when searching is possible and the open info view belongs to this same
		// user structure.
		if (this.ViewModel.CanSearch && this.infoView != null && this.infoView.UserStructureId == this.ViewModel.UserStructure.UserStructureId)
		{
			this.Publish(new LanteFen.Messages.CameraTapMessage(this));
		}
	}

	/// <summary>
	/// Recomputes the marker's visibility with the same rule as UpdateResourceAppearance, then
	/// publishes a staff job aimed at the harness only when the staff id is above 0.
	/// </summary>
	private void PublishStaffJobMessage(object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		NGUITools.SetActive(WaitingSearchContainer, ViewModel.ProcessType == "none" && (ViewModel.IsWaitingForSearch || ViewModel.UserStructure.StaffUserCharacterId > 0));

		if (ViewModel.UserStructure.StaffUserCharacterId > 0)
		{
			this.Publish(new LanteFen.Messages.StaffJobMessage(this)
			{
				UserCharacterId = ViewModel.UserStructure.StaffUserCharacterId,
				target = this.structureHarness.gameObject,
				Harness = this.structureHarness,
			});
		}
	}
}
