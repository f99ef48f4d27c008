/*
 * Builds authentication and account requests for a user model with fifteen server actions. Five
 * lookups report through a DataMatrixHandler, and ten actions report through a
 * JsonResponseHandler. Each loose-argument method fills a new Conditions with its arguments under
 * the keys in the constructor's action table, then forwards to the Conditions overload, which
 * calls GetModelRequest with the matching action name. No method here checks its arguments, and
 * the class declares no fields.
 */
using UnityEngine;
using EvdaFen.Net.Datamodel;

namespace EvdaFen.WebService.SelbeTia
{
	class SelbeTiaAuthWebService: DataModel
	{
		/// <summary>
		/// The second argument lists ten columns. The third is the action table, which mixes
		/// lookups and actions; each method pair here corresponds to one of its entries.
		/// </summary>
		public SelbeTiaAuthWebService(): base( "EvdaFen_SelbeTia_SelbeTiaAuth", "selbetia_user_id,facebook_user_id,is_registered,username_changed,email_confirmation,device_unique_id,auto_generate_name,username,email,status", "findUser:user_id;findUserByEmail:email;findUserByUserInput:user_input;findUserByFacebookId:fb_id;findAnonymous:device_unique_id;actionLogin:email,password;actionLoginAnonymous:device_unique_id;actionLoginByFacebook:facebook_id,token;actionRegisterUser:device_unique_id,email,password;actionRegisterAnonymous:device_unique_id,auto_gen_username;actionRegisterUserByFacebook:device_unique_id,facebook_id,facebook_name,facebook_email;actionChangeUsername:user_id,username;actionUpdateUserInfo:user_id,gender,nickname,birthday,career,country_id;actionConnectFacebook:user_id,facebook_id,facebook_name;actionDeleteUser:user_id" )
		{
		}
		
		/// <summary>
		/// Lookup by user_id. The same key is used by actionChangeUsername, actionUpdateUserInfo,
		/// actionConnectFacebook and actionDeleteUser, while the column list calls the field
		/// selbetia_user_id.
		/// </summary>
		public DataModelRequest FindUser( object user_id, DataModel.DataMatrixHandler dataMatrixHandler ) {
			DataModel.Conditions conditions = new DataModel.Conditions();
			conditions.Add( "user_id", user_id );
			return FindUser( conditions, dataMatrixHandler );
		}
		
		
		public DataModelRequest FindUser( DataModel.Conditions conditions, DataModel.DataMatrixHandler dataMatrixHandler )
		{
			return GetModelRequest( "findUser", dataMatrixHandler, conditions );
		}
		
		public DataModelRequest FindUserByEmail( object email, DataModel.DataMatrixHandler dataMatrixHandler ) {
			DataModel.Conditions conditions = new DataModel.Conditions();
			conditions.Add( "email", email );
			return FindUserByEmail( conditions, dataMatrixHandler );
		}
		
		
		public DataModelRequest FindUserByEmail( DataModel.Conditions conditions, DataModel.DataMatrixHandler dataMatrixHandler )
		{
			return GetModelRequest( "findUserByEmail", dataMatrixHandler, conditions );
		}
		
		/// <summary>
		/// Sends the caller's value under user_input; this method does not decide whether it is an
		/// email or a name.
		/// </summary>
		public DataModelRequest FindUserByUserInput( object user_input, DataModel.DataMatrixHandler dataMatrixHandler ) {
			DataModel.Conditions conditions = new DataModel.Conditions();
			conditions.Add( "user_input", user_input );
			return FindUserByUserInput( conditions, dataMatrixHandler );
		}
		
		
		public DataModelRequest FindUserByUserInput( DataModel.Conditions conditions, DataModel.DataMatrixHandler dataMatrixHandler )
		{
			return GetModelRequest( "findUserByUserInput", dataMatrixHandler, conditions );
		}
		
		/// <summary>
		/// This lookup uses the key fb_id, whereas the login, register and connect actions use
		/// facebook_id. Each method must follow its own table entry.
		/// </summary>
		public DataModelRequest FindUserByFacebookId( object fb_id, DataModel.DataMatrixHandler dataMatrixHandler ) {
			DataModel.Conditions conditions = new DataModel.Conditions();
			conditions.Add( "fb_id", fb_id );
			return FindUserByFacebookId( conditions, dataMatrixHandler );
		}
		
		
		public DataModelRequest FindUserByFacebookId( DataModel.Conditions conditions, DataModel.DataMatrixHandler dataMatrixHandler )
		{
			return GetModelRequest( "findUserByFacebookId", dataMatrixHandler, conditions );
		}
		
