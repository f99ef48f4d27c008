/*
 * Moves a pivot transform and its child cameras from touch gestures: a drag pans, a pinch zooms
 * and a twist turns the view around the vertical axis. The gesture handlers mostly record state:
 * the current and last drag, zoomAmount, rotateAmount and the Pinching, Rotating and Paning flags.
 * Each frame, Update turns that state into motion. It shifts idealPos, clamps it to moveArea, and
 * eases the pivot, the zoom and the yaw toward their targets. Start must run first to cache the
 * transform, install the global touch filter and record defaults. A drag in progress blocks pinch
 * and twist.
 */
using System;
using UnityEngine;

public class CameraController : MonoBehaviour
{
	/// <summary>
	/// Signature of OnPan. Update subtracts move from idealPos, so subscribers receive the negation
	/// of the target's change.
	/// </summary>
	public delegate void PanEventHandler(CameraController source, Vector3 move);

	/// <summary>
	/// Position slides the cameras along their view axis by ZoomAmount. FOV changes the field of
	/// view, or the orthographic size for an orthographic main camera.
	/// </summary>
	public enum ZoomMethod
	{
		Position = 0,
		FOV = 1
	}

	private Transform _cachedTransform;

	private Camera _uiCamera;

	private Camera _overlayCamera;

	private Camera _overlayEditCamera;

	public BoxCollider moveArea;

	/// <summary>
	/// Target world position that the pivot eases toward. Pans, edge panning, FlyTo and TeleportTo
	/// write it, and Update clamps it to moveArea every frame.
	/// </summary>
	private Vector3 idealPos;

	/// <summary>
	/// The drag in progress, or null when no finger is dragging.
	/// </summary>
	private DragGesture dragGesture;

	/// <summary>
	/// The drag that just ended. Update applies one amplified step from it and then clears it.
	/// </summary>
	private DragGesture lastDragGesture;

	/// <summary>
	/// cameras[0] supplies the defaults in SetDefaults, so the array must not be empty. Every entry
	/// copies Camera.main's zoomed position, field of view or orthographic size.
	/// </summary>
	public Camera[] cameras;

	public ZoomMethod zoomMethod;

	public float startZoomAmount;

	public float minRotateAmount;

	private Vector3 defaultPos;

	private Vector3 defaultPivot;

	private float defaultPitchAdjust;

	private float zoomAmount;

	private float rotateAmount;

	private bool rotating;

	private bool pinching;

	private bool paning;

	public bool allowRotating;

	public bool allowPinching;

	public bool allowPaning;

	public float sensitivity = 0.002f;

	public float smoothSpeed = 20f;

	public float dragEndDistanceMultiplier = 3f;

	public float zoomSpeed = 0.2f;

	public float zoomSmoothSpeed = 10f;

	public float minZoomAmount = -4f;

	public float maxZoomAmount = 5f;

	public bool rotateFreely = true;

	public float rotateSmoothSpeed = 10f;

	public float maxRotateAmount = 90f;

	public float startRotateAmount = 45f;

	private float defaultFov = 35f;

	private float defaultOrthoSize = 6f;

	public bool edgePaning = true;

	public event PanEventHandler OnPan;

	/// <summary>
	/// These three flag setters only assign; they have no other side effect.
	/// </summary>
	public bool Rotating
	{
		get
		{
			return rotating;
		}
		set
		{
			if (rotating != value)
			{
				rotating = value;
			}
		}
	}

	public bool Pinching
	{
		get
		{
			return pinching;
		}
		set
		{
			if (pinching != value)
			{
				pinching = value;
			}
		}
	}

	public bool Paning
	{
		get
		{
			return paning;
		}
		set
		{
			if (paning != value)
			{
				paning = value;
			}
		}
	}

	public bool AllowRotating
	{
		get
		{
			return allowRotating;
		}
	}

	public bool AllowPinching
	{
		get
		{
			return allowPinching;
		}
	}

	public bool AllowPaning
	{
		get
		{
			return allowPaning;
		}
	}

	public bool EdgePaning
	{
		get
		{
			return edgePaning;
		}
	}

