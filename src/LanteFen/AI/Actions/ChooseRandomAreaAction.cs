/*
 * Picks a random reachable point by running an A* Pathfinding ConstantPath search outward from a
 * fixed world point, and hands the result to the tree as random_position. Start resets the state
 * and queues the search. OnPathComplete is called back when the search ends, and Execute returns
 * RUNNING until a node has been picked. If the search reports an error, found stays false, so
 * Execute keeps returning RUNNING.
 */
using UnityEngine;
using System.Collections.Generic;

using Pathfinding;

using RAIN.Action;
using RAIN.Core;
using RAIN.Representation;

namespace LanteFen.AI.Actions
{
    [RAINAction("ChooseRandomAreaAction")]
    public class ChooseRandomAreaAction : RAINAction
    {
        private bool found;
        private Vector3 target;

        private int searchLength = 200000;

        public ChooseRandomAreaAction ()
        {
        }

        public override void Start(RAIN.Core.AI ai)
        {
            found = false;
            target = Vector3.zero;

            ConstantPath path = ConstantPath.Construct (new Vector3(23f, 0f, 9f), searchLength, OnPathComplete);
            AstarPath.StartPath (path, false);

            base.Start(ai);
        }

        public void OnPathComplete (Path p) {
            ConstantPath path = p as ConstantPath;
            // Claim holds the path while its node list is read. Both the error exit and the normal
            // exit release it.
            p.Claim(this);

            if (p.error) {
                p.Release(this);
                return;
            }

            List<GraphNode> nodes = path.allNodes;

            found = true;
            // The int overload of Random.Range excludes its upper bound, so with 10 nodes the
            // index falls between 0 and 8.
            target = (Vector3)nodes[Random.Range(0, nodes.Count-1)].position;

            p.Release (this);
        }

        public override ActionResult Execute(RAIN.Core.AI ai)
        {
            ActionResult result = ActionResult.FAILURE;

            if(found)
            {
                ai.WorkingMemory.SetItem<Vector3>("random_position", target);
                result = ActionResult.SUCCESS;
            }
            else
            {
                result = ActionResult.RUNNING;
            }

            return result;
        }
    }
}
