// Stand-in for NGUI's UIEventListener: per-object event handlers, run when UICamera sends the event to the object.
using UnityEngine;

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);

	[System.NonSerialized] public VoidDelegate onClick;
	[System.NonSerialized] public BoolDelegate onPress;

	void OnClick()
	{
		if (onClick != null)
			onClick(gameObject);
	}

	void OnPress(bool isPressed)
	{
		if (onPress != null)
			onPress(gameObject, isPressed);
	}

	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null)
			listener = go.AddComponent<UIEventListener>();
		return listener;
	}
}
