/*
 * Frames an avatar with this object's perspective camera, either at once or through HOTween
 * tweens. Each ZoomTo method records the mode in CameraZoomingAt, picks a camera height y and
 * distance z, and passes them to CalculatePositionAndRotation, which aims a temporary copy at the
 * shared _bounds; the camera's local position and near and far clip planes then move to the
 * result. Face and whole-body zooms first store the avatar's bounds in _bounds and enlarge the
 * bounding-sphere radius by how much screen height a UIViewportOffset on the same object leaves
 * free. Update and ResetZoom call the same methods.
 */
#define EVDAFEN_DEBUG_TRACE

using UnityEngine;
using Holoville.HOTween;
using Cirrious.CrossCore;

public class CharacterCameraController : MonoBehaviour
{
	public EvdaFen.Efa.Character avatar;
	
	/// <summary>
	/// One-shot inspector switches: Update clears each one on the frame it sees it and runs the
	/// matching zoom with a linear transition.
	/// </summary>
	public bool ZoomFace;
	public bool ZoomBody;
	public bool ZoomWholeBody;
	
	/// <summary>
	/// Gates the Mvx trace and error output below, except the zero-height error in ZoomToWholeBody,
	/// which is logged whether or not this is set.
	/// </summary>
	public bool Debug;
	
	/// <summary>
	/// Written by ZoomToFace from the viewport offset's width and height, before the zero-height
	/// check.
	/// </summary>
	public Vector2 Size = new Vector2();
	/// <summary>
	/// Duration in seconds of every tween the zoom methods start.
	/// </summary>
	public float TweenTime = 1f;

	public enum ZoomingAt
	{
		WholeBody,
		Face,
		Top,
		Body,
		Leg
	}
	
	public ZoomingAt CameraZoomingAt;
	
	/// <summary>
	/// Only the most recent tweens are held, so that an instant zoom can kill ones still running
	/// from an earlier linear zoom.
	/// </summary>
	Tweener tweener_pos;
	Tweener tweener_near;
	Tweener tweener_far;
	
	/// <summary>
	/// Set by ZoomToFace and ZoomToWholeBody; CalculatePositionAndRotation aims at its center and
	/// the gizmo draws it. ZoomToBody does not refresh it, so it aims at whichever bounds were
	/// stored last, or at the origin if none were.
	/// </summary>
	Bounds _bounds = new Bounds();
	
	public enum Transition
	{
		None,
		Linear
	}
	
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		// The checks run in this order, so if several switches are set in one frame all the
		// matching zooms start and ZoomToBody's mode is the one left in CameraZoomingAt.
		if(ZoomFace)
		{
			ZoomFace = !ZoomFace;
			ZoomToFace(Transition.Linear);
		}
		
		if(ZoomWholeBody)
		{
			ZoomWholeBody = !ZoomWholeBody;
			ZoomToWholeBody(Transition.Linear);
		}
		
