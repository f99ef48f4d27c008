using System;
using System.Collections.Generic;
using System.Linq;

using SQLite;
using EvdaFen.SelbeTia;
using SelbeTia.Models.DB;

namespace SelbeTia.Datas.Quests
{
	/// <summary>
	/// Reads the cross-promotion quests stored in the SelbeTia database, each with the state this
	/// device holds for it ("not_accepted" while it holds none), in quest sequence order.
	/// </summary>
	public class QuestManager
	{
		public const string StateNotAccepted = "not_accepted";

		private static QuestManager instance;

		public static QuestManager Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new QuestManager();
				}
				return instance;
			}
		}

		/// <summary>
		/// The quests this app offers; all of them when full, else those not yet rewarded.
		/// </summary>
		public List<ClientQuestData> GetQuestList(bool full)
		{
			int app = GetCurrentAppId();
			return GetQuests((quest, state) => quest.BelongApp == app && (full || state != "rewarded"));
		}

		/// <summary>
		/// The accepted quests; with needFilter only those to be done in this app.
		/// </summary>
		public List<ClientQuestData> GetAcceptedQuestList(bool needFilter)
		{
			int app = GetCurrentAppId();
			return GetQuests((quest, state) => state == "accepted" && (!needFilter || quest.TargetApp == app));
		}

		/// <summary>
		/// The quests this app offers that were done in their target app and wait for a reward.
		/// </summary>
		public List<ClientQuestData> GetCompletedQuestList()
		{
			int app = GetCurrentAppId();
			return GetQuests((quest, state) => quest.BelongApp == app && state == "completed");
		}

		private List<ClientQuestData> GetQuests(Func<InitialQuest, string, bool> match)
		{
			List<ClientQuestData> list = new List<ClientQuestData>();
			ISQLiteConnection connection = GlobalData.Connection;
			if (connection == null)
			{
				return list;
			}

			Dictionary<int, string> states = new Dictionary<int, string>();
			foreach (NewQuestStateRecord record in connection.Table<NewQuestStateRecord>())
			{
				states[record.QuestId] = record.State;
			}
			Dictionary<int, NewAppsPriority> apps = connection.Table<NewAppsPriority>().ToDictionary(x => x.AppId);

			foreach (InitialQuest quest in connection.Table<InitialQuest>().OrderBy(x => x.QuestSeq))
			{
				string state;
				if (!states.TryGetValue(quest.QuestId, out state))
				{
					state = StateNotAccepted;
				}
				if (match(quest, state))
				{
					NewAppsPriority targetApp;
					apps.TryGetValue(quest.TargetApp, out targetApp);
					list.Add(new ClientQuestData(quest, state, targetApp == null ? null : targetApp.AppName));
				}
			}
			return list;
		}

		/// <summary>
		/// The id of the app Init2 named by its short form; -1 while it is not stored.
		/// </summary>
		private int GetCurrentAppId()
		{
			ISQLiteConnection connection = GlobalData.Connection;
			NewAppsPriority app = connection == null ? null : connection.Table<NewAppsPriority>().Where(x => x.AppShortForm == GlobalData.App).FirstOrDefault();
			return app == null ? -1 : app.AppId;
		}
	}
}
