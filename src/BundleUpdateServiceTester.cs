/*
 * Runs a bundle update test that downloads by tag. CreateBundleUpdateService gets or creates a
 * BundleUpdateService and, when the same GameObject has a BundleUpdateServiceDebugger, points that
 * debugger at it. StartDownloadUpdate clears the check and download flags and starts an update
 * check. It then queues a wait on the main-thread dispatcher. When the check finishes, the
 * callback stores the incomplete tags in Results, downloads the requested tags, queues a wait for
 * the download to finish and refreshes tag readiness.
 */
using UnityEngine;
using EvdaFen;
using EvdaFen.Threading;
using EvdaFen.WebService;

public class BundleUpdateServiceTester : AbstractBundleUpdateServiceTester{
	protected override object GetDebugger (){
		return gameObject.GetComponent<BundleUpdateServiceDebugger>();
	}

	/// <summary>
	/// The debugger is optional; without it the service is still returned, just not wired for
	/// inspection.
	/// </summary>
	public override BundleUpdateService CreateBundleUpdateService(string BundleUpdateServiceDmName, CheckForUpdateSettings settings, string bundleName = null, bool autoSetup = true)
	{
		var service = BundleUpdateService.GetOrCreate<BundleUpdateService>(BundleUpdateServiceDmName, settings, bundleName, autoSetup);
		
		var debugger = gameObject.GetComponent<BundleUpdateServiceDebugger>();
		
		if(debugger != null)
			debugger.BundleUpdateService = service;
		
		return service;
	}

	protected override void StartDownloadUpdate ()
	{
		StartDownloadByTags();
	}

	protected override void OnInit ()
	{
	}

	protected override void OnUpdate ()
	{
	}
	
	#region Download (Current Tags)
	protected void StartDownloadByTags()
	{
		// Both flags are cleared before the check so the queued waits start from a fresh run.
		IsDownloadDone = false;
		IsCheckDone = false;

		BundleUpdateService.ExtractTimeout = 10;
		BundleUpdateService.DownloadTimeout = 10;

		GetBundleUpdateService().CheckForUpdate();
		
		UIThreadDispatcher.Instance.EnqueueOnMainThread(WaitForCheckComplete(()=>{
			EvdaFenDebugTrace.TaggedTrace(GetType().Name, "WaitForCheckComplete!");
			
			var currentIncompleteTags = GetBundleUpdateService().GetIncompleteTags();
			
			Results = currentIncompleteTags.ToArray();
			
			string[] currentDownloadTags = null;
			
			// Tag is split on commas with no trimming, so "a,b" gives ["a","b"] but "a, b" gives
			// ["a"," b"].
			if(!string.IsNullOrEmpty(Tag)){
				currentDownloadTags = Tag.Split(new char[]{','});
			}
			
			// An empty Tag leaves currentDownloadTags null and skips the containment test.
			// Otherwise BundleFileInfo.ContainsTags must accept the tags against the incomplete
			// set, or the callback throws.
			if(currentDownloadTags == null || currentDownloadTags.Length == 0 || BundleFileInfo.ContainsTags(currentIncompleteTags, currentDownloadTags)){
				EvdaFenDebugTrace.TaggedTrace(GetType().Name, "Starting download bundles very soon!");
				
				// startDownload
				GetBundleUpdateService().DownloadBundle(currentDownloadTags);
				
				EvdaFenDebugTrace.TaggedTrace(GetType().Name, "Downloading bundles!");
				
				// Check if all is well
				UIThreadDispatcher.Instance.EnqueueOnMainThread(WaitForDownloadComplete());
				
			}else{
				throw new System.Exception("Tag is not in IncompleteTags");
			}
			
			// This runs only when the callback did not throw.
			UpdateTagReadyState();
		}));
	}
	
	#endregion
}
