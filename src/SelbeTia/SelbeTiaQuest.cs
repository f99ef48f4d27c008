using System;
using System.Collections;
using System.Globalization;
using System.Linq;

using UnityEngine;

using EvdaFen.Net.Datamodel;
using EvdaFen.Net.Protocol;
using EvdaFen.WebService.SelbeTia;
using SQLite;
using SelbeTia.Models.DB;

namespace SelbeTia
{
	/// <summary>
	/// The cross-promotion quest calls. Each answer is stored in the SelbeTia database, where
	/// QuestManager reads it. The token is the one Init2 handed on; the quest system knows the
	/// device by the id it gave, so that is what the calls send. Callbacks run on the thread that
	/// read the answer.
	/// </summary>
	public static class SelbeTiaQuest
	{
		/// <summary>
		/// Sends this device, fetches the apps and quests newer than those stored, then (with
		/// withQuestState) the quest states, and hands the token on. When the first call fails the
		/// callback is not called.
		/// </summary>
		public static void Init2(string deviceUniqueId, int platform, string app, string isBeta, bool withQuestState, Action<string> callback)
		{
			GlobalData.DeviceUniqueId = deviceUniqueId;
			GlobalData.Platform = platform;
			GlobalData.App = app;
			GlobalData.IsBeta = isBeta;

			CrossPromoQuestSystemWebService webService = new CrossPromoQuestSystemWebService();
			webService.ActionGetUpdateCrossPromoDataAtFirstTimeNew(deviceUniqueId,
				SystemInfo.deviceModel, SystemInfo.deviceName, SystemInfo.graphicsDeviceName, SystemInfo.graphicsMemorySize,
				SystemInfo.operatingSystem, SystemInfo.processorCount, SystemInfo.processorType, SystemInfo.systemMemorySize,
				Screen.width, Screen.height, null, null, null,
				LastUpdate("new_apps_priority"), LastUpdate("initial_quest"), app, platform, isBeta,
				(JsonResponse jsonResponse, DataModelRequest request) =>
				{
					Hashtable data = jsonResponse.DataAsHashtable;
					GlobalData.DeviceId = ToInt(data["device_id"]);
					StoreCrossPromoData(data);

					string token = data["token"] as string;
					if (withQuestState)
					{
						GetQuestState(token, () => callback(token));
					}
					else
					{
						callback(token);
					}
				})
				.OnError((string error, DataModelRequest request) =>
				{
					Debug.LogWarning("SelbeTia cross promotion init failed: " + error);
				})
				.Commit();
		}

		/// <summary>
		/// Fetches the quest states newer than those stored; the callback runs whether or not
		/// the call succeeded, with the stored states as they then are.
		/// </summary>
		public static void GetQuestState(string token, Action callback)
		{
			CrossPromoQuestSystemWebService webService = new CrossPromoQuestSystemWebService();
			webService.ActionGetUpdatedQuestState(GlobalData.DeviceId, null, LastUpdate("new_quest_state_record"), GlobalData.App, null, GlobalData.IsBeta,
				(JsonResponse jsonResponse, DataModelRequest request) =>
				{
					StoreQuestStates(jsonResponse.DataAsHashtable);
					Done(callback);
				})
				.OnError((string error, DataModelRequest request) =>
				{
					Debug.LogWarning("SelbeTia quest state failed: " + error);
					Done(callback);
				})
				.Commit();
		}

		public static void AcceptCrossPromoQuest(string token, int iqid, Action<bool> callback)
		{
			CrossPromoQuestSystemWebService webService = new CrossPromoQuestSystemWebService();
			Send(webService.ActionAcceptQuestNew(GlobalData.DeviceId, null, iqid, LastUpdate("new_quest_state_record"), GlobalData.IsBeta), callback);
		}

