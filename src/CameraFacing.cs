/*
 * Billboards the object toward the camera that renders its layer, or the main camera if none does,
 * by copying that camera's rotation. With a pivot set, the object tracks the pivot's x and z at
 * height offsetY. Without one, pivot becomes the object itself and it never moves.
 */
using UnityEngine;

public class CameraFacing : MonoBehaviour {

	private Transform _cachedTransform;
	private Camera _cam;
	private Transform _cameraTransform;
	public Transform pivot;
	public float offsetY;
	
	public bool reverseFace = true;
	
	void Awake()
	{
		_cachedTransform = transform;
		if(_cameraTransform == null){
			UICamera uiCam = UICamera.FindCameraForLayer(gameObject.layer);
			
			if(uiCam != null) {
				_cam = uiCam.camera;
				
			}
			else {
				_cam = Camera.main.camera;
			}
			
			_cameraTransform = _cam.transform;
		}
	}
	
	void Start()
	{
		FaceCamera();
		if(pivot != null)FollowTarget();
		else pivot = _cachedTransform;
	}
	
	public void FollowTarget()
	{
		_cachedTransform.position = new Vector3(pivot.position.x, offsetY, pivot.position.z);
	}
	
	public void FaceCamera()
	{
		_cachedTransform.rotation = _cameraTransform.rotation;
	}

	void LateUpdate() {
		Vector3 pos = _cam.WorldToViewportPoint(_cachedTransform.position);
		// Re-faces only while the object is within the viewport plus a 0.1 margin on each side.
		if(pos.x > -0.1f && pos.x < 1.1f && pos.y < 1.1f && pos.y > -0.1f 
			&& _cachedTransform.rotation != _cameraTransform.rotation)FaceCamera();
		if(pivot != null && (_cachedTransform.position.x != pivot.position.x || _cachedTransform.position.z != pivot.position.z))FollowTarget();
	}
}
