/*
 * Builds DataModel requests for a statistics model whose columns and action signatures are
 * declared as strings in the base constructor call. Each action comes as a pair of overloads. The
 * first takes each parameter as an optional object, adds it to a fresh Conditions under its column
 * key, and hands off to the second. The second passes the action name, the handler and the
 * conditions to the inherited GetModelRequest. FindAll differs only in taking a DataMatrixHandler
 * instead of a JsonResponseHandler. The nested Row type, returned by GetRowType, exposes typed
 * getters over the same column names.
 */
using System;

namespace EvdaFen.Diagnostics.WebService
{
	using EvdaFen.Net.Datamodel;
	
	/// <summary>
	/// Auto generated Data Model
	/// </summary>
	internal class EvdaFenStatWebService : DataModel
	{
				
		/// <summary>
		/// The second string lists the model columns. The third maps each action name to its
		/// comma-separated parameter keys, with entries split by semicolons. These action names and
		/// keys agree with the strings used in the methods below. For example, the entry
		/// actionDelete:event_id pairs with ActionDelete, which adds only the event_id key and
		/// calls GetModelRequest with "actionDelete". The entry actionGetSession has an empty key
		/// list, matching the ActionGetSession overload that sends an empty Conditions.
		/// </summary>
		public EvdaFenStatWebService() : base("EvdaFen_SelbeTia_SelbeTiaStatistics", "event_id,device_id,event_time,event_date,parameter_value,json_parameter", "findAll:event_id,device_id,event_time,event_date,parameter_value,json_parameter;actionGetPlatform:device_model,operating_system;actionRegisterDevice:app,device_unique_id,device_model,device_name,graphics_device_name,graphics_memory_size,operating_system,processor_count,processor_type,system_memory_size,screen_width,screen_height,version_name,openudid,macaddress;actionGetSession:;actionMakeSession:app,platform,device_unique_id,openudid,version_name,version_numbers;actionAddEvent:app,platform,session_id,event_type,device_unique_id,openudid,parm_string;actionTesting:app,platform,category,date;actionLogin:app,platform,session_id,device_unique_id,device_model,device_name,graphics_device_name,graphics_memory_size,operating_system,processor_count,processor_type,system_memory_size,screen_width,screen_height,version,openudid,macaddress,parm_string;actionLevelUp:app,platform,session_id,device_unique_id,openudid,level,parm_string;actionIAP:app,platform,session_id,device_unique_id,openudid,sku,iapStatus,receipt,iapType,parm_string;actionAdd:device_id,event_time,event_date,parameter_value,json_parameter;actionUpdate:event_id,device_id,event_time,event_date,parameter_value,json_parameter;actionDelete:event_id")
		{
		}
		
		public DataModelRequest FindAll (System.Object event_id = null, System.Object device_id = null, System.Object event_time = null, System.Object event_date = null, System.Object parameter_value = null, System.Object json_parameter = null, DataModel.DataMatrixHandler dataMatrixHandler = null)
		{
			// Every key is added even when its argument is left at the null default, in the same
			// order as the findAll entry of the constructor string.
			Conditions conditions = new Conditions();
			conditions.Add("event_id", event_id);
			conditions.Add("device_id", device_id);
			conditions.Add("event_time", event_time);
			conditions.Add("event_date", event_date);
			conditions.Add("parameter_value", parameter_value);
			conditions.Add("json_parameter", json_parameter);
			return FindAll(conditions, dataMatrixHandler);
		}
		
		/// <summary>
		/// The handler has no default here, so this overload is reached only with two arguments. A
		/// call such as FindAll(myConditions) binds to the overload above and puts the Conditions
		/// object in event_id. The same holds for the action pairs below, except ActionGetSession,
		/// whose first overload takes only a handler.
		/// </summary>
		public DataModelRequest FindAll (Conditions conditions, DataModel.DataMatrixHandler dataMatrixHandler)
		{
			return GetModelRequest("findAll", dataMatrixHandler, conditions);
		}
		
		/// <summary>
		/// Sends the device_model and operating_system keys to actionGetPlatform; the handler is a
		/// JsonResponseHandler rather than the DataMatrixHandler that FindAll uses.
		/// </summary>
		public DataModelRequest ActionGetPlatform (System.Object device_model = null, System.Object operating_system = null, DataModel.JsonResponseHandler jsonResponseHandler = null)
		{
			Conditions conditions = new Conditions();
			conditions.Add("device_model", device_model);
			conditions.Add("operating_system", operating_system);
			return ActionGetPlatform(conditions, jsonResponseHandler);
		}
		
		public DataModelRequest ActionGetPlatform (Conditions conditions, DataModel.JsonResponseHandler jsonResponseHandler)
		{
			return GetModelRequest("actionGetPlatform", jsonResponseHandler, conditions);
		}
		
