/*
 * Builds requests for a remote asset-manager data model, where each public pair of methods maps
 * one named server action to a DataModelRequest. The typed overload packs its arguments into a
 * DataModel.Conditions keyed by parameter name and hands them to the Conditions overload. That
 * overload passes the action name, the caller's handler and the conditions to the inherited
 * GetModelRequest and returns its result. Find actions take a DataMatrixHandler and all other
 * actions take a JsonResponseHandler. Result rows are read through the nested Row type, which
 * GetRowType reports to the base class.
 */
namespace LanteFen.WebService {
	using System;
	using EvdaFen.Net.Datamodel;
	internal class ExtendedAssetManagerWebService : DataModel {
		/// <summary>
		/// The base call gets three strings: the model name, a comma-separated column list, and a
		/// semicolon-separated list of action specs shaped as name:param,param. For example, the
		/// entry actionCharacterRemoveAsset:character_id,asset_id pairs with
		/// ActionCharacterRemoveAsset, whose conditions use exactly those two keys. When adding or
		/// renaming a method, keep its action name and condition keys in step with the matching
		/// entry here, including spelling and case.
		/// </summary>
		public ExtendedAssetManagerWebService() : base("Mgr_ExtendedAssetManager", "asset_id,asset_type,json_type,asset_name,json_data,app_library_json_asset_id,app_library_3d_asset_id,app_library_3d_texture_id,app_library_3d_template_id,app_library_animation_id,thumbnail_url,3d_template_package,3d_texture_packages,animation_packages", "findAll:app_library_3d_layer_id,app_library_json_asset_id,app_library_3d_asset_id,app_library_3d_texture_id,app_library_3d_template_id;findCharacterAssets:character_id;actionCharacterAddAsset:character_id,asset_id;actionCharacterAdd3dAsset:character_id,app_library_3d_asset_id;actionCharacterAddJsonAsset:character_id,app_library_json_asset_id;actionCharacterRemoveAsset:character_id,asset_id;actionAdd3dAsset:app_library_3d_asset_id,Asset_type,shop_place_id;actionAddJsonAsset:app_library_json_asset_id,Asset_type,shop_place_id;actionAddAnimation:app_library_animation_id;actionApplyCharacterFaceChanges:character_id,face_shape_data,skin_color_data,lip_color_data,eye_color_data,eyebrow_color_data,eyelash_color_data;actionDeleteAsset:asset_id") {}
		/// <summary>
		/// Adds all five id filters, in the order listed in the findAll spec, then delegates to the
		/// Conditions overload. Every key is added with whatever value is passed, including zero.
		/// The first key, app_library_3d_layer_id, is a filter only and is not among the
		/// constructor's columns.
		/// </summary>
		public DataModelRequest FindAll(int app_library_3d_layer_id, int app_library_json_asset_id, int app_library_3d_asset_id, int app_library_3d_texture_id, int app_library_3d_template_id, DataModel.DataMatrixHandler dataMatrixHandler) {
			var conditions = new DataModel.Conditions();
			conditions.Add("app_library_3d_layer_id",app_library_3d_layer_id);
			conditions.Add("app_library_json_asset_id",app_library_json_asset_id);
			conditions.Add("app_library_3d_asset_id",app_library_3d_asset_id);
			conditions.Add("app_library_3d_texture_id",app_library_3d_texture_id);
			conditions.Add("app_library_3d_template_id",app_library_3d_template_id);
			return this.FindAll(conditions, dataMatrixHandler);
		}
		
		
		/// <summary>
		/// Lets callers build their own Conditions, for example with only some of the filters. The
		/// name findAll must match the first action spec in the constructor.
		/// </summary>
		public DataModelRequest FindAll(DataModel.Conditions conditions, DataModel.DataMatrixHandler dataMatrixHandler) {
		    return this.GetModelRequest("findAll", dataMatrixHandler, conditions); 
		}
		
		/// <summary>
		/// Wraps a single character_id filter and delegates to the Conditions overload, whose
		/// handler receives the result of the findCharacterAssets action.
		/// </summary>
		public DataModelRequest FindCharacterAssets(int character_id, DataModel.DataMatrixHandler dataMatrixHandler) {
			var conditions = new DataModel.Conditions();
			conditions.Add("character_id",character_id);
			return this.FindCharacterAssets(conditions, dataMatrixHandler);
		}
		
		
		public DataModelRequest FindCharacterAssets(DataModel.Conditions conditions, DataModel.DataMatrixHandler dataMatrixHandler) {
		    return this.GetModelRequest("findCharacterAssets", dataMatrixHandler, conditions); 
		}
		
