/*
 * Exposes the cross-promotion and quest actions of one remote data model as typed C# methods. The
 * base constructor receives the model name, a comma-separated field list and a semicolon-separated
 * action table whose entries read "action:key1,key2,...". Each wrapped action has two overloads.
 * The one taking loose arguments adds them to a new Conditions under the keys the table lists, in
 * the same order, then calls the overload taking Conditions. That overload passes the action name,
 * the handler and the conditions to GetModelRequest and returns its request, and the class
 * declares no fields of its own.
 */
using EvdaFen.Net.Datamodel;

namespace EvdaFen.WebService.SelbeTia
{
	/// <summary>
	/// Public, while the announcement and event schedule wrappers are internal, so code outside the
	/// assembly can create this one.
	/// </summary>
	public class CrossPromoQuestSystemWebService : DataModel
	{
		/// <summary>
		/// Several actions here have no typed wrapper in this class, such as the add, update, move
		/// and get-all quest actions. Any wrapper added for them must use the same action name and
		/// keys as this string. Some keys are spelled "meScoialId" and others "selbeTiaUserId".
		/// Each wrapper must keep the exact spelling its action declares.
		/// </summary>
		public CrossPromoQuestSystemWebService()
			: base(
				"EvdaFen_SelbeTia_CrossPromoQuestSystem",
				"app_id,state,can_download,app_name,app_short_form,priority,ios_path,android_path,kindle_path,last_update",
				"actionGetUpdateCrossPromoDataAtFirstTime:device_unique_id,device_model,device_name,graphics_device_name,graphics_memory_size,operating_system,processor_count,processor_type,system_memory_size,screen_width,screen_height,version_name,openudid,macaddress,appsLastUpdate,iqLastUpdate,app,platform,isBeta;actionGetUpdatedCrossPromoData:appsLastUpdate,iqLastUpdate,app,platform,isBeta;actionGetUpdateCrossPromoDataAtFirstTimeNew:device_unique_id,device_model,device_name,graphics_device_name,graphics_memory_size,operating_system,processor_count,processor_type,system_memory_size,screen_width,screen_height,version_name,openudid,macaddress,appsLastUpdate,iqLastUpdate,app,platform,isBeta;actionGetUpdatedCrossPromoDataNew:appsLastUpdate,iqLastUpdate,app,platform,isBeta;actionGetUpdatedQuestState:deviceId,meScoialId,qStateLastUpdate,app,psrLastUpdate,isBeta;actionAcceptQuestNew:deviceId,selbeTiaUserId,initialQuestId,qsLastUpdate,isBeta;actionAcceptQuest:deviceId,selbeTiaUserId,initialQuestId,qsLastUpdate,isBeta;actionCompleteQuest:deviceId,selbeTiaUserId,questStateId,qsLastUpdate,isBeta;actionCompleteQuestNew:deviceId,selbeTiaUserId,questStateId,qsLastUpdate,isBeta;actionRewardQuest:deviceId,selbeTiaUserId,questStateId,qsLastUpdate,isBeta;actionFinishEvent:deviceId,selbeTiaUserId,apps,eventId,event_value,psrLastUpdate,isBeta;actionResetCrossPromoQuest:deviceId,meScoialId,isBeta;actionResetCrossPromoQuestForClient:deviceId,meScoialId,isBeta;actionGetAllCrossPromoQuestBeta:;actionGetAllCrossPromoQuest:;actionAddCrossPromoQuest:belongApp,targetApp,canDownload,targetClientQuestId,nextQuestId,questSeq,buttonJson,openingSlideJson,closingSlideJson,greetingSlideJson,farewellSlideJson,rewardJson,successReqJson,triggerJson;actionUpdateCrossPromoQuest:qid,belongApp,targetApp,canDownload,targetClientQuestId,nextQuestId,questSeq,buttonJson,openingSlideJson,closingSlideJson,greetingSlideJson,farewellSlideJson,rewardJson,successReqJson,triggerJson;actionMoveBetaQuestToReleaseQuest:"
			)
		{
		}

