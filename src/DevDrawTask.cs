/*
 * Wraps one reflected method and the object it belongs to, so a debug window can draw it. OnGUI
 * invokes the method on the target with no arguments, or draws an error label when the target is
 * null or the call throws an ArgumentException.
 */
using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// DevTaskList[]每个WindowTask都由若干Task组成
/// DevDrawTask就是其中之一
/// </summary>
public class DevDrawTask
{
    public string label = "";
    public object target;
    MethodInfo callback = null;

    public DevDrawTask(object _target,string _label,MethodInfo _callback)
    {
        this.target = _target;
        this.label = _label;
        this.callback = _callback;
    }

    /// <summary>
    /// target each method
    /// with DevGUICallBack attribute
    /// </summary>
    public void OnGUI()
    {
        try
        {
            // ReferenceEquals bypasses UnityEngine.Object's overloaded ==, so a destroyed Unity
            // object still counts as non-null here and the invoke is attempted.
            if (!object.ReferenceEquals(null, target))
            {
                // A null argument array means the callback is invoked with no parameters.
                callback.Invoke(target, null);
            }
            else
            {
                GUILayout.Label("DrawTask [" + callback.Name + "] target null.", new GUILayoutOption[] { });
            }
        }
        catch (System.ArgumentException)
        {
            GUILayout.Label("DrawTask [" + callback.Name + "] exception.", new GUILayoutOption[] { });
        }
    }
}
