/*
 * Ends a guest's stay. A guest whose staying time has run out while leaving, and who is fully
 * satisfied, first gives tips. Any character with a view is then marked "left" in working memory
 * and removed from the user model. Start caches the transform, UserModel and view as the other
 * actions do.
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
	[RAINAction("LeaveResortAction")]
	public class LeaveResortAction : RAINAction
	{
		private Transform _cachedTransform;
		private UserModel _userModel;
		private CharacterView _view;
		private UserCharacterViewModel _viewModel;
		
		public LeaveResortAction()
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
			if (_view != null) {
				// Both conditions must hold: a guest leaving with time left, or with any other
				// action type, gives no tips.
				if(_viewModel.UserCharacter.RemainStayingTime == 0 && _viewModel.UserCharacter.ActionType == "leaving")
				{
					GuestViewModel guestViewModel = _viewModel as GuestViewModel;
				
					if(guestViewModel.IsGuestFullySatisfied())
					{
						guestViewModel.GiveTipsCommand.Execute(null);
					}
					
		        }
				
				// The "left" type is written before the record is removed, so behaviour that reads
				// memory can still see the guest has gone.
				ai.WorkingMemory.SetItem<string>("action_structure_type", "left");
				// The character is removed whenever a view exists, whether or not tips were given.
				_userModel.RemoveUserCharacter(_viewModel.UserCharacter.UserCharacterId);
			}
			
			return ActionResult.SUCCESS;
		}
	}
}
