using System.Collections.Generic;
using System.Linq;

namespace EvdaFen.Quest
{
	/// <summary>
	/// Decides when a quest may start and keeps the quest dialogs still to be shown, in order.
	/// </summary>
	public class QuestSystem
	{
		private IQuestService _questService;
		private readonly List<QuestFlow> _flows = new List<QuestFlow>();

		public void Init(IQuestService questService)
		{
			_questService = questService;
			_flows.Clear();
			// Quests finished but not yet rewarded still owe their closing dialog.
			foreach (var quest in questService.GetQuests())
			{
				var userQuest = questService.GetUserQuest(quest.QuestId);
				if (userQuest != null && userQuest.State == QuestState.finished.ToString())
				{
					_flows.Add(new QuestFlow { QuestId = quest.QuestId, IsOpening = false });
				}
			}
		}

		/// <summary>
		/// A quest starts once: not started yet, ready by the service's own rule, and with every
		/// prerequisite quest rewarded.
		/// </summary>
		public bool IsReadyToStart(int questId)
		{
			if (_questService.GetUserQuest(questId) != null || !_questService.IsReadyToStart(questId))
			{
				return false;
			}
			var prerequisites = _questService.GetQuest(questId).QuestPrerequisites ?? new int[0];
			return prerequisites.All(id => {
				var userQuest = _questService.GetUserQuest(id);
				return userQuest != null && userQuest.State == QuestState.rewarded.ToString();
			});
		}

		public void OnQuestStarted(int questId)
		{
			if (_questService.GetQuest(questId).HasOpening)
			{
				_flows.Add(new QuestFlow { QuestId = questId, IsOpening = true });
			}
		}

		public void OnQuestFinished(int questId)
		{
			_flows.RemoveAll(x => x.QuestId == questId);
			_flows.Add(new QuestFlow { QuestId = questId, IsOpening = false });
		}

		public void OnQuestRewarded(int questId)
		{
			_flows.RemoveAll(x => x.QuestId == questId);
		}

		/// <summary>
		/// The first dialog still to be shown, or null when none is. An opening is handed out once:
		/// its turn taken, the new quest's start dialog waits for the player in the quest list.
		/// </summary>
		public QuestFlow GetQuestFlow()
		{
			var flow = _flows.FirstOrDefault();
			if (flow != null && flow.IsOpening)
			{
				_flows.Remove(flow);
			}
			return flow;
		}
	}
}
