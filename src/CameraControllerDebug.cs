/*
 * Shows a tuning window for the semi-track effect of a CameraAccelerometerController on the same
 * GameObject. Awake caches that controller. The component registers with DevManager while enabled
 * and unregisters on disable, when the manager instance exists. DebugWindow, tagged with
 * DevGUICallBack, draws the controls.
 */
using UnityEngine;

public class CameraControllerDebug : MonoBehaviour
{
	private CameraAccelerometerController _CameraAccelerometerController;

	private void OnEnable()
	{
		if (DevSingleTon<DevManager>.Instance != null)
		{
			DevSingleTon<DevManager>.Instance.Register(this);
		}
	}

	private void OnDisable()
	{
		if (DevSingleTon<DevManager>.Instance != null)
		{
			DevSingleTon<DevManager>.Instance.UnRegister(this);
		}
	}

	private void Awake()
	{
		_CameraAccelerometerController = GetComponent<CameraAccelerometerController>();
	}

	/// <summary>
	/// Reads each semiTrackEffect field and stores back whatever the toggles and sliders return.
	/// Threshold ranges over 0..1 and each axis multiplier over 0..200.
	/// </summary>
	[DevGUICallBack("Camera Effect", 300f, 800f, 0f, 0f, false)]
	public void DebugWindow()
	{
		CameraAccelerometerController.SemiTrackEffect semiTrackEffect = _CameraAccelerometerController.semiTrackEffect;
		semiTrackEffect.enableSemiTrackEffect = GUILayout.Toggle(semiTrackEffect.enableSemiTrackEffect, "Enable SemiTrackEffect");
		GUILayout.Space(20f);
		// Raw Input.acceleration is passed through the controller's GetAccelerometer. Its x, y and
		// z are labelled roll, yaw and pitch.
		Vector3 accelerometer = _CameraAccelerometerController.GetAccelerometer(Input.acceleration);
		GUILayout.Label("Roll " + accelerometer.x);
		GUILayout.Label("Yaw " + accelerometer.y);
		GUILayout.Label("Pitch " + accelerometer.z);
		GUILayout.Label("semiTrackEffect.threshold :" + semiTrackEffect.threshold);
		semiTrackEffect.threshold = GUILayout.HorizontalSlider(semiTrackEffect.threshold, 0f, 1f);
		GUILayout.Space(20f);
		semiTrackEffect.rollEffect = GUILayout.Toggle(semiTrackEffect.rollEffect, "Allow Roll");
		semiTrackEffect.pitchEffect = GUILayout.Toggle(semiTrackEffect.pitchEffect, "Allow Pitch");
		semiTrackEffect.yawEffect = GUILayout.Toggle(semiTrackEffect.yawEffect, "Allow Yaw");
		GUILayout.Space(20f);
		semiTrackEffect.rollFlip = GUILayout.Toggle(semiTrackEffect.rollFlip, "Roll Flip");
		GUILayout.Label("Roll Multiples :" + semiTrackEffect.rollMultiplesEffect);
		semiTrackEffect.rollMultiplesEffect = GUILayout.HorizontalSlider(semiTrackEffect.rollMultiplesEffect, 0f, 200f);
		GUILayout.Space(20f);
		semiTrackEffect.pitchFlip = GUILayout.Toggle(semiTrackEffect.pitchFlip, "Pitch Flip");
		GUILayout.Label("Pitch Multiples :" + semiTrackEffect.pitchMultiplesEffect);
		semiTrackEffect.pitchMultiplesEffect = GUILayout.HorizontalSlider(semiTrackEffect.pitchMultiplesEffect, 0f, 200f);
		semiTrackEffect.yawFlip = GUILayout.Toggle(semiTrackEffect.yawFlip, "Yaw Flip");
		GUILayout.Label("Yaw Multiples :" + semiTrackEffect.yawMultiplesEffect);
		semiTrackEffect.yawMultiplesEffect = GUILayout.HorizontalSlider(semiTrackEffect.yawMultiplesEffect, 0f, 200f);
		GUILayout.Space(20f);
	}
}
