/*
 * Drives a staff character in the scene from its view model and from staff messages. Once the
 * character art loads, it starts the staff AI and subscribes to job, interact and stop-animation
 * messages. It also watches the view model for hidden and guest-interaction changes. Each message
 * handler acts only for its own character id. The handlers steer the AI by writing keys such as
 * target, guest and action_structure_type into the AI's working memory, which is the state they
 * share.
 */
using Cirrious.MvvmCross.Unity.Views;using Cirrious.MvvmCross.Views;using Cirrious.MvvmCross.ViewModels;
using UnityEngine;
using LanteFen.ViewModels;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.ExtensionMethods.WeakSubscription;
using System;
using LanteFen.Models.DB;

using System.Linq.Expressions; //For binding only
using LanteFen.Messages;

public class StaffView: CharacterView
{
	public StaffView() : base () {}
	
	public new LanteFen.ViewModels.StaffViewModel ViewModel
	{
		get {
			return base.ViewModel as LanteFen.ViewModels.StaffViewModel;
		}
		set {
			base.ViewModel = value;
		}
	}
	
	protected override void Awake()
	{
		base.Awake();
		// Turns off the overlay's CameraFacing component for staff, so that component no longer
		// rotates the overlay.
		_uiOverlay.GetComponent<CameraFacing>().enabled = false;
	}
	
	protected override void OnCharacterArtLoaded()
	{
		base.OnCharacterArtLoaded();
		
		// The AI must exist before the subscriptions and initial calls below, since every handler
		// reads or writes aiRig's working memory.
		InitCharacterAI("Staff");
		
		navigator.pathFinder.TargetPosition = characterArt.localPosition;
		animatorController.originalMaxSpeed = 3;
		
		
		this.Subscribe<StaffJobMessage>(OnStaffJob);
		this.Subscribe<StaffInteractMessage>(OnStaffInteract);
		this.Subscribe<StaffStopAnimationMessage>(OnStaffStopAnimation);


		// Both handlers run once here to match the current state, then again through the weak
		// subscriptions whenever those properties change.
		ShowHideUserCharacter();
		UpdateGuestInteraction();
		AddDisposable(ViewModel.UserCharacter.WeakSubscribe(() => ViewModel.UserCharacter.HiddenByImo, ShowHideUserCharacter));
		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.GuestInteraction , UpdateGuestInteraction));
	}

	private void OnStaffStopAnimation(StaffStopAnimationMessage message)
	{
		// Every staff view receives this message, so only the matching character reacts; this
		// check compares UserCharacterId, as the job and interact checks do.
		if (ViewModel.UserCharacter.UserCharacterId == message.StaffUserCharacterId)
		{
			StopAnimation();
			PlayAnimation("Idle");
		}
	}

	private void OnStaffJob(StaffJobMessage message)
	{
		if (ViewModel.UserCharacter.UserCharacterId != message.UserCharacterId)
			return;

		// Stops the current animation, enables path finding, stores the job's target and harness,
		// and marks the action as pending for the AI to pick up.
		StopAnimation();
		navigator.pathFinder.enabled = true;

		aiRig.AI.WorkingMemory.SetItem("target", message.target);
		aiRig.AI.WorkingMemory.SetItem("target_harness", message.Harness);
		aiRig.AI.WorkingMemory.SetItem("action_structure_type", "pending");
	}
	
	private void OnStaffInteract(StaffInteractMessage message)
	{
		if (ViewModel.UserCharacter.UserCharacterId != message.UserCharacterId)
			return;


		navigator.pathFinder.enabled = true;

		// Hands the guest's position and id to the AI and marks the action pending, without
		// stopping the current animation as a job does.
		aiRig.AI.WorkingMemory.SetItem("guest_position", message.GuestPosition);
		aiRig.AI.WorkingMemory.SetItem("guest_id"      , message.GuestUserCharacterId);
		aiRig.AI.WorkingMemory.SetItem("action_structure_type", "pending");

	}
	/// <summary>
	/// Called with no arguments from OnCharacterArtLoaded and with event args on a property change;
	/// the Cheer loop plays only in the latter case, so the initial sync never starts it. Either
	/// branch then clears the guest keys in working memory.
	/// </summary>
	private void UpdateGuestInteraction(object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null) {	
		if (ViewModel.UserCharacter.ActionType == "interact" && ViewModel.UserCharacter.GuestInteractionId > 0)
		{
			if(aiRig != null)
				aiRig.AI.WorkingMemory.SetItem("action_structure_type", "interact");

			LoopAnimation(ViewModel.GuestInteraction.InteractionName);
		}
		else
		{
			if(aiRig != null)
				aiRig.AI.WorkingMemory.SetItem("action_structure_type", "none");

			if(e != null)
				LoopAnimation("Cheer");
		}
		aiRig.AI.WorkingMemory.SetItem("guest_position", Vector3.zero);
		aiRig.AI.WorkingMemory.SetItem("guest_id", 0);
	}

	private void ShowHideUserCharacter(object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null) {
		// Hiding first releases any claimed harness spot, clears the harness keys and publishes a
		// StaffArriveStructureMessage with this character's id. It then hides every renderer,
		// disables the finger collider and marks the action imo.
		if( ViewModel.UserCharacter.HiddenByImo ) {
			Harness targetHarness = aiRig.AI.WorkingMemory.GetItem<Harness>("target_harness");
			if(targetHarness != null) {
				targetHarness.VacateSpot(aiRig.AI.Body);
				aiRig.AI.WorkingMemory.RemoveItem("target_harness");
				aiRig.AI.WorkingMemory.RemoveItem("target_harness_spot");                
				aiRig.AI.WorkingMemory.SetItem("action_user_structure_id", 0);
				aiRig.AI.WorkingMemory.SetItem("action_structure_type", "none");


				StaffArriveStructureMessage notifyArriveMessage = new StaffArriveStructureMessage(this);
				notifyArriveMessage.UserCharacterId = ViewModel.UserCharacter.UserCharacterId;
				Publish(notifyArriveMessage);
				notifyArriveMessage = null;

			}

			foreach(Renderer mRend in characterContainer.GetComponentsInChildren<Renderer>())
				mRend.enabled = false;

			SetFingerCollider(false);

			aiRig.AI.WorkingMemory.SetItem("action_structure_type", "imo");
		}

		else  if( ViewModel.UserCharacter.ActionType == "idle" || ViewModel.UserCharacter.ActionType == "pending"  )
		{
			aiRig.AI.WorkingMemory.SetItem("action_structure_type", "none");

			foreach(Renderer mRend in characterContainer.GetComponentsInChildren<Renderer>())
				mRend.enabled = true;

			SetFingerCollider(true);
		}
	}
	
}
