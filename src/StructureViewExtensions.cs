/*
 * Extension helpers that set up and query the colliders and renderers under a structure object.
 * Child colliders are found by exact GameObject name: "Collider" for path-finding and "Touch" for
 * input. Renderers are found by leaving out those named "Blob". Touch colliders can get gesture
 * forwarding to a target and be switched on or off, and a collider's world bounds can mark the
 * active A* graph walkable or blocked.
 */
using Pathfinding;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class StructureViewExtensions
{
    /// <summary>
    /// Adds a trigger box centred on the object's own origin; size is in the object's local space,
    /// so it scales with the transform.
    /// </summary>
    public static BoxCollider CreateFingerCollider(this GameObject gameObject, Vector3 size)
    {
        var fingerCollider = gameObject.AddComponent<BoxCollider>();

        fingerCollider.center = new Vector3(0, 0, 0);
        fingerCollider.size = size;
        fingerCollider.isTrigger = true;
        return fingerCollider;
    }
    
    public static void AddGestureForwardEvents(this IEnumerable<Collider> colliders , GameObject target, bool canTap, bool canDrag)
    {
        foreach (var collider in colliders)
        {
            AddGestureForwardEvents(collider, target, canTap, canDrag);
        }
    }

    /// <summary>
    /// Each call adds a new GestureForwardEvents component, so calling twice on one collider leaves
    /// two forwarders. Flags are only switched on here, never off, and drag also turns on
    /// hold-press.
    /// </summary>
    public static void AddGestureForwardEvents(this Collider touchCollider, GameObject target, bool canTap, bool canDrag)
    {
        var gestureEvents = touchCollider.gameObject.AddComponent<GestureForwardEvents>();

        gestureEvents.target = target;

        if (canTap)
            gestureEvents.onFingerTap = true;

        if(canDrag)
        {
            gestureEvents.onFingerDrag = true;
            gestureEvents.onFingerHoldPress = true;
        }
    }

    public static void SetEnabled(this IEnumerable<Collider> colliders, bool enabled)
    {
        foreach (var collider in colliders)
        {
            SetEnabled(collider, enabled);
        }
    }
    
    public static void SetEnabled(this Collider collider, bool enabled)
    {
        collider.enabled = enabled;
    }

    /// <summary>
    /// Matching is on the exact GameObject name, so renaming a child drops it from these results.
    /// </summary>
    public static IEnumerable<Collider> GetPathFindingColliders(this GameObject gameObject)
    {
        return gameObject.GetComponentsByName<Collider>("Collider");
    }

    public static IEnumerable<Collider> GetPathFindingColliders(this Transform transform)
    {
        return transform.GetComponentsByName<Collider>("Collider");
    }

    public static IEnumerable<Collider> GetTouchColliders(this GameObject gameObject)
    {
        return gameObject.GetComponentsByName<Collider>("Touch");
    }

    public static IEnumerable<Collider> GetTouchColliders(this Transform transform)
    {
        return transform.GetComponentsByName<Collider>("Touch");
    }

    public static IEnumerable<MeshRenderer> GetNonBlobRenderers(this GameObject gameObject)
    {
        return gameObject.GetComponentsInChildren(typeof(MeshRenderer)).Where(x => x.name != "Blob").Cast<MeshRenderer>();
    }

    public static IEnumerable<MeshRenderer> GetNonBlobRenderers(this Transform transform)
    {
        return transform.GetComponentsInChildren(typeof(MeshRenderer)).Where(x => x.name != "Blob").Cast<MeshRenderer>();
    }

    /// <summary>
    /// GetComponentsInChildren runs at once and, by default, skips inactive children and includes
    /// the object itself; the name filter and cast run lazily on each enumeration.
    /// </summary>
    static IEnumerable<T> GetComponentsByName<T>(this GameObject gameObject, string name)where T : Component
    {
        return gameObject.GetComponentsInChildren(typeof(T)).Where(x => x.name == name).Cast<T>();
    }

    static IEnumerable<T> GetComponentsByName<T>(this Transform transform, string name) where T : Component
    {
        return transform.GetComponentsInChildren(typeof(T)).Where(x => x.name == name).Cast<T>();
    }

    /// <summary>
    /// Changes only the walkability of graph nodes inside the collider's world-space bounds;
    /// physics is not rechecked and penalties are kept. Needs AstarPath.active to exist.
    /// </summary>
    public static void SetWalkability(this Collider collider, bool isWalkable)
    {
        GraphUpdateObject guo = new GraphUpdateObject();
        guo.bounds = collider.bounds;
        guo.updatePhysics = false;
        guo.resetPenaltyOnPhysics = false;
        guo.modifyWalkability = true;
        guo.setWalkability = isWalkable;
        AstarPath.active.UpdateGraphs(guo);
    }
}