	public Vector3 DefaultPos
	{
		get
		{
			return defaultPos;
		}
		set
		{
			defaultPos = value;
		}
	}

	public Vector3 DefaultPivot
	{
		get
		{
			return defaultPivot;
		}
		set
		{
			defaultPivot = value;
		}
	}

	public float DefaultFov
	{
		get
		{
			return defaultFov;
		}
		set
		{
			defaultFov = value;
		}
	}

	public float DefaultOrthoSize
	{
		get
		{
			return defaultOrthoSize;
		}
		set
		{
			defaultOrthoSize = value;
		}
	}

	public float DefaultPitchAdjust
	{
		get
		{
			return defaultPitchAdjust;
		}
		set
		{
			defaultPitchAdjust = value;
		}
	}

	/// <summary>
	/// Clamped on every write. With the default range -4..5, setting 7 stores 5.
	/// </summary>
	public float ZoomAmount
	{
		get
		{
			return zoomAmount;
		}
		set
		{
			zoomAmount = Mathf.Clamp(value, minZoomAmount, maxZoomAmount);
		}
	}

	/// <summary>
	/// Maps ZoomAmount onto 0..1. For example, 0.5 in the range -4..5 gives 4.5 / 9 = 0.5.
	/// </summary>
	public float ZoomPercent
	{
		get
		{
			return (ZoomAmount - minZoomAmount) / (maxZoomAmount - minZoomAmount);
		}
	}

	/// <summary>
	/// Unbounded degrees while rotateFreely is set; otherwise clamped to
	/// minRotateAmount..maxRotateAmount.
	/// </summary>
	public float RotateAmount
	{
		get
		{
			return rotateAmount;
		}
		set
		{
			if (rotateFreely)
			{
				rotateAmount = value;
			}
			else
			{
				rotateAmount = Mathf.Clamp(value, minRotateAmount, maxRotateAmount);
			}
		}
	}

	/// <summary>
	/// Captures the current pose as the baseline that zoom is measured from, then applies the start
	/// zoom and start rotation.
	/// </summary>
	public void SetDefaults()
	{
		DefaultPivot = _cachedTransform.position;
		DefaultPos = cameras[0].transform.localPosition;
		DefaultFov = cameras[0].fieldOfView;
		// Reciprocal of the sine of the camera pitch. A 30° pitch gives 1 / 0.5 = 2.
		DefaultPitchAdjust = 1f / Mathf.Sin(cameras[0].transform.localEulerAngles.x * Mathf.Deg2Rad);
		ZoomAmount = startZoomAmount;
		RotateAmount = startRotateAmount;
	}

	/// <summary>
	/// Started arms rotation, Updated adds DeltaRotation in degrees, and any other phase disarms
	/// it. A twist that begins during a pan is never armed, so its later updates are dropped.
	/// </summary>
	private void OnFingerTwist(TwistGesture gesture)
	{
		if (AllowRotating)
		{
			if (Paning)
			{
				return;
			}
			if (gesture.Phase == ContinuousGesturePhase.Started)
			{
				Rotating = true;
			}
			else if (gesture.Phase == ContinuousGesturePhase.Updated)
			{
				if (Rotating)
				{
					RotateAmount += gesture.DeltaRotation;
				}
			}
			else if (Rotating)
			{
				Rotating = false;
			}
		}
	}

	/// <summary>
	/// Same phase handling as the twist. An update with Delta 10 and zoomSpeed 0.2 adds 2, which
	/// the ZoomAmount setter then clamps.
	/// </summary>
	private void OnFingerPinch(PinchGesture gesture)
	{
		if (!AllowPinching)
		{
			return;
		}
		if (Paning)
		{
			return;
		}
		if (gesture.Phase == ContinuousGesturePhase.Started)
		{
			Pinching = true;
		}
		else if (gesture.Phase == ContinuousGesturePhase.Updated)
		{
			if (Pinching)
			{
				ZoomAmount += zoomSpeed * gesture.Delta;
			}
		}
		else if (Pinching)
		{
			Pinching = false;
		}
	}

