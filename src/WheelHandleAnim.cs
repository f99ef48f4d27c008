/*
 * Each frame, spins the wheel handle about its local X axis by wheelSpeed degrees and scrolls the
 * rope texture sideways by ropeSpeed.
 */
using UnityEngine;

public class WheelHandleAnim : MonoBehaviour {
	public Transform wheelHandler ;
	public GameObject Rope ;
	float _wheel ;
	public float wheel {
		get {return _wheel ;}
		set {_wheel = value ;

			// Wrap example: 367 becomes 360 − 367 = −7.
			if (Mathf.Abs(_wheel)> 360) {
				_wheel = 360 - Mathf.Abs(_wheel) ;
			}

			wheelHandler.localRotation = Quaternion.Euler(_wheel,0,0) ;


		}
	}

	public float wheelSpeed = 7f;
	public float ropeSpeed = -0.01f;

	float ropePos
	{
		get { return Rope.renderer.material.mainTextureOffset.x ;}
		set {Rope.renderer.material.mainTextureOffset = new Vector2(value,0);}
	}
	
	void Start () 
	{
		wheel = 0 ;
		ropePos = 0 ;
	
	}
	
	
	void Update () 
	{
		wheel+= wheelSpeed;
		ropePos += ropeSpeed;
	
	}
}
