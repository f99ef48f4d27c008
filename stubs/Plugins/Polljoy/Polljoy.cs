// Stand-in for the Polljoy in-game poll SDK: no session is ever started and no poll is ever available.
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
