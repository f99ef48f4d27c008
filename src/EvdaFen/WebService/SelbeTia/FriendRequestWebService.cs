/*
 * Builds friend-request requests through four server actions. The lookup reports through a
 * DataMatrixHandler and the other three through a JsonResponseHandler. Each loose-argument method
 * copies its ids into Conditions under the action table's keys, then forwards to the Conditions
 * overload, which passes the action name to GetModelRequest.
 */
using UnityEngine;
using EvdaFen.Net.Datamodel;

namespace EvdaFen.WebService.SelbeTia
{
	class FriendRequestWebService: DataModel
	{
		/// <summary>
		/// In the action table, findAll keys on request_to_id alone. actionDelete pairs
		/// request_to_id with selbetia_notification_id. actionAdd and actionConfirmFriendRequest
		/// both send the two request ids, but in opposite orders.
		/// </summary>
		public FriendRequestWebService(): base( "EvdaFen_SelbeTia_SelbeTiaNotification_MakeFriendManager", "selbetia_notification_id,message_title,message_content,app", "findAll:request_to_id;actionAdd:request_to_id,request_from_id;actionDelete:request_to_id,selbetia_notification_id;actionConfirmFriendRequest:request_from_id,request_to_id" )
		{
		}
		
		/// <summary>
		/// Lookups take a DataMatrixHandler, so this pair calls the GetModelRequest overload that
		/// accepts one.
		/// </summary>
		public DataModelRequest FindAll( object request_to_id, DataModel.DataMatrixHandler dataMatrixHandler ) {
			DataModel.Conditions conditions = new DataModel.Conditions();
			conditions.Add( "request_to_id", request_to_id );
			return FindAll( conditions, dataMatrixHandler );
		}
		
		
		public DataModelRequest FindAll( DataModel.Conditions conditions, DataModel.DataMatrixHandler dataMatrixHandler )
		{
			return GetModelRequest( "findAll", dataMatrixHandler, conditions );
		}
		
		/// <summary>
		/// The order here is to, then from, while ActionConfirmFriendRequest takes from, then to.
		/// Passing one method's positional arguments to the other would exchange the two ids.
		/// </summary>
		public DataModelRequest ActionAdd( object request_to_id, object request_from_id, JsonResponseHandler jsonResponseHandler ) {
			DataModel.Conditions conditions = new DataModel.Conditions();
			conditions.Add( "request_to_id", request_to_id );
			conditions.Add( "request_from_id", request_from_id );
			return ActionAdd( conditions, jsonResponseHandler );
		}
		
		
		public DataModelRequest ActionAdd( DataModel.Conditions conditions, JsonResponseHandler jsonResponseHandler )
		{
			return GetModelRequest( "actionAdd", jsonResponseHandler, conditions );
		}
		
		/// <summary>
		/// Sends request_to_id with selbetia_notification_id, a key that also appears in the
		/// constructor's column list.
		/// </summary>
		public DataModelRequest ActionDelete( object request_to_id, object selbetia_notification_id, JsonResponseHandler jsonResponseHandler ) {
			DataModel.Conditions conditions = new DataModel.Conditions();
			conditions.Add( "request_to_id", request_to_id );
			conditions.Add( "selbetia_notification_id", selbetia_notification_id );
			return ActionDelete( conditions, jsonResponseHandler );
		}
		
		
		public DataModelRequest ActionDelete( DataModel.Conditions conditions, JsonResponseHandler jsonResponseHandler )
		{
			return GetModelRequest( "actionDelete", jsonResponseHandler, conditions );
		}
		
		/// <summary>
		/// Keys are added from first, then to, matching the actionConfirmFriendRequest entry.
		/// </summary>
		public DataModelRequest ActionConfirmFriendRequest( object request_from_id, object request_to_id, JsonResponseHandler jsonResponseHandler ) {
			DataModel.Conditions conditions = new DataModel.Conditions();
			conditions.Add( "request_from_id", request_from_id );
			conditions.Add( "request_to_id", request_to_id );
			return ActionConfirmFriendRequest( conditions, jsonResponseHandler );
		}
		
		
		public DataModelRequest ActionConfirmFriendRequest( DataModel.Conditions conditions, JsonResponseHandler jsonResponseHandler )
		{
			return GetModelRequest( "actionConfirmFriendRequest", jsonResponseHandler, conditions );
		}
		
	}
}
