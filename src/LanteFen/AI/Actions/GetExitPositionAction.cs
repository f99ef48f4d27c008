/*
 * Writes one fixed world point to exit_position each time it runs, whatever the character, and
 * always returns SUCCESS.
 */
using UnityEngine;

using RAIN.Action;
using RAIN.Core;
using RAIN.Representation;

namespace LanteFen.AI.Actions
{
    [RAINAction("GetExitPositionAction")]
    public class GetExitPositionAction : RAINAction
    {
        
        public GetExitPositionAction ()
        {
        }
        
        public override ActionResult Execute(RAIN.Core.AI ai)
        {
            ai.WorkingMemory.SetItem<Vector3>("exit_position", new Vector3(20f, 0f, 3f));
            
            return ActionResult.SUCCESS;
        }
    }
}
