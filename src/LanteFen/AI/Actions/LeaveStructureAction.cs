/*
 * Undoes the spot setup done by InitGuestContextAction and InitStaffContextAction when a character
 * leaves the structure stored under "target". It restores the motor and finger collider and
 * reverses the type-specific changes: renderers for houses, and for the other types the default
 * animator controller, bone attachments, path tweens and blob. It then clears the spot keys and
 * runs the guest or staff LeaveStructureCommand. Start caches the transform, UserModel and view,
 * while Execute reads the view model through _view. Any exception is logged and swallowed, so the
 * action always returns SUCCESS.
 */
using UnityEngine;
using System;
using RAIN.Action;
using RAIN.Core;
using RAIN.Navigation;
using RAIN.Motion;
using Cirrious.CrossCore;
using Holoville.HOTween;
using Holoville.HOTween.Path;
using Holoville.HOTween.Plugins;
using LanteFen.ViewModels;
using LanteFen.Models.DB;
using LanteFen.Models;
using LanteFen.Controllers;

namespace LanteFen.AI.Actions
{
	[RAINAction("LeaveStructureAction")]
	public class LeaveStructureAction : RAINAction
	{
		private Transform _cachedTransform;
		private UserModel _userModel;
		private CharacterView _view;
		private UserCharacterViewModel _viewModel;
		
		public LeaveStructureAction()
		{
		}
		
		public override void Start(RAIN.Core.AI ai)
		{
			if (_cachedTransform == null) {
				_cachedTransform = ai.Body.transform;
				_userModel = Mvx.Resolve<UserModel>();
				if (_cachedTransform.parent != null) {
					_view = _cachedTransform.parent.GetComponent<CharacterView>();
				}
			}
			
			base.Start(ai);
		}
		
		public override ActionResult Execute(RAIN.Core.AI ai)
		{
			// Unlike LeaveObstacleAction, this action reads "target" but does not remove it.
			GameObject gameObject = ai.WorkingMemory.GetItem<GameObject>("target");
			
			try
			{
				if(gameObject != null)
				{
					Harness harness = gameObject.GetComponent<Harness>();
					UserStructure userStructure = _userModel.GetUserStructure(harness.UserStructureId);
					Structure structure = _userModel.GetStructure(userStructure.StructureId);
					
					CharacterMotor motor = ai.Motor as CharacterMotor;
					AstarNavigator navigator = ai.Navigator as AstarNavigator;
					
					motor.UseParameter = true;
					_view.SetFingerCollider(true);
					
					if(structure.StructureType == "house")
					{
						// Renderers come back only while the character's HiddenByImo flag is
						// clear, so a character hidden that way stays invisible after leaving.
						if(!_view.ViewModel.UserCharacter.HiddenByImo)
						{
							foreach (Renderer r in ai.Body.GetComponentsInChildren<Renderer>())
							{
								r.enabled = true;
							}
						}
					}
					else if(structure.StructureType == "facility" || structure.StructureType == "factory" || structure.StructureType == "decoration")
					{
						var animatorController = ai.Body.GetComponent<AnimatorController>();
						// This replaces the harness's spot controller set at init.
						animatorController.animator.runtimeAnimatorController = _view.defaultAnimatorController;
						
						// The 0-based index written by the init action is used to pick the same
						// spot animation that was set up.
						int spot = ai.WorkingMemory.GetItem<int>("target_harness_spot");
						if(harness.SpotAnimations.Length > spot)
						{
							var spotAnimation = harness.SpotAnimations[spot];
							if(spotAnimation != null)
							{
								if(spotAnimation.attachments.Length > 0)
								{
									foreach(SpotAttachment att in spotAnimation.attachments)
									{					
										// Attachments are found again by bone name; a bone with
										// nothing attached is skipped.
										var attGo = animatorController.FindGameObjectAttachedToBone(att.boneName);
										if(attGo != null)
										{
											GameObject.Destroy(attGo);
										}
									}
								}
								
								// This stops the endlessly looping path tween started when the
								// character took the spot.
								foreach(Holoville.HOTween.Tweener tweener in HOTween.GetTweenersByTarget(_cachedTransform, false))
							    {
							        tweener.Kill();
							    }
							}
							
							// The blob is re-enabled whenever the spot index is in range, even if
							// init never hid it.
							var spotBlob = ai.Body.transform.FindChild("Blob");
							
							if(spotBlob != null)
							{
								spotBlob.renderer.enabled = true;
							}
						}
					}
					
					ai.WorkingMemory.SetItem<int>("action_user_structure_id", 0);
					ai.WorkingMemory.SetItem<string>("action_structure_type", "none");
					
					ai.WorkingMemory.RemoveItem("target_harness");
					ai.WorkingMemory.RemoveItem("target_harness_spot");
					
					ai.WorkingMemory.SetItem<string>("force_ai", "none");
					
					// Only guests get path finding back; staff leave with it still disabled.
					if(_view.ViewModel.Character.CharacterType == "guest")
					{
						navigator.pathFinder.enabled = true;
						((GuestViewModel)_view.ViewModel).LeaveStructureCommand.Execute(null);
						
						// The factory check uses the structure's runtime type rather than
						// StructureType. The trigger depends on the order state as it stands after
						// the leave command has run.
						if(structure as Factory != null)
						{
							var animatorController = ai.Body.GetComponent<AnimatorController>();
							if(_view.ViewModel.UserCharacter.DesireItemOrderState == "rejected")
							{
								animatorController.animator.SetTrigger("Rejected");
							}
							else if(_view.ViewModel.UserCharacter.DesireItemOrderState == "served")
							{
								animatorController.animator.SetTrigger("Served");
							}
						}
					}
					else
					{
						((StaffViewModel)_view.ViewModel).LeaveStructureCommand.Execute(null);
					}
					
					
				}
				else
				{
					// Without a target, only the path finder's state is logged.
					var navigator = ai.Navigator as AstarNavigator;
					
					Debug.Log("Target is null!!!!:" + navigator.pathFinder.enabled);
					
					
				}
			}
			catch(Exception e)
			{
				// An exception partway through leaves earlier steps applied and skips the rest.
				Debug.Log("Leave structure exception!!!");
				Debug.LogException(e);
			}
			
			return ActionResult.SUCCESS;
		}
		
	}
}
