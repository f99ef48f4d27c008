/*
 * Claims a spot for the character at the harness in target_harness and writes its index to
 * target_harness_spot, where GetSpotPositionAction and EnterStructureAction read it. A character
 * whose action type is anything other than idle or pending is refused at once. When no spot is
 * found, a guest has its forced AI stopped and its spot and entrance keys cleared, and a miss at a
 * factory is recorded first.
 */
using UnityEngine;

using RAIN.Action;
using RAIN.Core;
using RAIN.Representation;
using LanteFen.Models.DB;
using LanteFen.ViewModels;

namespace LanteFen.AI.Actions
{
    [RAINAction("FindSpotAction")]
    public class FindSpotAction : RAINAction
    {
        private Transform _cachedTransform;
        private CharacterView _view;
        private UserCharacterViewModel _viewModel;
        
        public FindSpotAction ()
        {
        }
        
        public override void Start(RAIN.Core.AI ai)
        {
            // The transform, view and view model are cached on the first Start only. Both view
            // references stay null without a parent.
            if(_cachedTransform == null)
            {
                _cachedTransform = ai.Body.transform;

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
            bool found = false;
            int slot = -1;

            // moving_to_entrance is removed on every tick, however the action ends.
            ai.WorkingMemory.RemoveItem("moving_to_entrance");

            // A busy character fails here. Only guests get StopForceAICommand, but every busy
            // character has target_harness_spot reset to -1 and entrance_position removed.
            if(_viewModel != null && _viewModel.UserCharacter.ActionType != "idle" && _viewModel.UserCharacter.ActionType != "pending")
            {
                if(_viewModel is GuestViewModel) (_viewModel as GuestViewModel).StopForceAICommand.Execute(null);
                ai.WorkingMemory.SetItem<int>("target_harness_spot", -1);
                ai.WorkingMemory.RemoveItem("entrance_position");

                return ActionResult.FAILURE;
            }

            Harness harness = ai.WorkingMemory.GetItem<Harness>("target_harness");
            if(harness != null && harness.gameObject.activeSelf)
            {
                found = harness.FindClosestSpot(ai.Body, out slot);
            }
            if(found)
            {
                // The spot is occupied as soon as it is found, before the character moves toward
                // it.
                harness.OccupySpot(ai.Body, slot);
                ai.WorkingMemory.SetItem<int>("target_harness_spot", slot);
            }
            else
            {
                // When no spot was found, harness may be null or inactive; the guest branch reads
                // harness.StructureId only when harness exists.
                if(_viewModel != null && _viewModel.Character.CharacterType == "guest")
                {
                    Structure structure = harness != null ? _viewModel.UserModel.GetStructure(harness.StructureId) : null;
                    // A Factory structure counts the miss through UpdateGuestFactoryAttempt before
                    // the guest gives up.
                    if(structure is Factory)
                    {
                        _viewModel.UserModel.UpdateGuestFactoryAttempt(_viewModel.UserCharacter.UserCharacterId);
                    }

                    (_viewModel as GuestViewModel).StopForceAICommand.Execute(null);
                    ai.WorkingMemory.SetItem<int>("target_harness_spot", -1);
                    ai.WorkingMemory.RemoveItem("entrance_position");
                }

                // Non-guests fail without any working-memory cleanup.
                return ActionResult.FAILURE;
            }
            
            return ActionResult.SUCCESS;
        }
    }
}