		/// <summary>
		/// Marks the accepted quest completed; false when this device holds no state for it.
		/// </summary>
		public static void FinishCrossPromoQuest(string token, int iqid, Action<bool> callback)
		{
			NewQuestStateRecord record = GetQuestStateRecord(iqid);
			if (record == null)
			{
				Done(callback, false);
				return;
			}

			CrossPromoQuestSystemWebService webService = new CrossPromoQuestSystemWebService();
			Send(webService.ActionCompleteQuestNew(GlobalData.DeviceId, null, record.QuestStateRecordId, LastUpdate("new_quest_state_record"), GlobalData.IsBeta), callback);
		}

		/// <summary>
		/// Marks the completed quest rewarded; false when this device holds no state for it.
		/// </summary>
		public static void RewardCrossPromoQuest(string token, int iqid, Action<bool> callback)
		{
			NewQuestStateRecord record = GetQuestStateRecord(iqid);
			if (record == null)
			{
				Done(callback, false);
				return;
			}

			CrossPromoQuestSystemWebService webService = new CrossPromoQuestSystemWebService();
			Send(webService.ActionRewardQuest(GlobalData.DeviceId, null, record.QuestStateRecordId, LastUpdate("new_quest_state_record"), GlobalData.IsBeta), callback);
		}

		public static void FinishEvent(string token, int eventId, int eventValue, Action<bool> callback)
		{
			CrossPromoQuestSystemWebService webService = new CrossPromoQuestSystemWebService();
			webService.ActionFinishEvent(GlobalData.DeviceId, null, GlobalData.App, eventId, eventValue, null, GlobalData.IsBeta)
				.Handler((JsonResponse jsonResponse, DataModelRequest request) =>
				{
					Done(callback, true);
				})
				.OnError((string error, DataModelRequest request) =>
				{
					Debug.LogWarning("SelbeTia finish event failed: " + error);
					Done(callback, false);
				})
				.Commit();
		}

		/// <summary>
		/// Drops this device's quest states on the server and, once it agreed, here.
		/// </summary>
		public static void ResetCrossPromoQuest(string token, Action callback)
		{
			CrossPromoQuestSystemWebService webService = new CrossPromoQuestSystemWebService();
			webService.ActionResetCrossPromoQuestForClient(GlobalData.DeviceId, null, GlobalData.IsBeta,
				(JsonResponse jsonResponse, DataModelRequest request) =>
				{
					if (GlobalData.Connection != null)
					{
						GlobalData.Connection.DeleteAll<NewQuestStateRecord>();
					}
					Done(callback);
				})
				.OnError((string error, DataModelRequest request) =>
				{
					Debug.LogWarning("SelbeTia reset failed: " + error);
					Done(callback);
				})
				.Commit();
		}

		/// <summary>
		/// Commits a quest state call: the states in its answer are stored, then the callback
		/// gets whether the server agreed.
		/// </summary>
		private static void Send(DataModelRequest request, Action<bool> callback)
		{
			request
				.Handler((JsonResponse jsonResponse, DataModelRequest r) =>
				{
					StoreQuestStates(jsonResponse.DataAsHashtable);
					Done(callback, true);
				})
				.OnError((string error, DataModelRequest r) =>
				{
					Debug.LogWarning("SelbeTia " + r.ActionName + " failed: " + error);
					Done(callback, false);
				})
				.Commit();
		}

		private static NewQuestStateRecord GetQuestStateRecord(int questId)
		{
			if (GlobalData.Connection == null)
			{
				return null;
			}
			return GlobalData.Connection.Table<NewQuestStateRecord>().Where(x => x.QuestId == questId).FirstOrDefault();
		}

		/// <summary>
		/// The newest last_update of a SelbeTia table, 0 when it is empty or not open.
		/// </summary>
		private static int LastUpdate(string table)
		{
			if (GlobalData.Connection == null)
			{
				return 0;
			}
			return GlobalData.Connection.ExecuteScalar<int>("select max(last_update) from \"" + table + "\"");
		}

