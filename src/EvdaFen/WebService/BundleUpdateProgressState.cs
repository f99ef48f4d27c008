/*
 * Stages of a bundle update, with separate completion states for the update, the check and the
 * setup.
 */
namespace EvdaFen.WebService
{
	public enum BundleUpdateProgressState
	{
		Idle,
		Checking,
		Verifying,
		Processing,
		Downloading,
		Extracting,
		UpdateComplete,
		CheckComplete,
		SetupComplete,
		Error
	}
}
