using System.Collections.Generic;

namespace EvdaFen.WebService
{
	public class BundleFilenameDownloadProgressComparer : IComparer<string>
	{
		private ParallelBundleUpdateService ParallelBundleUpdateService;

		public BundleFilenameDownloadProgressComparer(ParallelBundleUpdateService ParallelBundleUpdateService)
		{
			this.ParallelBundleUpdateService = ParallelBundleUpdateService;
		}

		public int Compare(string filename1, string filename2)
		{
			// GetOrCreate may add a progress entry for a filename not yet tracked, so comparing
			// can grow the manager.
			BundleFileDownloadProgress p1 = this.ParallelBundleUpdateService.BundleFileDownloadProgressManager.GetOrCreate(filename1, (BundleFileInfo)null, (BundleHistoryInfo)null);
			BundleFileDownloadProgress p2 = this.ParallelBundleUpdateService.BundleFileDownloadProgressManager.GetOrCreate(filename2, (BundleFileInfo)null, (BundleHistoryInfo)null);
			return BundleDownloadProgressComparer.CompareBundleFileDownloadProgress(p1, p2, this.ParallelBundleUpdateService);
		}
	}

	public class BundleDownloadProgressComparer : IComparer<BundleFileDownloadProgress>
	{
		private ParallelBundleUpdateService ParallelBundleUpdateService;

		public BundleDownloadProgressComparer(ParallelBundleUpdateService ParallelBundleUpdateService)
		{
			this.ParallelBundleUpdateService = ParallelBundleUpdateService;
		}

		public int Compare(BundleFileDownloadProgress p1, BundleFileDownloadProgress p2)
		{
			return BundleDownloadProgressComparer.CompareBundleFileDownloadProgress(p1, p2, this.ParallelBundleUpdateService);
		}

		/// <summary>
		/// Orders by Priority, higher first, and then by OrderId, lower first. The result is never
		/// 0: equal OrderIds give 1.
		/// </summary>
		public static int CompareBundleFileDownloadProgress(BundleFileDownloadProgress p1, BundleFileDownloadProgress p2, ParallelBundleUpdateService ParallelBundleUpdateService)
		{
			// Priorities are always looked up in the "general" update info, whichever comparer
			// calls this.
			BundleUpdateInfo orCreate = BundleUpdateInfo.GetOrCreate(ParallelBundleUpdateService, "general", null);
			BundleFileInfo bundleInfo = orCreate.GetBundleInfo(p1.FileName);
			BundleFileInfo bundleInfo2 = orCreate.GetBundleInfo(p2.FileName);
			// If either package has no bundle info, priority is ignored and queue order decides.
			if (bundleInfo != null && bundleInfo2 != null && bundleInfo.Priority != bundleInfo2.Priority)
			{
				// For example, Priority 5 against 3 returns -1, so the Priority 5 package sorts
				// first.
				return (bundleInfo.Priority <= bundleInfo2.Priority) ? 1 : -1;
			}
			return (p1.OrderId >= p2.OrderId) ? 1 : -1;
		}
	}

	public class BundleFileExtractionTaskComparer : IComparer<BundleFileExtractionTask>
	{
		private ParallelBundleUpdateService ParallelBundleUpdateService;

		public BundleFileExtractionTaskComparer(ParallelBundleUpdateService ParallelBundleUpdateService)
		{
			this.ParallelBundleUpdateService = ParallelBundleUpdateService;
		}

		public int Compare(BundleFileExtractionTask t1, BundleFileExtractionTask t2)
		{
			// Extraction tasks reuse the download ordering through their progress entries.
			return BundleDownloadProgressComparer.CompareBundleFileDownloadProgress(t1.BundleFileDownloadProgress, t2.BundleFileDownloadProgress, this.ParallelBundleUpdateService);
		}
	}
}
