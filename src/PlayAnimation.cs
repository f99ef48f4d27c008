/*
 * Logs every collider that enters this object's trigger.
 */
using UnityEngine;

public class PlayAnimation : MonoBehaviour
{

	void Start () {
	}

	void OnTriggerEnter( Collider other)
	{
		Debug.Log("OnTriggerEnter " +other);
	}

}
