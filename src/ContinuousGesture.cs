/// <summary>
/// Base class for continuous gestures.
/// </summary>
public abstract class ContinuousGesture : Gesture
{
    /// <summary>
    /// Gets the current phase of the gesture.
    /// </summary>
    public ContinuousGesturePhase Phase
    {
        get
        {
            switch (State)
            {
                case GestureRecognitionState.Started:
                    return ContinuousGesturePhase.Started;
                case GestureRecognitionState.InProgress:
                    return ContinuousGesturePhase.Updated;
                // Failed also maps to Ended, so Phase cannot tell success from failure; read State
                // for that. Any unlisted state gives None.
                case GestureRecognitionState.Failed:
                case GestureRecognitionState.Ended:
                    return ContinuousGesturePhase.Ended;
                default:
                    return ContinuousGesturePhase.None;
            }
        }
    }
}
