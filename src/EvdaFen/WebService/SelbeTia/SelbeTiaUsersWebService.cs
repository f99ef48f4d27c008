using System;
using EvdaFen.Net.Datamodel;

namespace EvdaFen.WebService.SelbeTia
{
	/// <summary>
	/// SelbeTiaUsersWebService
	/// </summary>
	class SelbeTiaUsersWebService : EvdaFen.Net.Datamodel.DataModel
	{
		/// <summary>
		/// Initializes a new instance of the SelbeTiaUsersWebService class
		/// </summary>
		public SelbeTiaUsersWebService()
			: base("EvdaFen_SelbeTia_Users", "user_id,device_id,username,email,facebook_user,version_name", "findUsers:;actionFindUser:device_id,version_name;actionAddUser:device_id,username,email,is_facebook_user,version_name;actionDeleteUser:username")
		{
		}

		/// <summary>
		/// FindUsers
		/// </summary>
		/// <param name="dataMatrixHandler">DataMatrixHandler</param>
		/// <returns>DataModelRequest</returns>
		public DataModelRequest FindUsers(DataModel.DataMatrixHandler dataMatrixHandler)
		{
			// The conditions are left empty because findUsers takes no keys in the constructor's
			// action list.
			var conditions = new DataModel.Conditions();
			return FindUsers(conditions, dataMatrixHandler);
		}

		/// <summary>
		/// FindUsers
		/// </summary>
		/// <param name="conditions">Conditions</param>
		/// <param name="dataMatrixHandler">DataMatrixHandler</param>
		/// <returns>DataModelRequest</returns>
		public DataModelRequest FindUsers(DataModel.Conditions conditions, DataModel.DataMatrixHandler dataMatrixHandler)
		{
			// The rows come back through a data matrix handler.
			return GetModelRequest("findUsers", dataMatrixHandler, conditions);
		}

		/// <summary>
		/// ActionFindUser
		/// </summary>
		/// <param name="device_id">Device id</param>
		/// <param name="version_name">Version name</param>
		/// <param name="jsonResponseHandler">JsonResponseHandler</param>
		/// <returns>DataModelRequest</returns>
		public DataModelRequest ActionFindUser(object device_id, object version_name, DataModel.JsonResponseHandler jsonResponseHandler)
		{
			// A user is looked up by device_id together with version_name.
			var conditions = new DataModel.Conditions();
			conditions.Add("device_id", device_id);
			conditions.Add("version_name", version_name);
			return ActionFindUser(conditions, jsonResponseHandler);
		}

		/// <summary>
		/// ActionFindUser
		/// </summary>
		/// <param name="conditions">Conditions</param>
		/// <param name="jsonResponseHandler">JsonResponseHandler</param>
		/// <returns>DataModelRequest</returns>
		public DataModelRequest ActionFindUser(DataModel.Conditions conditions, DataModel.JsonResponseHandler jsonResponseHandler)
		{
			return GetModelRequest("actionFindUser", jsonResponseHandler, conditions);
		}

		/// <summary>
		/// ActionAddUser
		/// </summary>
		/// <param name="device_id">Device id</param>
		/// <param name="username">Username</param>
		/// <param name="email">Email</param>
		/// <param name="is_facebook_user">Is facebook user</param>
		/// <param name="version_name">Version name</param>
		/// <param name="jsonResponseHandler">JsonResponseHandler</param>
		/// <returns>DataModelRequest</returns>
		public DataModelRequest ActionAddUser(object device_id, object username, object email, object is_facebook_user, object version_name, DataModel.JsonResponseHandler jsonResponseHandler)
		{
			// The key is is_facebook_user here, while the field list in the constructor names
			// facebook_user.
			var conditions = new DataModel.Conditions();
			conditions.Add("device_id", device_id);
			conditions.Add("username", username);
			conditions.Add("email", email);
			conditions.Add("is_facebook_user", is_facebook_user);
			conditions.Add("version_name", version_name);
			return ActionAddUser(conditions, jsonResponseHandler);
		}

		/// <summary>
		/// ActionAddUser
		/// </summary>
		/// <param name="conditions">Conditions</param>
		/// <param name="jsonResponseHandler">JsonResponseHandler</param>
		/// <returns>DataModelRequest</returns>
		public DataModelRequest ActionAddUser(DataModel.Conditions conditions, DataModel.JsonResponseHandler jsonResponseHandler)
		{
			return GetModelRequest("actionAddUser", jsonResponseHandler, conditions);
		}

		/// <summary>
		/// ActionDeleteUser
		/// </summary>
		/// <param name="username">Username</param>
		/// <param name="jsonResponseHandler">JsonResponseHandler</param>
		/// <returns>DataModelRequest</returns>
		public DataModelRequest ActionDeleteUser(object username, DataModel.JsonResponseHandler jsonResponseHandler)
		{
			// A user is deleted by username alone, not by user_id or device_id.
			var conditions = new DataModel.Conditions();
			conditions.Add("username", username);
			return ActionDeleteUser(conditions, jsonResponseHandler);
		}

		/// <summary>
		/// ActionDeleteUser
		/// </summary>
		/// <param name="conditions">Conditions</param>
		/// <param name="jsonResponseHandler">JsonResponseHandler</param>
		/// <returns>DataModelRequest</returns>
		public DataModelRequest ActionDeleteUser(DataModel.Conditions conditions, DataModel.JsonResponseHandler jsonResponseHandler)
		{
			return GetModelRequest("actionDeleteUser", jsonResponseHandler, conditions);
		}
	}
}