		/// <summary>
		/// FindAnonymous and ActionLoginAnonymous both key on device_unique_id alone. The first
		/// reports through the matrix handler, the second through the JSON handler.
		/// </summary>
		public DataModelRequest FindAnonymous( object device_unique_id, DataModel.DataMatrixHandler dataMatrixHandler ) {
			DataModel.Conditions conditions = new DataModel.Conditions();
			conditions.Add( "device_unique_id", device_unique_id );
			return FindAnonymous( conditions, dataMatrixHandler );
		}
		
		
		public DataModelRequest FindAnonymous( DataModel.Conditions conditions, DataModel.DataMatrixHandler dataMatrixHandler )
		{
			return GetModelRequest( "findAnonymous", dataMatrixHandler, conditions );
		}
		
		/// <summary>
		/// The password goes into Conditions exactly as passed; this method does not transform it.
		/// </summary>
		public DataModelRequest ActionLogin( object email, object password, JsonResponseHandler jsonResponseHandler ) {
			DataModel.Conditions conditions = new DataModel.Conditions();
			conditions.Add( "email", email );
			conditions.Add( "password", password );
			return ActionLogin( conditions, jsonResponseHandler );
		}
		
		
		public DataModelRequest ActionLogin( DataModel.Conditions conditions, JsonResponseHandler jsonResponseHandler )
		{
			return GetModelRequest( "actionLogin", jsonResponseHandler, conditions );
		}
		
		public DataModelRequest ActionLoginAnonymous( object device_unique_id, JsonResponseHandler jsonResponseHandler ) {
			DataModel.Conditions conditions = new DataModel.Conditions();
			conditions.Add( "device_unique_id", device_unique_id );
			return ActionLoginAnonymous( conditions, jsonResponseHandler );
		}
		
		
		public DataModelRequest ActionLoginAnonymous( DataModel.Conditions conditions, JsonResponseHandler jsonResponseHandler )
		{
			return GetModelRequest( "actionLoginAnonymous", jsonResponseHandler, conditions );
		}
		
		/// <summary>
		/// token is sent beside facebook_id as given by the caller.
		/// </summary>
		public DataModelRequest ActionLoginByFacebook( object facebook_id, object token, JsonResponseHandler jsonResponseHandler ) {
			DataModel.Conditions conditions = new DataModel.Conditions();
			conditions.Add( "facebook_id", facebook_id );
			conditions.Add( "token", token );
			return ActionLoginByFacebook( conditions, jsonResponseHandler );
		}
		
		
		public DataModelRequest ActionLoginByFacebook( DataModel.Conditions conditions, JsonResponseHandler jsonResponseHandler )
		{
			return GetModelRequest( "actionLoginByFacebook", jsonResponseHandler, conditions );
		}
		
		/// <summary>
		/// Email registration sends device_unique_id with the credentials. So do the anonymous and
		/// Facebook registrations, so all three carry the device id.
		/// </summary>
		public DataModelRequest ActionRegisterUser( object device_unique_id, object email, object password, JsonResponseHandler jsonResponseHandler ) {
			DataModel.Conditions conditions = new DataModel.Conditions();
			conditions.Add( "device_unique_id", device_unique_id );
			conditions.Add( "email", email );
			conditions.Add( "password", password );
			return ActionRegisterUser( conditions, jsonResponseHandler );
		}
		
		
		public DataModelRequest ActionRegisterUser( DataModel.Conditions conditions, JsonResponseHandler jsonResponseHandler )
		{
			return GetModelRequest( "actionRegisterUser", jsonResponseHandler, conditions );
		}
		
		/// <summary>
		/// auto_gen_username is supplied by the caller; nothing in this method generates it.
		/// </summary>
		public DataModelRequest ActionRegisterAnonymous( object device_unique_id, object auto_gen_username, JsonResponseHandler jsonResponseHandler ) {
			DataModel.Conditions conditions = new DataModel.Conditions();
			conditions.Add( "device_unique_id", device_unique_id );
			conditions.Add( "auto_gen_username", auto_gen_username );
			return ActionRegisterAnonymous( conditions, jsonResponseHandler );
		}
		
		
		public DataModelRequest ActionRegisterAnonymous( DataModel.Conditions conditions, JsonResponseHandler jsonResponseHandler )
		{
			return GetModelRequest( "actionRegisterAnonymous", jsonResponseHandler, conditions );
		}
		
