/*
 * Runs a pooled character's AI rig lifecycle. Awake initializes the rig by hand with Unity
 * messages off. OnSpawned binds the body, enables pathfinding and turns messages back on.
 * OnDespawned detaches the body, clears working memory and resets behavior for reuse.
 */
using UnityEngine;
using PathologicalGames;
using RAIN.Core;
using RAIN.Minds;
using RAIN.Action;
using RAIN.Navigation;

public class CharacterAI : MonoBehaviour
{
	private AIRig aiRig;
	private BasicMind mind;
	private AstarNavigator navigator;

    void Awake() 
    {
		this.aiRig = this.GetComponentInChildren<AIRig>();
		this.aiRig.UseUnityMessages = false;
		this.aiRig.Awake();
        aiRig.AI.AIInit();
		this.mind = this.aiRig.AI.Mind as BasicMind;
        this.navigator = this.aiRig.AI.Navigator as AstarNavigator;
	}

    void OnSpawned()
    {
        aiRig.AI.BodyInit();
        navigator.pathFinder.enabled = true;
        this.aiRig.UseUnityMessages = true;
    }

    void OnDespawned() 
    {
        aiRig.AI.Body = null;
		this.aiRig.AI.WorkingMemory.Clear();
        mind.ResetBehavior();
    }


}
