/*
 * Sends every latest-version request through BundleUpdateService3WebService. The stored app code
 * goes along either as a positional argument or as the app_code condition.
 */
using EvdaFen.Net.Datamodel;

namespace EvdaFen.WebService
{
	public class GeneralBundleUpdateServiceWebService3 : IUpdateServiceWebService
	{
		public GeneralBundleUpdateServiceWebService3(string updateServiceAppCode) {
			UpdateServiceAppCode = updateServiceAppCode;
		}

		public string UpdateServiceAppCode { get; private set; }

		public DataModelRequest ActionLatestVersion(object app_version = null, object platform = null, object texture_quality = null, object image_quality = null,
													object tag = null, object version_hash = null, bool quick_check = false,
													DataModel.JsonResponseHandler jsonResponseHandler = null) {
			var webService = new BundleUpdateService3WebService();
			return webService.ActionLatestVersion(app_version, platform, texture_quality, image_quality, tag, version_hash, UpdateServiceAppCode, quick_check, jsonResponseHandler);
		}

		public DataModelRequest ActionLatestVersion(DataModel.Conditions conditions, DataModel.JsonResponseHandler jsonResponseHandler) {
			var webService = new BundleUpdateService3WebService();
			if (conditions == null) {
				conditions = new DataModel.Conditions();
			}
			// This changes the caller's Conditions object and replaces any app_code it already
			// holds. When null is passed, an empty Conditions is created first, so the key is
			// never dropped.
			conditions["app_code"] = UpdateServiceAppCode;
			return webService.ActionLatestVersion(conditions, jsonResponseHandler);
		}
	}
}