		/// <summary>
		/// Sends character_id and asset_id under actionCharacterAddAsset. ActionCharacterAdd3dAsset
		/// and ActionCharacterAddJsonAsset below differ only in using a library id key instead of
		/// asset_id and in their action names.
		/// </summary>
		public DataModelRequest ActionCharacterAddAsset(int character_id, int asset_id, DataModel.JsonResponseHandler jsonResponseHandler) {
			var conditions = new DataModel.Conditions();
			conditions.Add("character_id",character_id);
			conditions.Add("asset_id",asset_id);
			return this.ActionCharacterAddAsset(conditions, jsonResponseHandler);
		}
		
		
		public DataModelRequest ActionCharacterAddAsset(DataModel.Conditions conditions, DataModel.JsonResponseHandler jsonResponseHandler) {
		    return this.GetModelRequest("actionCharacterAddAsset", jsonResponseHandler, conditions); 
		}
		
		public DataModelRequest ActionCharacterAdd3dAsset(int character_id, int app_library_3d_asset_id, DataModel.JsonResponseHandler jsonResponseHandler) {
			var conditions = new DataModel.Conditions();
			conditions.Add("character_id",character_id);
			conditions.Add("app_library_3d_asset_id",app_library_3d_asset_id);
			return this.ActionCharacterAdd3dAsset(conditions, jsonResponseHandler);
		}
		
		
		public DataModelRequest ActionCharacterAdd3dAsset(DataModel.Conditions conditions, DataModel.JsonResponseHandler jsonResponseHandler) {
		    return this.GetModelRequest("actionCharacterAdd3dAsset", jsonResponseHandler, conditions); 
		}
		
		public DataModelRequest ActionCharacterAddJsonAsset(int character_id, int app_library_json_asset_id, DataModel.JsonResponseHandler jsonResponseHandler) {
			var conditions = new DataModel.Conditions();
			conditions.Add("character_id",character_id);
			conditions.Add("app_library_json_asset_id",app_library_json_asset_id);
			return this.ActionCharacterAddJsonAsset(conditions, jsonResponseHandler);
		}
		
		
		public DataModelRequest ActionCharacterAddJsonAsset(DataModel.Conditions conditions, DataModel.JsonResponseHandler jsonResponseHandler) {
		    return this.GetModelRequest("actionCharacterAddJsonAsset", jsonResponseHandler, conditions); 
		}
		/// <summary>
		/// Uses the same two keys as ActionCharacterAddAsset, but under the
		/// actionCharacterRemoveAsset action name.
		/// </summary>
		public DataModelRequest ActionCharacterRemoveAsset(int character_id, int asset_id, DataModel.JsonResponseHandler jsonResponseHandler) {
			var conditions = new DataModel.Conditions();
			conditions.Add("character_id",character_id);
			conditions.Add("asset_id",asset_id);
			return this.ActionCharacterRemoveAsset(conditions, jsonResponseHandler);
		}
		
		
		public DataModelRequest ActionCharacterRemoveAsset(DataModel.Conditions conditions, DataModel.JsonResponseHandler jsonResponseHandler) {
		    return this.GetModelRequest("actionCharacterRemoveAsset", jsonResponseHandler, conditions); 
		}
		/// <summary>
		/// The key Asset_type starts with a capital letter, matching the actionAdd3dAsset spec
		/// rather than the asset_type column. Changing its case here without changing the
		/// constructor string would put the key and the spec entry out of step.
		/// </summary>
		public DataModelRequest ActionAdd3dAsset(int app_library_3d_asset_id, String Asset_type, int shop_place_id, DataModel.JsonResponseHandler jsonResponseHandler) {
			var conditions = new DataModel.Conditions();
			conditions.Add("app_library_3d_asset_id",app_library_3d_asset_id);
			conditions.Add("Asset_type",Asset_type);
			conditions.Add("shop_place_id",shop_place_id);
			return this.ActionAdd3dAsset(conditions, jsonResponseHandler);
		}
		
		
		public DataModelRequest ActionAdd3dAsset(DataModel.Conditions conditions, DataModel.JsonResponseHandler jsonResponseHandler) {
		    return this.GetModelRequest("actionAdd3dAsset", jsonResponseHandler, conditions); 
		}
		
		/// <summary>
		/// Has the same three-key shape as ActionAdd3dAsset, including the capitalised Asset_type
		/// key, but names a JSON library asset id.
		/// </summary>
		public DataModelRequest ActionAddJsonAsset(int app_library_json_asset_id, String Asset_type, int shop_place_id, DataModel.JsonResponseHandler jsonResponseHandler) {
			var conditions = new DataModel.Conditions();
			conditions.Add("app_library_json_asset_id",app_library_json_asset_id);
			conditions.Add("Asset_type",Asset_type);
			conditions.Add("shop_place_id",shop_place_id);
			return this.ActionAddJsonAsset(conditions, jsonResponseHandler);
		}
		
		
		public DataModelRequest ActionAddJsonAsset(DataModel.Conditions conditions, DataModel.JsonResponseHandler jsonResponseHandler) {
		    return this.GetModelRequest("actionAddJsonAsset", jsonResponseHandler, conditions); 
		}
		
