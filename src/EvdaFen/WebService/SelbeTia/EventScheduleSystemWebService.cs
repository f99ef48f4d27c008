/*
 * Exposes the event and event schedule actions of one remote data model as typed methods. The base
 * constructor receives an empty field list and an action table of "action:keys" entries separated
 * by semicolons. Each action's typed overload adds its loose arguments to a new Conditions in the
 * table's key order and forwards to an overload taking Conditions. That overload calls
 * GetModelRequest with the action name and handler and returns the request. Actions declared with
 * an empty key list, actionGetServerTime and actionGetAllEvent, are forwarded with an empty
 * Conditions.
 */
using EvdaFen.Net.Datamodel;

namespace EvdaFen.WebService.SelbeTia
{
	/// <summary>
	/// Internal, so only code in the same assembly can create it.
	/// </summary>
	internal class EventScheduleSystemWebService : DataModel
	{
		public EventScheduleSystemWebService()
			: base("EvdaFen_SelbeTia_EventScheduleSystem", string.Empty,
				"actionGetEvent:app,platform,eventLastUpdate,eventScheduleLastUpdate;actionGetServerTime:;actionGetAllEvent:;actionGetEventByApp:app;actionAddEventInfo:title,content,desc,app,platform,eventInfo,enable,versionType,versionInfo,challengeFunction,condition,prize;actionUpdateEventInfo:eid,title,content,desc,app,platform,eventInfo,enable,versionType,versionInfo,challengeFunction,condition,prize;actionAddEventSchedule:eventId,startDate,endDate,enable,periodType,periodInfo,resetType;actionUpdateEventSchedule:esid,eid,startDate,endDate,enable,periodType,periodInfo,resetType"
			)
		{
		}

		/** This method invokes service Function:{'function_name': u'GetEvent', 'function_type': u'JSON'} */
		public DataModelRequest ActionGetEvent(
				object app = null,
				object platform = null,
				object eventLastUpdate = null,
				object eventScheduleLastUpdate = null,
				DataModel.JsonResponseHandler jsonResponseHandler = null)
		{
			// app and platform come before the two last-update keys, matching the order of the
			// actionGetEvent table entry.
			Conditions cond = new Conditions();
			cond.Add("app", app);
			cond.Add("platform", platform);
			cond.Add("eventLastUpdate", eventLastUpdate);
			cond.Add("eventScheduleLastUpdate", eventScheduleLastUpdate);

			// Forwards to the Conditions overload; a null handler is passed on unchanged.
			DataModelRequest request = ActionGetEvent(cond, jsonResponseHandler);

			return request;
		}

		/** This method invokes service Function:{'function_name': u'GetEvent', 'function_type': u'JSON'} */
		public DataModelRequest ActionGetEvent(
				Conditions conditions,
				DataModel.JsonResponseHandler jsonResponseHandler)
		{
			// The action name must match the table entry exactly, or GetModelRequest is asked for
			// an undeclared action.
			DataModelRequest request = GetModelRequest("actionGetEvent", jsonResponseHandler, conditions);

			return request;
		}

		/** This method invokes service Function:{'function_name': u'GetServerTime', 'function_type': u'JSON'} */
		public DataModelRequest ActionGetServerTime(
				DataModel.JsonResponseHandler jsonResponseHandler = null)
		{
			// Left empty because actionGetServerTime declares no keys, so the typed overload takes
			// nothing but the handler.
			Conditions cond = new Conditions();

			DataModelRequest request = ActionGetServerTime(cond, jsonResponseHandler);

			return request;
		}

		/** This method invokes service Function:{'function_name': u'GetServerTime', 'function_type': u'JSON'} */
		public DataModelRequest ActionGetServerTime(
				Conditions conditions,
				DataModel.JsonResponseHandler jsonResponseHandler)
		{
			// A caller may still pass its own Conditions here, though the table lists no keys for
			// this action.
			DataModelRequest request = GetModelRequest("actionGetServerTime", jsonResponseHandler, conditions);

			return request;
		}

