/*
 * Shows a modal info panel whose title, subtitle and content labels are bound to the view model,
 * and shows the view model's character playing its panel animation and then random animations.
 * Loading hides the backdrop and character and moves the panel down. Appearing fades the backdrop
 * in and slides the panel up. Closing plays the reverse tweens and then runs CloseCommand.
 * _addedCharacterId is set when the character add message is published, read by the random
 * animation loop, and cleared when Dispose publishes the remove message.
 */
using Cirrious.MvvmCross.ViewModels;
using Cirrious.MvvmCross.Unity.Views;
using System;
using Cirrious.CrossCore.Core;
using System.ComponentModel;
using LanteFen.ViewModels;
using Cirrious.MvvmCross.Binding.BindingContext;

using LanteFen.Messages;
using LanteFen.Models.DB;
using System.Collections;
using UnityEngine;
using Holoville.HOTween;

[MvxUnityView("Views/UserInterfaces/InfoPanelView")]
public class InfoPanelView : BaseCollectionViewController, IMvxModalUnityView
{
	#region GUI Properties
	[Serializable]
	public class GUIConfig
	{
		public UILabel Title;
		public UILabel Subtitle;
		public UILabel Content;
		public UIButton CloseButton;
		public UITexture CharacterImage;
		public UIPanel InfoPanel;
		public UIPanel BlackBase;
	}
	public GUIConfig UI;
	#endregion
	#region View Properties
	/// <summary>
	/// Zero means no character is on screen; any other value is the id sent in the add message.
	/// AddCharacter and RemoveCharacter use it as a guard, so each add is matched by at most one
	/// remove.
	/// </summary>
	private int _addedCharacterId;
	#endregion

	public InfoPanelView()
	{
		
	}

	#region View Event
	protected override void ViewDidLoad ()
	{
		base.ViewDidLoad ();
		// Add binding @MvvmCrossUgui
		var bindingSet = this.CreateBindingSet<InfoPanelView, InfoPanelViewModel>();
		bindingSet.Bind(UI.Title).To(vm => vm.Title);
		bindingSet.Bind(UI.Subtitle).To(vm => vm.Subtitle);
		bindingSet.Bind(UI.Content).To(vm => vm.Content);
		bindingSet.Apply();

		// Bind button Event
		UIEventListener.Get(UI.CloseButton.gameObject).onClick += OnCloseButtonClick;

		//Init View
		InitInterface();
		// InitInterface puts the panel in its hidden, lowered state before ViewDidAppear tweens
		// from it.
		InitCharacter();
	}
	
	public LanteFen.ViewModels.InfoPanelViewModel ViewModel
	{ 
		get { return (LanteFen.ViewModels.InfoPanelViewModel)base.ViewModel; }
		set
		{
			base.ViewModel = value; 
		}
	}
	#endregion

	public override void ViewDidAppear (bool animated)
	{
		base.ViewDidAppear (animated);
		// The backdrop fades to half alpha over 0.4 s. At the same time the panel slides from y =
		// -350 to 0 with an EaseOutBack overshoot. The character image fades in over 0.2 s only
		// after the slide completes.
		TweenAlpha.Begin(UI.BlackBase.gameObject, 0.4f, 0.5f);
		HOTween.To(UI.InfoPanel.transform, 0.4f, new TweenParms()
		           .Prop("localPosition", new Vector3(0f,0f,0f))
		           .Ease(EaseType.EaseOutBack, 0.6f)
		           .OnComplete((data)=>
					{
		             	TweenAlpha.Begin(UI.CharacterImage.gameObject, 0.2f, 1f);
					})
		           );

	}

	private void InitInterface()
	{
		UI.BlackBase.alpha = 0f;
		UI.CharacterImage.alpha = 0f;
		// The panel starts 350 units below centre so the appear tween can slide it into place.
		UI.InfoPanel.transform.localPosition = new Vector3(0f, -350f, 0f);
	}

	#region Devsingleton action
	public void OnEnable()
	{
		// Registration with DevManager is skipped when the singleton has no instance.
		if (DevSingleTon<DevManager>.Instance != null)
		{
			DevSingleTon<DevManager>.Instance.Register(this);
		}
	}
	
