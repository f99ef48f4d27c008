using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// DEV系统调度
/// Objects register here; each of their methods marked DevGUICallBack becomes a debug window,
/// drawn while the console is visible. The console is laid out for deviceWidth x deviceHeight and
/// scaled to the screen by ResizeRatio.
/// </summary>
public class DevManager : DevSingleTon<DevManager>
{
	public bool visible = false;
	public float deviceWidth = 1024f;
	public float deviceHeight = 768f;

	private readonly List<DevWindowTask> _windows = new List<DevWindowTask>();
	private int _nextWindowId = 1;

	/// <summary>
	/// Screen size over the layout size, e.g. a 2048 wide screen gives x 2 for a 1024 layout.
	/// </summary>
	public Vector3 ResizeRatio
	{
		get { return new Vector3(Screen.width / deviceWidth, Screen.height / deviceHeight, 1f); }
	}

	/// <summary>
	/// Adds a window for each DevGUICallBack method of the target; a target already registered is
	/// not added twice.
	/// </summary>
	public void Register(object target)
	{
		if (object.ReferenceEquals(null, target) || IsRegistered(target))
			return;
		foreach (MethodInfo method in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
		{
			var attribute = (DevGUICallBack)System.Attribute.GetCustomAttribute(method, typeof(DevGUICallBack));
			if (attribute == null || method.GetParameters().Length != 0)
				continue;
			string label = string.IsNullOrEmpty(attribute.Label) ? target.GetType().Name : attribute.Label;
			var window = new DevWindowTask(_nextWindowId++, new Rect(attribute.left, attribute.top, attribute.width, attribute.height), new DevDrawTask(target, label, method), attribute.visible);
			_windows.Add(window);
		}
	}

	public void UnRegister(object target)
	{
		foreach (var window in _windows)
			window.drawTask.RemoveAll(task => object.ReferenceEquals(task.target, target));
		_windows.RemoveAll(window => window.IsEmpty);
	}

	private bool IsRegistered(object target)
	{
		foreach (var window in _windows)
		{
			if (window.drawTask.Exists(task => object.ReferenceEquals(task.target, target)))
				return true;
		}
		return false;
	}

	public void OnGUI()
	{
		if (!visible)
			return;
		Vector3 ratio = ResizeRatio;
		GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, ratio);
		// A toggle per window shows or hides it; the shown windows are drawn after the list.
		GUILayout.BeginArea(new Rect(0, 0, deviceWidth, deviceHeight));
		foreach (var window in _windows.ToArray())
			window.visible = GUILayout.Toggle(window.visible, window.label);
		GUILayout.EndArea();
		foreach (var window in _windows.ToArray())
		{
			if (window.visible)
				window.position = GUI.Window(window.windowID, window.position, window.UpdateGUI, window.label);
		}
	}
}
