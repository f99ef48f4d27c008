/*
 * Each frame, including in the editor, walks every descendant transform, drawing a white line from
 * each parent to its child and the child's rotated axes in red, green and blue.
 */
using UnityEngine;

[ExecuteInEditMode]
public class BoneDebug : MonoBehaviour
{
	private void DrawBone(Transform t)
	{
		foreach (Transform c in t)
		{
			float length = 0.05f;

			Vector3 dx = new Vector3(length, 0, 0);
			Vector3 dy = new Vector3(0, length, 0);
			Vector3 dz = new Vector3(0, 0, length);

			dx = c.rotation * dx;
			dy = c.rotation * dy;
			dz = c.rotation * dz;

			// Blends endpoints 0.1/0.9 to trim 10% off each end of the parent-child span.
			Debug.DrawLine(t.position * 0.1f + c.position * 0.9f, t.position * 0.9f + c.position * 0.1f, Color.white);
			Debug.DrawLine(c.position, c.position + dx, Color.red);
			Debug.DrawLine(c.position, c.position + dy, Color.green);
			Debug.DrawLine(c.position, c.position + dz, Color.blue);

			DrawBone(c);
		}
	}

	private void Update()
	{
		DrawBone(transform);
	}
}
