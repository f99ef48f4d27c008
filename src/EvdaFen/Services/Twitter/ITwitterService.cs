/*
 * Declares a Twitter contract: Init with a consumer key and secret, Login with an optional
 * callback, and posting of updates or images. Events are declared for login, request and
 * tweet-sheet outcomes.
 */
namespace EvdaFen.Services.Twitter
{
	using System;

	public interface ITwitterService
	{
		event Action<string>  LoginSucceeded;
		event Action<string>  LoginFailed;
		event Action<object>  RequestFinished;
		event Action<string>  RequestFailed;
		event Action<bool>    TweetSheetCompleted;

		void    Init(string consumerKey, string consumerSecret);
		void    Login(Action callback = null);
		bool    IsLoggedIn();
		void    PostUpdate(string update);
		void    PostStatusUpdate(string status);
		void    PostImage(string message, string imagePath, byte[] imageData, string messageLink);
	}
}
