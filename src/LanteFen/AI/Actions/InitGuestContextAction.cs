/*
 * Loads a guest's state from its view model and the user model into the RAIN AI's working memory.
 * If the guest already holds a structure spot, it also places the guest in that spot. Start finds
 * the body's transform, the UserModel and the CharacterView on the body's parent once, and caches
 * them in fields for Execute. With a spot record, Execute finds the matching harness in
 * Harness.InstanceList and occupies the spot. It then sets pose, animation and visibility by
 * structure type, and stores the target, harness, spot and entrance position for later actions
 * such as TeleportToEntranceAction and ReleaseSpotPositionAction. Without a record it only chooses
 * an action type, then copies the remaining guest fields.
 */
using UnityEngine;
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
	[RAINAction("InitGuestContextAction")]
	public class InitGuestContextAction : RAINAction
	{
		private Transform _cachedTransform;
		private UserModel _userModel;
		private CharacterView _view;
		private UserCharacterViewModel _viewModel;
		
		public InitGuestContextAction()
		{
		}
		
		public override void Start(RAIN.Core.AI ai)
		{
			// A null _cachedTransform marks the first run, so the lookups below happen once per
			// action instance and later Start calls reuse them.
			if (_cachedTransform == null) {
				_cachedTransform = ai.Body.transform;
				_userModel = Mvx.Resolve<UserModel>();
				// With no parent, _view and _viewModel stay null, so Execute skips all work and
				// returns SUCCESS.
				if (_cachedTransform.parent != null) {
					_view = _cachedTransform.parent.GetComponent<CharacterView>();
					_viewModel = (_view != null) ? _view.ViewModel : null;
				}
			}
			
			base.Start(ai);
		}
		
		public override ActionResult Execute(RAIN.Core.AI ai)
		{
			if (_view != null) {
				int spot;
				
				// A null result means the guest is not placed in any structure and takes the else
				// branch further down.
				UserStructureSpot userStructureSpot =_userModel.GetUserStructureSpotByUserCharacterId(_viewModel.UserCharacter.UserCharacterId);
							
				if(userStructureSpot != null)
				{
					// Stored spot numbers are 1-based and the harness arrays are 0-based: a record
					// with Spot 3 gives index 2, and the animator parameter below adds 1 back to
					// name "Spot_03".
					spot = userStructureSpot.Spot-1;
					UserStructure userStructure = _userModel.GetUserStructure(userStructureSpot.UserStructureId);
					Structure structure = _userModel.GetStructure(userStructure.StructureId);
					
					CharacterMotor motor = ai.Motor as CharacterMotor;
					AstarNavigator navigator = ai.Navigator as AstarNavigator;
									
					// Turning off motor parameters and path finding keeps the navigator from
					// moving the body away from the spot it is placed on here.
					motor.UseParameter = false;
					navigator.pathFinder.enabled = false;
					
					bool found = false;
					
					// find the harness in our RAIN character's structure
					foreach(Harness harness in Harness.InstanceList)
					{
						// The loop has no break, so every harness with this user structure id is
						// processed and the last one's target, harness and entrance values stay in
						// memory.
						if(harness.UserStructureId == userStructureSpot.UserStructureId)
						{					
							found = true;
							
							ai.WorkingMemory.SetItem<GameObject>("target", harness.gameObject);
							ai.WorkingMemory.SetItem<Harness>("target_harness", harness);
							
							// When OccupySpot returns false, pose and type-specific setup are
							// skipped, but the target keys and entrance position are still stored
							// and found stays true.
							if(harness.OccupySpot(ai.Body, spot))
							{
								if(harness.SpotRotationFix)
								{
									// With SpotRotationFix the spot's x rotation is dropped,
									// keeping only yaw and roll.
									ai.Kinematic.Orientation = new Vector3(0f, harness.CustomSpots[spot].rotation.eulerAngles.y, harness.CustomSpots[spot].rotation.eulerAngles.z);
								}
								else
								{
									ai.Kinematic.Orientation = harness.CustomSpots[spot].rotation.eulerAngles;
								}
								
								if(structure.StructureType == "house")
								{
									// A guest inside a house is hidden: every child renderer is
									// disabled and the finger collider turned off.
									// LeaveStructureAction turns them back on.
									foreach (Renderer r in ai.Body.GetComponentsInChildren<Renderer>())
									{
										r.enabled = false;
									}
									_view.SetFingerCollider(false);
								}
								else if(structure.StructureType == "facility" || structure.StructureType == "decoration" || structure.StructureType == "factory")
								{
									// The harness's controller replaces the character's own until
									// LeaveStructureAction restores the view's default controller.
									var animatorController = ai.Body.GetComponent<AnimatorController>();
									animatorController.animator.runtimeAnimatorController = harness.SpotAnimatorController;
									animatorController.animator.SetBool(string.Format("Spot_{0:00}",spot+1),true);
									
									// This guards against a SpotAnimations array shorter than the
									// spot index. In that case the harness controller and spot
									// bool are still set, but no attachments, path or blob change
									// happen.
									if(harness.SpotAnimations.Length > spot)
									{
										var spotAnimation = harness.SpotAnimations[spot];
										if(spotAnimation != null)
										{
											if(spotAnimation.attachments.Length > 0)
											{
												foreach(SpotAttachment att in spotAnimation.attachments)
												{
													// Each attachment prefab is cloned and hung on its
													// named bone. Only the first MeshRenderer found in
													// the clone is moved to the "Character" layer.
													var attGo = GameObject.Instantiate(att.attachment) as GameObject;
													var mr = attGo.GetComponentInChildren<MeshRenderer>();
													if(mr != null)
													{
														mr.gameObject.layer = LayerMask.NameToLayer("Character");
													}
													
													animatorController.AttachGameObject(attGo, att.boneName);
												}
											}
											
											var spotPath = harness.CustomSpots[spot].GetComponentInChildren<HOPath>();
											if(spotPath != null)
											{
												var p = spotPath.MakePlugVector3Path();
												if(spotAnimation.path.orientToPath)
												{
													p.OrientToPath(true, 1.0f, spotAnimation.path.lockRotationAxis);
												}
												// Loops(-1) repeats the path tween with no end.
												// LeaveStructureAction kills every tweener on this
												// transform to stop it.
												HOTween.To(_cachedTransform, spotAnimation.path.duration, new TweenParms().Prop("position", p).Loops(-1).Ease(spotAnimation.path.easeType));
											}
										}
										
										// This check runs only when the SpotAnimations entry is
										// set.
										if(spotAnimation != null && !spotAnimation.hasBlob)
										{
											// The blob is hidden only when the spot animation says
											// it has none. LeaveStructureAction re-enables it.
											var spotBlob = ai.Body.transform.FindChild("Blob");
										
											if(spotBlob != null)
											{
												spotBlob.renderer.enabled = false;
											}
										}
									}
								}
								
								// The spot position is applied after the animation setup and only
								// when the spot was occupied.
								Vector3 position = harness.GetSpotPosition(spot);
								ai.Kinematic.Position = position;
							}
							
							// The entrance position is stored even when OccupySpot failed, so
							// teleporting to the entrance still works for this harness.
							Vector3 entrancePos = harness.GetEntrancePosition();
								
							ai.WorkingMemory.SetItem("entrance_position", entrancePos);
						}
					}
					
					if(!found)
					{
						// This is the only FAILURE path, and it returns before the guest fields
						// below are copied.
						return ActionResult.FAILURE;
					}
					
					// The stored spot is the 0-based index, which LeaveStructureAction reads back
					// to find the spot animation.
					ai.WorkingMemory.SetItem<int>("target_harness_spot", spot);
					
					ai.WorkingMemory.SetItem<string>("action_structure_type", structure.StructureType);
					
					if(structure.StructureType == "house")
					{
						foreach (Renderer r in ai.Body.GetComponentsInChildren<Renderer>())
						{
							r.enabled = false;
						}
						_view.SetFingerCollider(false);
					}
				}
				else
				{
					// Without a spot, "request_interact" is kept, "interact" and "pending_collect"
					// both become "interact", and any other action type becomes "none".
					if(_viewModel.UserCharacter.ActionType == "request_interact")
					{
						ai.WorkingMemory.SetItem<string>("action_structure_type", "request_interact");
					}
					
					else if(_viewModel.UserCharacter.ActionType == "interact" || _viewModel.UserCharacter.ActionType == "pending_collect")
					{
						ai.WorkingMemory.SetItem<string>("action_structure_type", "interact");
					}
					else
					{
						ai.WorkingMemory.SetItem<string>("action_structure_type", "none");
					}
				}
				
				// This clears any forced behaviour left from a previous run.
				ai.WorkingMemory.SetItem<string>("force_ai", "none");
				ai.WorkingMemory.SetItem<int>("user_character_id", _viewModel.UserCharacter.UserCharacterId);
				ai.WorkingMemory.SetItem<int>("desire_item_order_id", _viewModel.UserCharacter.DesireItemOrderId);
				// Null state strings are stored as empty strings, so readers of these keys always
				// get a string.
				ai.WorkingMemory.SetItem<string>("desire_item_order_state", (_viewModel.UserCharacter.DesireItemOrderState != null) ? _viewModel.UserCharacter.DesireItemOrderState : string.Empty);
				ai.WorkingMemory.SetItem<int>("desire_house_structure_id", _viewModel.UserCharacter.DesireHouseStructureId);
				ai.WorkingMemory.SetItem<string>("desire_house_state", (_viewModel.UserCharacter.DesireHouseState != null) ? _viewModel.UserCharacter.DesireHouseState : string.Empty);
				ai.WorkingMemory.SetItem<int>("desire_facility_structure_id", _viewModel.UserCharacter.DesireFacilityStructureId);
				ai.WorkingMemory.SetItem<string>("desire_facility_state", (_viewModel.UserCharacter.DesireFacilityState != null) ? _viewModel.UserCharacter.DesireFacilityState : string.Empty);
				ai.WorkingMemory.SetItem<int>("action_user_structure_id", _viewModel.UserCharacter.ActionUserStructureId);
				ai.WorkingMemory.SetItem<bool>("market_visited", _viewModel.UserCharacter.MarketVisited);
				ai.WorkingMemory.SetItem<bool>("decoration_visited", _viewModel.UserCharacter.DecorationVisited);
				ai.WorkingMemory.SetItem<int>("factory_remain_attempt", _viewModel.UserCharacter.DesireFactoryRemainAttempt);
				ai.WorkingMemory.SetItem<int>("remain_staying_time", _viewModel.UserCharacter.RemainStayingTime);
				ai.WorkingMemory.SetItem<int>("remain_serving_time", _viewModel.UserCharacter.RemainServingTime);
				ai.WorkingMemory.SetItem<int>("guest_interaction_id", _viewModel.UserCharacter.GuestInteractionId);
			}
			
			return ActionResult.SUCCESS;
		}
	}
}
