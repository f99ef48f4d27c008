/*
 * Copies the main camera's world position into cam_position each time it runs, and always returns
 * SUCCESS.
 */
using UnityEngine;

using RAIN.Action;
using RAIN.Core;
using RAIN.Representation;

namespace LanteFen.AI.Actions
{
    [RAINAction("GetCameraPositionAction")]
    public class GetCameraPositionAction : RAINAction
    {
        
        public GetCameraPositionAction ()
        {
        }
        
        public override ActionResult Execute(RAIN.Core.AI ai)
        {
            ai.WorkingMemory.SetItem<Vector3>("cam_position", Camera.main.transform.position);
            
            return ActionResult.SUCCESS;
        }
    }
}