		/** This method invokes service Function:GetUpdateCrossPromoDataAtFirstTime */
		public DataModelRequest ActionGetUpdateCrossPromoDataAtFirstTime(
				object device_unique_id = null,
				object device_model = null,
				object device_name = null,
				object graphics_device_name = null,
				object graphics_memory_size = null,
				object operating_system = null,
				object processor_count = null,
				object processor_type = null,
				object system_memory_size = null,
				object screen_width = null,
				object screen_height = null,
				object version_name = null,
				object openudid = null,
				object macaddress = null,
				object appsLastUpdate = null,
				object iqLastUpdate = null,
				object app = null,
				object platform = null,
				object isBeta = null,
				DataModel.JsonResponseHandler jsonResponseHandler = null)
		{
			// The 14 device keys come first and the five keys appsLastUpdate, iqLastUpdate, app,
			// platform and isBeta last, mirroring this action's table entry; all 19 are added even
			// when their argument is null.
			Conditions cond = new Conditions();
			cond.Add("device_unique_id", device_unique_id);
			cond.Add("device_model", device_model);
			cond.Add("device_name", device_name);
			cond.Add("graphics_device_name", graphics_device_name);
			cond.Add("graphics_memory_size", graphics_memory_size);
			cond.Add("operating_system", operating_system);
			cond.Add("processor_count", processor_count);
			cond.Add("processor_type", processor_type);
			cond.Add("system_memory_size", system_memory_size);
			cond.Add("screen_width", screen_width);
			cond.Add("screen_height", screen_height);
			cond.Add("version_name", version_name);
			cond.Add("openudid", openudid);
			cond.Add("macaddress", macaddress);
			cond.Add("appsLastUpdate", appsLastUpdate);
			cond.Add("iqLastUpdate", iqLastUpdate);
			cond.Add("app", app);
			cond.Add("platform", platform);
			cond.Add("isBeta", isBeta);
			// Delegating to the Conditions overload means both overloads reach GetModelRequest
			// through one call; a null jsonResponseHandler is passed on unchanged.
			DataModelRequest request = ActionGetUpdateCrossPromoDataAtFirstTime(cond, jsonResponseHandler);

			return request;
		}

		/** This method invokes service Function:GetUpdateCrossPromoDataAtFirstTime */
		public DataModelRequest ActionGetUpdateCrossPromoDataAtFirstTime(
				DataModel.Conditions conditions,
				DataModel.JsonResponseHandler jsonResponseHandler)
		{
			// This action name must match a table entry letter for letter, or the call names an
			// action the table does not declare.
			DataModelRequest request = GetModelRequest("actionGetUpdateCrossPromoDataAtFirstTime",
				jsonResponseHandler, conditions);

			return request;
		}

		/** This method invokes service Function:GetUpdatedCrossPromoData */
		public DataModelRequest ActionGetUpdatedCrossPromoData(
				object appsLastUpdate = null,
				object iqLastUpdate = null,
				object app = null,
				object platform = null,
				object isBeta = null,
				DataModel.JsonResponseHandler jsonResponseHandler = null)
		{
			// Sends only the five keys that the first-time call puts at its end, with none of the
			// 14 device keys.
			Conditions cond = new Conditions();
			cond.Add("appsLastUpdate", appsLastUpdate);
			cond.Add("iqLastUpdate", iqLastUpdate);
			cond.Add("app", app);
			cond.Add("platform", platform);
			cond.Add("isBeta", isBeta);
			// The request comes back to the caller unchanged from the Conditions overload.
			DataModelRequest request = ActionGetUpdatedCrossPromoData(cond, jsonResponseHandler);

			return request;
		}

		/** This method invokes service Function:GetUpdatedCrossPromoData */
		public DataModelRequest ActionGetUpdatedCrossPromoData(
				DataModel.Conditions conditions,
				DataModel.JsonResponseHandler jsonResponseHandler)
		{
			// Differs from actionGetUpdatedCrossPromoDataNew only in this name; both table entries
			// list the same five keys.
			DataModelRequest request = GetModelRequest("actionGetUpdatedCrossPromoData",
				jsonResponseHandler, conditions);

			return request;
		}

