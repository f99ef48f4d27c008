using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EvdaFen.Diagnostics.WebService;
using EvdaFen.Net.Datamodel;
using EvdaFen.Net.Protocol;

namespace EvdaFen.Diagnostics
{
	/// <summary>
	/// Sends the application's statistics to the maker's statistics service: a session at launch,
	/// then events, level-ups and purchases tagged with that session and this device.
	/// </summary>
	public class StatisticsCollector : IEventLoggable, IStatisticsCollectable
	{
		private readonly ApplicationDetails details;
		private readonly EvdaFenStatWebService webService = new EvdaFenStatWebService();
		private readonly string deviceUniqueId;
		private readonly string platform;
		private string sessionId;

		public StatisticsCollector(ApplicationDetails details)
		{
			this.details = details;
			deviceUniqueId = SystemInfo.DeviceUniqueIdentifier;
			platform = Application.platform.ToString();
		}

		public bool IsThreadable { get { return true; } }

		public void LogEvent(string eventName, Dictionary<string, object> parameters)
		{
			LogEvent(eventName, parameters, false);
		}

		/// <summary>
		/// With timeStamp the parameters also carry the time the event happened.
		/// </summary>
		public void LogEvent(string eventName, Dictionary<string, object> parameters, bool timeStamp)
		{
			Hashtable json = ToHashtable(parameters);
			if (timeStamp)
			{
				json["time_stamp"] = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
			}
			Send(() => webService.ActionAddEvent(details.AppId, platform, sessionId, eventName, deviceUniqueId, null, MiniJSON.jsonEncode(json)));
		}

		public void LogIAP(string sku, IapState state, IapType type, Dictionary<string, object> param = null, string receipt = "")
		{
			Send(() => webService.ActionIAP(details.AppId, platform, sessionId, deviceUniqueId, null, sku, state.ToString(), receipt, type.ToString(), MiniJSON.jsonEncode(ToHashtable(param))));
		}

		/// <summary>
		/// Opens the session the later statistics are tagged with, then logs the device in. The
		/// callback gets the session id, or the error, and whether it succeeded.
		/// </summary>
		public void LogApplicationLaunched(Dictionary<string, object> param = null, Action<string, bool> callback = null)
		{
			string parameters = MiniJSON.jsonEncode(ToHashtable(param));
			lock (webService)
			{
				DataModelRequest request = webService.ActionMakeSession(details.AppId, platform, deviceUniqueId, null, details.ApplicationVersion, string.Join(",", details.GetApplicationVersion()),
					(JsonResponse response, DataModelRequest r) => {
						Hashtable data = response.DataAsHashtable;
						if (data != null && data["session_id"] != null)
						{
							sessionId = data["session_id"].ToString();
						}
						Send(() => webService.ActionLogin(details.AppId, platform, sessionId, deviceUniqueId,
							UnityEngine.SystemInfo.deviceModel, UnityEngine.SystemInfo.deviceName, UnityEngine.SystemInfo.graphicsDeviceName, UnityEngine.SystemInfo.graphicsMemorySize,
							UnityEngine.SystemInfo.operatingSystem, UnityEngine.SystemInfo.processorCount, UnityEngine.SystemInfo.processorType, UnityEngine.SystemInfo.systemMemorySize,
							Screen.width, Screen.height, details.ApplicationVersion, null, null, parameters));
						if (callback != null)
						{
							callback(sessionId, response.IsSuccess);
						}
					});
				request.OnError((string error, DataModelRequest r) => {
					EvdaFenDebugTrace.TaggedWarning(GetType().Name, "Session not opened: {0}", error);
					if (callback != null)
					{
						callback(error, false);
					}
				});
				request.Commit();
			}
		}

		public void LogSession()
		{
			LogEvent("session", null, true);
		}

		public void LogLevelUp(int level, Dictionary<string, object> param = null)
		{
			Send(() => webService.ActionLevelUp(details.AppId, platform, sessionId, deviceUniqueId, null, level, MiniJSON.jsonEncode(ToHashtable(param))));
		}

		/// <summary>
		/// The web service keeps one request per action, so a request is set up and committed
		/// under the lock before another thread can set it up again.
		/// </summary>
		private void Send(Func<DataModelRequest> makeRequest)
		{
			lock (webService)
			{
				DataModelRequest request = makeRequest();
				request.OnError((string error, DataModelRequest r) => {
					EvdaFenDebugTrace.TaggedWarning(GetType().Name, "{0} not sent: {1}", r.ActionName, error);
				});
				request.Commit();
			}
		}

		private static Hashtable ToHashtable(Dictionary<string, object> parameters)
		{
			Hashtable json = new Hashtable();
			if (parameters != null)
			{
				foreach (KeyValuePair<string, object> parameter in parameters)
				{
					json[parameter.Key] = parameter.Value;
				}
			}
			return json;
		}
	}
}