		public DataModelRequest ActionAddAnimation(int app_library_animation_id, DataModel.JsonResponseHandler jsonResponseHandler) {
			var conditions = new DataModel.Conditions();
			conditions.Add("app_library_animation_id",app_library_animation_id);
			return this.ActionAddAnimation(conditions, jsonResponseHandler);
		}
		
		
		public DataModelRequest ActionAddAnimation(DataModel.Conditions conditions, DataModel.JsonResponseHandler jsonResponseHandler) {
		    return this.GetModelRequest("actionAddAnimation", jsonResponseHandler, conditions); 
		}
		
		/// <summary>
		/// All seven values are typed as object, so any value, including null, is added to the
		/// Conditions with no check here. The order of the Add calls follows the
		/// actionApplyCharacterFaceChanges spec.
		/// </summary>
		public DataModelRequest ActionApplyCharacterFaceChanges(System.Object character_id, System.Object face_shape_data, System.Object skin_color_data, System.Object lip_color_data, System.Object eye_color_data, System.Object eyebrow_color_data, System.Object eyelash_color_data, DataModel.JsonResponseHandler jsonResponseHandler) {
			var conditions = new DataModel.Conditions();
			conditions.Add("character_id",character_id);
			conditions.Add("face_shape_data",face_shape_data);
			conditions.Add("skin_color_data",skin_color_data);
			conditions.Add("lip_color_data",lip_color_data);
			conditions.Add("eye_color_data",eye_color_data);
			conditions.Add("eyebrow_color_data",eyebrow_color_data);
			conditions.Add("eyelash_color_data",eyelash_color_data);
			return this.ActionApplyCharacterFaceChanges(conditions, jsonResponseHandler);
		}
		
		
		public DataModelRequest ActionApplyCharacterFaceChanges(DataModel.Conditions conditions, DataModel.JsonResponseHandler jsonResponseHandler) {
		    return this.GetModelRequest("actionApplyCharacterFaceChanges", jsonResponseHandler, conditions); 
		}
		
		/// <summary>
		/// Unlike the character methods above, asset_id is typed as object here, so the compiler
		/// does not require an int.
		/// </summary>
		public DataModelRequest ActionDeleteAsset(System.Object asset_id, DataModel.JsonResponseHandler jsonResponseHandler) {
			var conditions = new DataModel.Conditions();
			conditions.Add("asset_id",asset_id);
			return this.ActionDeleteAsset(conditions, jsonResponseHandler);
		}
		
		
		public DataModelRequest ActionDeleteAsset(DataModel.Conditions conditions, DataModel.JsonResponseHandler jsonResponseHandler) {
		    return this.GetModelRequest("actionDeleteAsset", jsonResponseHandler, conditions); 
		}
		/// <summary>
		/// Tells the base class which type to use for result rows. It must name the nested Row so
		/// that the typed getters below apply.
		/// </summary>
		public override System.Type GetRowType() {
			return typeof(Row);
		}
		
		/// <summary>
		/// Read-only typed view of one result row; each property reads one column by name through
		/// the base row's GetValueAs helpers, so each name string must match a column in the
		/// constructor list. The thumbnail_url column and the three package columns have no getter
		/// here.
		/// </summary>
		public class Row : EvdaFen.Net.Datamodel.DataMatrix.Row  {
		    public Row()  {

			}
			/// <summary>
			/// Returns a new ExtendedAssetManagerWebService on every read, so two reads give two
			/// separate instances; keep a reference if one instance should be reused.
			/// </summary>
			public static ExtendedAssetManagerWebService DataModel {
				get {
					return new ExtendedAssetManagerWebService();
				}
			}
			public int AssetId  {
				get {
					return this.GetValueAsInt("asset_id");
				}
			}
			public String AssetType  {
				get {
					return this.GetValueAsString("asset_type");
				}
			}
			public String JsonType  {
				get {
					return this.GetValueAsString("json_type");
				}
			}
			public String AssetName  {
				get {
					return this.GetValueAsString("asset_name");
				}
			}
			public String JsonData  {
				get {
					return this.GetValueAsString("json_data");
				}
			}
			public int AppLibraryJsonAssetId  {
				get {
					return this.GetValueAsInt("app_library_json_asset_id");
				}
			}
			/// <summary>
			/// The 3D id getters read column names spelled with a lower-case d, while the property
			/// names use 3D. The string, not the property name, is what has to match the column
			/// list.
			/// </summary>
			public int AppLibrary3DAssetId  {
				get {
					return this.GetValueAsInt("app_library_3d_asset_id");
				}
			}
			public int AppLibrary3DTextureId  {
				get {
					return this.GetValueAsInt("app_library_3d_texture_id");
				}
			}
			public int AppLibrary3DTemplateId  {
				get {
					return this.GetValueAsInt("app_library_3d_template_id");
				}
			}
			public int AppLibraryAnimationId  {
				get {
					return this.GetValueAsInt("app_library_animation_id");
				}
			}
			
		}
	}
}
