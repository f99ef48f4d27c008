/*
 * Test component that creates a ParallelBundleUpdateService and links it to a
 * ParallelBundleUpdateServiceDebugger on the same game object, if one is there. Public boolean
 * fields work as one-shot triggers that OnUpdate consumes. StartDownloadUpdate requests the
 * bundles named in Tag and then activates the download streams.
 */
#define EVDAFEN_DEBUG_TRACE

using EvdaFen;
using EvdaFen.WebService;

public class ParallelBundleUpdateServiceTester : AbstractBundleUpdateServiceTester
{
	public string Type;
	public bool ActivateInitialDownload = false;
	public bool ActivateAllDownload = false;

	public override BundleUpdateService CreateBundleUpdateService(string BundleUpdateServiceDmName, CheckForUpdateSettings settings, string bundleName = null, bool autoSetup = true)
	{
		var newBundleUpdateService = BundleUpdateService<ParallelBundleUpdateService>.GetOrCreate(BundleUpdateServiceDmName, settings, bundleName, autoSetup);

		var debug = gameObject.GetComponent<ParallelBundleUpdateServiceDebugger>();
		if (debug != null) {
			debug.BundleUpdateService = newBundleUpdateService;
		}

		return newBundleUpdateService;
	}

	public ParallelBundleUpdateService ParallelBundleUpdateService
	{
		get
		{
			// Returns null when the service from GetBundleUpdateService is not a
			// ParallelBundleUpdateService.
			var result = GetBundleUpdateService() as ParallelBundleUpdateService;
			return result;
		}
	}

	public bool IsReady { get; private set; }

	protected override object GetDebugger()
	{
		return gameObject.GetComponent<ParallelBundleUpdateServiceDebugger>();
	}

	protected override void OnInit()
	{
	}

	protected override void OnUpdate()
	{
		// Each flag is cleared before its action runs, so setting it to true triggers the action
		// once.
		if (ActivateInitialDownload) {
			ActivateInitialDownload = false;
			ParallelBundleUpdateService.ActivateInitialDownload();
		}
		if (ActivateAllDownload) {
			ActivateAllDownload = false;
			ParallelBundleUpdateService.ActivateBackgroundDownload();
		}
		// IsReady turns true on the first OnUpdate and stays true.
		if (!IsReady) {
			IsReady = true;
		}
	}

	protected override void StartDownloadUpdate()
	{
		EvdaFenDebugTrace.TaggedTrace(GetType().Name, "called StartDownloadUpdate");
		base.StartDownloadUpdate();

		// A Tag such as "a,b" requests bundles a and b. A null or empty Tag skips this step, but
		// the streams are still activated.
		if (!string.IsNullOrEmpty(Tag)) {
			ParallelBundleUpdateService.DownloadBundle(Tag.Split(','));
		}
		ParallelBundleUpdateService.ActivateDownloadStreams();
	}
}