		/// <summary>
		/// Packs fifteen device descriptors into Conditions in the order of the
		/// actionRegisterDevice entry. The version key here is version_name, while ActionLogin
		/// sends the same data under version.
		/// </summary>
		public DataModelRequest ActionRegisterDevice (System.Object app = null, System.Object device_unique_id = null, System.Object device_model = null, System.Object device_name = null, System.Object graphics_device_name = null, System.Object graphics_memory_size = null, System.Object operating_system = null, System.Object processor_count = null, System.Object processor_type = null, System.Object system_memory_size = null, System.Object screen_width = null, System.Object screen_height = null, System.Object version_name = null, System.Object openudid = null, System.Object macaddress = null, DataModel.JsonResponseHandler jsonResponseHandler = null)
		{
			Conditions conditions = new Conditions();
			conditions.Add("app", app);
			conditions.Add("device_unique_id", device_unique_id);
			conditions.Add("device_model", device_model);
			conditions.Add("device_name", device_name);
			conditions.Add("graphics_device_name", graphics_device_name);
			conditions.Add("graphics_memory_size", graphics_memory_size);
			conditions.Add("operating_system", operating_system);
			conditions.Add("processor_count", processor_count);
			conditions.Add("processor_type", processor_type);
			conditions.Add("system_memory_size", system_memory_size);
			conditions.Add("screen_width", screen_width);
			conditions.Add("screen_height", screen_height);
			conditions.Add("version_name", version_name);
			conditions.Add("openudid", openudid);
			conditions.Add("macaddress", macaddress);
			return ActionRegisterDevice(conditions, jsonResponseHandler);
		}
		
		public DataModelRequest ActionRegisterDevice (Conditions conditions, DataModel.JsonResponseHandler jsonResponseHandler)
		{
			return GetModelRequest("actionRegisterDevice", jsonResponseHandler, conditions);
		}
		
		public DataModelRequest ActionGetSession (DataModel.JsonResponseHandler jsonResponseHandler = null)
		{
			// No keys are added, matching the empty parameter list of actionGetSession, so the
			// request carries an empty Conditions.
			Conditions conditions = new Conditions();
			return ActionGetSession(conditions, jsonResponseHandler);
		}
		
		public DataModelRequest ActionGetSession (Conditions conditions, DataModel.JsonResponseHandler jsonResponseHandler)
		{
			return GetModelRequest("actionGetSession", jsonResponseHandler, conditions);
		}
		
		/// <summary>
		/// Adds six keys for actionMakeSession. Session_id is not among them, while ActionAddEvent,
		/// ActionLogin, ActionLevelUp and ActionIAP each take one.
		/// </summary>
		public DataModelRequest ActionMakeSession (System.Object app = null, System.Object platform = null, System.Object device_unique_id = null, System.Object openudid = null, System.Object version_name = null, System.Object version_numbers = null, DataModel.JsonResponseHandler jsonResponseHandler = null)
		{
			Conditions conditions = new Conditions();
			conditions.Add("app", app);
			conditions.Add("platform", platform);
			conditions.Add("device_unique_id", device_unique_id);
			conditions.Add("openudid", openudid);
			conditions.Add("version_name", version_name);
			conditions.Add("version_numbers", version_numbers);
			return ActionMakeSession(conditions, jsonResponseHandler);
		}
		
		public DataModelRequest ActionMakeSession (Conditions conditions, DataModel.JsonResponseHandler jsonResponseHandler)
		{
			return GetModelRequest("actionMakeSession", jsonResponseHandler, conditions);
		}
		
		/// <summary>
		/// Adds seven keys for actionAddEvent; event_type and parm_string are passed through as
		/// objects with no formatting in this method.
		/// </summary>
		public DataModelRequest ActionAddEvent (System.Object app = null, System.Object platform = null, System.Object session_id = null, System.Object event_type = null, System.Object device_unique_id = null, System.Object openudid = null, System.Object parm_string = null, DataModel.JsonResponseHandler jsonResponseHandler = null)
		{
			Conditions conditions = new Conditions();
			conditions.Add("app", app);
			conditions.Add("platform", platform);
			conditions.Add("session_id", session_id);
			conditions.Add("event_type", event_type);
			conditions.Add("device_unique_id", device_unique_id);
			conditions.Add("openudid", openudid);
			conditions.Add("parm_string", parm_string);
			return ActionAddEvent(conditions, jsonResponseHandler);
		}
		
		public DataModelRequest ActionAddEvent (Conditions conditions, DataModel.JsonResponseHandler jsonResponseHandler)
		{
			return GetModelRequest("actionAddEvent", jsonResponseHandler, conditions);
		}
		
