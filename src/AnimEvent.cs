/*
 * Holds one animation event's settings: a name, a fire time as a fraction of clip length, a type,
 * and the method, effect, target and rotation it uses. Init must run before Reset, because Reset
 * restores the fire time that Init saved.
 */
using System;
using UnityEngine;

[Serializable]
public class AnimEvent
{
	public string name;
	
	[NonSerialized]
	public int nameHash;

	public int layer = 0;// not using currently
	
	public float fireTime = 0.0f; // % of total clip length [0-1]
		
	public enum AnimEventType
	{
		SendMessage = 0,
		Blood = 1,
		Pos = 2,
		Pos2 = 3
	}

	public AnimEventType eventType = AnimEventType.SendMessage;

	public string MethodCall = "OnAnimatorEventFinish";
	public GameObject effect;
	public Transform target;
	public bool 	castToSurface = false;

	public enum Rotation
	{
		Default = 0,
		TargetRot = 1,
		RotWithSurface = 2
	}
	public Rotation rotation = Rotation.Default;

	private float defaultFireTime;
	public  float DefaultFireTime { get { return defaultFireTime; } }
	
	public void Init()
	{
		nameHash = Animator.StringToHash(name);

		defaultFireTime = fireTime;
	}
	
	public void Reset()
	{
		fireTime = defaultFireTime;
	}
}
