/*
 * Moves the body straight to "spot_position" when a harness is stored and its GameObject is
 * active.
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
	[RAINAction("TeleportToSpotAction")]
	public class TeleportToSpotAction : RAINAction
	{
		
		public TeleportToSpotAction()
		{
		}
		
		public override ActionResult Execute(RAIN.Core.AI ai)
		{
			Harness harness = ai.WorkingMemory.GetItem<Harness>("target_harness");
			
			// activeSelf reads only the harness object's own flag, so a harness under an inactive
			// parent still passes.
			if(harness != null && harness.gameObject.activeSelf)
			{
		        Vector3 position = ai.WorkingMemory.GetItem<Vector3>("spot_position");
		        ai.Kinematic.Position = position;
			}
		
			return ActionResult.SUCCESS;
		}
	}
}