		public DataModelRequest ActionRegisterUserByFacebook( object device_unique_id, object facebook_id, object facebook_name, object facebook_email, JsonResponseHandler jsonResponseHandler ) {
			DataModel.Conditions conditions = new DataModel.Conditions();
			conditions.Add( "device_unique_id", device_unique_id );
			conditions.Add( "facebook_id", facebook_id );
			conditions.Add( "facebook_name", facebook_name );
			conditions.Add( "facebook_email", facebook_email );
			return ActionRegisterUserByFacebook( conditions, jsonResponseHandler );
		}
		
		
		public DataModelRequest ActionRegisterUserByFacebook( DataModel.Conditions conditions, JsonResponseHandler jsonResponseHandler )
		{
			return GetModelRequest( "actionRegisterUserByFacebook", jsonResponseHandler, conditions );
		}
		
		/// <summary>
		/// Sends the new username under username, paired with user_id.
		/// </summary>
		public DataModelRequest ActionChangeUsername( object user_id, object username, JsonResponseHandler jsonResponseHandler ) {
			DataModel.Conditions conditions = new DataModel.Conditions();
			conditions.Add( "user_id", user_id );
			conditions.Add( "username", username );
			return ActionChangeUsername( conditions, jsonResponseHandler );
		}
		
		
		public DataModelRequest ActionChangeUsername( DataModel.Conditions conditions, JsonResponseHandler jsonResponseHandler )
		{
			return GetModelRequest( "actionChangeUsername", jsonResponseHandler, conditions );
		}
		
		/// <summary>
		/// Six keys are added in table order. No parameter has a default, so any value the caller
		/// lacks must still be passed explicitly.
		/// </summary>
		public DataModelRequest ActionUpdateUserInfo( object user_id, object gender, object nickname, object birthday, object career, object country_id, JsonResponseHandler jsonResponseHandler ) {
			DataModel.Conditions conditions = new DataModel.Conditions();
			conditions.Add( "user_id", user_id );
			conditions.Add( "gender", gender );
			conditions.Add( "nickname", nickname );
			conditions.Add( "birthday", birthday );
			conditions.Add( "career", career );
			conditions.Add( "country_id", country_id );
			return ActionUpdateUserInfo( conditions, jsonResponseHandler );
		}
		
		
		public DataModelRequest ActionUpdateUserInfo( DataModel.Conditions conditions, JsonResponseHandler jsonResponseHandler )
		{
			return GetModelRequest( "actionUpdateUserInfo", jsonResponseHandler, conditions );
		}
		
		/// <summary>
		/// Sends facebook_id and facebook_name with user_id. ActionRegisterUserByFacebook instead
		/// pairs them with device_unique_id and also sends facebook_email.
		/// </summary>
		public DataModelRequest ActionConnectFacebook( object user_id, object facebook_id, object facebook_name, JsonResponseHandler jsonResponseHandler ) {
			DataModel.Conditions conditions = new DataModel.Conditions();
			conditions.Add( "user_id", user_id );
			conditions.Add( "facebook_id", facebook_id );
			conditions.Add( "facebook_name", facebook_name );
			return ActionConnectFacebook( conditions, jsonResponseHandler );
		}
		
		
		public DataModelRequest ActionConnectFacebook( DataModel.Conditions conditions, JsonResponseHandler jsonResponseHandler )
		{
			return GetModelRequest( "actionConnectFacebook", jsonResponseHandler, conditions );
		}
		
		/// <summary>
		/// A single-key action; the Conditions overload below sends it as actionDeleteUser.
		/// </summary>
		public DataModelRequest ActionDeleteUser( object user_id, JsonResponseHandler jsonResponseHandler ) {
			DataModel.Conditions conditions = new DataModel.Conditions();
			conditions.Add( "user_id", user_id );
			return ActionDeleteUser( conditions, jsonResponseHandler );
		}
		
		
		public DataModelRequest ActionDeleteUser( DataModel.Conditions conditions, JsonResponseHandler jsonResponseHandler )
		{
			// Returns the DataModelRequest from GetModelRequest without inspecting it, as every
			// Conditions overload in these services does.
			return GetModelRequest( "actionDeleteUser", jsonResponseHandler, conditions );
		}
		
	}
}