	private void OnFingerDrag(DragGesture gesture)
	{
		// The finished drag is kept in lastDragGesture so Update can add one momentum step after
		// release.
		if (gesture.Phase == ContinuousGesturePhase.Ended)
		{
			lastDragGesture = dragGesture;
			dragGesture = null;
			Paning = false;
			return;
		}
		dragGesture = gesture;
		Paning = true;
		if (gesture.Selection == null || !EdgePaning)
		{
			return;
		}
		Vector3 viewportPoint = Camera.main.ScreenToViewportPoint(new Vector3(gesture.Position.x, gesture.Position.y, 0f));
		// Continues only when the finger is within 20% of any screen edge.
		if (!(viewportPoint.x >= 0.8f) && !(viewportPoint.x <= 0.2f) && !(viewportPoint.y >= 0.8f) && !(viewportPoint.y <= 0.2f))
		{
			return;
		}
		GestureForwardEvents forwardEvents = gesture.Selection.GetComponent<GestureForwardEvents>();
		// Edge panning applies only when normal panning is off and the dragged object has
		// GestureForwardEvents with onFingerDrag set.
		if (!AllowPaning && forwardEvents != null && forwardEvents.onFingerDrag)
		{
			// The step grows with the finger's offset from screen centre, at 0.05 of the normal
			// sensitivity. It is added rather than subtracted, so the view drifts toward the edge
			// being touched.
			Vector2 panStep = sensitivity * 0.05f * FingerGestures.PixelDistanceScale * new Vector2(gesture.Position.x - Screen.width * 0.5f, gesture.Position.y - Screen.height * 0.5f);
			panStep *= Distance(Camera.main.fieldOfView, Camera.main.transform.position.y);
			Vector3 worldStep = panStep.x * _cachedTransform.right + panStep.y * _cachedTransform.forward;
			idealPos += worldStep;
		}
	}

	/// <summary>
	/// Rejects a touch when a ray from the UI camera hits the UI layer, or when a ray from the
	/// enabled overlay camera hits the Overlay or EditableOverlay layers.
	/// </summary>
	private bool ShouldProcessTouch(int fingerIndex, Vector2 position)
	{
		Ray uiRay = _uiCamera.ScreenPointToRay(position);
		Ray overlayRay = _overlayCamera.ScreenPointToRay(position);
		RaycastHit uiHit;
		Physics.Raycast(uiRay, out uiHit, float.PositiveInfinity, 1 << LayerMask.NameToLayer("UI"));
		RaycastHit overlayHit;
		Physics.Raycast(overlayRay, out overlayHit, float.PositiveInfinity, (1 << LayerMask.NameToLayer("Overlay")) | (1 << LayerMask.NameToLayer("EditableOverlay")));
		bool touchesUI = uiHit.collider != null;
		bool touchesOverlay = _overlayCamera.enabled && overlayHit.collider != null;
		return !touchesUI && !touchesOverlay;
	}

	private void Start()
	{
		_cachedTransform = base.transform;
		_uiCamera = GameObject.FindGameObjectWithTag("UICamera").GetComponent<Camera>();
		_overlayCamera = GameObject.FindGameObjectWithTag("OverlayCamera").GetComponent<Camera>();
		if (_uiCamera != null && _overlayCamera != null)
		{
			// The filter is global to FingerGestures, so it affects every recognizer, not only
			// this component's.
			FingerGestures.GlobalTouchFilter = ShouldProcessTouch;
		}
		// Starting the target at the current position keeps the first Update from moving the
		// pivot.
		idealPos = _cachedTransform.position;
		// A missing recognizer disables this component, but SetDefaults still runs below.
		if (!base.GetComponent<DragRecognizer>())
		{
			Debug.LogWarning(string.Format("{0}: No drag recognizer found on {1} . Disabling TBPan.", GetType().Name, base.name));
			base.enabled = false;
		}
		if (!base.GetComponent<PinchRecognizer>())
		{
			Debug.LogWarning(string.Format("{0}: No pinch recognizer found on {1} . Disabling TBPinchZoom.", GetType().Name, base.name));
			base.enabled = false;
		}
		SetDefaults();
	}

