/*
 * Extension methods that get a ParallelBundleUpdateService from GetOrCreate, using either a name
 * or a web service plus the settings, and then register the handler as its launching handler.
 */
namespace EvdaFen.WebService
{
	public static class IParallelBundleUpdateServiceLaunchingHandlerExtensions
	{
		public static void ApplySettings(this IParallelBundleUpdateServiceLaunchingHandler launchingHandler,
										 string UpdateServiceDmName, CheckForUpdateSettings settings, string bundleName = null, bool autoSetup = true) {
			var bundleUpdateService = BundleUpdateService<ParallelBundleUpdateService>.GetOrCreate(UpdateServiceDmName, settings, bundleName, autoSetup);
			bundleUpdateService.SetLaunchingHandler(launchingHandler);
		}
		/// <summary>
		/// Keyed on an IUpdateServiceWebService instead of a name, so the caller chooses the
		/// backend, for example with one of the general wrappers.
		/// </summary>
		public static void ApplySettings(this IParallelBundleUpdateServiceLaunchingHandler launchingHandler,
										 IUpdateServiceWebService updateServiceWS, CheckForUpdateSettings settings, string bundleName = null, bool autoSetup = true) {
			var bundleUpdateService = BundleUpdateService<ParallelBundleUpdateService>.GetOrCreate(updateServiceWS, settings, bundleName, autoSetup);
			bundleUpdateService.SetLaunchingHandler(launchingHandler);
		}
	}
}
