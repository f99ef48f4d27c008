// Stand-in for the FingerGestures library's continuous gestures (drag, pinch, twist, hold-press) and their recognizers, which derive from ContinuousGesture beside it.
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

/// <summary>
/// Starts once the finger has moved, follows it while it is down and ends when it is lifted.
/// </summary>
public class DragRecognizer : GestureRecognizerTS<DragGesture>
{
	protected override string EventMessageName
	{
		get { return "OnFingerDrag"; }
	}

	protected override void Recognize(DragGesture gesture, FingerGestures.Finger finger)
	{
		if (gesture.State == GestureRecognitionState.Ready)
		{
			if (!finger.IsDown)
			{
				SetState(gesture, GestureRecognitionState.Failed);
			}
			else if (Moved(finger))
			{
				gesture.DeltaMove = finger.Position - finger.StartPosition;
				Raise(gesture, GestureRecognitionState.Started);
			}
			return;
		}
		gesture.DeltaMove = finger.DeltaPosition;
		Raise(gesture, finger.IsDown ? GestureRecognitionState.InProgress : GestureRecognitionState.Ended);
	}
}

/// <summary>
/// Starts when the finger goes down, goes on while it stays, ends after Duration and fails when the
/// finger moves or is lifted before.
/// </summary>
public class HoldPressRecognizer : GestureRecognizerTS<HoldPressGesture>
{
	public float Duration = 1f;

	protected override string EventMessageName
	{
		get { return "OnFingerHoldPress"; }
	}

	protected override void Recognize(HoldPressGesture gesture, FingerGestures.Finger finger)
	{
		if (gesture.State == GestureRecognitionState.Ready)
			Raise(gesture, GestureRecognitionState.Started);
		else if (!finger.IsDown || Moved(finger))
			Raise(gesture, GestureRecognitionState.Failed);
		else
			Raise(gesture, gesture.ElapsedTime >= Duration ? GestureRecognitionState.Ended : GestureRecognitionState.InProgress);
	}
}

/// <summary>
/// Needs two fingers: the touch screen's one finger never pinches.
/// </summary>
public class PinchRecognizer : GestureRecognizerTS<PinchGesture>
{
	protected override string EventMessageName
	{
		get { return "OnFingerPinch"; }
	}

	protected override void Recognize(PinchGesture gesture, FingerGestures.Finger finger)
	{
		SetState(gesture, GestureRecognitionState.Failed);
	}
}

/// <summary>
/// Needs two fingers: the touch screen's one finger never twists.
/// </summary>
public class TwistRecognizer : GestureRecognizerTS<TwistGesture>
{
	protected override string EventMessageName
	{
		get { return "OnFingerTwist"; }
	}

	protected override void Recognize(TwistGesture gesture, FingerGestures.Finger finger)
	{
		SetState(gesture, GestureRecognitionState.Failed);
	}
}
