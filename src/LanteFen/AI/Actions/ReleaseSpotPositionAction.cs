/*
 * Frees the character's harness spot. It removes "entrance_position", so TeleportToEntranceAction
 * and UpdateGuestContextAction stop acting on it, then vacates the spot on the stored harness if
 * there is one.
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
	[RAINAction("ReleaseSpotPositionAction")]
	public class ReleaseSpotPositionAction : RAINAction
	{

		public ReleaseSpotPositionAction()
		{
		}
		
		public override ActionResult Execute(RAIN.Core.AI ai)
		{
	        ai.WorkingMemory.RemoveItem("entrance_position");
			
			Harness harness = ai.WorkingMemory.GetItem<Harness>("target_harness");
			
			if(harness != null)
			{
				// Only the spot is vacated; the "target_harness" key itself stays in memory.
				harness.VacateSpot(ai.Body);
			}
			
			return ActionResult.SUCCESS;
		}
	}
}
