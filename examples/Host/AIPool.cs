using LanteFen.AI.Actions;
using PathologicalGames;
using Pathfinding;
using RAIN.Action;
using RAIN.Core;
using RAIN.Minds;
using RAIN.Motion;
using RAIN.Navigation;
using RAIN.Representation;
using UnityEngine;

// The scene's "AI" spawn pool and the character AI prefabs it hands out (CharacterView spawns
// the view's name + "AI"). Each prefab is kept inactive under the pool: CharacterAI on the root,
// and a child with the RAIN rig (a BasicMind running the prefab's behaviour, a CharacterMotor and
// an AstarNavigator) beside the Seeker and the AstarAI that walks the root.
public static class AIPool
{
    public static void Build()
    {
        GameObject poolObject = new GameObject("AIPool");
        SpawnPool pool = poolObject.AddComponent<SpawnPool>();

        // A guest reads its context from the model once, as it is spawned; read on each pass, it
        // would mark a guest served at a factory (whose spot the model frees at once) out of the
        // structure before it had left it, and the guest stood there with its walker off.
        // A guest stays in the structure it went into until it is served, then gives its spot up
        // and leaves it; once its stay is over it walks to the pier and leaves the resort (tipping
        // if it was satisfied);
        // otherwise it goes to the market when sent there, to the factory its item order is made
        // at (where it waits, its stay held, until the order is served), to the house or facility
        // it desires, or, when none has room, strolls about.
        Add(pool, "GuestAI",
            new Branch { When = ai => !ai.WorkingMemory.ItemExists("user_character_id"), Steps = () => new RAINAction[] { new InitGuestContextAction() } },
            new UpdateGuestContextAction(),
            new Branch { When = ai => InStructure(ai) && Memory<int>(ai, "action_user_structure_id") == 0, Steps = () => new RAINAction[] { new ReleaseSpotPositionAction(), new LeaveStructureAction() } },
            new Branch { When = InStructure, Steps = () => new RAINAction[0] },
            new Branch { When = ai => Memory<int>(ai, "remain_staying_time") == 0, Steps = () => new RAINAction[] { new GetExitPositionAction(), Move("exit_position"), new LeaveResortAction() } },
            new Branch { When = ai => !Memory<bool>(ai, "market_visited"), Steps = () => Visit("market", false) },
            new Branch { When = ai => Memory<int>(ai, "desire_item_order_id") > 0 && Memory<string>(ai, "desire_item_order_state") == "present", Steps = () => Visit("factory", true) },
            new Branch { When = ai => Desires(ai, "house"), Steps = () => Visit("house", true) },
            new Branch { When = ai => Desires(ai, "facility"), Steps = () => Visit("facility", true) },
            new ChooseRandomAreaAction(), Move("random_position"), new RandomIdleAction());
        // The tutorial's house guest goes into the house it desires, stays until served and leaves
        // the resort as a guest does.
        pool.prefabs["TutorialHouseGuestAI"] = pool.prefabs["GuestAI"];
        Add(pool, "TutorialItemOrderGuestAI", Arrival("factory"));
        // Staff wait for a job (StaffView sets its target), walk to it and start it, stay until it
        // is done and leave it: a resource searched, or an obstacle removed.
        Add(pool, "StaffAI",
            new InitStaffContextAction(), new UpdateStaffContextAction(),
            new Branch { When = ai => ai.WorkingMemory.ItemExists("target_harness_spot") && Memory<int>(ai, "action_user_structure_id") == 0, Steps = () => new RAINAction[] { new LeaveStructureAction() } },
            new Branch { When = ai => Memory<int>(ai, "action_user_structure_id") > 0, Steps = () => new RAINAction[0] },
            new FindEntranceAction(), Move("entrance_position"), new EnterStructureAction());
        // An Imo stands where it is, or walks to its spot (ImoCharacterView sets it).
        Add(pool, "ImoCharacterAI");
        Add(pool, "ImoCharacterMoveAI", Move("imo_spot_position"), new ArriveImoSpotAction());
    }

