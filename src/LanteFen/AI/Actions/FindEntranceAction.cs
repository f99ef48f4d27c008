/*
 * Looks up the entrance of the harness in target_harness and stores it as entrance_position, also
 * setting moving_to_entrance, which FindSpotAction later removes. A missing or inactive harness
 * writes nothing, and the action returns SUCCESS either way.
 */
using UnityEngine;

using RAIN.Action;
using RAIN.Core;
using RAIN.Representation;

using LanteFen.Models.DB;
using LanteFen.ViewModels;

namespace LanteFen.AI.Actions
{
    [RAINAction("FindEntranceAction")]
    public class FindEntranceAction : RAINAction
    {

        public FindEntranceAction ()
        {
        }

        public override ActionResult Execute(RAIN.Core.AI ai)
        {
            Harness harness = ai.WorkingMemory.GetItem<Harness>("target_harness");

            if (harness != null && harness.gameObject.activeSelf)
            {
                Vector3 position = harness.GetEntrancePosition();

                ai.WorkingMemory.SetItem<Vector3>("entrance_position", position);
                ai.WorkingMemory.SetItem<bool>("moving_to_entrance", true);
            }

            return ActionResult.SUCCESS;
        }
    }
}
