/*
 * Answers the Facebook sharing interface on a platform where the plug-in does not run. Login,
 * reauthorization and message posts report failure at once through LoginFailed,
 * ReauthorizationFailed and GraphRequestFailed, each with a new empty P31Error. IsLoggedIn stays
 * false. Image posts report to their own completion handler rather than to an event. Success
 * callbacks passed in are never called, so callers must listen on the failure paths.
 */
using System;
using System.Collections.Generic;
using Prime31;
using UnityEngine;

namespace EvdaFen.Services.Facebook
{
	/// <summary>
	/// Facebook sharing. The Facebook plug-in does not run on this platform: login and every post
	/// fail.
	/// </summary>
	public class FacebookService : IFacebookService
	{
		/// <summary>
		/// Logged by Init and handed to PostImage's completion handler as the reason.
		/// </summary>
		private const string NotAvailable = "Facebook is not available on this platform";

		public event Action                                        SessionOpened;
		public event Action                                        PreLoginSucceeded;
		public event Action<P31Error>                              LoginFailed;
		public event Action<string>                                DialogCompletedWithUrl;
		public event Action<P31Error>                              DialogFailed;
		public event Action<object>                                GraphRequestCompleted;
		public event Action<P31Error>                              GraphRequestFailed;
		public event Action<bool>                                  FacebookComposerCompleted;
		public event Action										ReauthorizationSucceeded;
		public event Action<P31Error>								ReauthorizationFailed;

		public event Action<Dictionary<string, object>>            ShareDialogSucceeded;
		public event Action<P31Error>                              ShareDialogFailed;

		public void Init()
		{
			Debug.LogWarning(NotAvailable);
		}

		/// <summary>
		/// The callback and permissions are ignored. Only LoginFailed subscribers hear of the
		/// attempt, and with none the call returns silently.
		/// </summary>
		public void Login(Action callback = null, string[] permissions = null)
		{
			if (LoginFailed != null)
			{
				LoginFailed(new P31Error());
			}
		}

		/// <summary>
		/// The permissions and success callback are ignored, and failure goes only through
		/// ReauthorizationFailed.
		/// </summary>
		public void ReauthorizeWithPermession(string[] permissions, Action successCallback = null)
		{
			if (ReauthorizationFailed != null)
			{
				ReauthorizationFailed(new P31Error());
			}
		}

		public bool IsLoggedIn()
		{
			return false;
		}

		/// <summary>
		/// Fails through GraphRequestFailed, the graph-request event, rather than DialogFailed.
		/// </summary>
		public void PostMessage(string message)
		{
			if (GraphRequestFailed != null)
			{
				GraphRequestFailed(new P31Error());
			}
		}

		/// <summary>
		/// The handler gets the not-available message as its first argument and null as the second.
		/// The path, image bytes, message and link are not read.
		/// </summary>
		public void PostImage(string imagePath, byte[] imageData, string message, string shareLink, Action<string, object> completionHandler)
		{
			if (completionHandler != null)
			{
				completionHandler(NotAvailable, null);
			}
		}
	}
}
