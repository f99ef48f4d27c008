/*
 * Asks the Google Play Games management service to reset the player's achievements using a given
 * access token, then has the resolved game services reload their data.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


using EvdaFen.Services.GooglePlayGameServices;

using Cirrious.CrossCore;

public class ResetData : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void ResetGoogleplayData(string token) {
		Debug.Log("Told to reset googleplay data");
      StartCoroutine(ResetDataCoroutine(token));
    }
    
 	System.Collections.IEnumerator ResetDataCoroutine(string access) {
		string uri = "https://www.googleapis.com/games/v1management/achievements/reset?access_token="+access;
		byte []pString = new byte[0];
	    WWW wwwItem = new WWW(uri, pString);
		// Yielding the request suspends the coroutine until it finishes. The reload runs after any
		// reply, whatever its text.
		while(!wwwItem.isDone) {
			yield return wwwItem;
		}
		Debug.Log("Return:"+wwwItem.text);
       var _gpServices = Mvx.Resolve<IGooglePlayGameServices>();
 
		Debug.Log("Reloading all data after reset");
		_gpServices.ReloadAchievementAndLeaderboardData();
	} 
}
