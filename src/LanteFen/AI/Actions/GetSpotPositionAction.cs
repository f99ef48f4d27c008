/*
 * Turns the spot index in target_harness_spot into a world position through the harness in
 * target_harness, and stores it as spot_position. If the harness is missing or inactive, or no
 * spot key exists, spot_position keeps its earlier value; the result is SUCCESS either way.
 */
using UnityEngine;

using RAIN.Action;
using RAIN.Core;
using RAIN.Representation;

namespace LanteFen.AI.Actions
{
    [RAINAction("GetSpotPositionAction")]
    public class GetSpotPositionAction : RAINAction
    {
        
        public GetSpotPositionAction ()
        {
        }
        
        public override ActionResult Execute(RAIN.Core.AI ai)
        {
            Harness harness = ai.WorkingMemory.GetItem<Harness>("target_harness");
            int slot = -1;
            if(harness != null && harness.gameObject.activeSelf && ai.WorkingMemory.ItemExists("target_harness_spot"))
            {
                slot = ai.WorkingMemory.GetItem<int>("target_harness_spot");
                Vector3 targetPosition = harness.GetSpotPosition(slot);

                ai.WorkingMemory.SetItem<Vector3>("spot_position", targetPosition);
            }

            return ActionResult.SUCCESS;
        }
    }
}
