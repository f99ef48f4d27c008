using System;
using EvdaFen.Net.Datamodel;

namespace LanteFen.WebService
{
	// THIS CODE IS MACHINE GENERATED. DO NOT EDIT.
	class ExtendedAnimationManagerWebService : DataModel
	{
		public ExtendedAnimationManagerWebService()
			: base(
				"Mgr_ExtendedAnimationManager",
				"animation_id,asset_library_animation_id,animation_name,particle_effect_name,thumbnail_url,package",
				"findAll:;actionAddAnimation:app_library_animation_id"
				)
		{ }

		public DataModelRequest FindAll(DataMatrixHandler dataMatrixHandler)
		{
			var conditions = new Conditions();
			return FindAll(conditions, dataMatrixHandler);
		}

		public DataModelRequest FindAll(Conditions conditions, DataMatrixHandler dataMatrixHandler)
		{
			return GetModelRequest("findAll", dataMatrixHandler, conditions);
		}
		public DataModelRequest ActionAddAnimation(int app_library_animation_id, JsonResponseHandler jsonResponseHandler)
		{
			var conditions = new Conditions();
			conditions.Add("app_library_animation_id", app_library_animation_id);
			return ActionAddAnimation(conditions, jsonResponseHandler);
		}

		public DataModelRequest ActionAddAnimation(Conditions conditions, JsonResponseHandler jsonResponseHandler)
		{
			return GetModelRequest("actionAddAnimation", jsonResponseHandler, conditions);
		}

		public override Type GetRowType()
		{
			return typeof(Row);
		}

		public new class Row : DataMatrix.Row
		{
			public Row() : 	base()
			{
			}
			public static ExtendedAnimationManagerWebService DataModel {
				get {
					return new ExtendedAnimationManagerWebService();
				}
			}

			public int AnimationId {
				get {
					return GetValueAsInt("animation_id");
				}
			}
			public int AssetLibraryAnimationId {
				get {
					return GetValueAsInt("asset_library_animation_id");
				}
			}
			public string AnimationName {
				get {
					return GetValueAsString("animation_name");
				}
			}
			public string ParticleEffectName {
				get {
					return GetValueAsString("particle_effect_name");
				}
			}
		}

	}
}
