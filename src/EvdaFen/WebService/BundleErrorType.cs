/*
 * Classifies a bundle failure, with None for no error and Unknown as the catch-all.
 */
namespace EvdaFen.WebService
{
	public enum BundleErrorType
	{
		None,
		InternetConnection,
		NotEnoughDiskSpace,
		Unknown
	}
}
