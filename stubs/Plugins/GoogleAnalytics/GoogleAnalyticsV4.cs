// Stand-in for the Google Analytics v4 Unity plug-in: sessions and events are accepted and dropped.
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
	public void StartSession() { }
	public void StopSession() { }
	public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value) { }
}
