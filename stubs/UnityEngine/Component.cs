// Stand-in for the Unity engine: components (engine-owned objects attached to a GameObject).
using System;
using System.Collections;

namespace UnityEngine
{
    public partial class Component : Object
    {
        // Lifecycle state kept by the frame loop (used for MonoBehaviours only).
        internal bool awoken;
        internal bool onEnableCalled;
        internal bool started;

        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject == null ? null : gameObject.transform; }
        }

        public override string name
        {
            get { return gameObject == null ? base.name : gameObject.name; }
            set
            {
                if (gameObject == null)
                    base.name = value;
                else
                    gameObject.name = value;
            }
        }

        public string tag
        {
            get { return gameObject.tag; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return gameObject.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return gameObject.GetComponentsInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public Component[] GetComponentsInChildren(Type type)
        {
            return gameObject.GetComponentsInChildren(type);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            gameObject.SendMessage(methodName, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            gameObject.SendMessage(methodName, value, options);
        }

    }

    public class Behaviour : Component
    {
        bool enabledValue = true;

        // A disabled behaviour gets no Start/Update; turning it on or off sends OnEnable/OnDisable.
        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (enabledValue == value)
                    return;
                enabledValue = value;
                Engine.World.EnabledChanged(this);
            }
        }

        // Sets the flag without messages (used while copying an object tree).
        internal void SetEnabledSilently(bool value)
        {
            enabledValue = value;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public bool useGUILayout { get; set; } = true;

        // Runs the routine up to its first yield now; the frame loop resumes it.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.World.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            // A name with no matching method makes InvokeByName throw MissingMethodException here,
            // while Unity logs the couldn't-be-started error and returns null.
            IEnumerator routine = Engine.InvokeByName(this, methodName, null) as IEnumerator;
            if (routine == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return Engine.World.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Engine.World.StopCoroutines(this, c => c.routine == routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            Engine.World.StopCoroutines(this, c => c == routine);
        }

        public void StopCoroutine(string methodName)
        {
            Engine.World.StopCoroutines(this, c => c.methodName == methodName);
        }

        public void StopAllCoroutines()
        {
            Engine.World.StopCoroutines(this, c => true);
        }

        // Calls the named method after time seconds (scaled time).
        public void Invoke(string methodName, float time)
        {
            Engine.World.AddInvoke(this, methodName, time);
        }
    }
}
