/*
 * Per-file states running from Idle through extracting and moving to Complete, or ending in Error.
 */
namespace EvdaFen.WebService
{
	public enum BundleFileExtractionState
	{
		Idle,
		Queued,
		Extracting,
		Extracted,
		Moving,
		Moved,
		Complete,
		Error
	}
}
