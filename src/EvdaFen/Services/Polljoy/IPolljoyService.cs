/*
 * Declares a poll service that is itself a PolljoyDelegate, so an instance can be passed wherever
 * a PolljoyDelegate is expected, including as the pDelegate argument of its own GetPoll.
 */
namespace EvdaFen.Services.Polljoy
{
	public delegate void PJResponseStatusDelegate(PJResponseStatus status);
	public delegate void PJPollListDelegate(System.Collections.Generic.List<PJPoll> polls);
	public delegate void PJPollDelegate(PJPoll poll);
	public delegate void PJCustomBackgroundDelegate();

	public interface IPolljoyService : PolljoyDelegate
	{
		event PJResponseStatusDelegate				PollNotAvailable;

		event PJPollListDelegate					PollIsReady;
		event PJPollDelegate						PollWillShow;
		event PJPollDelegate						PollDidShow;
		event PJPollDelegate						PollWillDismiss;
		event PJPollDelegate						PollDidDismiss;
		event PJPollDelegate						PollDidResponded;
		event PJPollDelegate						PollDidSkipped;

		event PJCustomBackgroundDelegate			PollShowCustomBackground;

		void StartSession(string appId, string deviceId = null);

		void GetPoll(PolljoyDelegate pDelegate = null);
		/// <summary>
		/// Adds app version, level, session, time since install, user type and tags to the short
		/// overload, and pDelegate defaults to null in both.
		/// </summary>
		void GetPoll(string appVersion, int level, int session, int timeSinceInstall, string userType, string tags, PolljoyDelegate pDelegate = null);

		void ShowPoll();
	}
}
