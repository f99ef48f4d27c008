/*
 * Answers every login and post with failure. Login raises LoginFailed, and each post raises
 * RequestFailed through Fail. Both carry the NotAvailable message and fire inside the call, while
 * Init only logs. The callback passed to Login is never invoked.
 */
using System;
using UnityEngine;

namespace EvdaFen.Services.Twitter
{
	/// <summary>
	/// Twitter sharing. The Twitter plug-in does not run on this platform: login and every post
	/// fail.
	/// </summary>
	public class TwitterService : ITwitterService
	{
		private const string NotAvailable = "Twitter is not available on this platform";

		public event Action<string>  LoginSucceeded;
		public event Action<string>  LoginFailed;
		public event Action<object>  RequestFinished;
		public event Action<string>  RequestFailed;
		public event Action<bool>    TweetSheetCompleted;

		public void Init(string consumerKey, string consumerSecret)
		{
			Debug.LogWarning(NotAvailable);
		}

		public void Login(Action callback = null)
		{
			if (LoginFailed != null)
			{
				LoginFailed(NotAvailable);
			}
		}

		public bool IsLoggedIn()
		{
			return false;
		}

		public void PostUpdate(string update)
		{
			Fail();
		}

		public void PostStatusUpdate(string status)
		{
			Fail();
		}

		public void PostImage(string message, string imagePath, byte[] imageData, string messageLink)
		{
			Fail();
		}

		/// <summary>
		/// Shared by the three post methods. When no handler is attached, the failure is dropped
		/// silently.
		/// </summary>
		private void Fail()
		{
			if (RequestFailed != null)
			{
				RequestFailed(NotAvailable);
			}
		}
	}
}
