using EvdaFen.Net.Datamodel;

namespace EvdaFen.WebService.SelbeTia
{
	/// <summary>
	/// SelbeTiaDeviceLoginWebService
	/// </summary>
	class SelbeTiaDeviceLoginWebService : EvdaFen.Net.Datamodel.DataModel
	{
		/// <summary>
		/// Initializes a new instance of the SelbeTiaDeviceLoginWebService class
		/// </summary>
		public SelbeTiaDeviceLoginWebService()
			: base("EvdaFen_SelbeTia_DeviceLoginStatistics", "event_id,device_id,event_time,event_date,parameter_value,json_parameter", "findAll:event_id,device_id,event_time,event_date,parameter_value,json_parameter;actionCountLogin:platform,deviceId,selbetia_user_id;actionCountAny:platform,app,category,selbetia_user_id,deviceId,parm;actionAdd:device_id,event_time,event_date,parameter_value,json_parameter;actionUpdate:event_id,device_id,event_time,event_date,parameter_value,json_parameter;actionDelete:event_id")
		{
		}

		/// <summary>
		/// FindAll
		/// </summary>
		/// <param name="event_id">Event id</param>
		/// <param name="device_id">Device id</param>
		/// <param name="event_time">Event time</param>
		/// <param name="event_date">Event date</param>
		/// <param name="parameter_value">Paramater value</param>
		/// <param name="json_parameter">Json parameter</param>
		/// <param name="dataMatrixHandler">DataMatrixHandler</param>
		/// <returns>DataModelRequest</returns>
		public DataModelRequest FindAll(object event_id, object device_id, object event_time, object event_date, object parameter_value, object json_parameter, DataModel.DataMatrixHandler dataMatrixHandler)
		{
			// The key strings added here are the same names listed for findAll in the
			// constructor's action list, so renaming one on either side alone breaks the match.
			var conditions = new DataModel.Conditions();
			// Every parameter is added even when the caller has no value for it, so the request
			// always carries all six keys.
			conditions.Add("event_id", event_id);
			conditions.Add("device_id", device_id);
			conditions.Add("event_time", event_time);
			conditions.Add("event_date", event_date);
			conditions.Add("parameter_value", parameter_value);
			conditions.Add("json_parameter", json_parameter);
			// Forwards to the conditions overload so that both entry points build the request
			// through one path.
			return FindAll(conditions, dataMatrixHandler);
		}

		/// <summary>
		/// FindAll
		/// </summary>
		/// <param name="conditions">Conditions</param>
		/// <param name="dataMatrixHandler">DataMatrixHandler</param>
		/// <returns>DataModelRequest</returns>
		public DataModelRequest FindAll(DataModel.Conditions conditions, DataModel.DataMatrixHandler dataMatrixHandler)
		{
			// The action name must match a name in the constructor's action list; findAll is
			// answered through a data matrix handler rather than a JSON handler.
			return GetModelRequest("findAll", dataMatrixHandler, conditions);
		}

		/// <summary>
		/// ActionCountLogin
		/// </summary>
		/// <param name="platform">Platform</param>
		/// <param name="deviceId">Device id</param>
		/// <param name="selbetia_user_id">Selbetia user id</param>
		/// <param name="jsonResponseHandler">JsonResponseHandler</param>
		/// <returns>DataModelRequest</returns>
		public DataModelRequest ActionCountLogin(object platform, object deviceId, object selbetia_user_id, DataModel.JsonResponseHandler jsonResponseHandler)
		{
			// These keys use camel case for deviceId while other actions in this class use
			// device_id; the names must match the constructor list exactly as written.
			var conditions = new DataModel.Conditions();
			conditions.Add("platform", platform);
			conditions.Add("deviceId", deviceId);
			conditions.Add("selbetia_user_id", selbetia_user_id);
			return ActionCountLogin(conditions, jsonResponseHandler);
		}

		/// <summary>
		/// ActionCountLogin
		/// </summary>
		/// <param name="conditions">Conditions</param>
		/// <param name="jsonResponseHandler">JsonResponseHandler</param>
		/// <returns>DataModelRequest</returns>
		public DataModelRequest ActionCountLogin(DataModel.Conditions conditions, DataModel.JsonResponseHandler jsonResponseHandler)
		{
			// Count actions reply through a JSON handler rather than a data matrix handler.
			return GetModelRequest("actionCountLogin", jsonResponseHandler, conditions);
		}

		/// <summary>
		/// ActionCountAny
		/// </summary>
		/// <param name="platform">Platform</param>
		/// <param name="app">App</param>
		/// <param name="category">Category</param>
		/// <param name="selbetia_user_id">Selbetia user id</param>
		/// <param name="deviceId">Device id</param>
		/// <param name="parm">Parm</param>
		/// <param name="jsonResponseHandler">JsonResponseHandler</param>
		/// <returns>DataModelRequest</returns>
		public DataModelRequest ActionCountAny(object platform, object app, object category, object selbetia_user_id, object deviceId, object parm, DataModel.JsonResponseHandler jsonResponseHandler)
		{
			// The order of these keys follows the actionCountAny entry in the constructor's action
			// list.
			var conditions = new DataModel.Conditions();
			conditions.Add("platform", platform);
			conditions.Add("app", app);
			conditions.Add("category", category);
			conditions.Add("selbetia_user_id", selbetia_user_id);
			conditions.Add("deviceId", deviceId);
			// The key is spelled parm, as listed in the constructor for actionCountAny.
			conditions.Add("parm", parm);
			return ActionCountAny(conditions, jsonResponseHandler);
		}

