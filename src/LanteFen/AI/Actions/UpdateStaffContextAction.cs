/*
 * Refreshes a staff character's structure id and serving time in working memory and saves its
 * position to the user model. Start caches the transform, UserModel and view as the other actions
 * do.
 */
using UnityEngine;
using RAIN.Action;
using RAIN.Core;
using RAIN.Navigation;
using RAIN.Motion;
using Cirrious.CrossCore;
using LanteFen.ViewModels;
using LanteFen.Models.DB;
using LanteFen.Models;

namespace LanteFen.AI.Actions
{
	[RAINAction("UpdateStaffContextAction")]
	public class UpdateStaffContextAction : RAINAction
	{
		private Transform _cachedTransform;
		private UserModel _userModel;
		private CharacterView _view;
		private UserCharacterViewModel _viewModel;
		
		public UpdateStaffContextAction()
		{
		}
		
		public override void Start(RAIN.Core.AI ai)
		{
			if (_cachedTransform == null) {
				_cachedTransform = ai.Body.transform;
				_userModel = Mvx.Resolve<UserModel>();
				if (_cachedTransform.parent != null) {
					_view = _cachedTransform.parent.GetComponent<CharacterView>();
					_viewModel = (_view != null) ? _view.ViewModel : null;
				}
			}
			
			base.Start(ai);
		}
		
		public override ActionResult Execute(RAIN.Core.AI ai)
		{
			// Without a view model nothing is updated, and the action still returns SUCCESS.
			if (_viewModel != null) {
				ai.WorkingMemory.SetItem<int>("action_user_structure_id", _viewModel.UserCharacter.ActionUserStructureId);
				ai.WorkingMemory.SetItem<int>("remain_serving_time", _viewModel.UserCharacter.RemainServingTime);
				
				// As in the guest version, only x, z and yaw are saved.
				_userModel.UpdateUserCharacterPosition(_viewModel.UserCharacter.UserCharacterId, 
				                                       _cachedTransform.position.x, 
				                                       _cachedTransform.position.z, 
				                                       _cachedTransform.eulerAngles.y);
			}
			return ActionResult.SUCCESS;
		}
	}
}
