namespace EvdaFen.WebService
{
	/// <summary>
	/// The update check's state and progress, kept as the setup's are. The service updates this same
	/// object, so it may be polled; the check only asks for the latest version, and the downloads
	/// report their own needs.
	/// </summary>
	public class BundleUpdateServiceCheckForUpdateProgress : BundleUpdateServiceSetupProgress
	{
	}
}
