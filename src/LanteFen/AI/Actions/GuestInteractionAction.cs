/*
 * Lets a guest request an interaction where it stands. It marks action_structure_type as
 * request_interact and sends RequestInteractionCommand with the body's x, z and yaw. Start caches
 * the transform, user model, view and view model on its first call, and Execute uses them. A
 * character that is not a guest, or has no view model, triggers nothing, and the action returns
 * SUCCESS in every case.
 */
using UnityEngine;


using Cirrious.CrossCore;

using RAIN.Action;
using RAIN.Core;
using RAIN.Representation;
using RAIN.Navigation;
using RAIN.Motion;

using LanteFen.ViewModels;
using LanteFen.Models;
using LanteFen.Models.DB;

namespace LanteFen.AI.Actions
{
    [RAINAction("GuestInteractionAction")]
    public class GuestInteractionAction : RAINAction
    {
        private Transform _cachedTransform;
        private UserModel _userModel;
        private CharacterView _view;
        private UserCharacterViewModel _viewModel;
        
        public GuestInteractionAction ()
        {
        }

        public override void Start(RAIN.Core.AI ai)
        {
            // The null check limits the lookups to the first Start. Without a parent, _view and
            // _viewModel stay null.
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
            if(_viewModel != null && _viewModel.Character.CharacterType == "guest")
            {
                // The type is written before the command runs, so the key already holds
                // request_interact while the command executes.
                ai.WorkingMemory.SetItem<string>("action_structure_type", "request_interact");
                (_viewModel as GuestViewModel).RequestInteractionCommand.Execute(new UserCharacterViewModel.CharacterParameters 
                                                                                 { PositionX = _cachedTransform.position.x,
                                                                                    PositionZ = _cachedTransform.position.z,
                                                                                    Rotation = _cachedTransform.eulerAngles.y
                                                                                 });
            }
            
            return ActionResult.SUCCESS;
        }
    }
}
