/*
 * A MonoBehaviour with an empty constructor and empty Awake, Start and Update methods.
 */
using LanteFen.ViewModels;
using Cirrious.CrossCore.WeakSubscription;
using LanteFen.Models.DB;
using UnityEngine;
public class DebugStructureView : MonoBehaviour
{		
	public DebugStructureView()
	{

	}
	
	void Awake()
	{	

	}

	void Start()
	{
		
	}
	
	void Update()
	{
		
	}	
}