		if(ZoomBody)
		{
			ZoomBody = !ZoomBody;
			ZoomToBody(Transition.Linear);
		}
		
	}
	
	public void ResetZoom(Transition transition)
	{
		if(avatar != null)
		{
			// Top and Leg have no case, so resetting in those modes does nothing.
			switch(CameraZoomingAt)
			{
					case ZoomingAt.WholeBody: ZoomToWholeBody(transition); break;
					case ZoomingAt.Body: ZoomToBody(transition); break;
					case ZoomingAt.Face: ZoomToFace(transition); break;
			}
		}
	}

	public void ZoomToFace(Transition transition)
	{
		CameraZoomingAt = ZoomingAt.Face;
		
		if(avatar != null)
		{
			UIViewportOffset offsets = GetComponent<UIViewportOffset>();
			
			Bounds b = avatar.FaceBounds();
			_bounds = b;
			if(Debug)
				Cirrious.CrossCore.Mvx.TaggedTrace(GetType().Name, "FOV:" + camera.fieldOfView);
			
			// Half the vertical field of view: at distance z = radius / tan(half angle), the
			// radius spans exactly half the frame height.
			float fov = camera.fieldOfView/2f;
			if(Debug)
				Cirrious.CrossCore.Mvx.TaggedTrace(GetType().Name, "R:" + _bounds.extents.magnitude);
			
			float radius = _bounds.extents.magnitude;
			if(offsets != null)
			{
				if(Debug)
				{
					Cirrious.CrossCore.Mvx.TaggedTrace(GetType().Name, "Found UIViewport offset!!!!!");
					Cirrious.CrossCore.Mvx.TaggedTrace(GetType().Name, "tl_Screen:" + offsets.tl_screen);
					Cirrious.CrossCore.Mvx.TaggedTrace(GetType().Name, "br_Screen:" + offsets.br_screen);
				}
				
				//Calculate new radius
				
				float height = offsets.tl_screen.y - offsets.br_screen.y;
				float width = offsets.br_screen.x - offsets.tl_screen.x;
				
				Size.x = width;
				Size.y = height;
				
				// A viewport with nearly zero height would divide by zero below, so the zoom stops
				// here with the camera unmoved, though the mode and Size are already updated.
				if(Mathf.Abs(height) < 0.0001f)
					return;
				
				float half_h = height/2f ;
				
				float cam_center_ss_y = offsets.br_screen.y + half_h;
				
				if(Debug)
				{
					Cirrious.CrossCore.Mvx.TaggedTrace(GetType().Name, "cam_center screen y :" + cam_center_ss_y);
					Cirrious.CrossCore.Mvx.TaggedTrace(GetType().Name, "half Screen height:" + Screen.height/2);
					Cirrious.CrossCore.Mvx.TaggedTrace(GetType().Name, "old radius:" + radius);
					Cirrious.CrossCore.Mvx.TaggedTrace(GetType().Name, "new radius:" + radius*(Screen.height/2)/half_h);
				}
				
				// Scales the radius by half the screen height over half the free viewport height,
				// so a smaller viewport pushes the camera back. Screen.height/2 is integer
				// division. Example: radius 0.3, Screen.height 1080, viewport height 540 gives
				// 0.3*540/270 = 0.6.
				radius = radius*(Screen.height/2)/half_h;
			}
			
			float y = 1.6f;
			// Example: radius 0.6 with fieldOfView 60 gives fov 30 and z = 0.6/tan(30°) ≈ 1.04, so
			// the clip planes become 0.01 and about 3.04.
			float z = (radius/Mathf.Tan(fov*Mathf.Deg2Rad));
			if(Debug)
				Cirrious.CrossCore.Mvx.TaggedTrace(GetType().Name, "Z:" + z + ":" + radius + ":"+ fov);
			
			Vector3 tpos;
			Quaternion trot;
			CalculatePositionAndRotation(y, z, out tpos, out trot);
			
			trot = Quaternion.identity;
			
			// Linear tweens position and clip planes over TweenTime and leaves rotation alone; any
			// other transition first kills running tweens so they cannot keep overwriting the
			// values set at once.
			if(transition == Transition.Linear)
			{
				tweener_pos = HOTween.To(transform, TweenTime, "localPosition", tpos);
				
				tweener_near = HOTween.To(camera, TweenTime, "nearClipPlane", GetNearClipPlane(z));
				tweener_far = HOTween.To(camera, TweenTime, "farClipPlane", GetFarClipPlane(z));
			}
			else
			{
				if(tweener_pos != null)
					tweener_pos.Kill();
				
				if(tweener_near != null)
					tweener_near.Kill();
				
				if(tweener_far != null)
					tweener_far.Kill();
				
				transform.localPosition = tpos;
				transform.localRotation = trot;
				
				camera.nearClipPlane = GetNearClipPlane(z);
				camera.farClipPlane = GetFarClipPlane(z);
			}
		}
	}
	
	/// <summary>
	/// Copies this object, places the copy at the current local x with the given y and -z, turns it
	/// toward _bounds.center and reads back its position and rotation. The copy has no parent, so
	/// its local values are world values, and LookAt only rotates, so tpos is the vector assigned.
	/// The copy is destroyed immediately so it never takes part in a later frame.
	/// </summary>
	void CalculatePositionAndRotation(float y, float z, out Vector3 tpos, out Quaternion trot)
	{
		Transform t = GameObject.Instantiate(transform, transform.position, transform.rotation) as Transform;
		
		t.localPosition = new Vector3(transform.localPosition.x, y, -z);
		
		
		t.LookAt(_bounds.center);
		tpos = t.localPosition;
		
		trot = t.localRotation;
		
		DestroyImmediate(t.gameObject);
	}
	
	public void ZoomToBody(Transition transition)
	{
		// The mode is recorded even when no avatar is set, so a later ResetZoom repeats this zoom.
		CameraZoomingAt = ZoomingAt.Body;
		if(avatar == null && Debug)
			Cirrious.CrossCore.Mvx.TaggedError(GetType().Name, "Not zooming no avatar set!!!!");
		
		if(avatar != null)
		{
			if(Debug)
				Cirrious.CrossCore.Mvx.TaggedError(GetType().Name, "Zoom to body:" + avatar.name);
			
			// Fixed framing: height 1.45 and distance 10, giving clip planes 8 and 12.
			float y = 1.45f;
			float z = 10;
			
			Vector3 tpos;
			Quaternion trot;
			CalculatePositionAndRotation(y, z, out tpos, out trot);
			
			if(transition == Transition.Linear)
			{
				tweener_pos = HOTween.To(transform, TweenTime, "localPosition", tpos);
			
				tweener_near = HOTween.To(camera, TweenTime, "nearClipPlane", GetNearClipPlane(z));
				tweener_far = HOTween.To(camera, TweenTime, "farClipPlane", GetFarClipPlane(z));
			
			}
			else
			{
				if(tweener_pos != null)
					tweener_pos.Kill();
				
				if(tweener_near != null)
					tweener_near.Kill();
				
				if(tweener_far != null)
					tweener_far.Kill();
				
				transform.localPosition = tpos;
				transform.localRotation = Quaternion.identity;
				camera.nearClipPlane = GetNearClipPlane(z);
				camera.farClipPlane = GetFarClipPlane(z);
			}
		}
	}
	
	public void ZoomToWholeBody(Transition transition)
	{
		CameraZoomingAt = ZoomingAt.WholeBody;
		if(avatar == null && Debug)
			Cirrious.CrossCore.Mvx.TaggedError(GetType().Name, "Not zooming no avatar set!!!!");
		
		if(avatar != null)
		{
			
			if(Debug)
				Cirrious.CrossCore.Mvx.TaggedError(GetType().Name, "Zoom to WholeBody:" + avatar.name);
			
			//Using bounds
			UIViewportOffset offsets = GetComponent<UIViewportOffset>();
			
			Bounds b = avatar.FullBodyBounds();
			_bounds = b;
			if(Debug)
				Cirrious.CrossCore.Mvx.TaggedTrace(GetType().Name, "FOV:" + camera.fieldOfView);
			
			float fov = camera.fieldOfView/2f;
			if(Debug)
				Cirrious.CrossCore.Mvx.TaggedTrace(GetType().Name, "R:" + _bounds.extents.magnitude);
			
			float radius = _bounds.extents.magnitude;
			if(offsets != null)
			{
				// Runs before tl_screen and br_screen are read, unlike in ZoomToFace.
				offsets.Update();
					
				if(Debug)
				{
					Cirrious.CrossCore.Mvx.TaggedError(GetType().Name, "Found UIViewport offset!!!!!:" + avatar.name);
					Cirrious.CrossCore.Mvx.TaggedError(GetType().Name, "tl_Screen:" + offsets.tl_screen + ":" + Screen.width);
					Cirrious.CrossCore.Mvx.TaggedError(GetType().Name, "br_Screen:" + offsets.br_screen + ":" + Screen.height);
				}
				
				//Calculate new radius
				float height = offsets.tl_screen.y - offsets.br_screen.y;
				
				if(Mathf.Abs(height) < 0.0001f)
				{
					// The zoom is abandoned here with the camera unmoved.
					Cirrious.CrossCore.Mvx.TaggedError(GetType().Name, "Height seems to be fucked!!!!!:" + height + ":" + avatar.name);
					return;
				}

					float half_h = height/2f ;
					
					float cam_center_ss_y = offsets.br_screen.y + half_h;
					
					if(Debug)
					{
						Cirrious.CrossCore.Mvx.TaggedTrace(GetType().Name, "cam_center screen y :" + cam_center_ss_y);
						Cirrious.CrossCore.Mvx.TaggedTrace(GetType().Name, "half Screen height:" + Screen.height/2);
						Cirrious.CrossCore.Mvx.TaggedTrace(GetType().Name, "old radius:" + radius);
						Cirrious.CrossCore.Mvx.TaggedTrace(GetType().Name, "new radius:" + radius*(Screen.height/2)/half_h);
					}
					
					radius = radius*(Screen.height/2)/half_h;
				
			}
			
			// Camera height comes from the avatar rather than a constant.
			float y = avatar.CameraFullBodyHeight;
			
			float z = (radius/Mathf.Tan(fov*Mathf.Deg2Rad));
			
			// The distance used is a fixed 18.5, giving clip planes 16.5 and 20.5.
			z = 18.5f;
			
			
			if(Debug)
				Cirrious.CrossCore.Mvx.TaggedTrace(GetType().Name, "Z:" + z + ":" + radius + ":"+ fov);
			
			Vector3 tpos;
			Quaternion trot;
			CalculatePositionAndRotation(y, z, out tpos, out trot);
			
			if(transition == Transition.Linear)
			{
				tweener_pos = HOTween.To(transform, TweenTime, "localPosition", tpos);
			
				tweener_near = HOTween.To(camera, TweenTime, "nearClipPlane", GetNearClipPlane(z));
				tweener_far = HOTween.To(camera, TweenTime, "farClipPlane", GetFarClipPlane(z));
			
			}
			else
			{
				if(tweener_pos != null)
					tweener_pos.Kill();
				
				if(tweener_near != null)
					tweener_near.Kill();
				
				if(tweener_far != null)
					tweener_far.Kill();
				
				transform.localPosition = tpos;
				transform.localRotation = Quaternion.identity;
				camera.nearClipPlane = GetNearClipPlane(z);
				camera.farClipPlane = GetFarClipPlane(z);
				
			}
		}
	}
	
	/// <summary>
	/// Near plane sits 2 units in front of the target distance, floored at 0.01 so it stays
	/// positive; z = 1 gives 0.01.
	/// </summary>
	float GetNearClipPlane(float z)
	{
		return Mathf.Max(0.01f, z - 2f);
	}
	
	/// <summary>
	/// Far plane sits 2 units past the target distance, so together with the near plane this keeps
	/// a 4-unit-deep slab around it, less when near is floored.
	/// </summary>
	float GetFarClipPlane(float z)
	{
		return z + 2f;
	}
	
	/// <summary>
	/// Draws the stored _bounds as the sphere the fitting uses, with its unscaled radius, only
	/// while this object is selected in the editor.
	/// </summary>
	void OnDrawGizmosSelected()
	{
		if(avatar != null)
		{
			Vector3 tpos = _bounds.center;
			float radius = _bounds.extents.magnitude;
			
			Gizmos.color = Color.white;
			Gizmos.DrawWireSphere(tpos, radius);
		}
	}
}
