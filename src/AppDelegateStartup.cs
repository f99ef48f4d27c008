using UnityEngine;

public class AppDelegateStartup : MonoBehaviour {
	
	public MonoBehaviour AppDelegate;
	public UITexture StaticTexture;
		
	private bool Started;
        
	private int FrameCount;
	
	// give bundle update service a few frames to get started
	void Start () 
	{
		// Counts down once per Update, so AppDelegate is enabled on the second frame after Start.
		FrameCount = 2;
	}
		
	void Update () 
	{
		if (Started == false)
		{
			FrameCount--;
			if( FrameCount <= 0 )
			{
				Started = true;
				if (null != AppDelegate)
				{
					// AppDelegate is expected to start disabled; this runs once because Started is
					// never cleared.
					AppDelegate.enabled = true;
				}
			}
		}
	}			
}
