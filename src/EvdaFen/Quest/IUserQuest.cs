/*
 * Pairs a quest id with a settable state kept as a string rather than as the QuestState enum.
 */
namespace EvdaFen.Quest
{
	public interface IUserQuest
	{
		int QuestId {get;}
		string State {get;set;}
	}
}