		/** This method invokes service Function:{'function_name': u'GetAllEvent', 'function_type': u'JSON'} */
		public DataModelRequest ActionGetAllEvent(
				DataModel.JsonResponseHandler jsonResponseHandler = null)
		{
			// Empty for the same reason as the server time call: actionGetAllEvent declares no
			// keys.
			Conditions cond = new Conditions();

			DataModelRequest request = ActionGetAllEvent(cond, jsonResponseHandler);

			return request;
		}

		/** This method invokes service Function:{'function_name': u'GetAllEvent', 'function_type': u'JSON'} */
		public DataModelRequest ActionGetAllEvent(
				Conditions conditions,
				DataModel.JsonResponseHandler jsonResponseHandler)
		{
			// Passes the conditions through as given.
			DataModelRequest request = GetModelRequest("actionGetAllEvent", jsonResponseHandler, conditions);

			return request;
		}

		/** This method invokes service Function:{'function_name': u'GetEventByApp', 'function_type': u'JSON'} */
		public DataModelRequest ActionGetEventByApp(
				object app = null,
				DataModel.JsonResponseHandler jsonResponseHandler = null)
		{
			// Sends the single key app; unlike ActionGetEvent, no platform or last-update keys go
			// with it.
			Conditions cond = new Conditions();
			cond.Add("app", app);

			DataModelRequest request = ActionGetEventByApp(cond, jsonResponseHandler);

			return request;
		}

		/** This method invokes service Function:{'function_name': u'GetEventByApp', 'function_type': u'JSON'} */
		public DataModelRequest ActionGetEventByApp(
				Conditions conditions,
				DataModel.JsonResponseHandler jsonResponseHandler)
		{
			// The action name must match the actionGetEventByApp table entry.
			DataModelRequest request = GetModelRequest("actionGetEventByApp", jsonResponseHandler, conditions);

			return request;
		}

		/** This method invokes service Function:{'function_name': u'AddEventInfo', 'function_type': u'JSON'} */
		public DataModelRequest ActionAddEventInfo(
				object title = null,
				object content = null,
				object desc = null,
				object app = null,
				object platform = null,
				object eventInfo = null,
				object enable = null,
				object versionType = null,
				object versionInfo = null,
				object challengeFunction = null,
				object condition = null,
				object prize = null,
				DataModel.JsonResponseHandler jsonResponseHandler = null)
		{
			// Twelve keys, from title to prize, in the order the actionAddEventInfo entry declares
			// them; null arguments are still added.
			Conditions cond = new Conditions();
			cond.Add("title", title);
			cond.Add("content", content);
			cond.Add("desc", desc);
			cond.Add("app", app);
			cond.Add("platform", platform);
			cond.Add("eventInfo", eventInfo);
			cond.Add("enable", enable);
			cond.Add("versionType", versionType);
			cond.Add("versionInfo", versionInfo);
			cond.Add("challengeFunction", challengeFunction);
			cond.Add("condition", condition);
			cond.Add("prize", prize);

			// Forwards to the AddEventInfo overload taking Conditions.
			DataModelRequest request = ActionAddEventInfo(cond, jsonResponseHandler);

			return request;
		}

		/** This method invokes service Function:{'function_name': u'AddEventInfo', 'function_type': u'JSON'} */
		public DataModelRequest ActionAddEventInfo(
				Conditions conditions,
				DataModel.JsonResponseHandler jsonResponseHandler)
		{
			// The add action carries no eid, unlike the update action below.
			DataModelRequest request = GetModelRequest("actionAddEventInfo", jsonResponseHandler, conditions);

			return request;
		}

		/** This method invokes service Function:{'function_name': u'UpdateEventInfo', 'function_type': u'JSON'} */
		public DataModelRequest ActionUpdateEventInfo(
				object eid = null,
				object title = null,
				object content = null,
				object desc = null,
				object app = null,
				object platform = null,
				object eventInfo = null,
				object enable = null,
				object versionType = null,
				object versionInfo = null,
				object challengeFunction = null,
				object condition = null,
				object prize = null,
				DataModel.JsonResponseHandler jsonResponseHandler = null)
		{
			// eid goes first, then the same 12 keys in the same order as ActionAddEventInfo, for
			// 13 in all, matching actionUpdateEventInfo.
			Conditions cond = new Conditions();
			cond.Add("eid", eid);
			cond.Add("title", title);
			cond.Add("content", content);
			cond.Add("desc", desc);
			cond.Add("app", app);
			cond.Add("platform", platform);
			cond.Add("eventInfo", eventInfo);
			cond.Add("enable", enable);
			cond.Add("versionType", versionType);
			cond.Add("versionInfo", versionInfo);
			cond.Add("challengeFunction", challengeFunction);
			cond.Add("condition", condition);
			cond.Add("prize", prize);

			// Forwards to the UpdateEventInfo overload taking Conditions.
			DataModelRequest request = ActionUpdateEventInfo(cond, jsonResponseHandler);

			return request;
		}

