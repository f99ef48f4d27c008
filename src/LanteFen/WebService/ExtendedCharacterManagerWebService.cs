/*
 * Builds requests for a remote character-manager data model using the same paired-overload
 * pattern. A typed method packs its arguments into DataModel.Conditions and calls the Conditions
 * overload, which passes the action name, handler and conditions to the inherited GetModelRequest.
 * findAll delivers its result through a DataMatrixHandler, while the add, update, delete and
 * thumbnail actions use a JsonResponseHandler. Result rows are read through the nested Row type
 * that GetRowType names.
 */
namespace LanteFen.WebService {
	using System;
	using EvdaFen.Net.Datamodel;
	internal class ExtendedCharacterManagerWebService : DataModel {
		/// <summary>
		/// The column list ends with sprite_path, which appears in no action spec and has no Row
		/// getter. actionAdd carries every findAll field except character_id, while actionUpdate
		/// carries all twelve, so an add sends no character_id.
		/// </summary>
		public ExtendedCharacterManagerWebService() : base("Mgr_ExtendedCharacterManager", "character_id,character_type,unlock_quest_id,character_gender,tier,is_unique,character_name,character_sprite_name,character_speed,resource_path,staying_time,unlock_level,sprite_path", "findAll:character_id,character_type,unlock_quest_id,character_gender,tier,is_unique,character_name,character_sprite_name,character_speed,resource_path,staying_time,unlock_level;actionAssignThumbnailFromTemp:character_id,tempname;actionAdd:character_type,unlock_quest_id,character_gender,tier,is_unique,character_name,character_sprite_name,character_speed,resource_path,staying_time,unlock_level;actionUpdate:character_id,character_type,unlock_quest_id,character_gender,tier,is_unique,character_name,character_sprite_name,character_speed,resource_path,staying_time,unlock_level;actionDelete:character_id") {}
		/// <summary>
		/// Every parameter is typed as object, so each of the twelve filters can be any value,
		/// including null. Each filter is added in spec order before the call delegates to the
		/// Conditions overload.
		/// </summary>
		public DataModelRequest FindAll(System.Object character_id, System.Object character_type, System.Object unlock_quest_id, System.Object character_gender, System.Object tier, System.Object is_unique, System.Object character_name, System.Object character_sprite_name, System.Object character_speed, System.Object resource_path, System.Object staying_time, System.Object unlock_level, DataModel.DataMatrixHandler dataMatrixHandler) {
			var conditions = new DataModel.Conditions();
			conditions.Add("character_id",character_id);
			conditions.Add("character_type",character_type);
			conditions.Add("unlock_quest_id",unlock_quest_id);
			conditions.Add("character_gender",character_gender);
			conditions.Add("tier",tier);
			conditions.Add("is_unique",is_unique);
			conditions.Add("character_name",character_name);
			conditions.Add("character_sprite_name",character_sprite_name);
			conditions.Add("character_speed",character_speed);
			conditions.Add("resource_path",resource_path);
			conditions.Add("staying_time",staying_time);
			conditions.Add("unlock_level",unlock_level);
			return this.FindAll(conditions, dataMatrixHandler);
		}
		
		
		public DataModelRequest FindAll(DataModel.Conditions conditions, DataModel.DataMatrixHandler dataMatrixHandler) {
		    return this.GetModelRequest("findAll", dataMatrixHandler, conditions); 
		}
		
		/// <summary>
		/// Only character_id is typed int here. tempname is object and is added as given under
		/// actionAssignThumbnailFromTemp.
		/// </summary>
		public DataModelRequest ActionAssignThumbnailFromTemp(int character_id, System.Object tempname, DataModel.JsonResponseHandler jsonResponseHandler) {
			var conditions = new DataModel.Conditions();
			conditions.Add("character_id",character_id);
			conditions.Add("tempname",tempname);
			return this.ActionAssignThumbnailFromTemp(conditions, jsonResponseHandler);
		}
		
		
		public DataModelRequest ActionAssignThumbnailFromTemp(DataModel.Conditions conditions, DataModel.JsonResponseHandler jsonResponseHandler) {
		    return this.GetModelRequest("actionAssignThumbnailFromTemp", jsonResponseHandler, conditions); 
		}
		/// <summary>
		/// Takes the same eleven fields as ActionUpdate minus character_id and adds them in the
		/// order of the actionAdd spec.
		/// </summary>
		public DataModelRequest ActionAdd(System.Object character_type, System.Object unlock_quest_id, System.Object character_gender, System.Object tier, System.Object is_unique, System.Object character_name, System.Object character_sprite_name, System.Object character_speed, System.Object resource_path, System.Object staying_time, System.Object unlock_level, DataModel.JsonResponseHandler jsonResponseHandler) {
			var conditions = new DataModel.Conditions();
			conditions.Add("character_type",character_type);
			conditions.Add("unlock_quest_id",unlock_quest_id);
			conditions.Add("character_gender",character_gender);
			conditions.Add("tier",tier);
			conditions.Add("is_unique",is_unique);
			conditions.Add("character_name",character_name);
			conditions.Add("character_sprite_name",character_sprite_name);
			conditions.Add("character_speed",character_speed);
			conditions.Add("resource_path",resource_path);
			conditions.Add("staying_time",staying_time);
			conditions.Add("unlock_level",unlock_level);
			return this.ActionAdd(conditions, jsonResponseHandler);
		}
		
		
		public DataModelRequest ActionAdd(DataModel.Conditions conditions, DataModel.JsonResponseHandler jsonResponseHandler) {
		    return this.GetModelRequest("actionAdd", jsonResponseHandler, conditions); 
		}
		
