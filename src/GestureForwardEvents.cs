using UnityEngine;

/// <summary>
/// Passes the finger gestures recognized on this object (usually a touch collider) on to target,
/// for each kind that is switched on.
/// </summary>
public class GestureForwardEvents : MonoBehaviour
{
	public GameObject target;
	public bool onFingerTap;
	public bool onFingerDrag;
	public bool onFingerHoldPress;

	void OnFingerTap(TapGesture gesture)
	{
		if (onFingerTap && target != null)
		{
			target.SendMessage("OnFingerTap", gesture, SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnFingerDrag(DragGesture gesture)
	{
		if (onFingerDrag && target != null)
		{
			target.SendMessage("OnFingerDrag", gesture, SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnFingerHoldPress(HoldPressGesture gesture)
	{
		if (onFingerHoldPress && target != null)
		{
			target.SendMessage("OnFingerHoldPress", gesture, SendMessageOptions.DontRequireReceiver);
		}
	}
}
