// Stand-in for the AppsFlyer attribution SDK: it never has a notification or deferred deep link to report.
public static class AppsFlyer
{
	/// <summary>
	/// The SDK would answer through the game's AppsFlyer messages; the stand-in has none to send.
	/// </summary>
	public static void RegisterForAppsFlyerMessages()
	{
	}
}
