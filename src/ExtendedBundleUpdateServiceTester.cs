/*
 * Extends the tag tester to use ExtendedBundleUpdateService. When DownloadByType is set, it
 * downloads bundles by Type instead of by tags. It follows the same flow: reset flags, check for
 * updates, then, once the check finishes, start the download and queue a completion wait. Unlike
 * the tag path, it leaves the extract and download timeouts as they are.
 */
using System;
using EvdaFen;
using EvdaFen.Threading;
using EvdaFen.WebService;


public class ExtendedBundleUpdateServiceTester : BundleUpdateServiceTester {
	public string Type;
	public bool DownloadByType;

	public override BundleUpdateService CreateBundleUpdateService(string BundleUpdateServiceDmName, CheckForUpdateSettings settings, string bundleName = null, bool autoSetup = true)
	{
		// Goes through the generic GetOrCreate so the returned service is an
		// ExtendedBundleUpdateService, which StartDownloadByType needs.
		var service = BundleUpdateService<ExtendedBundleUpdateService>.GetOrCreate(BundleUpdateServiceDmName, settings, bundleName, autoSetup);
				
		var debugger = gameObject.GetComponent<BundleUpdateServiceDebugger>();
		
		if(debugger != null)
			debugger.BundleUpdateService = service;
		
		return service;
	}

	protected override void StartDownloadUpdate ()
	{
		// When DownloadByType is false, the inherited tag-based download runs.
		if (DownloadByType) {
			StartDownloadByType ();
		} else {
			base.StartDownloadUpdate();
		}
	}

	#region Download (By Type)
	protected void StartDownloadByType()
	{
		// Checks the service type up front, so the later "as" cast in the callback cannot produce
		// null.
		if(!(GetBundleUpdateService() is ExtendedBundleUpdateService))
			throw new InvalidCastException("this is not ExtendedBundleUpdateService");
		
		IsDownloadDone = false;
		IsCheckDone = false;
		
		GetBundleUpdateService().CheckForUpdate();
		
		UIThreadDispatcher.Instance.EnqueueOnMainThread(WaitForCheckComplete(()=>{
			EvdaFenDebugTrace.TaggedTrace(GetType().Name, "WaitForCheckComplete!");
			
			
			// An empty Type throws inside the callback, and UpdateTagReadyState is then skipped.
			if(!string.IsNullOrEmpty(Type)){
				EvdaFenDebugTrace.TaggedTrace(GetType().Name, "Starting download bundles very soon!");
				(GetBundleUpdateService() as ExtendedBundleUpdateService).DownloadBundleByType(Type);
				
				EvdaFenDebugTrace.TaggedTrace(GetType().Name, "Downloading bundles!");
				
				// Check if all is well
				UIThreadDispatcher.Instance.EnqueueOnMainThread(WaitForDownloadComplete());
			}else{
				throw new System.Exception("Tag is not in IncompleteTags");
			}
			
			UpdateTagReadyState();
		}));
	}
	#endregion
}
