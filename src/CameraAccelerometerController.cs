/*
 * Tilts the camera from device acceleration each frame while the semi-track effect is on. Update
 * calls SetFlightControl. It passes the raw reading through the calibration matrix, scales each
 * axis, and can negate it. It eases three stored angles toward those targets or back to zero, then
 * writes them, with the CameraController's RotateAmount, into the local Euler angles.
 * CalibrateAccelerometer, also run on a finger tap, stores the matrix that makes the current pose
 * read as neutral.
 */
using UnityEngine;

public class CameraAccelerometerController : MonoBehaviour
{

    [System.Serializable]
    public class SemiTrackEffect
    {
        public bool enableSemiTrackEffect = false;

        public float threshold = 0.1f;

        public bool rollFlip = false;
        public bool rollEffect = true;
        public float rollMultiplesEffect = 33f;

        public bool yawEffect = false;
        public bool yawFlip = false;
        public float yawMultiplesEffect = 10f;

        public bool pitchEffect = true;
        public bool pitchFlip = true;
        public float pitchMultiplesEffect = 15f;

        [HideInInspector]
        public float rollExt = 0f;
        [HideInInspector]
        public float yawExt = 0f;
        [HideInInspector]
        public float pitchExt = 0f;
        [HideInInspector]
        public Matrix4x4 calibrationMatrix;

    }

    public SemiTrackEffect semiTrackEffect;

    private Transform _cachedTransform;
    private CameraController _cameraController;


    void OnFingerTap(TapGesture gesture)
    {
        CalibrateAccelerometer();
    }

    // Use this for initialization
    void Awake()
    {
        _cachedTransform = transform;
        // SetFlightControl reads RotateAmount from this component, so a CameraController must sit
        // on the same object.
        _cameraController = GetComponent<CameraController>();
    }

    // Update is called once per frame
    void Update()
    {
        SetFlightControl();
    }

    void SetFlightControl()
    {
        if (!semiTrackEffect.enableSemiTrackEffect)
            return;

        Vector3 accel = GetAccelerometer(Input.acceleration);
        float rollFlip = semiTrackEffect.rollFlip ? -1 : 1;
        float pitchFlip = semiTrackEffect.pitchFlip ? -1 : 1;
        float yawFlip = semiTrackEffect.yawFlip ? -1 : 1;
        // With accel.x at 0.2 and a multiplier of 33, the target is about 6.6, negated when flipped.
        float roll = (accel.x * semiTrackEffect.rollMultiplesEffect) * rollFlip;
        float pitch = accel.y * semiTrackEffect.pitchMultiplesEffect * pitchFlip;
        float yaw = accel.z * semiTrackEffect.yawMultiplesEffect * yawFlip;

        if (semiTrackEffect.rollEffect && Mathf.Abs(accel.x) > semiTrackEffect.threshold)
        {
            // Lerp moves a fraction Time.deltaTime of the gap each frame: at 60 fps, with rollExt
            // at 0 and a target of 6.6, the first step gives 0.11, so the angle closes in over
            // about a second.
            semiTrackEffect.rollExt = Mathf.Lerp(semiTrackEffect.rollExt, roll, Time.deltaTime);
        }
        else
        {
            semiTrackEffect.rollExt = Mathf.Lerp(semiTrackEffect.rollExt, 0f, Time.deltaTime);
        }

        if (semiTrackEffect.yawEffect && Mathf.Abs(accel.y) > semiTrackEffect.threshold)
        {
            semiTrackEffect.yawExt = Mathf.Lerp(semiTrackEffect.yawExt, yaw, Time.deltaTime);
        }
        else
        {
            semiTrackEffect.yawExt = Mathf.Lerp(semiTrackEffect.yawExt, 0f, Time.deltaTime);
        }

        if (semiTrackEffect.pitchEffect && Mathf.Abs(accel.z) > semiTrackEffect.threshold)
        {
            semiTrackEffect.pitchExt = Mathf.Lerp(semiTrackEffect.pitchExt, pitch, Time.deltaTime);
        }
        else
        {
            semiTrackEffect.pitchExt = Mathf.Lerp(semiTrackEffect.pitchExt, 0f, Time.deltaTime);
        }

        // Replaces the whole local rotation every frame, so any other rotation set on this
        // transform is overwritten: pitchExt goes on x, rollExt is added to RotateAmount on y, and
        // yawExt goes on z.
        _cachedTransform.localEulerAngles = new Vector3(semiTrackEffect.pitchExt, _cameraController.RotateAmount + semiTrackEffect.rollExt, semiTrackEffect.yawExt);

    }

    float ClampAngle(float angle, float min, float max)
    {
        // Wraps at most one turn before clamping: 370 becomes 10, but 800 only becomes 440 and is
        // then clamped to max.
        if (angle < -360f)
            angle += 360f;
        if (angle > 360f)
            angle -= 360f;
        return Mathf.Clamp(angle, min, max);
    }

    public void CalibrateAccelerometer()
    {
        if (!semiTrackEffect.enableSemiTrackEffect)
            return;

        Vector3 accelerationSnapshot = Input.acceleration;
        // Builds the rotation that carries (0,0,-1) onto the current reading; its inverse maps
        // that reading back onto (0,0,-1), so in this pose the calibrated x and y are near zero.
        Quaternion rotateQuaternion =
            Quaternion.FromToRotation(new Vector3(0.0f, 0.0f, -1.0f), accelerationSnapshot);
        Matrix4x4 matrix =
       Matrix4x4.TRS(Vector3.zero, rotateQuaternion, new Vector3(1.0f, 1.0f, 1.0f));
        semiTrackEffect.calibrationMatrix = matrix.inverse;
    }

    public Vector3 GetAccelerometer(Vector3 accelerator)
    {
        Vector3 accel = semiTrackEffect.calibrationMatrix.MultiplyVector(accelerator);

        return accel;
    }

}
