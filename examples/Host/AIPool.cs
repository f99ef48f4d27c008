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

        // A guest comes off the pier into the resort, then walks to the structure it desires and
        // goes in.
        Add(pool, "GuestAI", Arrival("house"));
        Add(pool, "TutorialHouseGuestAI",
            new InitGuestContextAction(), new UpdateGuestContextAction(),
            Find("house"), new FindSpotAction(), new FindEntranceAction(), Move("entrance_position"),
            new EnterStructureAction());
        Add(pool, "TutorialItemOrderGuestAI", Arrival("factory"));
        // Staff wait for a job (StaffView sets its target), walk to it and start it.
        Add(pool, "StaffAI",
            new InitStaffContextAction(), new UpdateStaffContextAction(),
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
