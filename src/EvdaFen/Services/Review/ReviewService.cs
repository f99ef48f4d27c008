using UnityEngine;

namespace EvdaFen.Services.Review
{
	/// <summary>
	/// Asks the player to rate the application in its store. This platform has no store to
	/// review in, so nothing is shown.
	/// </summary>
	public class ReviewService : IReviewService
	{
		public void AskForReviewNow(string title, string message, string appId)
		{
			Debug.LogWarning("Store review is not available on this platform: " + appId);
		}
	}
}
