/*
 * Builds an axis-aligned box around the object and stores its center and eight corners in public
 * fields. The box comes from the object's collider, or else from the renderer bounds of every mesh
 * under it. Start fills the fields once, so UpdateCorners must be called again for them to follow
 * movement. Update draws the box's twelve edges while IsDebug is set, and AdjustCamera centers the
 * layer's camera on the box.
 */
using System.Linq;
using UnityEngine;

public class CalculateBounds : MonoBehaviour {
	public bool IsDebug = false;
	public bool ColliderBased = true;
    public Vector3 Center = Vector3.zero;
    /// <summary>
    /// Indices 0 to 3 are the top corners (+y) and 4 to 7 the bottom ones. Each group runs
    /// front-right, front-left, back-left, back-right, with front as +z and right as +x.
    /// </summary>
    public Vector3[] Corners = new Vector3[(int)(4 * 2)];

    private Quaternion quaternion = Quaternion.identity;

    private Vector3 topFrontLeft;	
	private Vector3 topFrontRight;	
	private Vector3 topBackLeft;	
	private Vector3 topBackRight;	
	
	private Vector3 bottomFrontLeft;
	private Vector3 bottomFrontRight;
	private Vector3 bottomBackLeft;
	private Vector3 bottomBackRight;

	
	// Use this for initialization
	void Start () {
		UpdateCorners();
	}

	public void UpdateCorners()
	{
	

        Bounds b;

	    Collider coll;

        if (ColliderBased && (coll = this.GetComponent<Collider>()) != null)
        {
            b = coll.bounds;
        }
        else
        {
            // The box starts with zero size at the object's position, so the pivot is always
            // inside the result. With no MeshFilter children, all eight corners equal that
            // position.
            b = new Bounds(transform.position, Vector3.zero);

            var meshFilters = GetComponentsInChildren<MeshFilter>();
            
            foreach (MeshFilter mf in meshFilters)
            {
                b.Encapsulate(mf.renderer.bounds);
            }
        }

        Center = b.center;
        // Each corner is the center plus the half-size with its signs flipped per axis, e.g.
        // center (0,0,0) and extents (1,2,3) give Corners[6] = (-1,-2,-3). The identity rotation
        // leaves these offsets unrotated.
        var extents = b.extents;

        //world 

	    Corners[0] = topFrontRight = Center + quaternion*Vector3.Scale(extents, new Vector3(1, 1, 1));
        Corners[1] = topFrontLeft = Center + quaternion*Vector3.Scale(extents, new Vector3(-1, 1, 1));
        Corners[2] = topBackLeft = Center + quaternion*Vector3.Scale(extents, new Vector3(-1, 1, -1));
        Corners[3] = topBackRight = Center + quaternion*Vector3.Scale(extents, new Vector3(1, 1, -1));
        
        Corners[4] = bottomFrontRight = Center + quaternion*Vector3.Scale(extents, new Vector3(1, -1, 1));
        Corners[5] = bottomFrontLeft = Center + quaternion*Vector3.Scale(extents, new Vector3(-1, -1, 1));
        Corners[6] = bottomBackLeft = Center + quaternion*Vector3.Scale(extents, new Vector3(-1, -1, -1));
        Corners[7] = bottomBackRight = Center + quaternion*Vector3.Scale(extents, new Vector3(1, -1, -1));
        
	}
	
	// Update is called once per frame
	void Update () {

		if(IsDebug)
		{
	    Debug.DrawLine(topFrontLeft, topFrontRight);
	    Debug.DrawLine(bottomFrontLeft, bottomFrontRight);
	    Debug.DrawLine(topBackLeft, topBackRight);
	    Debug.DrawLine(bottomBackLeft, bottomBackRight);
	    
	    Debug.DrawLine(topFrontLeft, topBackLeft);
	    Debug.DrawLine(topFrontRight, topBackRight);
	    Debug.DrawLine(bottomFrontLeft, bottomBackLeft);
	    Debug.DrawLine(bottomFrontRight, bottomBackRight);
	        
	    Debug.DrawLine(topFrontLeft, bottomFrontLeft);
	    Debug.DrawLine(topFrontRight, bottomFrontRight);
	    Debug.DrawLine(topBackLeft, bottomBackLeft);
	    Debug.DrawLine(topBackRight, bottomBackRight);
		}
	}

    void AdjustCamera()
    {
        var uiCam = NGUITools.FindCameraForLayer(gameObject.layer);

        if (uiCam == null)
            return;

        uiCam.transform.position = new Vector3(Center.x, Center.y, uiCam.transform.position.z);
        uiCam.transform.LookAt(Center);

        var vp = Corners.Select(x => UnityEngine.Camera.main.WorldToViewportPoint(x)).ToArray();
        var min = vp.Min(v => v.y);
        var max = vp.Max(v => v.y);

        // Scales the current size by the box's vertical span in main-camera viewport units, so a
        // span from 0.2 to 0.7 halves it.
        uiCam.orthographicSize = (max - min)*uiCam.orthographicSize;
        

    }
}