	private void Update()
	{
		if (AllowPaning)
		{
			if (dragGesture != null && dragGesture.DeltaMove.SqrMagnitude() > 0f)
			{
				// Each frame's finger delta is scaled by Distance for the camera's field of view
				// and height. Pans therefore cover more ground the higher the camera sits.
				Vector2 dragStep = sensitivity * FingerGestures.PixelDistanceScale * dragGesture.DeltaMove;
				dragStep *= Distance(Camera.main.fieldOfView, Camera.main.transform.position.y);
				Vector3 worldStep = dragStep.x * _cachedTransform.right + dragStep.y * _cachedTransform.forward;
				idealPos -= worldStep;
				if (this.OnPan != null)
				{
					this.OnPan(this, worldStep);
				}
			}
			else if (lastDragGesture != null)
			{
				// Momentum step: the last frame's delta times dragEndDistanceMultiplier, 3 by
				// default. It is applied once because lastDragGesture is cleared straight after.
				Vector2 lastDragStep = sensitivity * FingerGestures.PixelDistanceScale * lastDragGesture.DeltaMove;
				lastDragStep *= Distance(Camera.main.fieldOfView, Camera.main.transform.position.y) * dragEndDistanceMultiplier;
				lastDragGesture = null;
				Vector3 lastWorldStep = lastDragStep.x * _cachedTransform.right + lastDragStep.y * _cachedTransform.forward;
				idealPos -= lastWorldStep;
				if (this.OnPan != null)
				{
					this.OnPan(this, lastWorldStep);
				}
			}
		}
		// The clamp runs even when not panning, so targets set by FlyTo or TeleportTo are also
		// held inside moveArea.
		idealPos = ConstrainToMoveArea(idealPos);
		if (smoothSpeed > 0f)
		{
			// Full smoothing speed while dragging, a quarter otherwise. At 60 fps with smoothSpeed
			// 20, the lerp factor is about 0.33 versus about 0.08.
			if (dragGesture != null)
			{
				_cachedTransform.position = Vector3.Lerp(_cachedTransform.position, idealPos, Time.deltaTime * smoothSpeed);
			}
			else
			{
				_cachedTransform.position = Vector3.Lerp(_cachedTransform.position, idealPos, Time.deltaTime * smoothSpeed / 4f);
			}
		}
		else
		{
			_cachedTransform.position = idealPos;
		}
		if (AllowPinching)
		{
			switch (zoomMethod)
			{
			case ZoomMethod.Position:
				if (zoomSmoothSpeed > 0f)
				{
					// Target is DefaultPos plus ZoomAmount units along the camera's forward
					// direction in pivot space, so a positive zoom moves the camera forward.
					Camera.main.transform.localPosition = Vector3.Lerp(Camera.main.transform.localPosition, DefaultPos + ZoomAmount * _cachedTransform.InverseTransformDirection(Camera.main.transform.forward), Time.deltaTime * zoomSmoothSpeed);
				}
				else
				{
					Camera.main.transform.localPosition = DefaultPos + ZoomAmount * _cachedTransform.InverseTransformDirection(Camera.main.transform.forward);
				}
				for (int j = 0; j < cameras.Length; j++)
				{
					cameras[j].transform.localPosition = Camera.main.transform.localPosition;
				}
				break;
			case ZoomMethod.FOV:
			{
				if (Camera.main.orthographic)
				{
					// Evaluates to twice DefaultOrthoSize minus ZoomAmount. With 6 and a zoom of
					// 2, this gives 10.
					Camera.main.orthographicSize = DefaultOrthoSize - ZoomAmount + DefaultOrthoSize;
					for (int l = 0; l < cameras.Length; l++)
					{
						cameras[l].orthographicSize = Camera.main.orthographicSize;
					}
					break;
				}
				// A larger ZoomAmount narrows the view. With defaultFov 35 and a zoom of 5 this
				// gives 30, and the floor of 0.1 keeps it positive.
				Camera.main.fieldOfView = Mathf.Max(defaultFov - ZoomAmount, 0.1f);
				for (int k = 0; k < cameras.Length; k++)
				{
					cameras[k].fieldOfView = Camera.main.fieldOfView;
				}
				break;
			}
			}
		}
		if (!AllowRotating)
		{
			return;
		}
		if (rotateSmoothSpeed > 0f)
		{
			// Only yaw is driven; pitch and roll of the pivot are forced to zero.
			_cachedTransform.localRotation = Quaternion.Slerp(_cachedTransform.localRotation, Quaternion.Euler(0f, rotateAmount, 0f), Time.deltaTime * rotateSmoothSpeed);
		}
		else
		{
			_cachedTransform.localEulerAngles = new Vector3(0f, rotateAmount, 0f);
		}
	}

