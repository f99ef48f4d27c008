using EvdaFen.Net.Datamodel;

namespace EvdaFen.WebService.SelbeTia
{
	/// <summary>
	/// SelbeTiaFriendSystemWebService
	/// </summary>
	class SelbeTiaFriendSystemWebService : EvdaFen.Net.Datamodel.DataModel
	{
		/// <summary>
		/// Initializes a new instance of the SelbeTiaFriendSystemWebService class
		/// </summary>
		public SelbeTiaFriendSystemWebService()
			: base("EvdaFen_SelbeTia_SelbeTiaFriendSystem", "selbetia_user_id,username,email,status", "findGetFriendList:user_id;actionAddFriend:userA_id,userB_id;actionAcceptFriend:userA_id,userB_id;actionDeclineFriend:userA_id,userB_id;actionAddFriendByFacebook:user_id,facebook_id;actionRemoveFriend:userA_id,userB_id")
		{
		}

		/// <summary>
		/// FindGetFriendList
		/// </summary>
		/// <param name="user_id">User id</param>
		/// <param name="dataMatrixHandler">DataMatrixHandler</param>
		/// <returns>DataModelRequest</returns>
		public DataModelRequest FindGetFriendList(object user_id, DataModel.DataMatrixHandler dataMatrixHandler)
		{
			// The friend list is fetched for one user_id, and its rows come back through a data
			// matrix handler.
			var conditions = new DataModel.Conditions();
			conditions.Add("user_id", user_id);
			return FindGetFriendList(conditions, dataMatrixHandler);
		}

		/// <summary>
		/// FindGetFriendList
		/// </summary>
		/// <param name="conditions">Conditions</param>
		/// <param name="dataMatrixHandler">DataMatrixHandler</param>
		/// <returns>DataModelRequest</returns>
		public DataModelRequest FindGetFriendList(DataModel.Conditions conditions, DataModel.DataMatrixHandler dataMatrixHandler)
		{
			return GetModelRequest("findGetFriendList", dataMatrixHandler, conditions);
		}

		/// <summary>
		/// ActionAddFriend
		/// </summary>
		/// <param name="userA_id">User A id</param>
		/// <param name="userB_id">User B id</param>
		/// <param name="jsonResponseHandler">JsonResponseHandler</param>
		/// <returns>DataModelRequest</returns>
		public DataModelRequest ActionAddFriend(object userA_id, object userB_id, DataModel.JsonResponseHandler jsonResponseHandler)
		{
			// The same two keys, userA_id and userB_id, are used by the add, accept, decline and
			// remove actions alike.
			var conditions = new DataModel.Conditions();
			conditions.Add("userA_id", userA_id);
			conditions.Add("userB_id", userB_id);
			return ActionAddFriend(conditions, jsonResponseHandler);
		}

		/// <summary>
		/// ActionAddFriend
		/// </summary>
		/// <param name="conditions">Conditions</param>
		/// <param name="jsonResponseHandler">JsonResponseHandler</param>
		/// <returns>DataModelRequest</returns>
		public DataModelRequest ActionAddFriend(DataModel.Conditions conditions, DataModel.JsonResponseHandler jsonResponseHandler)
		{
			// The action name must match the actionAddFriend entry in the constructor's action
			// list.
			return GetModelRequest("actionAddFriend", jsonResponseHandler, conditions);
		}

		/// <summary>
		/// ActionAcceptFriend
		/// </summary>
		/// <param name="userA_id">User A id</param>
		/// <param name="userB_id">User B id</param>
		/// <param name="jsonResponseHandler">JsonResponseHandler</param>
		/// <returns>DataModelRequest</returns>
		public DataModelRequest ActionAcceptFriend(object userA_id, object userB_id, DataModel.JsonResponseHandler jsonResponseHandler)
		{
			var conditions = new DataModel.Conditions();
			conditions.Add("userA_id", userA_id);
			conditions.Add("userB_id", userB_id);
			return ActionAcceptFriend(conditions, jsonResponseHandler);
		}

