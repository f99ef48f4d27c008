// Stand-in for the FingerGestures library's continuous gestures (drag, pinch, twist, hold-press), which derive from ContinuousGesture beside it.
using UnityEngine;

public class DragGesture : ContinuousGesture
{
	public Vector2 DeltaMove { get; internal set; }
}

public class PinchGesture : ContinuousGesture
{
	public float Delta { get; internal set; }
}

public class TwistGesture : ContinuousGesture
{
	public float DeltaRotation { get; internal set; }
}

public class HoldPressGesture : ContinuousGesture
{
}
