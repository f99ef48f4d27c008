/*
 * Two Unity components act on cloud objects. CloudChecker stays registered with DevManager while
 * enabled and draws a debug panel whose buttons collect objects tagged Cloud, then activate or
 * deactivate them all, or flip those named Dynamic, Highlight or Static. RandomCenter scatters its
 * assigned objects each time it is enabled.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class CloudChecker : MonoBehaviour {
	List<GameObject> clouds;
	
	void OnEnable()
	{	
		this.useGUILayout = false;
		
		DevSingleTon<DevManager>.Instance.Register( this );
	}
	
	void OnDisable()
	{		
		DevSingleTon<DevManager>.Instance.UnRegister( this );
	}
	
	void GetClouds( )
	{
		// The list is filled only here, so every other button acts on the objects found at the
		// last press of Get Clouds.
		clouds = GameObject.FindGameObjectsWithTag( "Cloud").ToList();
	}
	
	[DevGUICallBack( "", Label = "Cloud", width = 250f, height=400f )]
	public void DebugCloud() 
	{
		if( GUILayout.Button( "Get Clouds" ))
		{
			GetClouds();
		}
		
		GUILayout.Space( 10f );
		
		if( GUILayout.Button( "Toggle all Clouds" ))
		{
			foreach (GameObject cloud in clouds) 
			{
				cloud.SetActive( true );
			}
		}
		
		if( GUILayout.Button( "Disable all Clouds" ))
		{
			foreach (GameObject cloud in clouds) 
			{
				cloud.SetActive( false );
			}
		}
		
		GUILayout.Space( 20f );
		
		if( GUILayout.Button( "Toggle Clouds - Dynamic" ))
		{
			foreach (GameObject cloud in clouds) 
			{
				if( cloud.name == "Dynamic" )
				cloud.SetActive( !cloud.activeSelf );
			}
		}
		if( GUILayout.Button( "Toggle Clouds - Highlight" ))
		{
			foreach (GameObject cloud in clouds) 
			{
				if( cloud.name == "Highlight" )
				cloud.SetActive( !cloud.activeSelf );
			}
		}
		
		if( GUILayout.Button( "Toggle Clouds - Static" ))
		{
			foreach (GameObject cloud in clouds) 
			{
				if( cloud.name == "Static" )
				cloud.SetActive( !cloud.activeSelf );
			}
		}
	}
}


public class RandomCenter : MonoBehaviour {
	public List<GameObject> clouds;
	public Vector3 center = Vector3.zero;
	public Vector3 range = Vector3.one;
	
	public Vector3 rotateBase = Vector3.zero;
	public Vector3 rotate = Vector3.one;
    void OnEnable()
	{
		if( clouds.Count > 0 )
		{
			RandomePosition( );
		}
	}

	void RandomePosition()
	{
		foreach (GameObject cloud in clouds) 
		{			
			
			Vector3 pos = center;
			
			// The offset is centred: with range.x 4, Random.Range(0, 4) minus 2 gives a value in
			// [-2, 2] around center.x.
			pos.x += Random.Range( 0f, this.range.x ) - this.range.x / 2f ;
			pos.y += Random.Range( 0f, this.range.y ) - this.range.y / 2f ;
			pos.z += Random.Range( 0f, this.range.z ) - this.range.z / 2f ;
			cloud.transform.localPosition = pos;
			
			// Rotation is not centred: each angle lies between rotateBase and rotateBase plus
			// rotate, in degrees, and is applied in world space while position is local to the
			// parent.
			Vector3 rot = new Vector3( this.rotateBase.x + Random.Range( 0f, this.rotate.x ),
					this.rotateBase.y + Random.Range( 0f, this.rotate.y ), this.rotateBase.z + Random.Range( 0f, this.rotate.z ));
			cloud.transform.rotation = Quaternion.Euler( rot );
		}
	}
}
