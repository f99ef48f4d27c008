// Stand-in for the FingerGestures library: one finger on the touch screen, put down by the host or a test (Tap, Hold, Drag), recognized over the frames by the enabled recognizers, which send their gestures as the library does.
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
		public Vector2 StartPosition { get; internal set; }
		public Vector2 DeltaPosition { get; internal set; }
		public bool IsDown { get; internal set; }

		// Down or up in this frame.
		internal bool WentDown, WentUp;
		// Refused by the global touch filter where it went down.
		internal bool Filtered;
		internal float DownTime;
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

	static Finger finger;
	static Vector2 pathFrom, pathTo;
	static float pathSeconds;
	static int lastFrame = -1;

	/// <summary>
	/// Puts a finger down at a screen point and lifts it in the next frame.
	/// </summary>
	public static void Tap(Vector2 position)
	{
		Touch(position, position, 0f);
	}

	/// <summary>
	/// Puts a finger down at a screen point and keeps it there for the given seconds of game time.
	/// </summary>
	public static void Hold(Vector2 position, float seconds)
	{
		Touch(position, position, seconds);
	}

	/// <summary>
	/// Puts a finger down at one screen point and moves it to another at an even pace over the given
	/// seconds of game time, then lifts it.
	/// </summary>
	public static void Drag(Vector2 from, Vector2 to, float seconds)
	{
		Touch(from, to, seconds);
	}

	/// <summary>
	/// Whether a finger put down is still on the screen (it goes down in the next frame). A point
	/// outside the screen has no finger put down.
	/// </summary>
	public static bool Touching
	{
		get { return finger != null; }
	}

	static void Touch(Vector2 from, Vector2 to, float seconds)
	{
		if (!OnScreen(from))
			return;
		pathFrom = from;
		pathTo = to;
		pathSeconds = seconds;
		finger = new Finger();
	}

	static bool OnScreen(Vector2 point)
	{
		return point.x >= 0f && point.y >= 0f && point.x <= Screen.width && point.y <= Screen.height;
	}

	// The finger as it stands in this frame, or null when none is down or the filter refused it.
	internal static Finger CurrentFinger
	{
		get
		{
			if (finger != null && lastFrame != Time.frameCount)
			{
				lastFrame = Time.frameCount;
				Advance();
			}
			return finger != null && !finger.Filtered ? finger : null;
		}
	}

	static void Advance()
	{
		if (finger.WentUp)
		{
			finger = null;
			return;
		}
		if (!finger.IsDown)
		{
			finger.IsDown = finger.WentDown = true;
			finger.DownTime = Time.time;
			finger.Position = finger.StartPosition = pathFrom;
			finger.Filtered = GlobalTouchFilter != null && !GlobalTouchFilter(0, pathFrom);
			return;
		}
		finger.WentDown = false;
		float elapsed = Time.time - finger.DownTime;
		Vector2 position = pathSeconds > 0f ? Vector2.Lerp(pathFrom, pathTo, elapsed / pathSeconds) : pathTo;
		// A finger moved past the screen's edge stays at the edge.
		position = new Vector2(Mathf.Clamp(position.x, 0f, Screen.width), Mathf.Clamp(position.y, 0f, Screen.height));
		finger.DeltaPosition = position - finger.Position;
		finger.Position = position;
		if (elapsed >= pathSeconds)
		{
			finger.IsDown = false;
			finger.WentUp = true;
		}
	}

	internal static void FireEvent(Gesture gesture)
	{
		if (OnGestureEvent != null)
			OnGestureEvent(gesture);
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

/// <summary>
/// Finds the object under a screen point through the main camera, past the ignored layers.
/// </summary>
public class ScreenRaycaster : MonoBehaviour
{
	public LayerMask IgnoreLayerMask;

	internal bool Raycast(Vector2 screenPosition, out RaycastHit hit)
	{
		hit = new RaycastHit();
		Camera camera = Camera.main;
		return camera != null && Physics.Raycast(camera.ScreenPointToRay(screenPosition), out hit, Mathf.Infinity, ~IgnoreLayerMask.value);
	}
}

public abstract class GestureRecognizer : MonoBehaviour
{
	public bool UseSendMessage = true;
	public ScreenRaycaster Raycaster;
	// How far, in pixels, a finger may move before it counts as moved.
	public float MoveTolerance = 5f;

	// The message sent to the recognizer's object and to the selection, e.g. "OnFingerTap".
	protected abstract string EventMessageName { get; }
}

/// <summary>
/// Follows the finger from where it went down, one gesture a touch: the selection is the object the
/// raycaster finds there. Recognize moves the gesture on through SetState and Raise.
/// </summary>
public abstract class GestureRecognizerTS<T> : GestureRecognizer where T : Gesture, new()
{
	T gesture;

	void Update()
	{
		FingerGestures.Finger finger = FingerGestures.CurrentFinger;
		if (finger == null)
			return;
		if (finger.WentDown)
		{
			gesture = new T();
			gesture.Recognizer = this;
			gesture.Fingers.Add(finger);
			RaycastHit hit;
			if (Raycaster != null && Raycaster.Raycast(finger.Position, out hit))
			{
				gesture.Hit = hit;
				gesture.Selection = hit.collider.gameObject;
			}
		}
		if (gesture == null || gesture.State == GestureRecognitionState.Ended || gesture.State == GestureRecognitionState.Failed)
			return;
		gesture.Position = finger.Position;
		gesture.ElapsedTime = Time.time - finger.DownTime;
		Recognize(gesture, finger);
	}

	protected abstract void Recognize(T gesture, FingerGestures.Finger finger);

	protected bool Moved(FingerGestures.Finger finger)
	{
		return (finger.Position - finger.StartPosition).magnitude > MoveTolerance;
	}

	protected void SetState(T gesture, GestureRecognitionState state)
	{
		gesture.State = state;
	}

	// Sets the state and sends the gesture: the global event, then the message to the recognizer's
	// object and to the selection.
	protected void Raise(T gesture, GestureRecognitionState state)
	{
		gesture.State = state;
		FingerGestures.FireEvent(gesture);
		if (!UseSendMessage)
			return;
		gameObject.SendMessage(EventMessageName, gesture, SendMessageOptions.DontRequireReceiver);
		if (gesture.Selection != null && gesture.Selection != gameObject)
			gesture.Selection.SendMessage(EventMessageName, gesture, SendMessageOptions.DontRequireReceiver);
	}
}

/// <summary>
/// A finger lifted within MaxDuration (when set) without moving.
/// </summary>
public class TapRecognizer : GestureRecognizerTS<TapGesture>
{
	public float MaxDuration;

	protected override string EventMessageName
	{
		get { return "OnFingerTap"; }
	}

	protected override void Recognize(TapGesture gesture, FingerGestures.Finger finger)
	{
		if (Moved(finger) || (MaxDuration > 0f && gesture.ElapsedTime > MaxDuration))
			SetState(gesture, GestureRecognitionState.Failed);
		else if (finger.WentUp)
			Raise(gesture, GestureRecognitionState.Ended);
	}
}
