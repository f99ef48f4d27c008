namespace EvdaFen
{
	/// <summary>
	/// A poll question waiting to be shown to the player.
	/// </summary>
	public class PollQuestionData
	{
	}
}
