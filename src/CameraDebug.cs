/*
 * Each frame, moves local zoomLevel units along its own forward direction, expressed in this
 * object's space.
 */
using UnityEngine;

public class CameraDebug : MonoBehaviour {

	public GameObject local;

	public float zoomLevel = 0;

	void Start () {
	
	}
	
	void Update () {
		local.transform.localPosition = zoomLevel * transform.InverseTransformDirection(local.transform.forward);
	}
}
