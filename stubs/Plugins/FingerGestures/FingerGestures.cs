// Stand-in for the FingerGestures library: gesture and recognizer types; input finds no touches, so no gesture is ever recognized.
using System.Collections.Generic;
using UnityEngine;

public enum GestureRecognitionState
{
	Ready,
	Started,
	InProgress,
	Failed,
	Ended
}

public enum ContinuousGesturePhase
{
	None,
	Started,
	Updated,
	Ended
}

public static class FingerGestures
{
	public class Finger
	{
		public Vector2 Position { get; internal set; }
	}

	public class FingerList : List<Finger>
	{
	}

	public delegate bool GlobalTouchFilterDelegate(int fingerIndex, Vector2 position);
	public delegate void GestureEventHandler(Gesture gesture);

	public static GlobalTouchFilterDelegate GlobalTouchFilter;

	public static event GestureEventHandler OnGestureEvent;

	// Screen pixels are taken at face value.
	public static float PixelDistanceScale
	{
		get { return 1f; }
	}
}

public abstract class Gesture
{
	public GestureRecognitionState State { get; internal set; }
	public float ElapsedTime { get; internal set; }
	public GestureRecognizer Recognizer { get; internal set; }
	public FingerGestures.FingerList Fingers { get; internal set; }
	public Vector2 Position { get; internal set; }
	public GameObject Selection { get; internal set; }
	public RaycastHit Hit { get; internal set; }

	protected Gesture()
	{
		Fingers = new FingerGestures.FingerList();
	}
}

public class DiscreteGesture : Gesture
{
}

public class TapGesture : DiscreteGesture
{
}

public class FingerEvent
{
}

public class FingerUpEvent : FingerEvent
{
}

public class ScreenRaycaster : MonoBehaviour
{
	public LayerMask IgnoreLayerMask;
}

public abstract class GestureRecognizer : MonoBehaviour
{
	public bool UseSendMessage = true;
	public ScreenRaycaster Raycaster;
}

public class TapRecognizer : GestureRecognizer
{
	public float MaxDuration;
}

public class HoldPressRecognizer : GestureRecognizer
{
	public float Duration = 1f;
}

public class DragRecognizer : GestureRecognizer
{
}

public class PinchRecognizer : GestureRecognizer
{
}

public class TwistRecognizer : GestureRecognizer
{
}
