/*
 * Extends the launching callbacks with hooks for the initial download, for having no content while
 * offline, and for entering the game. It also holds a settable reference back to the concrete
 * service.
 */
namespace EvdaFen.WebService
{
	public interface IParallelBundleUpdateServiceLaunchingHandler : IBundleUpdateServiceLaunchingHandler
	{
		ParallelBundleUpdateService ParallelBundleUpdateService { get; set; }
		void Init();
		void OnInitialDownloadStart();
		void OnInitialDownloadFailure();
		void OnInitialDownloadComplete();
		void OnNotEnoughContentToProceedAndNoInternetConnection();
		void OnEnterGame();
	}
}
