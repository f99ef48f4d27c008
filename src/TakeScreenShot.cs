/*
 * Reports an empty snapshot path, never reports processing, and DoSnapshot takes no action.
 */
using UnityEngine;

public class TakeScreenShot : MonoBehaviour {

	public string SnapshotFilePath{
		get { return string.Empty; }
	}
	public bool IsProcessing{
		get { return false; }
	}
	
	public void DoSnapshot () {
	}
}
