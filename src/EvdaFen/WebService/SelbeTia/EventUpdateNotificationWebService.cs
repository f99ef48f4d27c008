/*
 * Builds requests for a notification model with three server actions. One lookup reports through a
 * DataMatrixHandler, and the two other actions report through a JsonResponseHandler. Each
 * loose-argument method packs its arguments into Conditions under the keys in the constructor's
 * action table, then forwards to its Conditions overload, which calls GetModelRequest with the
 * action name.
 */
using UnityEngine;
using EvdaFen.Net.Datamodel;

namespace EvdaFen.WebService.SelbeTia
{
	class EventUpdateNotificationWebService: DataModel
	{
		/// <summary>
		/// The column list names message_content, while actionAdd sends message_body. Each method's
		/// keys follow the action table, not the column list.
		/// </summary>
		public EventUpdateNotificationWebService(): base( "EvdaFen_SelbeTia_SelbeTiaNotification_EventUpdateNotificationManager", "selbetia_notification_id,message_title,message_content,app,start_time,end_time", "findEvents:selbetia_user_id,date;actionAdd:selbetia_user_id,message_title,message_body,app,start_time,end_time,type;actionDeleteRecord:selbetia_user_id,selbetia_notification_id,date" )
		{
		}
		
		/// <summary>
		/// No parameter here has a default, unlike the event-system service, so every argument and
		/// the handler must be supplied.
		/// </summary>
		public DataModelRequest FindEvents( object selbetia_user_id, object date, DataModel.DataMatrixHandler dataMatrixHandler ) {
			DataModel.Conditions conditions = new DataModel.Conditions();
			conditions.Add( "selbetia_user_id", selbetia_user_id );
			conditions.Add( "date", date );
			return FindEvents( conditions, dataMatrixHandler );
		}
		
		
		public DataModelRequest FindEvents( DataModel.Conditions conditions, DataModel.DataMatrixHandler dataMatrixHandler )
		{
			// Passing a DataMatrixHandler rather than a JsonResponseHandler selects the other
			// GetModelRequest overload for this lookup.
			return GetModelRequest( "findEvents", dataMatrixHandler, conditions );
		}
		
		/// <summary>
		/// Seven keys are added in table order, with type last; start_time and end_time go through
		/// as given, with no check that one precedes the other.
		/// </summary>
		public DataModelRequest ActionAdd( object selbetia_user_id, object message_title, object message_body, object app, object start_time, object end_time,  object type, JsonResponseHandler jsonResponseHandler ) {
			DataModel.Conditions conditions = new DataModel.Conditions();
			conditions.Add( "selbetia_user_id", selbetia_user_id );
			conditions.Add( "message_title", message_title );
			conditions.Add( "message_body", message_body );
			conditions.Add( "app", app );
			conditions.Add( "start_time", start_time );
			conditions.Add( "end_time", end_time );
			conditions.Add( "type", type );
			return ActionAdd( conditions, jsonResponseHandler );
		}
		
		
		public DataModelRequest ActionAdd( DataModel.Conditions conditions, JsonResponseHandler jsonResponseHandler )
		{
			return GetModelRequest( "actionAdd", jsonResponseHandler, conditions );
		}
		
		/// <summary>
		/// This uses selbetia_user_id with no underscore between "me" and "social", unlike the
		/// other actions. The key has to match the action list exactly.
		/// </summary>
		public DataModelRequest ActionDeleteRecord( object selbetia_user_id, object selbetia_notification_id, object date, JsonResponseHandler jsonResponseHandler ) {
			// Like FindEvents, this sends date with selbetia_user_id, and it also sends
			// selbetia_notification_id.
			DataModel.Conditions conditions = new DataModel.Conditions();
			conditions.Add( "selbetia_user_id", selbetia_user_id );
			conditions.Add( "selbetia_notification_id", selbetia_notification_id );
			conditions.Add( "date", date );
			return ActionDeleteRecord( conditions, jsonResponseHandler );
		}
		
		
		public DataModelRequest ActionDeleteRecord( DataModel.Conditions conditions, JsonResponseHandler jsonResponseHandler )
		{
			return GetModelRequest( "actionDeleteRecord", jsonResponseHandler, conditions );
		}
		
	}
}