		/// <summary>
		/// ActionCountAny
		/// </summary>
		/// <param name="conditions">Conditions</param>
		/// <param name="jsonResponseHandler">JsonResponseHandler</param>
		/// <returns>DataModelRequest</returns>
		public DataModelRequest ActionCountAny(DataModel.Conditions conditions, DataModel.JsonResponseHandler jsonResponseHandler)
		{
			return GetModelRequest("actionCountAny", jsonResponseHandler, conditions);
		}

		/// <summary>
		/// ActionAdd
		/// </summary>
		/// <param name="device_id">Device id</param>
		/// <param name="event_time">Event time</param>
		/// <param name="event_date">Event date</param>
		/// <param name="parameter_value">Paramater value</param>
		/// <param name="json_parameter">Json parameter</param>
		/// <param name="jsonResponseHandler">JsonResponseHandler</param>
		/// <returns>DataModelRequest</returns>
		public DataModelRequest ActionAdd(object device_id, object event_time, object event_date, object parameter_value, object json_parameter, DataModel.JsonResponseHandler jsonResponseHandler)
		{
			// No event_id is sent when adding, which matches the actionAdd entry in the
			// constructor list.
			var conditions = new DataModel.Conditions();
			conditions.Add("device_id", device_id);
			conditions.Add("event_time", event_time);
			conditions.Add("event_date", event_date);
			conditions.Add("parameter_value", parameter_value);
			conditions.Add("json_parameter", json_parameter);
			return ActionAdd(conditions, jsonResponseHandler);
		}

		/// <summary>
		/// ActionAdd
		/// </summary>
		/// <param name="conditions">Conditions</param>
		/// <param name="jsonResponseHandler">JsonResponseHandler</param>
		/// <returns>DataModelRequest</returns>
		public DataModelRequest ActionAdd(DataModel.Conditions conditions, DataModel.JsonResponseHandler jsonResponseHandler)
		{
			return GetModelRequest("actionAdd", jsonResponseHandler, conditions);
		}

		/// <summary>
		/// ActionUpdate
		/// </summary>
		/// <param name="event_id">Event id</param>
		/// <param name="device_id">Device id</param>
		/// <param name="event_time">Event time</param>
		/// <param name="event_date">Event date</param>
		/// <param name="parameter_value">Paramater value</param>
		/// <param name="json_parameter">Json parameter</param>
		/// <param name="jsonResponseHandler">JsonResponseHandler</param>
		/// <returns>DataModelRequest</returns>
		public DataModelRequest ActionUpdate(object event_id, object device_id, object event_time, object event_date, object parameter_value, object json_parameter, DataModel.JsonResponseHandler jsonResponseHandler)
		{
			var conditions = new DataModel.Conditions();
			// Unlike actionAdd, the update carries event_id, so this action needs the identifier
			// of an existing event.
			conditions.Add("event_id", event_id);
			conditions.Add("device_id", device_id);
			conditions.Add("event_time", event_time);
			conditions.Add("event_date", event_date);
			conditions.Add("parameter_value", parameter_value);
			conditions.Add("json_parameter", json_parameter);
			return ActionUpdate(conditions, jsonResponseHandler);
		}

		/// <summary>
		/// ActionUpdate
		/// </summary>
		/// <param name="conditions">Conditions</param>
		/// <param name="jsonResponseHandler">JsonResponseHandler</param>
		/// <returns>DataModelRequest</returns>
		public DataModelRequest ActionUpdate(DataModel.Conditions conditions, DataModel.JsonResponseHandler jsonResponseHandler)
		{
			return GetModelRequest("actionUpdate", jsonResponseHandler, conditions);
		}

		/// <summary>
		/// ActionDelete
		/// </summary>
		/// <param name="event_id">Event id</param>
		/// <param name="jsonResponseHandler">JsonResponseHandler</param>
		/// <returns>DataModelRequest</returns>
		public DataModelRequest ActionDelete(object event_id, DataModel.JsonResponseHandler jsonResponseHandler)
		{
			// Only event_id is sent for a delete, which matches the actionDelete entry in the
			// constructor list.
			var conditions = new DataModel.Conditions();
			conditions.Add("event_id", event_id);
			return ActionDelete(conditions, jsonResponseHandler);
		}

		/// <summary>
		/// ActionDelete
		/// </summary>
		/// <param name="conditions">Conditions</param>
		/// <param name="jsonResponseHandler">JsonResponseHandler</param>
		/// <returns>DataModelRequest</returns>
		public DataModelRequest ActionDelete(DataModel.Conditions conditions, DataModel.JsonResponseHandler jsonResponseHandler)
		{
			return GetModelRequest("actionDelete", jsonResponseHandler, conditions);
		}
	}
}