		/// <summary>
		/// Adds character_id first, then the eleven fields in the order of the actionUpdate spec.
		/// Keeping the Add calls and the spec in the same order makes the two easy to check against
		/// each other.
		/// </summary>
		public DataModelRequest ActionUpdate(System.Object character_id, System.Object character_type, System.Object unlock_quest_id, System.Object character_gender, System.Object tier, System.Object is_unique, System.Object character_name, System.Object character_sprite_name, System.Object character_speed, System.Object resource_path, System.Object staying_time, System.Object unlock_level, DataModel.JsonResponseHandler jsonResponseHandler) {
			var conditions = new DataModel.Conditions();
			conditions.Add("character_id",character_id);
			conditions.Add("character_type",character_type);
			conditions.Add("unlock_quest_id",unlock_quest_id);
			conditions.Add("character_gender",character_gender);
			conditions.Add("tier",tier);
			conditions.Add("is_unique",is_unique);
			conditions.Add("character_name",character_name);
			conditions.Add("character_sprite_name",character_sprite_name);
			conditions.Add("character_speed",character_speed);
			conditions.Add("resource_path",resource_path);
			conditions.Add("staying_time",staying_time);
			conditions.Add("unlock_level",unlock_level);
			return this.ActionUpdate(conditions, jsonResponseHandler);
		}
		
		
		public DataModelRequest ActionUpdate(DataModel.Conditions conditions, DataModel.JsonResponseHandler jsonResponseHandler) {
		    return this.GetModelRequest("actionUpdate", jsonResponseHandler, conditions); 
		}
		
		/// <summary>
		/// Sends only character_id under actionDelete. Because the parameter is typed as object,
		/// nothing here checks that it is an int.
		/// </summary>
		public DataModelRequest ActionDelete(System.Object character_id, DataModel.JsonResponseHandler jsonResponseHandler) {
			var conditions = new DataModel.Conditions();
			conditions.Add("character_id",character_id);
			return this.ActionDelete(conditions, jsonResponseHandler);
		}
		
		
		public DataModelRequest ActionDelete(DataModel.Conditions conditions, DataModel.JsonResponseHandler jsonResponseHandler) {
		    return this.GetModelRequest("actionDelete", jsonResponseHandler, conditions); 
		}
		/// <summary>
		/// Tells the base class to build result rows as the nested Row, so that the typed getters
		/// below can read them.
		/// </summary>
		public override System.Type GetRowType() {
			return typeof(Row);
		}
		
		/// <summary>
		/// Typed view of one result row, where each property's type fixes how its column is read.
		/// For example, character_speed is read as a float, tier as an int, and is_unique as a
		/// string rather than a bool.
		/// </summary>
		public class Row : EvdaFen.Net.Datamodel.DataMatrix.Row  {
		    public Row()  {

			}
			/// <summary>
			/// Returns a new ExtendedCharacterManagerWebService on every read, so callers that want
			/// one shared instance must keep the reference themselves.
			/// </summary>
			public static ExtendedCharacterManagerWebService DataModel {
				get {
					return new ExtendedCharacterManagerWebService();
				}
			}
			public int CharacterId  {
				get {
					return this.GetValueAsInt("character_id");
				}
			}
			public String CharacterType  {
				get {
					return this.GetValueAsString("character_type");
				}
			}
			public int UnlockQuestId  {
				get {
					return this.GetValueAsInt("unlock_quest_id");
				}
			}
			public String CharacterGender  {
				get {
					return this.GetValueAsString("character_gender");
				}
			}
			public int Tier  {
				get {
					return this.GetValueAsInt("tier");
				}
			}
			/// <summary>
			/// Returns the raw string value of is_unique. Any conversion to a true or false flag is
			/// left to the caller.
			/// </summary>
			public String IsUnique  {
				get {
					return this.GetValueAsString("is_unique");
				}
			}
			public String CharacterName  {
				get {
					return this.GetValueAsString("character_name");
				}
			}
			public String CharacterSpriteName  {
				get {
					return this.GetValueAsString("character_sprite_name");
				}
			}
			public float CharacterSpeed  {
				get {
					return this.GetValueAsFloat("character_speed");
				}
			}
			public String ResourcePath  {
				get {
					return this.GetValueAsString("resource_path");
				}
			}
			/// <summary>
			/// Reads staying_time as an int, so the column's value comes back as a whole number.
			/// </summary>
			public int StayingTime  {
				get {
					return this.GetValueAsInt("staying_time");
				}
			}
			public int UnlockLevel  {
				get {
					return this.GetValueAsInt("unlock_level");
				}
			}
			
		}
	}
}