    static RAINAction[] Arrival(string structureType)
    {
        return new RAINAction[]
        {
            new InitGuestContextAction(), new UpdateGuestContextAction(),
            new ChooseRandomAreaAction(), Move("random_position"), new RandomIdleAction(),
            Find(structureType), new FindSpotAction(), new FindEntranceAction(), Move("entrance_position"),
            new EnterStructureAction()
        };
    }

    // Walks to the structure of that type the guest desires and goes in, on a spot of its own
    // unless the structure serves at the door (the market).
    static RAINAction[] Visit(string structureType, bool takesSpot)
    {
        RAINAction[] steps = { Find(structureType), new FindSpotAction(), new FindEntranceAction(), Move("entrance_position"), new EnterStructureAction() };
        return takesSpot ? steps : new[] { steps[0], steps[2], steps[3], steps[4] };
    }

    static T Memory<T>(RAIN.Core.AI ai, string variable)
    {
        return ai.WorkingMemory.ItemExists(variable) ? ai.WorkingMemory.GetItem<T>(variable) : default(T);
    }

    static bool InStructure(RAIN.Core.AI ai)
    {
        string type = Memory<string>(ai, "action_structure_type");
        return type == "house" || type == "facility" || type == "factory" || type == "decoration";
    }

    static bool Desires(RAIN.Core.AI ai, string structureType)
    {
        return Memory<int>(ai, "desire_" + structureType + "_structure_id") > 0 && Memory<string>(ai, "desire_" + structureType + "_state") == "present";
    }

    static FindTargetStructureAction Find(string structureType)
    {
        return new FindTargetStructureAction { StructureName = new Expression { ExpressionAsEntered = structureType } };
    }

    static MoveAction Move(string variable)
    {
        return new MoveAction { MoveTarget = new Expression { ExpressionAsEntered = variable } };
    }

    static void Add(SpawnPool pool, string name, params RAINAction[] behavior)
    {
        GameObject prefab = new GameObject(name);
        prefab.SetActive(false);
        prefab.transform.parent = pool.transform;
        prefab.AddComponent<CharacterAI>();

        GameObject ai = new GameObject("AI");
        ai.transform.parent = prefab.transform;
        AIRig rig = ai.AddComponent<AIRig>();
        ai.AddComponent<Seeker>();
        ai.AddComponent<AstarAI>();
        ((BasicMind)rig.AI.Mind).SetBehavior(behavior);
        rig.AI.Motor = new CharacterMotor { Speed = 1f };
        rig.AI.Navigator = new AstarNavigator();

        pool.prefabs[name] = prefab.transform;
    }
}

// A behaviour tree's decision on the AI's memory: when its condition holds, its steps run in turn
// and, once they all succeed, the tree starts again from the top (one branch a pass); when the
// condition does not hold or a step fails, the tree goes on past it.
public class Branch : RAINAction
{
    public System.Func<RAIN.Core.AI, bool> When;
    public System.Func<RAINAction[]> Steps;

    RAINAction[] steps;
    int current = -1;
    bool stepStarted;

    public override ActionResult Execute(RAIN.Core.AI ai)
    {
        if (current < 0)
        {
            if (!When(ai))
                return ActionResult.SUCCESS;
            steps = steps ?? Steps();
            current = 0;
        }
        while (current < steps.Length)
        {
            RAINAction step = steps[current];
            if (!stepStarted)
            {
                step.Start(ai);
                stepStarted = true;
            }
            ActionResult result = step.Execute(ai);
            if (result == ActionResult.RUNNING)
                return result;
            step.Stop(ai);
            stepStarted = false;
            if (result == ActionResult.FAILURE)
            {
                current = -1;
                return ActionResult.SUCCESS;
            }
            current++;
        }
        current = -1;
        return ActionResult.FAILURE;
    }

    public override void Stop(RAIN.Core.AI ai)
    {
        if (stepStarted)
            steps[current].Stop(ai);
        stepStarted = false;
        current = -1;
    }
}
