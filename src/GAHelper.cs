using UnityEngine;

/// <summary>
/// Scene object that sends screen views to Google Analytics through the analytics object
/// beside it.
/// </summary>
public class GAHelper : MonoBehaviour
{
	public static GAHelper Instance { get; private set; }

	public GoogleAnalyticsV4 GoogleAnalytics;

	void Awake()
	{
		Instance = this;
		if (GoogleAnalytics == null)
		{
			GoogleAnalytics = GetComponent<GoogleAnalyticsV4>();
		}
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public static void LogScreen(string screenName)
	{
		if (Instance != null && Instance.GoogleAnalytics != null)
		{
			Instance.GoogleAnalytics.LogEvent("Screen", "View", screenName, 0);
		}
	}
}
