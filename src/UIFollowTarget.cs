using UnityEngine;

/// <summary>
/// Attaching this script to a widget will make it follow the specified target.
/// </summary>

[AddComponentMenu("NGUI/Tween/UI Follow Target")]
public class UIFollowTarget : MonoBehaviour {
	/// <summary>
	/// Target object to follow.
	/// </summary>

	
	public Transform target;
	public Vector3 offset;
    public Camera mainCam;            // control the position of the UIWidget , TextMeshObject.
	public Camera cameraToUse;

	private bool isVisible=true;
	private Transform tr;
	private Camera uiCam;
	private Vector3 pos;

	public bool useMainCamera=true;
	

	void Awake () { tr = transform; }

	void Start () 
	{
		Init ();
	}

	/// <summary>
	/// Does nothing without a target; cameras are resolved only here, so call again after setting
	/// one.
	/// </summary>
	public  void Init()
	{
		if (target) 
		{
			if(useMainCamera)
			{
            	mainCam = Camera.main;
			}
			else
			{
				mainCam = cameraToUse;
			}
		
            uiCam = NGUITools.FindCameraForLayer(gameObject.layer);
		}
    }

	void LateUpdate()
	{
		if (target == null)return ;


		pos = mainCam.WorldToViewportPoint(target.position);

		// Visible only in front of the camera and strictly inside the viewport.
		bool su= pos.z > 0f && pos.x > 0f && pos.x <1.0 && pos.y > 0f && pos.y <1.0f;



		// Widgets are toggled only on a change, not every frame.
		if( isVisible != su)
		{
			isVisible = su ;
			var  child= gameObject.GetComponentsInChildren<UIWidget>();
			foreach( var node in child)
			{
				node.enabled = isVisible ;
			}
		}

		if( !isVisible) 
		{
			return;
		}

		pos = uiCam.ViewportToWorldPoint(pos);
		// Fixed z puts every label on one plane regardless of target depth.
		pos.z =-6.25e-3f;
		tr.position = pos + offset;
	}
}