		/// <summary>
		/// ActionAcceptFriend
		/// </summary>
		/// <param name="conditions">Conditions</param>
		/// <param name="jsonResponseHandler">JsonResponseHandler</param>
		/// <returns>DataModelRequest</returns>
		public DataModelRequest ActionAcceptFriend(DataModel.Conditions conditions, DataModel.JsonResponseHandler jsonResponseHandler)
		{
			// Uses the same userA_id and userB_id key pair as the add action.
			return GetModelRequest("actionAcceptFriend", jsonResponseHandler, conditions);
		}

		/// <summary>
		/// ActionDeclineFriend
		/// </summary>
		/// <param name="userA_id">User A id</param>
		/// <param name="userB_id">User B id</param>
		/// <param name="jsonResponseHandler">JsonResponseHandler</param>
		/// <returns>DataModelRequest</returns>
		public DataModelRequest ActionDeclineFriend(object userA_id, object userB_id, DataModel.JsonResponseHandler jsonResponseHandler)
		{
			var conditions = new DataModel.Conditions();
			conditions.Add("userA_id", userA_id);
			conditions.Add("userB_id", userB_id);
			return ActionDeclineFriend(conditions, jsonResponseHandler);
		}

		/// <summary>
		/// ActionDeclineFriend
		/// </summary>
		/// <param name="conditions">Conditions</param>
		/// <param name="jsonResponseHandler">JsonResponseHandler</param>
		/// <returns>DataModelRequest</returns>
		public DataModelRequest ActionDeclineFriend(DataModel.Conditions conditions, DataModel.JsonResponseHandler jsonResponseHandler)
		{
			// Uses the same key pair as accept; only the action name sent differs.
			return GetModelRequest("actionDeclineFriend", jsonResponseHandler, conditions);
		}

		/// <summary>
		/// ActionAddFriendByFacebook
		/// </summary>
		/// <param name="user_id">User id</param>
		/// <param name="facebook_id">Facebook id</param>
		/// <param name="jsonResponseHandler">JsonResponseHandler</param>
		/// <returns>DataModelRequest</returns>
		public DataModelRequest ActionAddFriendByFacebook(object user_id, object facebook_id, DataModel.JsonResponseHandler jsonResponseHandler)
		{
			// This action pairs a user_id with a facebook_id instead of two user ids.
			var conditions = new DataModel.Conditions();
			conditions.Add("user_id", user_id);
			conditions.Add("facebook_id", facebook_id);
			return ActionAddFriendByFacebook(conditions, jsonResponseHandler);
		}

		/// <summary>
		/// ActionAddFriendByFacebook
		/// </summary>
		/// <param name="conditions">Conditions</param>
		/// <param name="jsonResponseHandler">JsonResponseHandler</param>
		/// <returns>DataModelRequest</returns>
		public DataModelRequest ActionAddFriendByFacebook(DataModel.Conditions conditions, DataModel.JsonResponseHandler jsonResponseHandler)
		{
			// The action name must match the actionAddFriendByFacebook entry in the constructor's
			// action list.
			return GetModelRequest("actionAddFriendByFacebook", jsonResponseHandler, conditions);
		}

		/// <summary>
		/// ActionRemoveFriend
		/// </summary>
		/// <param name="userA_id">User A id</param>
		/// <param name="userB_id">User B id</param>
		/// <param name="jsonResponseHandler">JsonResponseHandler</param>
		/// <returns>DataModelRequest</returns>
		public DataModelRequest ActionRemoveFriend(object userA_id, object userB_id, DataModel.JsonResponseHandler jsonResponseHandler)
		{
			var conditions = new DataModel.Conditions();
			conditions.Add("userA_id", userA_id);
			conditions.Add("userB_id", userB_id);
			return ActionRemoveFriend(conditions, jsonResponseHandler);
		}

		/// <summary>
		/// ActionRemoveFriend
		/// </summary>
		/// <param name="conditions">Conditions</param>
		/// <param name="jsonResponseHandler">JsonResponseHandler</param>
		/// <returns>DataModelRequest</returns>
		public DataModelRequest ActionRemoveFriend(DataModel.Conditions conditions, DataModel.JsonResponseHandler jsonResponseHandler)
		{
			// Uses the same userA_id and userB_id key pair as the other friend actions.
			return GetModelRequest("actionRemoveFriend", jsonResponseHandler, conditions);
		}
	}
}
