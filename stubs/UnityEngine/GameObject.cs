// Stand-in for the Unity engine: scene objects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    public sealed partial class GameObject : Object
    {
        // The components in the order they were added; the Transform is always first.
        internal readonly List<Component> components = new List<Component>();

        // A prefab or bundle asset: not in the scene, its behaviours get no messages.
        internal readonly bool isAsset;

        // Made as a blank placeholder (or copied from one): lookups its prefab would answer give
        // blank children and components.
        internal bool placeholder;

        internal bool activeSelfValue = true;
        internal bool dontDestroyOnLoad;

        string tagValue = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            isAsset = asset;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            if (!asset)
                Engine.World.Register(this);
        }

        public Transform transform { get; private set; }

        public GameObject gameObject
        {
            get { return this; }
        }

        public string tag
        {
            get { return tagValue; }
            // Any string is kept as the tag in this stub, where Unity throws a UnityException for
            // a tag not defined in the tag manager.
            set { tagValue = value; }
        }

        /// <summary>
        /// Any int is kept as the layer here, while Unity accepts only 0 to 31 and logs an error
        /// for other values.
        /// </summary>
        public int layer { get; set; }

        public bool activeSelf
        {
            get { return activeSelfValue; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || !activeSelfValue)
                    return false;
                Transform parent = transform.parent;
                return parent == null || parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value)
                return;
            Engine.World.ChangeHierarchy(this, () => activeSelfValue = value);
        }

        // The active state as one property, which views bind (For(x => x.Active)).
        public bool Active
        {
            get { return activeSelf; }
            set { SetActive(value); }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform))
                throw new ArgumentException("A GameObject already has a Transform.");
            // Components named by [RequireComponent] are added first when missing.
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type required in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                {
                    if (required != null && FindComponent(required) == null)
                        AddComponent(required);
                }
            }
            return Attach(componentType);
        }

        // Adds the component without its required ones (used when copying a whole object).
        internal Component Attach(Type componentType)
        {
            Component component = Engine.CreateComponent(componentType);
            component.gameObject = this;
            components.Add(component);
            Engine.World.ComponentAdded(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        // A placeholder lacking a concrete component asked of it gets a blank one.
        public Component GetComponent(Type type)
        {
            Component found = FindComponent(type);
            if (found == null && placeholder && Placeholders.CanBlank(type))
                found = Placeholders.AddBlank(this, type);
            return found;
        }

        internal Component FindComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c))
                    return c;
            }
            return null;
        }

        public T GetComponentInChildren<T>()
        {
            List<Component> found = Collect(typeof(T), true, false, true);
            if (found.Count > 0)
                return (T)(object)found[0];
            // An engine or plug-in part (renderer, collider, widget, animator) that a placeholder's
            // tree lacks is a blank one on the placeholder; the game's own behaviours are only
            // there when the code puts them there.
            if (placeholder && activeInHierarchy && Placeholders.CanBlank(typeof(T)) && Placeholders.IsStandIn(typeof(T)))
                return (T)(object)Placeholders.AddBlank(this, typeof(T));
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            return Cast<T>(Collect(typeof(T), false, true, false));
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return Cast<T>(Collect(typeof(T), true, includeInactive, false));
        }

        public Component[] GetComponentsInChildren(Type type)
        {
            return Collect(type, true, false, false).ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy)
                    continue;
                Component c = t.gameObject.FindComponent(typeof(T));
                if (c != null)
                    return (T)(object)c;
            }
            return default(T);
        }

        // Depth-first over this object and (if recursive) its children; inactive objects are
        // skipped unless includeInactive.
        internal List<Component> Collect(Type type, bool recursive, bool includeInactive, bool firstOnly)
        {
            List<Component> found = new List<Component>();
            Collect(this, type, recursive, includeInactive, firstOnly, found);
            return found;
        }

        static void Collect(GameObject go, Type type, bool recursive, bool includeInactive, bool firstOnly, List<Component> found)
        {
            if (!includeInactive && !go.activeInHierarchy)
                return;
            foreach (Component c in go.components)
            {
                if (type.IsInstanceOfType(c))
                {
                    found.Add(c);
                    if (firstOnly)
                        return;
                }
            }
            if (!recursive)
                return;
            foreach (Transform child in go.transform.children.ToArray())
            {
                Collect(child.gameObject, type, true, includeInactive, firstOnly, found);
                if (firstOnly && found.Count > 0)
                    return;
            }
        }

        static T[] Cast<T>(List<Component> found)
        {
            T[] result = new T[found.Count];
            for (int i = 0; i < result.Length; i++)
                result[i] = (T)(object)found[i];
            return result;
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        // Calls the method on every MonoBehaviour of this object, enabled or not.
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = activeInHierarchy && Engine.World.SendMessage(this, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // Finds an active object by name, or by a path of names ("Root/Child") from a root object.
        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string rootName = slash < 0 ? path : path.Substring(0, slash);
                foreach (GameObject go in Engine.World.SceneObjects())
                {
                    if (go.transform.parent != null || go.name != rootName)
                        continue;
                    Transform found = slash < 0 ? go.transform : go.transform.FindChild(path.Substring(slash + 1), false);
                    if (found != null && found.gameObject.activeInHierarchy)
                        return found.gameObject;
                }
                return null;
            }
            foreach (GameObject go in Engine.World.SceneObjects())
            {
                if (go.name == name && go.activeInHierarchy)
                    return go;
            }
            return null;
        }

        /// <summary>
        /// An undefined tag simply matches no object and gives null here, unlike Unity, which
        /// throws a UnityException.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in Engine.World.SceneObjects())
            {
                if (go.tagValue == tag && go.activeInHierarchy)
                    return go;
            }
            return null;
        }

        /// <summary>
        /// An undefined tag gives an empty array here, unlike Unity, which throws a UnityException.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> found = new List<GameObject>();
            foreach (GameObject go in Engine.World.SceneObjects())
            {
                if (go.tagValue == tag && go.activeInHierarchy)
                    found.Add(go);
            }
            return found.ToArray();
        }
    }
}