		/** This method invokes service Function:GetUpdateCrossPromoDataAtFirstTimeNew */
		public DataModelRequest ActionGetUpdateCrossPromoDataAtFirstTimeNew(
				object device_unique_id = null,
				object device_model = null,
				object device_name = null,
				object graphics_device_name = null,
				object graphics_memory_size = null,
				object operating_system = null,
				object processor_count = null,
				object processor_type = null,
				object system_memory_size = null,
				object screen_width = null,
				object screen_height = null,
				object version_name = null,
				object openudid = null,
				object macaddress = null,
				object appsLastUpdate = null,
				object iqLastUpdate = null,
				object app = null,
				object platform = null,
				object isBeta = null,
				DataModel.JsonResponseHandler jsonResponseHandler = null)
		{
			// The key list is identical to ActionGetUpdateCrossPromoDataAtFirstTime, and the two
			// wrappers differ only in the action name given to GetModelRequest, so a key change in
			// one table entry does not carry over to the other.
			Conditions cond = new Conditions();
			cond.Add("device_unique_id", device_unique_id);
			cond.Add("device_model", device_model);
			cond.Add("device_name", device_name);
			cond.Add("graphics_device_name", graphics_device_name);
			cond.Add("graphics_memory_size", graphics_memory_size);
			cond.Add("operating_system", operating_system);
			cond.Add("processor_count", processor_count);
			cond.Add("processor_type", processor_type);
			cond.Add("system_memory_size", system_memory_size);
			cond.Add("screen_width", screen_width);
			cond.Add("screen_height", screen_height);
			cond.Add("version_name", version_name);
			cond.Add("openudid", openudid);
			cond.Add("macaddress", macaddress);
			cond.Add("appsLastUpdate", appsLastUpdate);
			cond.Add("iqLastUpdate", iqLastUpdate);
			cond.Add("app", app);
			cond.Add("platform", platform);
			cond.Add("isBeta", isBeta);
			// Calls the New overload, not the plain one, so the request is built for the New
			// action name.
			DataModelRequest request = ActionGetUpdateCrossPromoDataAtFirstTimeNew(cond, jsonResponseHandler);

			return request;
		}

		/** This method invokes service Function:GetUpdateCrossPromoDataAtFirstTimeNew */
		public DataModelRequest ActionGetUpdateCrossPromoDataAtFirstTimeNew(
				DataModel.Conditions conditions,
				DataModel.JsonResponseHandler jsonResponseHandler)
		{
			// The action name is the only thing that makes this request differ from the plain
			// first-time call.
			DataModelRequest request = GetModelRequest("actionGetUpdateCrossPromoDataAtFirstTimeNew",
				jsonResponseHandler, conditions);

			return request;
		}

		/** This method invokes service Function:GetUpdatedCrossPromoDataNew */
		public DataModelRequest ActionGetUpdatedCrossPromoDataNew(
				object appsLastUpdate = null,
				object iqLastUpdate = null,
				object app = null,
				object platform = null,
				object isBeta = null,
				DataModel.JsonResponseHandler jsonResponseHandler = null)
		{
			// The same five keys and order as ActionGetUpdatedCrossPromoData.
			Conditions cond = new Conditions();
			cond.Add("appsLastUpdate", appsLastUpdate);
			cond.Add("iqLastUpdate", iqLastUpdate);
			cond.Add("app", app);
			cond.Add("platform", platform);
			cond.Add("isBeta", isBeta);
			// Forwards to the New overload taking Conditions, keeping the New action name on this
			// path.
			DataModelRequest request = ActionGetUpdatedCrossPromoDataNew(cond, jsonResponseHandler);

			return request;
		}

		/** This method invokes service Function:GetUpdatedCrossPromoDataNew */
		public DataModelRequest ActionGetUpdatedCrossPromoDataNew(
				DataModel.Conditions conditions,
				DataModel.JsonResponseHandler jsonResponseHandler)
		{
			// A caller who builds its own Conditions can send only some of the five keys through
			// this overload.
			DataModelRequest request = GetModelRequest("actionGetUpdatedCrossPromoDataNew",
				jsonResponseHandler, conditions);

			return request;
		}

