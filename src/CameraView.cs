/*
 * Forwards touch gestures on the camera to the MvvmCross messenger as CameraTapMessage instances
 * carrying the original gesture.
 */
using UnityEngine;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Platform;
using Cirrious.MvvmCross.Plugins.Messenger;
using LanteFen.Messages;
using LanteFen.ViewModels;

public class CameraView : MonoBehaviour {
	
	private IMvxMessenger MvxMessenger
	{
		get{ return Mvx.Resolve<IMvxMessenger>(); }
	}

	void Start () 
	{	
	}
	
	void OnFingerHoldPress(HoldPressGesture gesture)
	{
		// Publishing only on the Started phase sends one message per hold rather than one per
		// update.
		if (gesture.Phase == ContinuousGesturePhase.Started)
		{
			var message = new CameraTapMessage(this);
			message.Gesture = gesture;
			MvxMessenger.Publish(message);
		}
	}

	void OnFingerTap(TapGesture gesture)
	{
		var message = new CameraTapMessage(this);
		message.Gesture = gesture;
		MvxMessenger.Publish(message);
	}
}
