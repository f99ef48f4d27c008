/*
 * Wraps the event-system server actions as request builders on top of DataModel. The constructor
 * registers a model name and an action table, where each entry reads action:key,key,... and names
 * the keys that action expects. Every action has two overloads: one takes loose arguments and one
 * takes a prepared Conditions object. The loose form copies each argument into a new Conditions
 * under that action's listed keys and forwards it to the Conditions form. The Conditions form
 * passes the action name, the JSON handler and the conditions to GetModelRequest and returns its
 * DataModelRequest. The class declares no fields of its own.
 */
using UnityEngine;
using EvdaFen.Net.Datamodel;

namespace EvdaFen.WebService.SelbeTia
{
	class EventSystemWebService: DataModel
	{
		/// <summary>
		/// The second base argument is empty here, while the sibling services pass a column list.
		/// The third lists ten actions, and each key it names must equal the string a method passes
		/// to Conditions.Add. For example, actionCheckRanking lists eid, deviceUniqueId and
		/// platform, which is exactly what ActionCheckRanking adds.
		/// </summary>
		public EventSystemWebService(): base( "EvdaFen_SelbeTia_EventSystem", string.Empty, "actionGetUserRankingRel:deviceUniqueId,app,platform,lastesUpdate;actionFinishResetFromClient:deviceUniqueId,app,platform,resetedEid;actionResetEventData:eid;actionRegEventUser:eid,platform,deviceUniqueId,userName,userPic,userData;actionUpdateEventUser:eid,deviceUniqueId,platform,userName,userPic,userData;actionGetTopUser:eid,platform,topCount;actionCurrentFive:eid,deviceUniqueId,platform;actionCheckRanking:eid,deviceUniqueId,platform;actionChallenge:eid,esid,deviceUniqueId,platform,challengeData,picData;actionUploadChallengePic:eid,platform,deviceUniqueId,pic" )
		{
		}
		
		/// <summary>
		/// Every parameter defaults to null, so a caller can name only the ones it needs. Add is
		/// still called for all four keys, with null passed for any the caller leaves out.
		/// </summary>
		public DataModelRequest ActionGetUserRankingRel( object deviceUniqueId = null, object app = null, object platform = null, object lastesUpdate = null, JsonResponseHandler jsonResponseHandler = null ) {
			DataModel.Conditions conditions = new DataModel.Conditions();
			conditions.Add( "deviceUniqueId", deviceUniqueId );
			conditions.Add( "app", app );
			conditions.Add( "platform", platform );
			// The key is spelled lastesUpdate because it must equal the entry in the constructor's
			// action table.
			conditions.Add( "lastesUpdate", lastesUpdate );
			return ActionGetUserRankingRel( conditions, jsonResponseHandler );
		}
		
		
		/// <summary>
		/// Overload for callers that build Conditions themselves. The object is forwarded as given,
		/// so the caller must use the keys the action table lists.
		/// </summary>
		public DataModelRequest ActionGetUserRankingRel( DataModel.Conditions conditions, JsonResponseHandler jsonResponseHandler )
		{
			// The action name must match a table entry exactly, including its lower-case first
			// letter.
			return GetModelRequest( "actionGetUserRankingRel", jsonResponseHandler, conditions );
		}
		
		/// <summary>
		/// Same shape as ActionGetUserRankingRel, with resetedEid in place of lastesUpdate; both
		/// send deviceUniqueId, app and platform.
		/// </summary>
		public DataModelRequest ActionFinishResetFromClient( object deviceUniqueId = null, object app = null, object platform = null, object resetedEid = null, JsonResponseHandler jsonResponseHandler = null ) {
			DataModel.Conditions conditions = new DataModel.Conditions();
			conditions.Add( "deviceUniqueId", deviceUniqueId );
			conditions.Add( "app", app );
			conditions.Add( "platform", platform );
			conditions.Add( "resetedEid", resetedEid );
			return ActionFinishResetFromClient( conditions, jsonResponseHandler );
		}
		
		
		public DataModelRequest ActionFinishResetFromClient( DataModel.Conditions conditions, JsonResponseHandler jsonResponseHandler )
		{
			return GetModelRequest( "actionFinishResetFromClient", jsonResponseHandler, conditions );
		}
		
		/// <summary>
		/// The only event action with a single key. Calling it with no arguments still adds eid,
		/// with a null value.
		/// </summary>
		public DataModelRequest ActionResetEventData( object eid = null, JsonResponseHandler jsonResponseHandler = null ) {
			DataModel.Conditions conditions = new DataModel.Conditions();
			conditions.Add( "eid", eid );
			return ActionResetEventData( conditions, jsonResponseHandler );
		}
		
		
		public DataModelRequest ActionResetEventData( DataModel.Conditions conditions, JsonResponseHandler jsonResponseHandler )
		{
			return GetModelRequest( "actionResetEventData", jsonResponseHandler, conditions );
		}
		
		/// <summary>
		/// Keys are added in the order the action table lists them: eid, platform, deviceUniqueId,
		/// then the three user fields.
		/// </summary>
		public DataModelRequest ActionRegEventUser( object eid = null, object platform = null, object deviceUniqueId = null, object userName = null, object userPic = null, object userData = null, JsonResponseHandler jsonResponseHandler = null ) {
			DataModel.Conditions conditions = new DataModel.Conditions();
			conditions.Add( "eid", eid );
			conditions.Add( "platform", platform );
			conditions.Add( "deviceUniqueId", deviceUniqueId );
			conditions.Add( "userName", userName );
			conditions.Add( "userPic", userPic );
			conditions.Add( "userData", userData );
			return ActionRegEventUser( conditions, jsonResponseHandler );
		}
		
		
		public DataModelRequest ActionRegEventUser( DataModel.Conditions conditions, JsonResponseHandler jsonResponseHandler )
		{
			return GetModelRequest( "actionRegEventUser", jsonResponseHandler, conditions );
		}
		
