/*
 * Two callbacks that mark the start and completion of initialization.
 */
namespace EvdaFen.WebService
{
	public interface ISimplifiedParallelBundleUpdateServiceHandler
	{
		void OnInitStart();
		void OnInitComplete();
	}
}
