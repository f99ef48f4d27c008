// Stand-in for the Polljoy in-game poll SDK: no session is ever started and no poll is ever available; the poll layout follows the screen's aspect ratio.
public enum PJResponseStatus
{
	PJSuccess = 0,
	PJNoPollFound = 1,
	PJNoSession = 2
}

public class PJPoll
{
	public string VirtualCurrency { get; set; }
	public int VirtualAmount { get; set; }
}

public interface PolljoyDelegate
{
}

public static class PJUserType
{
	public const string PJNonPayUser = "Non-Pay";
	public const string PJPayUser = "Pay";
}

public static class Polljoy
{
	// No session is opened without the service, so the session count stays 0.
	public static int Session { get { return 0; } }
}

public static class PolljoyCore
{
	public static int getTimeSinceInstall()
	{
		return 0;
	}
}

public static class PolljoyConstants
{
	public const string SCREEN_3_BY_2 = "3x2";
	public const string SCREEN_4_BY_3 = "4x3";
	public const string SCREEN_16_BY_9 = "16x9";
}

public static class PJUtility
{
	// The poll layout whose aspect ratio is nearest the screen's.
	public static string GetDeviceResolution()
	{
		float ratio = (float)UnityEngine.Mathf.Max(UnityEngine.Screen.width, UnityEngine.Screen.height) / UnityEngine.Mathf.Min(UnityEngine.Screen.width, UnityEngine.Screen.height);
		float to3x2 = UnityEngine.Mathf.Abs(ratio - 3f / 2f);
		float to4x3 = UnityEngine.Mathf.Abs(ratio - 4f / 3f);
		float to16x9 = UnityEngine.Mathf.Abs(ratio - 16f / 9f);
		if (to4x3 <= to3x2 && to4x3 <= to16x9)
			return PolljoyConstants.SCREEN_4_BY_3;
		return to3x2 <= to16x9 ? PolljoyConstants.SCREEN_3_BY_2 : PolljoyConstants.SCREEN_16_BY_9;
	}
}
