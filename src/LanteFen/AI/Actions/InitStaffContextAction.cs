/*
 * Loads a staff character's state into the RAIN AI's working memory and, if the character holds a
 * structure spot, binds it to that structure's harness. Start caches the transform, UserModel and
 * view as in the guest version. Unlike the guest version, Execute stops at the first matching
 * harness and does not check the result of OccupySpot. It also does not move, rotate or animate
 * the body. When no harness matches, it frees the spot record instead of failing.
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
	[RAINAction("InitStaffContextAction")]
	public class InitStaffContextAction : RAINAction
	{
		private Transform _cachedTransform;
		private UserModel _userModel;
		private CharacterView _view;
		private UserCharacterViewModel _viewModel;
		
		public InitStaffContextAction()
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
				int spot;
				
				UserStructureSpot userStructureSpot =_userModel.GetUserStructureSpotByUserCharacterId(_viewModel.UserCharacter.UserCharacterId);
							
				if(userStructureSpot != null)
				{
					// This converts the stored 1-based spot number to the harness's 0-based index,
					// so Spot 1 becomes 0.
					spot = userStructureSpot.Spot-1;
					UserStructure userStructure = _userModel.GetUserStructure(userStructureSpot.UserStructureId);
					Structure structure = _userModel.GetStructure(userStructure.StructureId);
					
					AstarNavigator navigator = ai.Navigator as AstarNavigator;
					
					// Path finding is turned off before the search and stays off even when no
					// harness is found.
					navigator.pathFinder.enabled = false;
					
					bool found = false;
					
					// find the harness in our RAIN character's structure
					foreach(Harness harness in Harness.InstanceList)
					{
						if(harness.UserStructureId == userStructureSpot.UserStructureId)
						{						
							ai.WorkingMemory.SetItem<GameObject>("target", harness.gameObject);
							ai.WorkingMemory.SetItem<Harness>("target_harness", harness);
							// The return value is ignored, so the spot keys below are written even
							// if the spot could not be occupied.
							harness.OccupySpot(ai.Body, spot);
							ai.WorkingMemory.SetItem<int>("target_harness_spot", spot);
							ai.WorkingMemory.SetItem<string>("action_structure_type", structure.StructureType);
							
							found = true;
							break;
						}
					}
					
					if(!found)
					{
						// we can't find the harness associated with the UserStructure and Spot
						ai.WorkingMemory.SetItem<string>("action_structure_type", "none");
						// Releasing the record unties the character from a structure that has no
						// harness in Harness.InstanceList.
						_userModel.FreeUserStructureSpot(userStructureSpot);
					}
				}
				else
				{
					// Only "interact" carries over; every other action type becomes "none".
					if(_viewModel.UserCharacter.ActionType == "interact")
					{
						ai.WorkingMemory.SetItem<string>("action_structure_type", "interact");
					}
					else
					{
						ai.WorkingMemory.SetItem<string>("action_structure_type", "none");
					}		
				}
				
				ai.WorkingMemory.SetItem<int>("user_character_id", _viewModel.UserCharacter.UserCharacterId);
				ai.WorkingMemory.SetItem<int>("action_user_structure_id", _viewModel.UserCharacter.ActionUserStructureId);
				ai.WorkingMemory.SetItem<int>("remain_serving_time", _viewModel.UserCharacter.RemainServingTime);
				
			}
			
			return ActionResult.SUCCESS;
		}
	}
}
