/*
 * Places a character into the structure stored as target and reports the entry to its view model.
 * Execute resolves the Harness on the target, then the user structure and the structure, and
 * branches on them. A market is entered at spot 0 straight away. Otherwise the spot stored in
 * target_harness_spot is occupied, and the character is posed, hidden or animated for guests, or
 * turned toward the structure for staff. The resulting structure type goes to
 * action_structure_type, which is set to none when nothing is entered. Any exception is logged and
 * the action still returns SUCCESS.
 */
using UnityEngine;


using Cirrious.CrossCore;

using Holoville.HOTween;
using Holoville.HOTween.Path;
using Holoville.HOTween.Plugins;

using RAIN.Action;
using RAIN.Core;
using RAIN.Representation;
using RAIN.Motion;
using RAIN.Navigation;

using LanteFen.Controllers;
using LanteFen.ViewModels;
using LanteFen.Models;
using LanteFen.Models.DB;

namespace LanteFen.AI.Actions
{
    [RAINAction("EnterStructureAction")]
    public class EnterStructureAction : RAINAction
    {
        private Transform _cachedTransform;
        private UserModel _userModel;
        private CharacterView _view;
        private UserCharacterViewModel _viewModel;

        public EnterStructureAction ()
        {
        }

        public override void Start(RAIN.Core.AI ai)
        {
            // These lookups run on the first Start only. _view and _viewModel stay null when the
            // body has no parent, and _viewModel is also null when the parent has no
            // CharacterView.
            if(_cachedTransform == null)
            {
                _cachedTransform = ai.Body.transform;
                _userModel = Mvx.Resolve<UserModel>();

                if(_cachedTransform.parent != null)
                {
                    _view = _cachedTransform.parent.GetComponent<CharacterView>();
                    _viewModel = (_view != null) ? _view.ViewModel : null;
                }
            }

            base.Start(ai);
        }