		/// <summary>
		/// Adds app, platform, category and date for actionTesting, in that order.
		/// </summary>
		public DataModelRequest ActionTesting (System.Object app = null, System.Object platform = null, System.Object category = null, System.Object date = null, DataModel.JsonResponseHandler jsonResponseHandler = null)
		{
			Conditions conditions = new Conditions();
			conditions.Add("app", app);
			conditions.Add("platform", platform);
			conditions.Add("category", category);
			conditions.Add("date", date);
			return ActionTesting(conditions, jsonResponseHandler);
		}
		
		public DataModelRequest ActionTesting (Conditions conditions, DataModel.JsonResponseHandler jsonResponseHandler)
		{
			return GetModelRequest("actionTesting", jsonResponseHandler, conditions);
		}
		
		/// <summary>
		/// The widest action, at eighteen keys: the ActionRegisterDevice device fields plus
		/// platform, session_id and parm_string, with version in place of version_name.
		/// </summary>
		public DataModelRequest ActionLogin (System.Object app = null, System.Object platform = null, System.Object session_id = null, System.Object device_unique_id = null, System.Object device_model = null, System.Object device_name = null, System.Object graphics_device_name = null, System.Object graphics_memory_size = null, System.Object operating_system = null, System.Object processor_count = null, System.Object processor_type = null, System.Object system_memory_size = null, System.Object screen_width = null, System.Object screen_height = null, System.Object version = null, System.Object openudid = null, System.Object macaddress = null, System.Object parm_string = null, DataModel.JsonResponseHandler jsonResponseHandler = null)
		{
			Conditions conditions = new Conditions();
			conditions.Add("app", app);
			conditions.Add("platform", platform);
			conditions.Add("session_id", session_id);
			conditions.Add("device_unique_id", device_unique_id);
			conditions.Add("device_model", device_model);
			conditions.Add("device_name", device_name);
			conditions.Add("graphics_device_name", graphics_device_name);
			conditions.Add("graphics_memory_size", graphics_memory_size);
			conditions.Add("operating_system", operating_system);
			conditions.Add("processor_count", processor_count);
			conditions.Add("processor_type", processor_type);
			conditions.Add("system_memory_size", system_memory_size);
			conditions.Add("screen_width", screen_width);
			conditions.Add("screen_height", screen_height);
			conditions.Add("version", version);
			conditions.Add("openudid", openudid);
			conditions.Add("macaddress", macaddress);
			conditions.Add("parm_string", parm_string);
			return ActionLogin(conditions, jsonResponseHandler);
		}
		
		public DataModelRequest ActionLogin (Conditions conditions, DataModel.JsonResponseHandler jsonResponseHandler)
		{
			return GetModelRequest("actionLogin", jsonResponseHandler, conditions);
		}
		
		/// <summary>
		/// Adds seven keys for actionLevelUp, sharing the app, platform, session_id,
		/// device_unique_id, openudid and parm_string set used by ActionAddEvent, with level in
		/// place of event_type.
		/// </summary>
		public DataModelRequest ActionLevelUp (System.Object app = null, System.Object platform = null, System.Object session_id = null, System.Object device_unique_id = null, System.Object openudid = null, System.Object level = null, System.Object parm_string = null, DataModel.JsonResponseHandler jsonResponseHandler = null)
		{
			Conditions conditions = new Conditions();
			conditions.Add("app", app);
			conditions.Add("platform", platform);
			conditions.Add("session_id", session_id);
			conditions.Add("device_unique_id", device_unique_id);
			conditions.Add("openudid", openudid);
			conditions.Add("level", level);
			conditions.Add("parm_string", parm_string);
			return ActionLevelUp(conditions, jsonResponseHandler);
		}
		
		public DataModelRequest ActionLevelUp (Conditions conditions, DataModel.JsonResponseHandler jsonResponseHandler)
		{
			return GetModelRequest("actionLevelUp", jsonResponseHandler, conditions);
		}
		
		/// <summary>
		/// Adds ten keys for actionIAP. Sku, iapStatus, receipt and iapType sit between openudid
		/// and parm_string, matching the order in the constructor string.
		/// </summary>
		public DataModelRequest ActionIAP (System.Object app = null, System.Object platform = null, System.Object session_id = null, System.Object device_unique_id = null, System.Object openudid = null, System.Object sku = null, System.Object iapStatus = null, System.Object receipt = null, System.Object iapType = null, System.Object parm_string = null, DataModel.JsonResponseHandler jsonResponseHandler = null)
		{
			Conditions conditions = new Conditions();
			conditions.Add("app", app);
			conditions.Add("platform", platform);
			conditions.Add("session_id", session_id);
			conditions.Add("device_unique_id", device_unique_id);
			conditions.Add("openudid", openudid);
			conditions.Add("sku", sku);
			conditions.Add("iapStatus", iapStatus);
			conditions.Add("receipt", receipt);
			conditions.Add("iapType", iapType);
			conditions.Add("parm_string", parm_string);
			return ActionIAP(conditions, jsonResponseHandler);
		}
		
