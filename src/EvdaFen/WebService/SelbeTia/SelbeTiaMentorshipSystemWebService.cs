using EvdaFen.Net.Datamodel;

namespace EvdaFen.WebService.SelbeTia
{
	/// <summary>
	/// SelbeTiaMentorshipSystemWebService
	/// </summary>
	class SelbeTiaMentorshipSystemWebService : EvdaFen.Net.Datamodel.DataModel
	{
		/// <summary>
		/// Initializes a new instance of the SelbeTiaMentorshipSystemWebService class
		/// </summary>
		public SelbeTiaMentorshipSystemWebService()
			: base("EvdaFen_SelbeTia_SelbeTiaMentorship", "mentorship_id,mentor_id,mentee_id,status", "findGetFriendList:user_id;actionAddFriend:user_id,user_input;actionAcceptFriend:userA_id,userB_id;actionDeclineFriend:userA_id,userB_id;actionAddFriendByFacebook:user_id,facebook_id;actionRemoveFriend:userA_id,userB_id")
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
			// The action names in this class are the same as in the friend system service, but the
			// requests go to the mentorship service name passed in the constructor.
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
			// The action name must match the findGetFriendList entry in this class's constructor
			// list.
			return GetModelRequest("findGetFriendList", dataMatrixHandler, conditions);
		}

		/// <summary>
		/// ActionAddFriend
		/// </summary>
		/// <param name="user_id">User id</param>
		/// <param name="user_input">User input</param>
		/// <param name="jsonResponseHandler">JsonResponseHandler</param>
		/// <returns>DataModelRequest</returns>
		public DataModelRequest ActionAddFriend(object user_id, object user_input, DataModel.JsonResponseHandler jsonResponseHandler)
		{
			// Here the add action sends user_id and user_input, matching the constructor list for
			// this class rather than the friend system's userA_id and userB_id.
			var conditions = new DataModel.Conditions();
			conditions.Add("user_id", user_id);
			conditions.Add("user_input", user_input);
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
			// Uses the same userA_id and userB_id key pair as the remove and decline actions.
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
			// Uses the same key pair as accept; only the action name sent differs.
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
			// This action pairs a user_id with a facebook_id.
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
			// Uses the same userA_id and userB_id key pair as the other paired actions.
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
			return GetModelRequest("actionRemoveFriend", jsonResponseHandler, conditions);
		}
	}
}
