// Stand-in for Prime31's AdMob plug-in: no interstitial is ever ready and nothing is shown.
namespace Prime31
{
	public static class AdMob
	{
		public static void setTestDevices(string[] testDevices) { }
		public static bool isInterstitalReady() { return false; }
		public static void displayInterstital() { }
		public static void requestInterstital(string interstitialUnitId, string location) { }
	}
}
