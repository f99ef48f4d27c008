/*
 * Repeatedly shakes a target's local rotation or position with HOTween, using randomized settings
 * from ShakeConfig. Enabling records the target's local rotation and position and, with autoShake,
 * starts a coroutine that loops shakes; disabling stops them and restores the recorded pose.
 */
using System;
using System.Collections;
using Holoville.HOTween;
using UnityEngine;

/// <summary>
/// Shake target.
/// </summary>
public class ShakeTarget : MonoBehaviour
{
	public GameObject target;
	public ShakeConfig shakeConfig;
	public bool autoShake = true;
	
	/// <summary>
	/// Shakes left to play, or -1 for endless.
	/// </summary>
	private int currentCount;

	private Quaternion _rotation;
	private Vector3 _position;
	
	public enum ShakeMethod
	{
		localEulerAngles,
		localPosition
	}
	
	/// <summary>
	/// 晃動設定
	/// </summary>
	[Serializable]
	public class ShakeConfig
	{
		public ShakeMethod method;
		public float delayMin = 3.0f;
		public float delayMax = 3.0f;
		public float durationMin = 3.0f;
		public float durationMax = 3.0f;
		public Vector3 directionMin = new Vector3(0f, 0f, -1f);
		public Vector3 directionMax = new Vector3(0f, 0f, -1f);
		public float amplitubeMin = 15.0f;
		public float amplitubeMax = 15.0f;
		public float periodMin = 0.2f;
		public float periodMax = 0.2f;
		/// <summary>
		/// With repeat 0 the shake loop never runs.
		/// </summary>
		public int repeat = -1;	// negative = infinite
		public EaseType easeType = EaseType.EaseInBounce;
	}
	
	void OnEnable()
	{
		_rotation = target.transform.localRotation;
		_position = target.transform.localPosition;
		if(autoShake)
			StartShake();
	}
	
	void OnDisable()
	{
		if(autoShake)
			StopShake();
		
		target.transform.localRotation = _rotation;
		target.transform.localPosition = _position;
	}
	
	[ContextMenu("Start Shake")]
	public void StartShake()
	{
		StartCoroutine(_StartShake());
	}
	
	IEnumerator _StartShake()
	{
		// The initial random wait lies between 0 and delayMin.
		yield return new WaitForSeconds(UnityEngine.Random.Range(0f, shakeConfig.delayMin));
		
		// Decide animation method
		string method = string.Empty;
		switch(shakeConfig.method)
		{
			case ShakeMethod.localEulerAngles:
				method = "localEulerAngles";
				break;
			case ShakeMethod.localPosition:
				method = "localPosition";
				break;
		}
		
		// Decide repeat count
		currentCount = shakeConfig.repeat >= 0 ? shakeConfig.repeat : -1;
		
		while(0 < currentCount || currentCount == -1)
		{
			// Config
			float duration = UnityEngine.Random.Range(shakeConfig.durationMin, shakeConfig.durationMax);
			Vector3 direction = new Vector3(
				UnityEngine.Random.Range(shakeConfig.directionMin.x, shakeConfig.directionMax.x),
				UnityEngine.Random.Range(shakeConfig.directionMin.y, shakeConfig.directionMax.y),
				UnityEngine.Random.Range(shakeConfig.directionMin.z, shakeConfig.directionMax.z));
			float amplitube = UnityEngine.Random.Range(shakeConfig.amplitubeMin, shakeConfig.amplitubeMax);
			float period = UnityEngine.Random.Range(shakeConfig.periodMin, shakeConfig.periodMax);
			
			// If the transform is already tweening, this round adds no shake but still waits and
			// counts down.
			if(!HOTween.IsTweening(target.transform))
				HOTween.Shake(target.transform, duration, new TweenParms().Prop(method, direction, true).Ease(shakeConfig.easeType), amplitube, period);
			// Half a second of rest follows each shake before the next round.
			yield return new WaitForSeconds(duration + 0.5f);
			yield return new WaitForEndOfFrame();
			
			if(currentCount > 0)
				currentCount--;
		}
	}
	
	[ContextMenu("Stop Shake")]
	public void StopShake()
	{
		// Kills this transform's tweens and the loop coroutine; OnDisable then restores the pose.
		if(HOTween.IsTweening(target.transform))
			HOTween.Kill(target.transform);
		
		StopAllCoroutines();
	}
}
