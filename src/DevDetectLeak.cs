/*
 * Shows in the debug GUI how many objects of each type FindObjectsOfType reports for
 * UnityEngine.Object, recounting from scratch on every HandleDebugGUI call so a rising count can
 * be watched live.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/*
	memory leak detecotr.
*/
public class DevDetectLeak : DevMonoBehaviour {

	//-----[variable]-----//
	private bool sorting = false;

	//-----[init]-----//
	public override void OnEnable(){
		base.OnEnable();

		this.useGUILayout = false;
	}
	//-----[logic]-----//
	public override void HandleDebugGUI () {
		//get all instance in scene
		UnityEngine.Object[] allObject = UnityEngine.Object.FindObjectsOfType(typeof(UnityEngine.Object));
		// Keyed by full type name; a fresh dictionary each call means counts never accumulate
		// across calls.
		Dictionary<string,int> checker = new Dictionary<string,int>();
		for(int i=0;i<allObject.Length;i++){
			//get current type
			string curType = allObject[i].GetType().ToString();
			//add up
			if(checker.ContainsKey(curType)){
				checker[curType]+=1;
			}else{
				//first add in
				checker[curType] = 1;
			}
		}
		List<KeyValuePair<string,int> > myList = new List<KeyValuePair<string,int> >(checker);
		GUILayout.Box("Object Watcher :");
		sorting = GUILayout.Toggle(sorting, "Sorting");
		if(sorting){
			myList.Sort((KeyValuePair<string,int> firstPair,KeyValuePair<string,int> nextPair)=>{
				// Arguments are compared in swapped order so larger counts come first.
				return nextPair.Value.CompareTo(firstPair.Value);
			});
		}
		for(int i=0;i<myList.Count;i++){
			KeyValuePair<string,int> pair = myList[i];
			GUILayout.Label(pair.Key+": "+myList[i].Value);
		}
	}
}
