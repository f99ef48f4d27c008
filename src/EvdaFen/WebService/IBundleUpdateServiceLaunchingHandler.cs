/*
 * Start, failure and completion callbacks for setup and for the update check.
 */
namespace EvdaFen.WebService
{
	public interface IBundleUpdateServiceLaunchingHandler
	{
		void OnSetupStart();
		void OnSetupFailure();
		void OnSetupComplete();
		void OnCheckForUpdateStart();
		void OnCheckForUpdateFailure();
		void OnCheckForUpdateComplete();
	}
}
