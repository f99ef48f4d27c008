using UnityEngine;

namespace EvdaFen.Services.Polljoy
{
	/// <summary>
	/// Polljoy in-game polls. The Polljoy SDK does not run on this platform: no session opens and
	/// every poll request reports that there is none.
	/// </summary>
	public class PolljoyService : IPolljoyService
	{
		public event PJResponseStatusDelegate				PollNotAvailable;

		public event PJPollListDelegate						PollIsReady;
		public event PJPollDelegate							PollWillShow;
		public event PJPollDelegate							PollDidShow;
		public event PJPollDelegate							PollWillDismiss;
		public event PJPollDelegate							PollDidDismiss;
		public event PJPollDelegate							PollDidResponded;
		public event PJPollDelegate							PollDidSkipped;

		public event PJCustomBackgroundDelegate				PollShowCustomBackground;

		/// <summary>
		/// Whether a poll shows as soon as it is ready, or waits for ShowPoll.
		/// </summary>
		public bool AutoShowPoll { get; set; }

		public void StartSession(string appId, string deviceId = null)
		{
			Debug.LogWarning("Polljoy is not available on this platform");
		}

		public void GetPoll(PolljoyDelegate pDelegate = null)
		{
			if (PollNotAvailable != null)
			{
				PollNotAvailable(PJResponseStatus.PJNoSession);
			}
		}

		public void GetPoll(string appVersion, int level, int session, int timeSinceInstall, string userType, string tags, PolljoyDelegate pDelegate = null)
		{
			GetPoll(pDelegate);
		}

		public void ShowPoll()
		{
		}
	}
}
