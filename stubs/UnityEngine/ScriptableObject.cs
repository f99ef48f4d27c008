// Stand-in for the Unity engine: data objects not attached to a GameObject.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        // Makes the object and sends it Awake and OnEnable.
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            T instance = (T)Activator.CreateInstance(typeof(T), true);
            instance.name = "";
            Send(instance, "Awake");
            Send(instance, "OnEnable");
            return instance;
        }

        static void Send(ScriptableObject target, string message)
        {
            for (Type t = target.GetType(); t != null && t != typeof(ScriptableObject); t = t.BaseType)
            {
                System.Reflection.MethodInfo m = t.GetMethod(message, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null)
                {
                    m.Invoke(target, null);
                    return;
                }
            }
        }
    }
}
