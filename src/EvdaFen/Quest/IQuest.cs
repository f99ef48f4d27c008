/*
 * Exposes a quest's id, order, title, opening flag and array of prerequisite ids.
 */
namespace EvdaFen.Quest
{
	public interface IQuest
	{
		int QuestId {get;}
		int QuestOrder {get;}
		string QuestTitle {get;}
		bool HasOpening {get;}
		int[] QuestPrerequisites {get;}
	}
}
