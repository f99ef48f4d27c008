/*
 * Exposes a ProgressState, a float progress, an error type and message, and the disk space needed.
 */
namespace EvdaFen.WebService
{
	public interface IStateAndProgress
	{
		ProgressState State { get; }
		float Progress { get; }
		BundleErrorType ErrorType { get; }
		string GetErrorMessage();
		long GetDiskSpaceRequired();
		bool IsSpaceAvailableEnough { get; }
	}
}
