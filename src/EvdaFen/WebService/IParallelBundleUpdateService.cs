/*
 * Declares a bundle download service. It covers setup (synchronous or async), update checks, and
 * initial or background downloads. Progress is read through the Get...Progress methods, and
 * readiness through IsBundleReady or IsAllBundleReady. A launching handler is attached with
 * SetLaunchingHandler, and Retry and Resume report their outcome as a bool.
 */
namespace EvdaFen.WebService
{
	public interface IParallelBundleUpdateService
	{
		bool IsStarted { get; }
		bool IsSetupComplete { get; }
		bool IsCheckForUpdateComplete { get; }
		bool IsBackgroundDownloading { get; }

		void SetLaunchingHandler(IParallelBundleUpdateServiceLaunchingHandler LaunchingHandler);

		void Setup();
		void SetupAsync();
		void ActivateInitialDownload();

		void ActivateBackgroundDownload(bool SpeedLimit);
		void ActivateBackgroundDownload();

		BundleUpdateServiceSetupProgress GetSetupProgress();

		BundleUpdateServiceCheckForUpdateProgress GetCheckForUpdateProgress();

		BundleDownloadProgress GetInitialDownloadProgress();
		BundleDownloadProgress GetInitialBundleProgress();
		BundleDownloadProgress GetUpdatedBundleProgress();
		/// <summary>
		/// BundleTags is a params array, so a call with no tags passes an empty array rather than
		/// null; the same holds for IsBundleReady and the download methods.
		/// </summary>
		BundleDownloadProgress GetBundleDownloadProgress(params string[] BundleTags);

		bool IsBundleReady(params string[] BundleTags);

		bool IsAllBundleReady();

		void DownloadBundle(params string[] BundleTags);

		void DownloadBundleWithOrder(int Order, params string[] BundleTags);

		void TryCheckForUpdate();

		bool RetryCheckForUpdate();

		bool ResumeDownload();

		void EnableAutoResumeOnError();
		void DisableAutoResumeOnError();
	}
}