	public void OnDisable()
	{
		if (DevSingleTon<DevManager>.Instance != null)
		{
			DevSingleTon<DevManager>.Instance.UnRegister(this);
		}
	}
	#endregion
	protected override void Dispose (bool disposing)
	{
		// The character remove message is published only on a disposing call.
		if (disposing) {
			RemoveCharacter();		
		}
		base.Dispose (disposing);
	}

	#region Event Handling
	private void OnCloseButtonClick(GameObject go)
	{
		ViewModel.IMvxSound.Play("ClosePanel");
		// Unhooking on the first click means further clicks during the outro cannot restart the
		// tweens or run CloseCommand again.
		UIEventListener.Get(UI.CloseButton.gameObject).onClick -= OnCloseButtonClick;
			
		// This stops the random animation loop, so no more animation messages are published once
		// closing starts.
		StopAllCoroutines();

		TweenAlpha.Begin(UI.BlackBase.gameObject, 0.3f, 0f);
		HOTween.To(UI.InfoPanel.transform, 0.2f, new TweenParms().Prop("localPosition", new Vector3(0f,-150f,0f)));
		// The panel drops to y = -150 over 0.2 s while fading to 0 over 0.3 s. CloseCommand runs
		// only when the 0.3 s fade completes.
		HOTween.To(UI.InfoPanel, 0.3f, new TweenParms()
		           .Prop("alpha", 0f)
		           .OnComplete((data)=>
		            	{
			            	ViewModel.CloseCommand.Execute(null);
						})
		           );
	}
	private void OnValueChanged(object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null)
	{
	}
	#endregion

	private void InitCharacter()
	{
		AddCharacter();

		// After the add message, the panel's own face and body animation is published for the
		// character, and then the random loop starts.
		CharacterPlayAnimationMessage message = new CharacterPlayAnimationMessage(this);
		message.CharacterId = ViewModel.Character.CharacterId;
		message.FaceAnimationId = ViewModel.PanelAnimation.FaceAnimation;
		message.BodyAnimationId = ViewModel.PanelAnimation.BodyAnimation;
		
		Publish( message );
		
		CharacterRandomIdle();
	}
	
	private void AddCharacter()
	{
		// Once a character has been added, later calls publish nothing.
		if (_addedCharacterId > 0) { return; }
		
		LanteFen.Messages.CharacterAddMessage message = new LanteFen.Messages.CharacterAddMessage(this);
		message.CharacterId = ViewModel.Character.CharacterId;
		message.Gender = ViewModel.Character.CharacterGender;
		message.Active = true;
		message.Focus = true;
		Publish( message );
		// The id is stored so RemoveCharacter and the random loop target the same character.
		_addedCharacterId = ViewModel.Character.CharacterId;
	}
	private void RemoveCharacter()
	{
		if (_addedCharacterId == 0) { return; }
		
		LanteFen.Messages.CharacterRemoveMessage message = new LanteFen.Messages.CharacterRemoveMessage(this);
		message.CharacterId = _addedCharacterId;
		Publish( message );
		
		_addedCharacterId = 0;
	}
	
	private void CharacterRandomIdle()
	{
		// Stopping by name before starting keeps a single loop running. The coroutine calls this
		// method again when it finishes, so a triggered animation plays every 5 to 15 seconds
		// until coroutines are stopped.
		StopCoroutine("CharacterRandomAnime");
		StartCoroutine("CharacterRandomAnime");
	}
	
	private IEnumerator CharacterRandomAnime()
	{
		float waitTime = UnityEngine.Random.Range(5f, 15f);
		yield return new WaitForSeconds(waitTime);
		
		PanelAnimation anime = ViewModel.UserModel.GetPanelActionAnimationByCharacter(_addedCharacterId);
		
		CharacterPlayAnimationMessage message = new CharacterPlayAnimationMessage(this);
		message.CharacterId = _addedCharacterId;
		message.FaceAnimationId = anime.FaceAnimation;
		message.BodyAnimationId = anime.BodyAnimation;
		// Random animations are sent as trigger animations, unlike the initial panel animation.
		message.IsTriggerAnimation = true;

		Publish( message );
		
		CharacterRandomIdle();
	}
}