		/// <summary>
		/// Takes the same six values as ActionRegEventUser but puts deviceUniqueId before platform,
		/// following the table. Positional callers must not reuse one method's argument list for
		/// the other.
		/// </summary>
		public DataModelRequest ActionUpdateEventUser( object eid = null, object deviceUniqueId = null, object platform = null, object userName = null, object userPic = null, object userData = null, JsonResponseHandler jsonResponseHandler = null ) {
			DataModel.Conditions conditions = new DataModel.Conditions();
			conditions.Add( "eid", eid );
			conditions.Add( "deviceUniqueId", deviceUniqueId );
			conditions.Add( "platform", platform );
			conditions.Add( "userName", userName );
			conditions.Add( "userPic", userPic );
			conditions.Add( "userData", userData );
			return ActionUpdateEventUser( conditions, jsonResponseHandler );
		}
		
		
		public DataModelRequest ActionUpdateEventUser( DataModel.Conditions conditions, JsonResponseHandler jsonResponseHandler )
		{
			return GetModelRequest( "actionUpdateEventUser", jsonResponseHandler, conditions );
		}
		
		/// <summary>
		/// topCount is an object like every other argument, and this method makes no range or type
		/// check on it.
		/// </summary>
		public DataModelRequest ActionGetTopUser( object eid = null, object platform = null, object topCount = null, JsonResponseHandler jsonResponseHandler = null ) {
			DataModel.Conditions conditions = new DataModel.Conditions();
			conditions.Add( "eid", eid );
			conditions.Add( "platform", platform );
			conditions.Add( "topCount", topCount );
			return ActionGetTopUser( conditions, jsonResponseHandler );
		}
		
		
		public DataModelRequest ActionGetTopUser( DataModel.Conditions conditions, JsonResponseHandler jsonResponseHandler )
		{
			return GetModelRequest( "actionGetTopUser", jsonResponseHandler, conditions );
		}
		
		/// <summary>
		/// ActionCurrentFive and ActionCheckRanking build identical key sets and differ only in the
		/// action name they send.
		/// </summary>
		public DataModelRequest ActionCurrentFive( object eid = null, object deviceUniqueId = null, object platform = null, JsonResponseHandler jsonResponseHandler = null ) {
			DataModel.Conditions conditions = new DataModel.Conditions();
			conditions.Add( "eid", eid );
			conditions.Add( "deviceUniqueId", deviceUniqueId );
			conditions.Add( "platform", platform );
			return ActionCurrentFive( conditions, jsonResponseHandler );
		}
		
		
		public DataModelRequest ActionCurrentFive( DataModel.Conditions conditions, JsonResponseHandler jsonResponseHandler )
		{
			return GetModelRequest( "actionCurrentFive", jsonResponseHandler, conditions );
		}
		
		public DataModelRequest ActionCheckRanking( object eid = null, object deviceUniqueId = null, object platform = null, JsonResponseHandler jsonResponseHandler = null ) {
			DataModel.Conditions conditions = new DataModel.Conditions();
			conditions.Add( "eid", eid );
			conditions.Add( "deviceUniqueId", deviceUniqueId );
			conditions.Add( "platform", platform );
			return ActionCheckRanking( conditions, jsonResponseHandler );
		}
		
		
		public DataModelRequest ActionCheckRanking( DataModel.Conditions conditions, JsonResponseHandler jsonResponseHandler )
		{
			return GetModelRequest( "actionCheckRanking", jsonResponseHandler, conditions );
		}
		
		/// <summary>
		/// The only action that sends esid besides eid. challengeData and picData are added as
		/// given, with no encoding or size handling here.
		/// </summary>
		public DataModelRequest ActionChallenge( object eid = null, object esid = null, object deviceUniqueId = null, object platform = null, object challengeData = null, object picData = null, JsonResponseHandler jsonResponseHandler = null ) {
			DataModel.Conditions conditions = new DataModel.Conditions();
			conditions.Add( "eid", eid );
			conditions.Add( "esid", esid );
			conditions.Add( "deviceUniqueId", deviceUniqueId );
			conditions.Add( "platform", platform );
			conditions.Add( "challengeData", challengeData );
			conditions.Add( "picData", picData );
			return ActionChallenge( conditions, jsonResponseHandler );
		}
		
		
		public DataModelRequest ActionChallenge( DataModel.Conditions conditions, JsonResponseHandler jsonResponseHandler )
		{
			return GetModelRequest( "actionChallenge", jsonResponseHandler, conditions );
		}
		
		/// <summary>
		/// The argument order is eid, platform, deviceUniqueId, pic, which follows the action table
		/// rather than ActionChallenge's order.
		/// </summary>
		public DataModelRequest ActionUploadChallengePic( object eid = null, object platform = null, object deviceUniqueId = null, object pic = null, JsonResponseHandler jsonResponseHandler = null ) {
			DataModel.Conditions conditions = new DataModel.Conditions();
			conditions.Add( "eid", eid );
			conditions.Add( "platform", platform );
			conditions.Add( "deviceUniqueId", deviceUniqueId );
			conditions.Add( "pic", pic );
			return ActionUploadChallengePic( conditions, jsonResponseHandler );
		}
		
		
		public DataModelRequest ActionUploadChallengePic( DataModel.Conditions conditions, JsonResponseHandler jsonResponseHandler )
		{
			// A null jsonResponseHandler from the loose overload reaches GetModelRequest
			// unchanged.
			return GetModelRequest( "actionUploadChallengePic", jsonResponseHandler, conditions );
		}
		
	}
}
