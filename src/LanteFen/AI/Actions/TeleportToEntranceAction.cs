/*
 * Moves the body straight to the stored entrance position unless the "moving_to_entrance" key is
 * present.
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
	[RAINAction("TeleportToEntranceAction")]
	public class TeleportToEntranceAction : RAINAction
	{
		
		public TeleportToEntranceAction()
		{
		}
		
		public override ActionResult Execute(RAIN.Core.AI ai)
		{		
	        // Both keys are checked by existence only. The position is written by
	        // InitGuestContextAction, refreshed by UpdateGuestContextAction and removed by
	        // ReleaseSpotPositionAction.
	        if (ai.WorkingMemory.ItemExists("entrance_position") && !ai.WorkingMemory.ItemExists("moving_to_entrance"))
			{
	            Vector3 position = ai.WorkingMemory.GetItem<Vector3>("entrance_position");
	            ai.Kinematic.Position = position;
	        }
			
			return ActionResult.SUCCESS;
		}
	}
}
