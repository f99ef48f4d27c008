/*
 * Builds the latest-version request for the bundle update service that names its update service
 * domain model. Each argument of the overload with named arguments is added to conditions under
 * the parameter names the constructor declares. Those conditions, with the response handler,
 * become the model request that is returned.
 */
using EvdaFen.Net.Datamodel;

namespace EvdaFen.WebService
{
	/// <summary>
	/// Client for the bundle update service that names its update service domain model.
	/// </summary>
	public class BundleUpdateServiceWebService : DataModel
	{
		public BundleUpdateServiceWebService()
			: base("EvdaFen_WebService_BundleUpdateService", string.Empty,
				"actionLatestVersion:app_version,platform,texture_quality,image_quality,tag,version_hash,update_service_dm,quick_check"
			)
		{
		}

		/** This method invokes service Function:LatestVersion */
		public DataModelRequest ActionLatestVersion(
				object app_version = null,
				object platform = null,
				object texture_quality = null,
				object image_quality = null,
				object tag = null,
				object version_hash = null,
				object update_service_dm = null,
				bool quick_check = false,
				DataModel.JsonResponseHandler jsonResponseHandler = null)
		{
			Conditions cond = new Conditions();
			cond.Add("app_version", app_version);
			cond.Add("platform", platform);
			cond.Add("texture_quality", texture_quality);
			cond.Add("image_quality", image_quality);
			cond.Add("tag", tag);
			cond.Add("version_hash", version_hash);
			cond.Add("update_service_dm", update_service_dm);
			// quick_check is a bool with default false, so a value is passed even when the caller
			// leaves it out; the other arguments default to null.
			cond.Add("quick_check", quick_check);

			return ActionLatestVersion(cond, jsonResponseHandler);
		}

		/** This method invokes service Function:LatestVersion */
		public DataModelRequest ActionLatestVersion(
				Conditions conditions,
				DataModel.JsonResponseHandler jsonResponseHandler)
		{
			return GetModelRequest("actionLatestVersion", jsonResponseHandler, conditions);
		}
	}
}