		/** This method invokes service Function:{'function_name': u'UpdateEventInfo', 'function_type': u'JSON'} */
		public DataModelRequest ActionUpdateEventInfo(
				Conditions conditions,
				DataModel.JsonResponseHandler jsonResponseHandler)
		{
			// The action name must match the actionUpdateEventInfo table entry.
			DataModelRequest request = GetModelRequest("actionUpdateEventInfo", jsonResponseHandler, conditions);

			return request;
		}

		/** This method invokes service Function:{'function_name': u'AddEventSchedule', 'function_type': u'JSON'} */
		public DataModelRequest ActionAddEventSchedule(
				object eventId = null,
				object startDate = null,
				object endDate = null,
				object enable = null,
				object periodType = null,
				object periodInfo = null,
				object resetType = null,
				DataModel.JsonResponseHandler jsonResponseHandler = null)
		{
			// The event is named by eventId here but by eid in ActionUpdateEventSchedule; each
			// wrapper must keep its own action's spelling.
			Conditions cond = new Conditions();
			cond.Add("eventId", eventId);
			cond.Add("startDate", startDate);
			cond.Add("endDate", endDate);
			cond.Add("enable", enable);
			cond.Add("periodType", periodType);
			cond.Add("periodInfo", periodInfo);
			cond.Add("resetType", resetType);

			// Forwards to the AddEventSchedule overload taking Conditions.
			DataModelRequest request = ActionAddEventSchedule(cond, jsonResponseHandler);

			return request;
		}

		/** This method invokes service Function:{'function_name': u'AddEventSchedule', 'function_type': u'JSON'} */
		public DataModelRequest ActionAddEventSchedule(
				Conditions conditions,
				DataModel.JsonResponseHandler jsonResponseHandler)
		{
			// The seven keys built above are passed on unchanged.
			DataModelRequest request = GetModelRequest("actionAddEventSchedule", jsonResponseHandler, conditions);

			return request;
		}

		/** This method invokes service Function:{'function_name': u'UpdateEventSchedule', 'function_type': u'JSON'} */
		public DataModelRequest ActionUpdateEventSchedule(
				object esid = null,
				object eid = null,
				object startDate = null,
				object endDate = null,
				object enable = null,
				object periodType = null,
				object periodInfo = null,
				object resetType = null,
				DataModel.JsonResponseHandler jsonResponseHandler = null)
		{
			// esid and eid come first, then the six schedule keys from startDate to resetType in
			// the order ActionAddEventSchedule uses, for 8 keys in all.
			Conditions cond = new Conditions();
			cond.Add("esid", esid);
			cond.Add("eid", eid);
			cond.Add("startDate", startDate);
			cond.Add("endDate", endDate);
			cond.Add("enable", enable);
			cond.Add("periodType", periodType);
			cond.Add("periodInfo", periodInfo);
			cond.Add("resetType", resetType);

			// Forwards to the UpdateEventSchedule overload taking Conditions.
			DataModelRequest request = ActionUpdateEventSchedule(cond, jsonResponseHandler);

			return request;
		}

		/** This method invokes service Function:{'function_name': u'UpdateEventSchedule', 'function_type': u'JSON'} */
		public DataModelRequest ActionUpdateEventSchedule(
				Conditions conditions,
				DataModel.JsonResponseHandler jsonResponseHandler)
		{
			// The action name must match the actionUpdateEventSchedule table entry exactly.
			DataModelRequest request = GetModelRequest("actionUpdateEventSchedule", jsonResponseHandler, conditions);

			return request;
		}
	}
}
