/*
 * Sends latest-version requests to one of two web service classes, picked by the RequestMethod
 * given at construction. The stored UpdateServiceDmName is passed along either as a positional
 * argument or as a condition. Both ActionLatestVersion overloads use the same switch, so
 * RequestMethod decides both the backend class and the condition key. Each call creates a new web
 * service object.
 */
using EvdaFen.Net.Datamodel;

namespace EvdaFen.WebService
{
	public class GeneralBundleUpdateServiceWebService : IUpdateServiceWebService
	{
		/// <summary>
		/// Decides which backend class is used and which condition key the stored name is sent
		/// under.
		/// </summary>
		public enum RequestMethods
		{
			DomainModel,
			AppCode,
		}
		public GeneralBundleUpdateServiceWebService(string updateServiceDmName, RequestMethods requestMethod = RequestMethods.DomainModel) {
			UpdateServiceDmName = updateServiceDmName;
			RequestMethod = requestMethod;
		}

		public string UpdateServiceDmName { get; private set; }
		public RequestMethods RequestMethod { get; private set; }

		/// <summary>
		/// In this overload the stored name goes into the same argument slot for both backends, so
		/// only the class differs.
		/// </summary>
		public DataModelRequest ActionLatestVersion(object app_version = null, object platform = null, object texture_quality = null, object image_quality = null,
													object tag = null, object version_hash = null, bool quick_check = false,
													DataModel.JsonResponseHandler jsonResponseHandler = null) {
			switch (RequestMethod) {
			case RequestMethods.DomainModel:
			{
				var webService = new BundleUpdateServiceWebService();
				return webService.ActionLatestVersion(app_version, platform, texture_quality, image_quality, tag, version_hash, UpdateServiceDmName, quick_check, jsonResponseHandler);
			}
			case RequestMethods.AppCode:
			{
				var webService = new BundleUpdateService3WebService();
				return webService.ActionLatestVersion(app_version, platform, texture_quality, image_quality, tag, version_hash, UpdateServiceDmName, quick_check, jsonResponseHandler);
			}
			default:
				throw new System.NotSupportedException();
			}
		}

		public DataModelRequest ActionLatestVersion(DataModel.Conditions conditions, DataModel.JsonResponseHandler jsonResponseHandler) {
			switch (RequestMethod) {
			case RequestMethods.DomainModel:
			{
				var webService = new BundleUpdateServiceWebService();
				if (conditions == null) {
					conditions = new DataModel.Conditions();
				}
				// This writes into the caller's Conditions object and replaces any value already
				// under this key. If null was passed, a new empty Conditions is made first, so the
				// name is always sent.
				conditions["update_service_dm"] = UpdateServiceDmName;
				return webService.ActionLatestVersion(conditions, jsonResponseHandler);
			}
			case RequestMethods.AppCode:
			{
				var webService = new BundleUpdateService3WebService();
				if (conditions == null) {
					conditions = new DataModel.Conditions();
				}
				// Same steps as the DomainModel branch, but the key is app_code, so the name ends
				// up in conditions["app_code"].
				conditions["app_code"] = UpdateServiceDmName;
				return webService.ActionLatestVersion(conditions, jsonResponseHandler);
			}
			// Reached only when RequestMethod holds a value cast from outside the two named
			// members.
			default:
				throw new System.NotSupportedException();
			}
		}
	}
}