		/** This method invokes service Function:GetUpdatedQuestState */
		public DataModelRequest ActionGetUpdatedQuestState(
				object deviceId = null,
				object meScoialId = null,
				object qStateLastUpdate = null,
				object app = null,
				object psrLastUpdate = null,
				object isBeta = null,
				DataModel.JsonResponseHandler jsonResponseHandler = null)
		{
			// This action uses the "meScoialId" spelling, not "selbeTiaUserId". The key must match
			// the declaration, so it must not be renamed alone.
			Conditions cond = new Conditions();
			// The timestamp key here is qStateLastUpdate, while the accept, complete and reward
			// actions use qsLastUpdate; psrLastUpdate is shared only with FinishEvent.
			cond.Add("deviceId", deviceId);
			cond.Add("meScoialId", meScoialId);
			cond.Add("qStateLastUpdate", qStateLastUpdate);
			cond.Add("app", app);
			cond.Add("psrLastUpdate", psrLastUpdate);
			cond.Add("isBeta", isBeta);
			// The six keys reach GetModelRequest through the Conditions overload below.
			DataModelRequest request = ActionGetUpdatedQuestState(cond, jsonResponseHandler);

			return request;
		}

		/** This method invokes service Function:GetUpdatedQuestState */
		public DataModelRequest ActionGetUpdatedQuestState(
				DataModel.Conditions conditions,
				DataModel.JsonResponseHandler jsonResponseHandler)
		{
			// The conditions are passed through as given, with no check that meScoialId or any
			// other key is present.
			DataModelRequest request = GetModelRequest("actionGetUpdatedQuestState",
				jsonResponseHandler, conditions);

			return request;
		}

		/** This method invokes service Function:AcceptQuestNew */
		public DataModelRequest ActionAcceptQuestNew(
				object deviceId = null,
				object selbeTiaUserId = null,
				object initialQuestId = null,
				object qsLastUpdate = null,
				object isBeta = null,
				DataModel.JsonResponseHandler jsonResponseHandler = null)
		{
			// AcceptQuest and AcceptQuestNew send these same five keys and name the quest by
			// initialQuestId, where the complete and reward actions use questStateId.
			Conditions cond = new Conditions();
			cond.Add("deviceId", deviceId);
			cond.Add("selbeTiaUserId", selbeTiaUserId);
			cond.Add("initialQuestId", initialQuestId);
			cond.Add("qsLastUpdate", qsLastUpdate);
			cond.Add("isBeta", isBeta);
			// Calls the New overload so the request carries the actionAcceptQuestNew name.
			DataModelRequest request = ActionAcceptQuestNew(cond, jsonResponseHandler);

			return request;
		}

		/** This method invokes service Function:AcceptQuestNew */
		public DataModelRequest ActionAcceptQuestNew(
				DataModel.Conditions conditions,
				DataModel.JsonResponseHandler jsonResponseHandler)
		{
			// Only this name separates the call from ActionAcceptQuest: the same deviceId,
			// selbeTiaUserId, initialQuestId, qsLastUpdate and isBeta values reach GetModelRequest
			// under either name.
			DataModelRequest request = GetModelRequest("actionAcceptQuestNew",
				jsonResponseHandler, conditions);

			return request;
		}

		/** This method invokes service Function:AcceptQuest */
		public DataModelRequest ActionAcceptQuest(
				object deviceId = null,
				object selbeTiaUserId = null,
				object initialQuestId = null,
				object qsLastUpdate = null,
				object isBeta = null,
				DataModel.JsonResponseHandler jsonResponseHandler = null)
		{
			// The keys and order are identical to ActionAcceptQuestNew.
			Conditions cond = new Conditions();
			cond.Add("deviceId", deviceId);
			cond.Add("selbeTiaUserId", selbeTiaUserId);
			cond.Add("initialQuestId", initialQuestId);
			cond.Add("qsLastUpdate", qsLastUpdate);
			cond.Add("isBeta", isBeta);
			// Forwards to the plain Conditions overload.
			DataModelRequest request = ActionAcceptQuest(cond, jsonResponseHandler);

			return request;
		}

		/** This method invokes service Function:AcceptQuest */
		public DataModelRequest ActionAcceptQuest(
				DataModel.Conditions conditions,
				DataModel.JsonResponseHandler jsonResponseHandler)
		{
			// The plain accept action name; swapping it for the New name would change which table
			// entry is requested.
			DataModelRequest request = GetModelRequest("actionAcceptQuest",
				jsonResponseHandler, conditions);

			return request;
		}