		/// <summary>
		/// Stores {"apps": [...], "initial_quests": [...]}, replacing the rows of the same id.
		/// </summary>
		private static void StoreCrossPromoData(Hashtable data)
		{
			ISQLiteConnection connection = GlobalData.Connection;
			if (connection == null || data == null)
			{
				return;
			}

			ArrayList apps = data["apps"] as ArrayList ?? new ArrayList();
			ArrayList quests = data["initial_quests"] as ArrayList ?? new ArrayList();
			connection.RunInTransaction(() =>
			{
				foreach (Hashtable item in apps.OfType<Hashtable>())
				{
					Store(connection, new NewAppsPriority {
						AppId = ToInt(item["app_id"]),
						AppName = ToText(item["app_name"]),
						AppShortForm = ToText(item["app_short_form"]),
						Priority = ToInt(item["priority"]),
						State = ToText(item["state"]),
						IosPath = ToText(item["ios_path"]),
						AndroidPath = ToText(item["android_path"]),
						KindlePath = ToText(item["kindle_path"]),
						LastUpdate = ToInt(item["last_update"]),
						CanDownload = ToText(item["can_download"])
					});
				}

				foreach (Hashtable item in quests.OfType<Hashtable>())
				{
					Store(connection, new InitialQuest {
						QuestId = ToInt(item["qid"]),
						BelongApp = ToInt(item["belongApp"]),
						TargetApp = ToInt(item["targetApp"]),
						TargetClientQuestId = ToInt(item["targetClientQuestId"]),
						NextQuestId = ToInt(item["nextQuestId"]),
						QuestSeq = ToInt(item["questSeq"]),
						ButtonJson = ToText(item["buttonJson"]),
						OpeningSlideJson = ToText(item["openingSlideJson"]),
						ClosingSlideJson = ToText(item["closingSlideJson"]),
						GreetingSlideJson = ToText(item["greetingSlideJson"]),
						FarewellSlideJson = ToText(item["farewellSlideJson"]),
						RewardJson = ToText(item["rewardJson"]),
						SuccessReqJson = ToText(item["successReqJson"]),
						TriggerJson = ToText(item["triggerJson"]),
						LastUpdate = ToInt(item["last_update"]),
						CanDownload = ToText(item["canDownload"])
					});
				}
			});
		}

		/// <summary>
		/// Stores {"quest_states": [...]}, replacing the rows of the same id.
		/// </summary>
		private static void StoreQuestStates(Hashtable data)
		{
			ISQLiteConnection connection = GlobalData.Connection;
			ArrayList states = data == null ? null : data["quest_states"] as ArrayList;
			if (connection == null || states == null)
			{
				return;
			}

			connection.RunInTransaction(() =>
			{
				foreach (Hashtable item in states.OfType<Hashtable>())
				{
					Store(connection, new NewQuestStateRecord {
						QuestStateRecordId = ToInt(item["questStateId"]),
						DeviceId = ToInt(item["deviceId"]),
						SelbeTiaUserId = ToInt(item["selbeTiaUserId"]),
						QuestId = ToInt(item["initialQuestId"]),
						State = ToText(item["state"]),
						LastUpdate = ToInt(item["last_update"])
					});
				}
			});
		}

		private static void Store(ISQLiteConnection connection, object row)
		{
			if (connection.Update(row) == 0)
			{
				connection.Insert(row);
			}
		}

		private static void Done(Action callback)
		{
			if (callback != null)
			{
				callback();
			}
		}

		private static void Done(Action<bool> callback, bool success)
		{
			if (callback != null)
			{
				callback(success);
			}
		}

		/// <summary>
		/// A number or numeric text as an int; 0 for anything else.
		/// </summary>
		private static int ToInt(object value)
		{
			double d;
			if (value is double)
			{
				return (int)(double)value;
			}
			return double.TryParse(ToText(value), NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (int)d : 0;
		}

		private static string ToText(object value)
		{
			return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
		}
	}
}
