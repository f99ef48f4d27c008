/*
 * Picks a random reachable point around the character. It starts an A* Pathfinding ConstantPath
 * search from the body's current position and stores one of the reached nodes as random_position.
 * Start resets the flags and queues the search. OnPathComplete clears searching and, unless the
 * path errored, sets found and target. Execute reads those flags on each tick, returning RUNNING
 * while searching and SUCCESS once the search has ended, with or without a result.
 */
using UnityEngine;
using System.Collections.Generic;

using Pathfinding;

using RAIN.Action;
using RAIN.Core;
using RAIN.Representation;

namespace LanteFen.AI.Actions
{
    [RAINAction("ChooseRandomPositionAction")]
    public class ChooseRandomPositionAction : RAINAction
    {
        private Transform _cachedTransform;
        private bool found;
        private bool searching;
        private Vector3 target;

        private int searchLength = 200000;

        public ChooseRandomPositionAction ()
        {
        }

        public override void Start(RAIN.Core.AI ai)
        {
            if(_cachedTransform == null)
            {
                _cachedTransform = ai.Body.transform;
            }

            found = false;
            target = Vector3.zero;
            searching = true;

            ConstantPath path = ConstantPath.Construct (_cachedTransform.position, searchLength, OnPathComplete);
            AstarPath.StartPath (path, false);

            base.Start(ai);
        }

        public void OnPathComplete (Path p) {
            // searching is cleared before the error check, so Execute can tell an errored search
            // apart from one still running.
            searching = false;
            ConstantPath path = p as ConstantPath;
            p.Claim(this);

            if (p.error) {
                p.Release(this);
                return;
            }

            List<GraphNode> nodes = path.allNodes;

            found = true;
            // With 5 nodes, Random.Range(0, 4) yields an index from 0 to 3.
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
            else if(!found && !searching)
            {
                Debug.Log("Path failure!!!");

                if(target.x <= 0)
                {
                    Debug.Log("Fucked!!!!");
                }

                result = ActionResult.SUCCESS;
            }
            else if(!found && searching)
            {
                result = ActionResult.RUNNING;
            }

            return result;
        }
    }
}