        public override ActionResult Execute(RAIN.Core.AI ai)
        {
            try
            {
                int slot = -1;
                GameObject targetObject = ai.WorkingMemory.GetItem<GameObject>("target");
                // A null target skips every step and falls through to SUCCESS.
                if(targetObject != null)
                {
                    Harness harness = targetObject.GetComponent<Harness>();

                    // An inactive harness object ends the action with FAILURE, the only failing
                    // outcome here.
                    if(!harness.gameObject.activeSelf)
                    {
                        ai.WorkingMemory.SetItem<string>("action_structure_type", "none");
                        return ActionResult.FAILURE;
                    }

                    UserStructure userStructure = _userModel.GetUserStructure(harness.UserStructureId);
                    // A missing user structure is logged and reported as SUCCESS, with
                    // action_structure_type set to none.
                    if(userStructure == null)
                    {
                        Debug.LogError("User structure is null!!!!!");
                        ai.WorkingMemory.SetItem<string>("action_structure_type", "none");
                        return ActionResult.SUCCESS;
                    }

                    Structure structure = _userModel.GetStructure(userStructure.StructureId);
                    // A market skips spot occupancy: the command goes out with Spot 0, and no
                    // working-memory key is written.
                    if(structure.StructureType == "market")
                    {
                        (_viewModel as GuestViewModel).EnterStructureCommand.Execute(new UserCharacterViewModel.CharacterParameters
                                                                                     { ActionUserStructureId = harness.UserStructureId,
                                                                                        Spot = 0,
                                                                                       PositionX = _cachedTransform.position.x,
                                                                                       PositionZ = _cachedTransform.position.z,
                                                                                       Rotation = _cachedTransform.eulerAngles.y
                                                                                      });
                    }
                    else if(harness.Rating == userStructure.Rating)
                    {
                        // This branch runs only when the harness's rating equals the stored user
                        // structure's rating. The slot comes from target_harness_spot, which
                        // FindSpotAction writes.
                        slot = ai.WorkingMemory.GetItem<int>("target_harness_spot");
                        // When OccupySpot refuses the slot, action_structure_type becomes none and
                        // nothing else changes.
                        if(harness.OccupySpot(ai.Body, slot))
                        {
                            // action_user_structure_id records which user structure the character
                            // is now inside.
                            ai.WorkingMemory.SetItem<int>("action_user_structure_id", harness.UserStructureId);
                            CharacterMotor motor = ai.Motor as CharacterMotor;
                            AstarNavigator navigator = ai.Navigator as AstarNavigator;

                            // Motor parameter use and the A* path finder are switched off before
                            // the character is posed at the spot.
                            motor.UseParameter = false;
                            navigator.pathFinder.enabled = false;

                            // Guests are posed first. EnterStructureCommand then receives the slot
                            // as a one-based Spot, so slot 0 is sent as 1, together with the
                            // body's current x, z and yaw.
                            if(_viewModel.Character.CharacterType == "guest")
                            {
                                ai.WorkingMemory.SetItem<string>("action_structure_type", structure.StructureType);

                                // With SpotRotationFix the spot's x angle is dropped and only y
                                // and z are applied, so a spot at (10, 90, 0) gives (0, 90, 0).
                                // Without it, all three angles are copied.
                                if (harness.SpotRotationFix)
                                {
                                    ai.Kinematic.Orientation = new Vector3(0, harness.CustomSpots[slot].rotation.eulerAngles.y, harness.CustomSpots[slot].rotation.eulerAngles.z);
                                }
                                else
                                {
                                    ai.Kinematic.Orientation = harness.CustomSpots[slot].rotation.eulerAngles;
                                }

                                if (structure.StructureType == "house")
                                {
                                    // In a house the character disappears: every renderer under
                                    // the body is disabled and the finger collider is turned off.
                                    Renderer[] renderers = ai.Body.GetComponentsInChildren<Renderer>();
                                    for (int i = 0; i < renderers.Length; i++)
                                    {
                                        renderers[i].enabled = false;
                                    }

                                    _view.SetFingerCollider(false);
                                }
                                else if (structure.StructureType == "facility" || structure.StructureType == "factory" || structure.StructureType == "decoration")
                                {
                                    // Facilities also lose the finger collider, while factories
                                    // and decorations keep it.
                                    if (structure.StructureType == "facility")
                                    {
                                        _view.SetFingerCollider(false);
                                    }

                                    AnimatorController animatorController = ai.Body.GetComponent<AnimatorController>();
                                    // The harness's spot animator controller replaces the
                                    // character's. The spot's bool is named with a one-based,
                                    // two-digit number, so slot 0 sets Spot_01 and slot 11 sets
                                    // Spot_12.
                                    animatorController.animator.runtimeAnimatorController = harness.SpotAnimatorController;
                                    animatorController.animator.SetBool(string.Format("Spot_{0:00}", slot + 1), true);

                                    // SpotAnimations can be shorter than the spot list. Slots
                                    // beyond its end get no attachments, path or blob change.
                                    if (harness.SpotAnimations.Length > slot)
                                    {
                                        SpotAnimation spotAnimation = harness.SpotAnimations[slot];
                                        if (spotAnimation != null)
                                        {
                                            if(spotAnimation.attachments.Length > 0)
                                            {
                                                foreach(SpotAttachment attachment in spotAnimation.attachments)
                                                {
                                                    // Each attachment prefab is instantiated, its first
                                                    // child MeshRenderer is moved to the Character
                                                    // layer, and the copy is attached to the named bone.
                                                    GameObject attachment2 = GameObject.Instantiate(attachment.attachment) as GameObject;
                                                    MeshRenderer renderer = attachment2.GetComponentInChildren<MeshRenderer>();
                                                    if(renderer != null)
                                                    {
                                                        renderer.gameObject.layer = LayerMask.NameToLayer("Character");
                                                    }
                                                    animatorController.AttachGameObject(attachment2, attachment.boneName);
                                                }
                                            }

                                            // A HOPath under the spot moves the body along that
                                            // path with HOTween, and Loops(-1) repeats it
                                            // endlessly. When orientToPath is set, the body turns
                                            // along the path with the given axis locked.
                                            HOPath path = harness.CustomSpots[slot].GetComponentInChildren<HOPath>();
                                            if(path != null)
                                            {
                                                PlugVector3Path vectorPath = path.MakePlugVector3Path();

                                                if(spotAnimation.path.orientToPath)
                                                {
                                                    vectorPath.OrientToPath(true, 1.0f, spotAnimation.path.lockRotationAxis);
                                                }

                                                HOTween.To(_cachedTransform, spotAnimation.path.duration, 
                                                           new TweenParms().Prop("position", vectorPath)
                                                           .Loops(-1)
                                                           .Ease(spotAnimation.path.easeType));
                                            }

                                            // When the spot animation has no blob, the renderer of
                                            // the child named Blob is disabled.
                                            if(!spotAnimation.hasBlob)
                                            {
                                                Transform blob = ai.Body.transform.FindChild("Blob");
                                                if(blob != null)
                                                {
                                                    blob.renderer.enabled = false;
                                                }
                                            }
                                        }
                                    }
                                }

                                (_viewModel as GuestViewModel).EnterStructureCommand.Execute(
                                    new UserCharacterViewModel.CharacterParameters
                                    {
                                        ActionUserStructureId = harness.UserStructureId,
                                        Spot = slot + 1,
                                        PositionX = _cachedTransform.position.x,
                                        PositionZ = _cachedTransform.position.z,
                                        Rotation = _cachedTransform.eulerAngles.y
                                    });
                            }
                            else if(_viewModel.Character.CharacterType == "staff")
                            {
                                // Staff are not posed or animated at the spot. They only turn
                                // toward the target object before the command is sent with the
                                // same one-based spot.
                                ai.WorkingMemory.SetItem<string>("action_structure_type", structure.StructureType);

                                Vector3 direction = targetObject.transform.position - ai.Kinematic.Position;
                                // Zeroing y keeps the direction flat, so LookRotation yields a
                                // turn around the vertical axis only.
                                direction.y = 0;
                                ai.Kinematic.Orientation = Quaternion.LookRotation(direction).eulerAngles;

                                (_viewModel as StaffViewModel).EnterStructureCommand.Execute(new UserCharacterViewModel.CharacterParameters
                                                                                             {ActionUserStructureId = harness.UserStructureId,
                                                                                                            Spot = slot + 1,
                                                                                                            PositionX = _cachedTransform.position.x,
                                                                                                            PositionZ = _cachedTransform.position.z,
                                                                                                            Rotation = _cachedTransform.eulerAngles.y
                                                                                             });
                            }
                        }
                        else
                        {
                            ai.WorkingMemory.SetItem<string>("action_structure_type", "none");
                        }
                    }
                    else
                    {
                        // On a rating mismatch the character does not enter the structure.
                        ai.WorkingMemory.SetItem<string>("action_structure_type", "none");
                    }
                }
            }
            catch(System.Exception ex)
            {
                // The error is logged twice: first wrapped with the action name as a prefix, then
                // as thrown.
                System.Exception newex = new System.Exception("AI Exception EnterStructureAction:" + ex.Message);
                Debug.LogException(newex);
                Debug.LogException(ex);
            }

            // Every path past the inactive-harness check ends here, so an exception never turns
            // this node into a failure.
            return ActionResult.SUCCESS;
        }
    }
}
