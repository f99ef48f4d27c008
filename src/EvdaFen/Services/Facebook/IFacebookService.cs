/*
 * Declares a social login and sharing contract built on Prime31 types, covering Init, Login,
 * ReauthorizeWithPermession, a logged-in check and posting. Each failure event, whether for login,
 * dialogs, graph requests, reauthorization or share dialogs, carries a P31Error.
 */
namespace EvdaFen.Services.Facebook
{
	using System;
	using System.Collections.Generic;
	using Prime31;

	public interface IFacebookService
	{
		event Action                                        SessionOpened;
		event Action                                        PreLoginSucceeded;
		event Action<P31Error>                              LoginFailed;
		event Action<string>                                DialogCompletedWithUrl;
		event Action<P31Error>                              DialogFailed;
		event Action<object>                                GraphRequestCompleted;
		event Action<P31Error>                              GraphRequestFailed;
		event Action<bool>                                  FacebookComposerCompleted;
		event Action										ReauthorizationSucceeded;
		event Action<P31Error>								ReauthorizationFailed;

		event Action<Dictionary<string, object>>            ShareDialogSucceeded;
		event Action<P31Error>                              ShareDialogFailed;

		void Init();
		/// <summary>
		/// The callback and the permissions both default to null, so Login() with no arguments is a
		/// valid call.
		/// </summary>
		void Login(Action callback = null, string[] permissions = null);
		void ReauthorizeWithPermession(string[] permissions, Action successCallback = null);
		bool IsLoggedIn();

		void PostMessage(string message);
		/// <summary>
		/// Takes both a file path and raw bytes for the image, and the completion handler receives
		/// a string and an object.
		/// </summary>
		void PostImage(string imagePath, byte[] imageData, string message, string shareLink, Action<string, object> completionHandler);
	}
}
