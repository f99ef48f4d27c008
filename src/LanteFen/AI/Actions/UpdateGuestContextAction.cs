/*
 * Refreshes a guest's working memory from its view model each time it runs, and writes the body's
 * current position back to the user model. Start caches the transform, UserModel and view as the
 * other actions do. Only the fields that change during a stay are copied; ids and "force_ai" are
 * left as InitGuestContextAction wrote them.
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
	[RAINAction("UpdateGuestContextAction")]
	public class UpdateGuestContextAction : RAINAction
	{
		private Transform _cachedTransform;
		private UserModel _userModel;
		private CharacterView _view;
		private UserCharacterViewModel _viewModel;
		
		public UpdateGuestContextAction()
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
			if (_viewModel != null) {
				// Null states become empty strings, as in InitGuestContextAction.
				ai.WorkingMemory.SetItem<string>("desire_house_state", (_viewModel.UserCharacter.DesireHouseState != null) ? _viewModel.UserCharacter.DesireHouseState : string.Empty);
				ai.WorkingMemory.SetItem<string>("desire_facility_state", (_viewModel.UserCharacter.DesireFacilityState != null) ? _viewModel.UserCharacter.DesireFacilityState : string.Empty);
				ai.WorkingMemory.SetItem<string>("desire_item_order_state", (_viewModel.UserCharacter.DesireItemOrderState != null) ? _viewModel.UserCharacter.DesireItemOrderState : string.Empty);	
				
				ai.WorkingMemory.SetItem<int>("action_user_structure_id", _viewModel.UserCharacter.ActionUserStructureId);
				ai.WorkingMemory.SetItem<bool>("market_visited", _viewModel.UserCharacter.MarketVisited);
				ai.WorkingMemory.SetItem<bool>("decoration_visited", _viewModel.UserCharacter.DecorationVisited);
				ai.WorkingMemory.SetItem<int>("factory_remain_attempt", _viewModel.UserCharacter.DesireFactoryRemainAttempt);
				ai.WorkingMemory.SetItem<int>("remain_staying_time", _viewModel.UserCharacter.RemainStayingTime);
				ai.WorkingMemory.SetItem<int>("remain_serving_time", _viewModel.UserCharacter.RemainServingTime);
				
				// The entrance is recomputed only while the key exists, so after
				// ReleaseSpotPositionAction removes it, it stays gone.
				if(ai.WorkingMemory.ItemExists("entrance_position"))
				{
					Harness harness = ai.WorkingMemory.GetItem<Harness>("target_harness");
					
					if(harness != null)
					{
						Vector3 entrancePos = harness.GetEntrancePosition();
						ai.WorkingMemory.SetItem("entrance_position", entrancePos);
					}
				}
				
				// Only x, z and yaw are saved; height and the other rotation axes are not.
				_userModel.UpdateUserCharacterPosition(_viewModel.UserCharacter.UserCharacterId, 
				                                       _cachedTransform.position.x, 
				                                       _cachedTransform.position.z, 
				                                       _cachedTransform.eulerAngles.y);
			}
			return ActionResult.SUCCESS;
		}
	}
}