	/// <summary>
	/// Projects a point onto the pivot's local horizontal plane through its origin.
	/// </summary>
	public Vector3 ConstrainToPanningPlane(Vector3 p)
	{
		Vector3 p2 = _cachedTransform.InverseTransformPoint(p);
		p2.y = 0f;
		return _cachedTransform.TransformPoint(p2);
	}

	/// <summary>
	/// viewOffsetY is in viewport units, so 0.1 shifts the point a tenth of the screen height.
	/// Setting both the position and idealPos moves the pivot without easing.
	/// </summary>
	public void TeleportTo(Vector3 worldPos, float viewOffsetY = 0f)
	{
		Vector3 viewportPoint = Camera.main.WorldToViewportPoint(worldPos);
		viewportPoint.y += viewOffsetY;
		Vector3 p = Camera.main.ViewportToWorldPoint(viewportPoint);
		_cachedTransform.position = (idealPos = ConstrainToPanningPlane(p));
	}

	/// <summary>
	/// Sets only the target; Update eases the pivot there.
	/// </summary>
	public void FlyTo(Vector3 worldPos, float viewOffsetY = 0f)
	{
		Vector3 viewportPoint = Camera.main.WorldToViewportPoint(worldPos);
		viewportPoint.y += viewOffsetY;
		Vector3 p = Camera.main.ViewportToWorldPoint(viewportPoint);
		idealPos = ConstrainToPanningPlane(p);
	}

	/// <summary>
	/// Clamps each axis to the collider's world bounds. It returns p unchanged when moveArea is
	/// unassigned.
	/// </summary>
	public Vector3 ConstrainToMoveArea(Vector3 p)
	{
		if ((bool)moveArea)
		{
			Vector3 min = moveArea.bounds.min;
			Vector3 max = moveArea.bounds.max;
			p.x = Mathf.Clamp(p.x, min.x, max.x);
			p.y = Mathf.Clamp(p.y, min.y, max.y);
			p.z = Mathf.Clamp(p.z, min.z, max.z);
		}
		return p;
	}

	private void OnDrawGizmos()
	{
		Vector3 position = base.transform.position;
		// Marks the pivot's ground point at y = 0.
		Gizmos.DrawWireSphere(new Vector3(position.x, 0f, base.transform.position.z), 0.1f);
	}

	/// <summary>
	/// Full height is 2·d·tan(fov/2). A fov of 90 at distance 5 gives 10.
	/// </summary>
	public static float FrustumHeight(float fov, float distance)
	{
		return 2f * distance * Mathf.Tan((float)((double)fov * (Math.PI / 180.0)) * 0.5f);
	}

	/// <summary>
	/// Inverse of FrustumHeight. A fov of 90 with height 10 gives 5; Update passes the camera's
	/// world y as height.
	/// </summary>
	public static float Distance(float fov, float height)
	{
		return height * 0.5f / Mathf.Tan((float)((double)fov * (Math.PI / 180.0)) * 0.5f);
	}

	/// <summary>
	/// Inverse of FrustumHeight in degrees, where 57.29578 is degrees per radian. A height of 10 at
	/// distance 5 gives 90.
	/// </summary>
	public static float FOV(float height, float distance)
	{
		return 2f * Mathf.Atan(height * 0.5f / distance) * 57.29578f;
	}
}