		/** This method invokes service Function:CompleteQuest */
		public DataModelRequest ActionCompleteQuest(
				object deviceId = null,
				object selbeTiaUserId = null,
				object questStateId = null,
				object qsLastUpdate = null,
				object isBeta = null,
				DataModel.JsonResponseHandler jsonResponseHandler = null)
		{
			// Complete, CompleteNew and Reward all send questStateId and qsLastUpdate under the
			// "selbeTiaUserId" spelling.
			Conditions cond = new Conditions();
			// deviceId comes first and isBeta last, as in every wrapped quest action in this
			// class.
			cond.Add("deviceId", deviceId);
			cond.Add("selbeTiaUserId", selbeTiaUserId);
			cond.Add("questStateId", questStateId);
			cond.Add("qsLastUpdate", qsLastUpdate);
			cond.Add("isBeta", isBeta);
			// Forwards to the plain CompleteQuest overload taking Conditions.
			DataModelRequest request = ActionCompleteQuest(cond, jsonResponseHandler);

			return request;
		}

		/** This method invokes service Function:CompleteQuest */
		public DataModelRequest ActionCompleteQuest(
				DataModel.Conditions conditions,
				DataModel.JsonResponseHandler jsonResponseHandler)
		{
			// The plain complete action name, paired with the five keys just added.
			DataModelRequest request = GetModelRequest("actionCompleteQuest",
				jsonResponseHandler, conditions);

			return request;
		}

		/** This method invokes service Function:CompleteQuestNew */
		public DataModelRequest ActionCompleteQuestNew(
				object deviceId = null,
				object selbeTiaUserId = null,
				object questStateId = null,
				object qsLastUpdate = null,
				object isBeta = null,
				DataModel.JsonResponseHandler jsonResponseHandler = null)
		{
			// The keys and order are identical to ActionCompleteQuest.
			Conditions cond = new Conditions();
			cond.Add("deviceId", deviceId);
			cond.Add("selbeTiaUserId", selbeTiaUserId);
			cond.Add("questStateId", questStateId);
			cond.Add("qsLastUpdate", qsLastUpdate);
			cond.Add("isBeta", isBeta);
			// Calls the New overload so the request carries the actionCompleteQuestNew name.
			DataModelRequest request = ActionCompleteQuestNew(cond, jsonResponseHandler);

			return request;
		}

		/** This method invokes service Function:CompleteQuestNew */
		public DataModelRequest ActionCompleteQuestNew(
				DataModel.Conditions conditions,
				DataModel.JsonResponseHandler jsonResponseHandler)
		{
			// The only difference from ActionCompleteQuest is this action name.
			DataModelRequest request = GetModelRequest("actionCompleteQuestNew",
				jsonResponseHandler, conditions);

			return request;
		}

		/** This method invokes service Function:RewardQuest */
		public DataModelRequest ActionRewardQuest(
				object deviceId = null,
				object selbeTiaUserId = null,
				object questStateId = null,
				object qsLastUpdate = null,
				object isBeta = null,
				DataModel.JsonResponseHandler jsonResponseHandler = null)
		{
			// The same five keys as the complete actions; only the action name below makes this a
			// reward request.
			Conditions cond = new Conditions();
			cond.Add("deviceId", deviceId);
			cond.Add("selbeTiaUserId", selbeTiaUserId);
			cond.Add("questStateId", questStateId);
			cond.Add("qsLastUpdate", qsLastUpdate);
			cond.Add("isBeta", isBeta);
			// Forwards to the RewardQuest overload taking Conditions.
			DataModelRequest request = ActionRewardQuest(cond, jsonResponseHandler);

			return request;
		}

		/** This method invokes service Function:RewardQuest */
		public DataModelRequest ActionRewardQuest(
				DataModel.Conditions conditions,
				DataModel.JsonResponseHandler jsonResponseHandler)
		{
			// The conditions are passed on as given; this overload adds no keys of its own.
			DataModelRequest request = GetModelRequest("actionRewardQuest",
				jsonResponseHandler, conditions);

			return request;
		}

