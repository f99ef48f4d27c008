/*
 * Takes a staff character out of the structure stored under "target". It restores motor parameters
 * and the finger collider, clears the structure and target keys from working memory, and runs the
 * staff view model's LeaveStructureCommand. Start caches the transform, UserModel and view as the
 * other actions do, and Execute returns SUCCESS whether or not a target exists.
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
using LanteFen.Controllers;

namespace LanteFen.AI.Actions
{
	[RAINAction("LeaveObstacleAction")]
	public class LeaveObstacleAction : RAINAction
	{
		private Transform _cachedTransform;
		private UserModel _userModel;
		private CharacterView _view;
		private UserCharacterViewModel _viewModel;
		
		public LeaveObstacleAction()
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
			GameObject gameObject = ai.WorkingMemory.GetItem<GameObject>("target");
			
			// With no "target" in memory, nothing changes.
			if(gameObject != null)
			{
				Harness harness = gameObject.GetComponent<Harness>();
				
				UserStructure userStructure = _userModel.GetUserStructure(harness.UserStructureId);
				Structure structure = _userModel.GetStructure(userStructure.StructureId);
				
				CharacterMotor motor = ai.Motor as CharacterMotor;
				AstarNavigator navigator = ai.Navigator as AstarNavigator;
				
				// This undoes the UseParameter = false set when the character was placed at a
				// spot.
				motor.UseParameter = true;
				_view.SetFingerCollider(true);
				
				// The id is reset to 0 and the type to "none", so later checks see the character
				// as not acting on any structure.
				ai.WorkingMemory.SetItem<int>("action_user_structure_id", 0);
				ai.WorkingMemory.SetItem<string>("action_structure_type", "none");
				
				ai.WorkingMemory.RemoveItem("target");
				ai.WorkingMemory.RemoveItem("target_harness");
				// "entrance_position" is not removed here; ReleaseSpotPositionAction clears that
				// key.
				ai.WorkingMemory.RemoveItem("target_harness_spot");

				(_viewModel as StaffViewModel).LeaveStructureCommand.Execute(null);
					
			}
			
			return ActionResult.SUCCESS;
		}
	}
}
