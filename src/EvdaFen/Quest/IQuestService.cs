/*
 * Lists quests and finds one by id or by title. It also gets or adds a user quest and checks
 * whether a quest is ready to start.
 */
using System.Collections.Generic;
using Http;

namespace EvdaFen.Quest
{
	public interface IQuestService
	{
		IEnumerable<IQuest> GetQuests();
		IQuest GetQuest(int questId);
		IQuest GetQuestByTitle(string questTitle);

		IUserQuest GetUserQuest(int questId);
		IUserQuest GetUserQuestByTitle(string questTitle);
		IUserQuest AddUserQuest(int questId);

		bool IsReadyToStart(int questId);
	}
}
