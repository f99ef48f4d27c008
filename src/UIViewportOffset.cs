using UnityEngine;

/// <summary>
/// Keeps the screen positions of two anchors that mark out the band of the screen a camera should
/// fill, for cameras that frame a target inside part of the screen rather than the whole of it.
/// </summary>
public class UIViewportOffset : MonoBehaviour
{
	public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;

	public Vector3 tl_screen;
	public Vector3 br_screen;

	void Start()
	{
		if (sourceCamera == null) sourceCamera = Camera.main;
	}

	public void Update()
	{
		if (topLeft != null && bottomRight != null)
		{
			tl_screen = sourceCamera.WorldToScreenPoint(topLeft.position);
			br_screen = sourceCamera.WorldToScreenPoint(bottomRight.position);
		}
	}
}
