/*
 * Download states running from Idle through queueing, downloading, extracting and moving to
 * Complete, or ending in Error.
 */
namespace EvdaFen.WebService
{
	public enum ProgressState
	{
		Idle,
		Queued,
		Downloading,
		Extracting,
		Moving,
		Complete,
		Error
	}
}
