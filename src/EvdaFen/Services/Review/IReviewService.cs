/*
 * Asks for an app review now, given a title, a message and an app id.
 */
namespace EvdaFen.Services.Review
{
	public interface IReviewService
	{
		void AskForReviewNow(string title, string message, string appId);
	}
}
