// Stand-in for the Unity engine (UnityEngine.dll): the host is not rebuilt, only what the game calls.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        DontSaveInEditor = 4,
        NotEditable = 8,
        DontSaveInBuild = 16,
        DontUnloadUnusedAsset = 32,
        DontSave = 52,
        HideAndDontSave = 61
    }

    // Base of every engine-owned object. A destroyed object compares equal to null, as in Unity.
    public class Object
    {
        static int lastInstanceId;

        int instanceId;
        string objectName;

        // Set once the engine has destroyed the object; from then on it compares equal to null.
        internal bool destroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public HideFlags hideFlags { get; set; }

        public int GetInstanceID()
        {
            if (instanceId == 0)
                Interlocked.CompareExchange(ref instanceId, Interlocked.Increment(ref lastInstanceId), 0);
            return instanceId;
        }

        public override int GetHashCode()
        {
            return GetInstanceID();
        }

        public override bool Equals(object other)
        {
            Object obj = other as Object;
            if ((object)obj == null && other != null)
                return false;
            return CompareObjects(this, obj);
        }

        public override string ToString()
        {
            return (name ?? "") + " (" + GetType().FullName + ")";
        }

        static bool IsAlive(Object o)
        {
            return !o.destroyed;
        }

        static bool CompareObjects(Object lhs, Object rhs)
        {
            bool lhsNull = (object)lhs == null;
            bool rhsNull = (object)rhs == null;
            if (lhsNull && rhsNull)
                return true;
            if (rhsNull)
                return !IsAlive(lhs);
            if (lhsNull)
                return !IsAlive(rhs);
            return ReferenceEquals(lhs, rhs);
        }

        public static bool operator ==(Object x, Object y)
        {
            return CompareObjects(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !CompareObjects(x, y);
        }

        public static implicit operator bool(Object exists)
        {
            return !CompareObjects(exists, null);
        }

        // Destroys the object after the current frame's updates.
        public static void Destroy(Object obj)
        {
            if (obj == null)
                return;
            Engine.World.ScheduleDestroy(obj, 0f);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj == null)
                return;
            Engine.World.DestroyNow(obj);
        }

        // Keeps the object (with its whole tree) when Application.LoadLevel rebuilds the scene.
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if ((object)go == null && target is Component)
                go = ((Component)target).gameObject;
            if (go != null)
                go.transform.root.gameObject.dontDestroyOnLoad = true;
        }

        // Copies the object; a GameObject or Component copies the whole object tree with its
        // components' fields, references inside the tree pointing at the copies.
        public static Object Instantiate(Object original)
        {
            if (original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            return Cloner.Clone(original, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object clone = Instantiate(original);
            Component component = clone as Component;
            Transform t = component != null ? component.transform : clone is GameObject ? ((GameObject)clone).transform : null;
            if (t != null)
            {
                t.position = position;
                t.rotation = rotation;
            }
            return clone;
        }

        public static Object FindObjectOfType(Type type)
        {
            Object[] all = FindObjectsOfType(type);
            return all.Length > 0 ? all[0] : null;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        // The live objects of the running scene (assets such as prefabs are not returned),
        // in an array of the type asked for.
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in Engine.World.SceneObjects())
            {
                if (!go.activeInHierarchy)
                    continue;
                if (type.IsInstanceOfType(go))
                    found.Add(go);
                foreach (Component c in go.components)
                {
                    if (type.IsInstanceOfType(c))
                        found.Add(c);
                }
            }
            Object[] result = type.IsSubclassOf(typeof(Object)) || type == typeof(Object)
                ? (Object[])Array.CreateInstance(type, found.Count)
                : new Object[found.Count];
            found.CopyTo(result);
            return result;
        }

        // Called by the engine when the object is destroyed.
        internal virtual void OnEngineDestroy()
        {
            destroyed = true;
        }
    }
}