		/** This method invokes service Function:FinishEvent */
		public DataModelRequest ActionFinishEvent(
				object deviceId = null,
				object selbeTiaUserId = null,
				object apps = null,
				object eventId = null,
				object event_value = null,
				object psrLastUpdate = null,
				object isBeta = null,
				DataModel.JsonResponseHandler jsonResponseHandler = null)
		{
			// FinishEvent mixes keys: it uses the selbeTiaUserId spelling of the accept and
			// complete actions but sends psrLastUpdate like GetUpdatedQuestState, plus apps,
			// eventId and event_value; event_value keeps its underscore while eventId does not.
			Conditions cond = new Conditions();
			cond.Add("deviceId", deviceId);
			cond.Add("selbeTiaUserId", selbeTiaUserId);
			cond.Add("apps", apps);
			cond.Add("eventId", eventId);
			cond.Add("event_value", event_value);
			cond.Add("psrLastUpdate", psrLastUpdate);
			cond.Add("isBeta", isBeta);
			// The seven keys reach GetModelRequest through the Conditions overload below.
			DataModelRequest request = ActionFinishEvent(cond, jsonResponseHandler);

			return request;
		}

		/** This method invokes service Function:FinishEvent */
		public DataModelRequest ActionFinishEvent(
				DataModel.Conditions conditions,
				DataModel.JsonResponseHandler jsonResponseHandler)
		{
			// The action name must match the actionFinishEvent table entry exactly.
			DataModelRequest request = GetModelRequest("actionFinishEvent",
				jsonResponseHandler, conditions);

			return request;
		}

		/** This method invokes service Function:ResetCrossPromoQuest */
		public DataModelRequest ActionResetCrossPromoQuest(
				object deviceId = null,
				object meScoialId = null,
				object isBeta = null,
				DataModel.JsonResponseHandler jsonResponseHandler = null)
		{
			// Both reset actions take only deviceId, meScoialId and isBeta, using the meScoialId
			// spelling rather than selbeTiaUserId.
			Conditions cond = new Conditions();
			cond.Add("deviceId", deviceId);
			cond.Add("meScoialId", meScoialId);
			cond.Add("isBeta", isBeta);
			// Forwards to the ResetCrossPromoQuest overload taking Conditions.
			DataModelRequest request = ActionResetCrossPromoQuest(cond, jsonResponseHandler);

			return request;
		}

		/** This method invokes service Function:ResetCrossPromoQuest */
		public DataModelRequest ActionResetCrossPromoQuest(
				DataModel.Conditions conditions,
				DataModel.JsonResponseHandler jsonResponseHandler)
		{
			// This name and actionResetCrossPromoQuestForClient declare the same three keys; only
			// the name chooses between them.
			DataModelRequest request = GetModelRequest("actionResetCrossPromoQuest",
				jsonResponseHandler, conditions);

			return request;
		}

		/** This method invokes service Function:ResetCrossPromoQuestForClient */
		public DataModelRequest ActionResetCrossPromoQuestForClient(
				object deviceId = null,
				object meScoialId = null,
				object isBeta = null,
				DataModel.JsonResponseHandler jsonResponseHandler = null)
		{
			// The keys and order are identical to ActionResetCrossPromoQuest.
			Conditions cond = new Conditions();
			cond.Add("deviceId", deviceId);
			cond.Add("meScoialId", meScoialId);
			cond.Add("isBeta", isBeta);
			// Calls the ForClient overload so the request keeps the ForClient action name.
			DataModelRequest request = ActionResetCrossPromoQuestForClient(cond, jsonResponseHandler);

			return request;
		}

		/** This method invokes service Function:ResetCrossPromoQuestForClient */
		public DataModelRequest ActionResetCrossPromoQuestForClient(
				DataModel.Conditions conditions,
				DataModel.JsonResponseHandler jsonResponseHandler)
		{
			// The last wrapped action; the get-all, add, update and move actions in the table are
			// reached only by calling GetModelRequest with their names directly.
			DataModelRequest request = GetModelRequest("actionResetCrossPromoQuestForClient",
				jsonResponseHandler, conditions);

			return request;
		}
	}
}
