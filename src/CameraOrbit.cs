/*
 * Plays a scripted camera move on key presses. Space runs a coroutine that glides toward the
 * target while pitching down and narrowing the field of view, then yaws in place. The coroutine
 * disables Controller, which stays off until R re-enables it and restores the field of view read
 * at Start. P cycles Controller.RotateAmount through fixed angles.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class CameraOrbit : MonoBehaviour {
	public GameObject Target;
	public CameraController Controller;
	public Camera TheCamera;
	IEnumerator stepper;
	float delta = 0;
	public float FOV = 0;
	
	public float time_Zoom = 1f;
	public float time_Orbit = 2f;
	
	public float TargetFOV = 19;
	/// <summary>
	/// P steps through these in order, and after 135 the index wraps back to -135.
	/// </summary>
	private float[] pos = new float[]{-135, -90, -45, 0, 45, 90, 135};
	public float HeightOffset = 0;
	int index;
	void Start () {
		FOV = TheCamera.fieldOfView;
	}
	
	// Update is called once per frame
	void Update () {
		if(Input.GetKeyUp(KeyCode.Space)){
			StartOrbit();
		}
		else if(Input.GetKeyUp(KeyCode.R)){
			Controller.enabled = true;
			TheCamera.fieldOfView = FOV;
		}
		else if(Input.GetKeyUp(KeyCode.P)){
			Controller.RotateAmount = pos[index];
			index ++;
			if(index == pos.Length)index = 0;
		}
		if(stepper != null)
		{
			//And move it to the next step
			if( !stepper.MoveNext()) {
				//Iteration is complete, remove it
				stepper = null;
			}
		}
	}
	
	IEnumerator PathStepper()
	{
		float acc = 0;
		int frames = 0;
		//Lock in mouse horizontal rotation
		Controller.enabled = false;
		
		float deltaX = 0;
		float deltaY = 0;
		float deltaZ = 0;
		Vector3 deltaV = new Vector3();
		Vector3 meWorld = this.transform.position;
		Vector3 targetWorld = Target.transform.position;
		deltaV = targetWorld - meWorld;
		// The horizontal move covers the full gap to the target, but the vertical move is always
		// HeightOffset - 1 units whatever the target's height, so with HeightOffset 0 the camera
		// drops one unit.
		deltaV.y = -1 + HeightOffset;
		// These are per-second rates that add up to the whole change over time_Zoom seconds when
		// multiplied by Time.deltaTime, e.g. -35 degrees of pitch. The loop checks the timer
		// before adding, so the last frame may carry each value slightly past its total.
		Vector3 unitStep = deltaV/time_Zoom;
		float deltax_ang = 0f;
		float angx_step = -35f/time_Zoom;
		float angy_step = -90f/time_Orbit;
		Vector3 angs = this.transform.localEulerAngles;
		float ang_xAcc = 0;
		float ang_yAcc = -45f;
		float fov_step = (TargetFOV - FOV)/time_Zoom;
		Vector3 acc_ang = new Vector3();
		while(acc < time_Zoom)
		{
			//Run timer
			acc += Time.deltaTime;
			frames++;
			//Set new position
			meWorld += unitStep*Time.deltaTime;
			this.transform.position = meWorld;
			
			//Rotate around x-axis
			acc_ang.x += angx_step*Time.deltaTime;
			this.transform.localEulerAngles = angs + acc_ang;
			
			TheCamera.fieldOfView += fov_step*Time.deltaTime;
			
			//Return time
			yield return acc;
		
		}
		// The orbit phase restarts the timer and turns only the yaw, about -90 degrees over
		// time_Orbit seconds, keeping the pitch reached earlier.
		acc = 0;
		//Orbit
		while(acc < time_Orbit){
			acc += Time.deltaTime;
			frames++;
			acc_ang.y += angy_step *Time.deltaTime;
			transform.localEulerAngles = angs + acc_ang;
			yield return acc;
		}
		Debug.Log("Frames:" + frames);
		yield break;

	}
	[ContextMenu("ExecuteOrbit")]
	public void StartOrbit()
	{
		if(Target != null && Controller != null)
		{
			//Create a new iteration
			StartCoroutine(PathStepper());
		}
	}
	[ContextMenu("GetMyWorld")]
	public void MyWorld(){
		Debug.Log("My World:" + this.transform.position);
	}
	[ContextMenu("GetTargetWorld")]
	public void TargetWorld(){
		Debug.Log("My Target World:" + Target.transform.position);
	}
	[ContextMenu("Set45")]
	public void Set45(){
		Controller.RotateAmount = 45;
	}
	[ContextMenu("Setn45")]
	public void Setn45(){
		Controller.RotateAmount = -45;
	}
	[ContextMenu("Setn90")]
	public void Setn90(){
		Controller.RotateAmount = -90;
	}
	[ContextMenu("Set90")]
	public void Set90(){
		Controller.RotateAmount = 90;
	}
	[ContextMenu("Orbit")]
	public void Orbit(){
		
		
	}
	
}
