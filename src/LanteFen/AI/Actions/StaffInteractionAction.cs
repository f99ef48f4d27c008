/*
 * For staff characters, marks an interaction in working memory and sends AcceptInteractCommand
 * with the body's current ground position, yaw and the "guest_id" from memory. Start caches the
 * transform, UserModel and view as the other actions do.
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
using RAIN.Serialization;
using RAIN.Minds;
using LanteFen.Controllers;

namespace LanteFen.AI.Actions
{
	[RAINAction("StaffInteractionAction")]
	public class StaffInteractionAction : RAINAction
	{
		private Transform _cachedTransform;
		private UserModel _userModel;
		private CharacterView _view;
		private UserCharacterViewModel _viewModel;
		
		
		public StaffInteractionAction()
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
			// Guests, and characters without a view model, are left untouched, and the action
			// still returns SUCCESS.
			if(_viewModel != null && _viewModel.Character.CharacterType == "staff")
			{
				ai.WorkingMemory.SetItem<string>("action_structure_type", "interact");
				
				var staffViewModel = ((StaffViewModel)_viewModel);		
				// Only x and z are sent for position; Rotation is the y euler angle in degrees.
				staffViewModel.AcceptInteractCommand.Execute(new UserCharacterViewModel.CharacterParameters {
					PositionX = _cachedTransform.position.x,
					PositionZ = _cachedTransform.position.z,
					Rotation = _cachedTransform.eulerAngles.y,
					GuestId = ai.WorkingMemory.GetItem<int>("guest_id")
				});
			}
			
			return ActionResult.SUCCESS;
		}
	}
}
