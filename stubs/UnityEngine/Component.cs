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
            set { gameObject.tag = value; }
        }

        public bool CompareTag(string tag)
        {
            return gameObject.CompareTag(tag);
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return gameObject.GetComponent(type);
        }

        public Component GetComponent(string type)
        {
            return gameObject.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return gameObject.GetComponents<T>();
        }

        public Component[] GetComponents(Type type)
        {
            return gameObject.GetComponents(type);
        }

        public T GetComponentInChildren<T>()
        {
            return gameObject.GetComponentInChildren<T>();
        }

        public Component GetComponentInChildren(Type type)
        {
            return gameObject.GetComponentInChildren(type);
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

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            return gameObject.GetComponentsInChildren(type, includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return gameObject.GetComponentInParent<T>();
        }

        public Component GetComponentInParent(Type type)
        {
            return gameObject.GetComponentInParent(type);
        }

        public void SendMessage(string methodName)
        {
            gameObject.SendMessage(methodName);
        }

        public void SendMessage(string methodName, object value)
        {
            gameObject.SendMessage(methodName, value);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            gameObject.SendMessage(methodName, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            gameObject.SendMessage(methodName, value, options);
        }

        public void BroadcastMessage(string methodName)
        {
            gameObject.BroadcastMessage(methodName);
        }

        public void BroadcastMessage(string methodName, object value)
        {
            gameObject.BroadcastMessage(methodName, value);
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options)
        {
            gameObject.BroadcastMessage(methodName, options);
        }

        public void BroadcastMessage(string methodName, object value, SendMessageOptions options)
        {
            gameObject.BroadcastMessage(methodName, value, options);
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

        public bool isActiveAndEnabled
        {
            get { return enabledValue && gameObject != null && gameObject.activeInHierarchy; }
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

        public static void print(object message)
        {
            Debug.Log(message);
        }

        // Runs the routine up to its first yield now; the frame loop resumes it.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.World.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            IEnumerator routine = Engine.InvokeByName(this, methodName, value) as IEnumerator;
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
            Engine.World.AddInvoke(this, methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.World.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke()
        {
            Engine.World.CancelInvoke(this, null);
        }

        public void CancelInvoke(string methodName)
        {
            Engine.World.CancelInvoke(this, methodName);
        }

        public bool IsInvoking()
        {
            return Engine.World.IsInvoking(this, null);
        }

        public bool IsInvoking(string methodName)
        {
            return Engine.World.IsInvoking(this, methodName);
        }
    }
}