		public DataModelRequest ActionIAP (Conditions conditions, DataModel.JsonResponseHandler jsonResponseHandler)
		{
			return GetModelRequest("actionIAP", jsonResponseHandler, conditions);
		}
		
		/// <summary>
		/// Adds every column except event_id for actionAdd. Among the requests here, event_id is
		/// sent only by FindAll, ActionUpdate and ActionDelete.
		/// </summary>
		public DataModelRequest ActionAdd (System.Object device_id = null, System.Object event_time = null, System.Object event_date = null, System.Object parameter_value = null, System.Object json_parameter = null, DataModel.JsonResponseHandler jsonResponseHandler = null)
		{
			Conditions conditions = new Conditions();
			conditions.Add("device_id", device_id);
			conditions.Add("event_time", event_time);
			conditions.Add("event_date", event_date);
			conditions.Add("parameter_value", parameter_value);
			conditions.Add("json_parameter", json_parameter);
			return ActionAdd(conditions, jsonResponseHandler);
		}
		
		public DataModelRequest ActionAdd (Conditions conditions, DataModel.JsonResponseHandler jsonResponseHandler)
		{
			return GetModelRequest("actionAdd", jsonResponseHandler, conditions);
		}
		
		/// <summary>
		/// Sends event_id together with every other column for actionUpdate; all six keys are added
		/// even when their arguments stay null.
		/// </summary>
		public DataModelRequest ActionUpdate (System.Object event_id = null, System.Object device_id = null, System.Object event_time = null, System.Object event_date = null, System.Object parameter_value = null, System.Object json_parameter = null, DataModel.JsonResponseHandler jsonResponseHandler = null)
		{
			Conditions conditions = new Conditions();
			conditions.Add("event_id", event_id);
			conditions.Add("device_id", device_id);
			conditions.Add("event_time", event_time);
			conditions.Add("event_date", event_date);
			conditions.Add("parameter_value", parameter_value);
			conditions.Add("json_parameter", json_parameter);
			return ActionUpdate(conditions, jsonResponseHandler);
		}
		
		public DataModelRequest ActionUpdate (Conditions conditions, DataModel.JsonResponseHandler jsonResponseHandler)
		{
			return GetModelRequest("actionUpdate", jsonResponseHandler, conditions);
		}
		
		/// <summary>
		/// Sends only event_id for actionDelete; with no argument the key is still added, with a
		/// null value.
		/// </summary>
		public DataModelRequest ActionDelete (System.Object event_id = null, DataModel.JsonResponseHandler jsonResponseHandler = null)
		{
			Conditions conditions = new Conditions();
			conditions.Add("event_id", event_id);
			return ActionDelete(conditions, jsonResponseHandler);
		}
		
		public DataModelRequest ActionDelete (Conditions conditions, DataModel.JsonResponseHandler jsonResponseHandler)
		{
			return GetModelRequest("actionDelete", jsonResponseHandler, conditions);
		}

		/// <summary>
		/// Overrides the DataModel member and names the nested Row type, whose getters read the
		/// columns listed in the constructor.
		/// </summary>
		public override Type GetRowType ()
		{
			return typeof(Row);
		}
		
		/// <summary>
		/// Row
		/// </summary>
		public class Row : DataMatrix.Row
		{
			public Row ()
			{
				
			}
			
			/// <summary>
			/// Each read builds a new EvdaFenStatWebService instead of returning a shared one.
			/// </summary>
			public static EvdaFenStatWebService DataModel {
				get {
					return new EvdaFenStatWebService();
				}
			}
			
			
			/// <summary>
			/// Reads the event_id column through GetValueAsInt. Each getter in Row uses one of the
			/// column keys from the second constructor string.
			/// </summary>
			public 		int 					EventId {
				get {
					return GetValueAsInt("event_id");
				}
			}
			
			
		
			
			
			public 		int 					DeviceId {
				get {
					return GetValueAsInt("device_id");
				}
			}
			
			
		
			
			
			/// <summary>
			/// The time and date columns are read as plain strings; no parsing into a date type
			/// happens in these getters.
			/// </summary>
			public 		string 					EventTime {
				get {
					return GetValueAsString("event_time");
				}
			}
			
			
		
			
			
			public 		string 					EventDate {
				get {
					return GetValueAsString("event_date");
				}
			}
			
			
		
			
			
			/// <summary>
			/// Parameter_value is read as an int, while json_parameter below stays a string.
			/// </summary>
			public 		int 					ParameterValue {
				get {
					return GetValueAsInt("parameter_value");
				}
			}
			
			
		
			
			
			public 		string 					JsonParameter {
				get {
					return GetValueAsString("json_parameter");
				}
			}
			
			
		
		
		}
	}

}
