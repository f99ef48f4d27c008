/*
 * Records, once, that a character has reached its spot. The first Execute saves the body's ground
 * position and heading through the user model, then asks the view model to check whether the map
 * cutscene has finished. Start resolves and caches the transform, user model and view, and Execute
 * relies on them.
 */
using UnityEngine;

using RAIN.Action;
using RAIN.Core;
using RAIN.Representation;

using Cirrious.CrossCore;

using LanteFen.Models;
using LanteFen.Models.DB;
using LanteFen.ViewModels;

namespace LanteFen.AI.Actions
{
    [RAINAction("ArriveImoSpotAction")]
    public class ArriveImoSpotAction : RAINAction
    {
        private Transform _cachedTransform;
        private UserModel _userModel;
        private CharacterView _view;

        public ArriveImoSpotAction ()
        {
        }

        public override void Start(RAIN.Core.AI ai)
        {
            // The null check limits these lookups to the first Start. If the body has no parent,
            // _view stays null.
            if(_cachedTransform == null)
            {
                _cachedTransform = ai.Body.transform;
                _userModel = Mvx.Resolve<UserModel>();

                if(_cachedTransform.parent != null)
                {
                    _view = _cachedTransform.parent.GetComponent<CharacterView>();
                }
            }

            base.Start(ai);
        }

        public override ActionResult Execute(RAIN.Core.AI ai)
        {
            bool arrived = ai.WorkingMemory.GetItem<bool>("imo_spot_arrived");

            // The imo_spot_arrived flag guards the save, so later ticks return SUCCESS without
            // repeating it.
            if(!arrived)
            {
                ai.WorkingMemory.SetItem<bool>("imo_spot_arrived", true);

                var viewModel = _view.ViewModel as ImoCharacterViewModel;
                // Only x and z plus the yaw (eulerAngles.y) are stored; height is not.
                _userModel.UpdateUserCharacterPosition(viewModel.UserCharacter.UserCharacterId, _cachedTransform.position.x, _cachedTransform.position.z, _cachedTransform.eulerAngles.y);
                viewModel.CheckMapCutsceneFinishedCommand.Execute(null);
            }

            return ActionResult.SUCCESS;
        }
    }
}
