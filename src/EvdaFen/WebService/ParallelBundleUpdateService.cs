/*
 * Downloads bundles on up to two worker threads, unpacks each finished download on a single
 * extraction thread, and drives the launch sequence from the update check to entering the game.
 * Download and extraction queues are re-sorted before every pick by one shared rule: the higher
 * bundle priority wins, and on equal or unknown priority the lower order id wins. Watched progress
 * sets are refreshed whenever a file's progress changes, and each drops out of the watch list once
 * its update reports it finished. Launching-handler callbacks and statistics events are queued to
 * the thread manager rather than run on the worker thread that raised them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvdaFen.Net;
using EvdaFen.Threading;

namespace EvdaFen.WebService
{
	/// <summary>
	/// Sorts file names by looking up, or creating with no bundle or history info, the progress for
	/// each name and applying the shared priority rule.
	/// </summary>
	public class BundleFilenameDownloadProgressComparer : IComparer<string>
	{
		private ParallelBundleUpdateService ParallelBundleUpdateService;

		public BundleFilenameDownloadProgressComparer(ParallelBundleUpdateService ParallelBundleUpdateService)
		{
			this.ParallelBundleUpdateService = ParallelBundleUpdateService;
		}

		public int Compare(string filename1, string filename2)
		{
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
		/// Returns a negative value when p1 goes first. With priorities 5 and 3, p1 goes first.
		/// With a missing bundle info or equal priorities, order ids 2 and 7 put p1 first. The
		/// result is never 0, so equal order ids give 1.
		/// </summary>
		public static int CompareBundleFileDownloadProgress(BundleFileDownloadProgress p1, BundleFileDownloadProgress p2, ParallelBundleUpdateService ParallelBundleUpdateService)
		{
			// Priorities come from the general update info. A file it does not list has no
			// priority and is ordered only by order id.
			BundleUpdateInfo orCreate = BundleUpdateInfo.GetOrCreate(ParallelBundleUpdateService, "general", null);
			BundleFileInfo bundleInfo = orCreate.GetBundleInfo(p1.FileName);
			BundleFileInfo bundleInfo2 = orCreate.GetBundleInfo(p2.FileName);
			if (bundleInfo != null && bundleInfo2 != null && bundleInfo.Priority != bundleInfo2.Priority)
			{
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
			return BundleDownloadProgressComparer.CompareBundleFileDownloadProgress(t1.BundleFileDownloadProgress, t2.BundleFileDownloadProgress, this.ParallelBundleUpdateService);
		}
	}

	/// <summary>
	/// Downloads bundles over several streams at once, highest priority first, and unpacks them
	/// one at a time. It leads its launching handler through the start: setup, the update
	/// check, the download of the initial bundles (those the game needs to start) and entering
	/// the game; the other bundles follow in the background or when asked for. The handler is
	/// called on the main thread.
	/// </summary>
	public class ParallelBundleUpdateService : BundleUpdateService, IParallelBundleUpdateService
	{
		/// <summary>
		/// The service's own statistics events, for the game to hand on to its collector.
		/// </summary>
		public class StatisticsEvents
		{
			public event Action<string, Dictionary<string, object>> LogEvent;

			internal void Log(string eventName, Dictionary<string, object> param)
			{
				// Takes a snapshot of the subscribers when logging, so a handler added after this
				// call misses this event.
				Action<string, Dictionary<string, object>> logEvent = LogEvent;
				if (logEvent != null)
				{
					ParallelBundleUpdateServiceThreadManager.Enqueue(() => logEvent(eventName, param));
				}
			}
		}

		private readonly StatisticsEvents statisticsCollector = new StatisticsEvents();

		public StatisticsEvents StatisticsCollector
		{
			get { return statisticsCollector; }
		}

		/// <summary>
		/// The default stream limit; a speed-limited background download lowers it to one.
		/// </summary>
		private const int StreamCount = 2;

		private IParallelBundleUpdateServiceLaunchingHandler launchingHandler;
		/// <summary>
		/// The download queue, runningStreams and streamLimit are read and changed under the
		/// downloadQueue lock.
		/// </summary>
		private readonly List<BundleFileDownloadProgress> downloadQueue = new List<BundleFileDownloadProgress>();
		/// <summary>
		/// extracting is guarded by the extractionQueue lock and is true while the single
		/// extraction thread runs.
		/// </summary>
		private readonly List<BundleFileExtractionTask> extractionQueue = new List<BundleFileExtractionTask>();
		/// <summary>
		/// Progress sets that are recomputed on every file change until their Update returns true.
		/// </summary>
		private readonly List<BundleDownloadProgress> watchedProgresses = new List<BundleDownloadProgress>();
		private readonly BundleDownloadProgress initialDownloadProgress = new BundleDownloadProgress(null);
		private int runningStreams;
		private int streamLimit = StreamCount;
		private bool extracting;
		/// <summary>
		/// initialDownloadActivated, enteredGame and backgroundRequested are guarded by sync, so
		/// each step runs at most once.
		/// </summary>
		private bool initialDownloadActivated;
		private bool enteredGame;
		private bool backgroundRequested;
		private bool autoResumeOnError = true;

		public bool IsBackgroundDownloading { get; private set; }

		public void SetLaunchingHandler(IParallelBundleUpdateServiceLaunchingHandler LaunchingHandler)
		{
			launchingHandler = LaunchingHandler;
			// Sets the back reference so the handler can call the service, which means
			// LaunchingHandler must not be null.
			LaunchingHandler.ParallelBundleUpdateService = this;
		}

		private void Notify(Action<IParallelBundleUpdateServiceLaunchingHandler> callback)
		{
			// Handler and stopped are checked when the queued call runs, not when it is queued, so
			// a stop in between drops the callback.
			ParallelBundleUpdateServiceThreadManager.Enqueue(() =>
			{
				IParallelBundleUpdateServiceLaunchingHandler handler = launchingHandler;
				if (handler != null && !stopped)
				{
					callback(handler);
				}
			});
		}

		#region Start
		protected override void OnSetupStart()
		{
			Notify(x => x.OnSetupStart());
		}

		protected override void OnSetupComplete()
		{
			StatisticsCollector.Log("bus_setup_complete", new Dictionary<string, object>());
			Notify(x => x.OnSetupComplete());
		}

		protected override void OnSetupFailure()
		{
			Notify(x => x.OnSetupFailure());
		}

		/// <summary>
		/// Checks for an update once setup is complete; does nothing before.
		/// </summary>
		public void TryCheckForUpdate()
		{
			if (IsSetupComplete)
			{
				CheckForUpdate();
			}
		}

		/// <summary>
		/// Checks again after a failed check. False when setup is not complete or a check
		/// already succeeded.
		/// </summary>
		public bool RetryCheckForUpdate()
		{
			if (!IsSetupComplete || IsCheckForUpdateComplete)
			{
				return false;
			}
			CheckForUpdate();
			return true;
		}

		protected override void OnCheckForUpdateStart()
		{
			Notify(x => x.OnCheckForUpdateStart());
		}

		protected override void OnCheckForUpdateComplete()
		{
			StatisticsCollector.Log("bus_check_for_update_complete", new Dictionary<string, object> { { "bundles", GeneralInfo.Bundles.Count } });
			Notify(x => x.OnCheckForUpdateComplete());
			// The initial download starts first; a background download asked for before the check
			// finished is queued only now, with a later order id.
			ActivateInitialDownload();
			lock (sync)
			{
				if (backgroundRequested)
				{
					QueueBackgroundDownload();
				}
			}
		}

		/// <summary>
		/// Without an answer the game may still start on the initial bundles installed before.
		/// </summary>
		protected override void OnCheckForUpdateFailure()
		{
			StatisticsCollector.Log("bus_check_for_update_failure", new Dictionary<string, object> { { "error", CheckForUpdateProgress.GetErrorMessage() } });
			Notify(x => x.OnCheckForUpdateFailure());
			// An empty initial list counts as not enough content, since All alone would be true
			// for it.
			List<BundleFileInfo> initial = GeneralInfo.Bundles.Where(x => x.IsInitial).ToList();
			if (initial.Count > 0 && initial.All(IsInstalled))
			{
				EnterGame();
			}
			else
			{
				Notify(x => x.OnNotEnoughContentToProceedAndNoInternetConnection());
			}
		}

		/// <summary>
		/// Downloads the initial bundles that are not installed, then enters the game. Runs once,
		/// after the update check.
		/// </summary>
		public void ActivateInitialDownload()
		{
			List<BundleFileDownloadProgress> files;
			lock (sync)
			{
				// Before the check completes the initial bundles are unknown, so this returns
				// without setting the flag and may be called again later.
				if (initialDownloadActivated || !IsCheckForUpdateComplete)
				{
					return;
				}
				initialDownloadActivated = true;
				files = GeneralInfo.Bundles.Where(x => x.IsInitial)
					.Select(x => BundleFileDownloadProgressManager.GetOrCreate(x.FileName, x, GetHistory(x.FileName)))
					.ToList();
				// With files all installed the set is already complete, and the game is entered
				// without queueing anything.
				initialDownloadProgress.SetFiles(files);
			}

			if (initialDownloadProgress.State == ProgressState.Complete)
			{
				EnterGame();
				return;
			}

			initialDownloadProgress.OnComplete += progress =>
			{
				Notify(x => x.OnInitialDownloadComplete());
				EnterGame();
			};
			initialDownloadProgress.OnError += progress => Notify(x => x.OnInitialDownloadFailure());
			Watch(initialDownloadProgress);
			Notify(x => x.OnInitialDownloadStart());
			// All initial files share one fresh order id, so among equal priorities they are
			// downloaded in the order the comparer gives.
			Enqueue(files.Select(x => x.BundleFileInfo).ToList(), BundleFileDownloadProgressManager.NextOrderId());
		}

		private void EnterGame()
		{
			// A check failure and a finished initial download can both reach this, so the flag
			// lets only the first one through.
			lock (sync)
			{
				if (enteredGame)
				{
					return;
				}
				enteredGame = true;
			}
			// The content is now that of this version.
			SaveLastAppVersion();
			StatisticsCollector.Log("bus_enter_game", new Dictionary<string, object>());
			Notify(x => x.OnEnterGame());
		}
		#endregion

		#region Progress
		public BundleUpdateServiceSetupProgress GetSetupProgress()
		{
			return SetupProgress;
		}

		public BundleUpdateServiceCheckForUpdateProgress GetCheckForUpdateProgress()
		{
			return CheckForUpdateProgress;
		}

		/// <summary>
		/// The initial download; idle until the update check tells which bundles it holds.
		/// </summary>
		public BundleDownloadProgress GetInitialDownloadProgress()
		{
			return initialDownloadProgress;
		}

		public BundleDownloadProgress GetInitialBundleProgress()
		{
			// Each call builds a new set and adds it to the watch list.
			return Progress(GeneralInfo.Bundles.Where(x => x.IsInitial));
		}

		/// <summary>
		/// The bundles installed in another version than the latest.
		/// </summary>
		public BundleDownloadProgress GetUpdatedBundleProgress()
		{
			// A bundle counts when it has a history entry but the latest is not installed.
			return Progress(GeneralInfo.Bundles.Where(x => GetHistory(x.FileName) != null && !IsInstalled(x)));
		}

		/// <summary>
		/// Tags that name no bundle are left out.
		/// </summary>
		public BundleDownloadProgress GetBundleDownloadProgress(params string[] BundleTags)
		{
			return Progress(GetKnownBundles(BundleTags));
		}

		private BundleDownloadProgress Progress(IEnumerable<BundleFileInfo> bundles)
		{
			// Files already tracked share their progress object, so several sets can watch the
			// same file.
			BundleDownloadProgress progress = new BundleDownloadProgress(bundles.Select(x => BundleFileDownloadProgressManager.GetOrCreate(x.FileName, x, GetHistory(x.FileName))));
			Watch(progress);
			return progress;
		}

		private void Watch(BundleDownloadProgress progress)
		{
			lock (watchedProgresses)
			{
				if (!watchedProgresses.Contains(progress))
				{
					watchedProgresses.Add(progress);
				}
			}
		}

		protected override void OnBundleFileProgressChanged(BundleFileDownloadProgress progress)
		{
			List<BundleDownloadProgress> watched;
			lock (watchedProgresses)
			{
				// Updating a copy lets sets be removed while iterating and keeps the lock free
				// while Update runs.
				watched = watchedProgresses.ToList();
			}
			foreach (BundleDownloadProgress set in watched)
			{
				if (set.Update())
				{
					lock (watchedProgresses)
					{
						watchedProgresses.Remove(set);
					}
				}
			}

			if (progress.State == ProgressState.Error)
			{
				StatisticsCollector.Log("bus_download_failure", new Dictionary<string, object> { { "filename", progress.FileName }, { "error", progress.GetErrorMessage() } });
				if (autoResumeOnError)
				{
					// Removing before adding keeps at most one subscription however many downloads
					// fail.
					HttpRequest.OnInternetConnectionAvailable -= OnInternetConnectionAvailable;
					HttpRequest.OnInternetConnectionAvailable += OnInternetConnectionAvailable;
					// Downloads do not go through HttpRequest, so the shared connection state is
					// brought up to date here; the resume follows when it comes back.
					if (progress.ErrorType != BundleErrorType.NotEnoughDiskSpace)
					{
						HttpRequest.TestInternetConnection();
					}
				}
			}
			else if (progress.State == ProgressState.Complete)
			{
				StatisticsCollector.Log("bus_download_complete", new Dictionary<string, object> { { "filename", progress.FileName } });
			}
		}

		private void OnInternetConnectionAvailable()
		{
			// The subscription is one-shot; the next failed download subscribes again.
			HttpRequest.OnInternetConnectionAvailable -= OnInternetConnectionAvailable;
			if (autoResumeOnError)
			{
				ResumeDownload();
			}
		}
		#endregion

		#region Downloads
		public override void DownloadBundle(params string[] BundleTags)
		{
			// A new order id puts these bundles behind anything queued before with the same
			// priority.
			DownloadBundleWithOrder(BundleFileDownloadProgressManager.NextOrderId(), BundleTags);
		}

		public void DownloadBundleWithOrder(int Order, params string[] BundleTags)
		{
			Enqueue(GetKnownBundles(BundleTags), Order);
		}

		public void ActivateBackgroundDownload()
		{
			ActivateBackgroundDownload(false);
		}

		/// <summary>
		/// Downloads every bundle not installed, once the update check told which there are. A
		/// speed limit leaves one stream.
		/// </summary>
		public void ActivateBackgroundDownload(bool SpeedLimit)
		{
			lock (sync)
			{
				// The limit changes on every call, even a repeated one. Lowering it does not end a
				// running stream, it only stops new ones from starting.
				streamLimit = SpeedLimit ? 1 : StreamCount;
				IsBackgroundDownloading = true;
				if (backgroundRequested)
				{
					return;
				}
				backgroundRequested = true;
				if (IsCheckForUpdateComplete)
				{
					QueueBackgroundDownload();
				}
			}
		}

		private void QueueBackgroundDownload()
		{
			// All bundles share one order id, so priority alone orders them. Enqueue skips those
			// already installed.
			List<BundleFileInfo> bundles = GeneralInfo.Bundles.OrderByDescending(x => x.Priority).ToList();
			Enqueue(bundles, BundleFileDownloadProgressManager.NextOrderId());
		}

		/// <summary>
		/// Queues the bundles that are not installed, each keeping the earlier order it was
		/// queued with, and starts the streams.
		/// </summary>
		private void Enqueue(IList<BundleFileInfo> bundles, int order)
		{
			lock (downloadQueue)
			{
				foreach (BundleFileInfo info in bundles)
				{
					if (IsInstalled(info))
					{
						continue;
					}
					BundleFileDownloadProgress progress = BundleFileDownloadProgressManager.GetOrCreate(info.FileName, info, GetHistory(info.FileName));
					// Only a progress that Queue accepts gets the new order and a queue slot, so a
					// bundle already queued keeps its earlier place and is not added twice.
					if (progress.Queue())
					{
						progress.OrderId = order;
						downloadQueue.Add(progress);
					}
				}
			}
			ActivateDownloadStreams();
		}

		/// <summary>
		/// Starts download streams until the limit runs while there is work queued.
		/// </summary>
		public void ActivateDownloadStreams()
		{
			lock (downloadQueue)
			{
				// Starts one stream per queued file up to the limit: with a limit of 2, one queued
				// file starts one stream and five start two. The count rises here under the lock
				// and falls when a stream exits under the same lock.
				while (!stopped && runningStreams < streamLimit && runningStreams < downloadQueue.Count)
				{
					runningStreams++;
					ThreadService.StartThread("BundleDownloadStream", DownloadStream, WorkItemPriority.BelowNormal);
				}
			}
		}

		private void DownloadStream()
		{
			while (true)
			{
				BundleFileDownloadProgress progress;
				lock (downloadQueue)
				{
					if (stopped || downloadQueue.Count == 0)
					{
						// A stream ends as soon as the queue is empty; later work starts new
						// streams through Enqueue.
						runningStreams--;
						return;
					}
					// Sorting on every pick lets bundles queued meanwhile with higher priority go
					// ahead of older ones.
					downloadQueue.Sort(new BundleDownloadProgressComparer(this));
					progress = downloadQueue[0];
					downloadQueue.RemoveAt(0);
				}
				// Reporting before the download lets watched sets see the file leave the queued
				// state.
				OnBundleFileProgressChanged(progress);
				if (Download(progress))
				{
					lock (extractionQueue)
					{
						extractionQueue.Add(new BundleFileExtractionTask(this, progress));
						// Only one extraction thread runs; a download finishing while it runs just
						// adds to its queue.
						if (!extracting)
						{
							extracting = true;
							ThreadService.StartThread("BundleExtraction", ExtractionStream, WorkItemPriority.BelowNormal);
						}
					}
				}
			}
		}

		private void ExtractionStream()
		{
			while (true)
			{
				BundleFileExtractionTask task;
				lock (extractionQueue)
				{
					if (stopped || extractionQueue.Count == 0)
					{
						// Clearing the flag under the same lock that DownloadStream uses means a
						// task added just after this exit starts a new thread.
						extracting = false;
						return;
					}
					extractionQueue.Sort(new BundleFileExtractionTaskComparer(this));
					task = extractionQueue[0];
					extractionQueue.RemoveAt(0);
				}
				Extract(task);
			}
		}

		/// <summary>
		/// Queues again the bundles whose download failed. False when there were none.
		/// </summary>
		public bool ResumeDownload()
		{
			List<BundleFileDownloadProgress> failed = BundleFileDownloadProgressManager.All().Where(x => x.State == ProgressState.Error).ToList();
			foreach (BundleFileDownloadProgress progress in failed)
			{
				// Each file keeps its previous order id, so its place among equal priorities is
				// unchanged.
				Enqueue(new List<BundleFileInfo> { progress.BundleFileInfo }, progress.OrderId);
			}
			return failed.Count > 0;
		}

		public void EnableAutoResumeOnError()
		{
			// Enabling does not subscribe at once; the next failed download does.
			autoResumeOnError = true;
		}

		public void DisableAutoResumeOnError()
		{
			autoResumeOnError = false;
			HttpRequest.OnInternetConnectionAvailable -= OnInternetConnectionAvailable;
		}

		public override void Stop()
		{
			base.Stop();
			HttpRequest.OnInternetConnectionAvailable -= OnInternetConnectionAvailable;
			lock (downloadQueue)
			{
				// Emptying both queues makes each running stream exit at its next pick; a download
				// or extraction already in progress is not interrupted here.
				downloadQueue.Clear();
			}
			lock (extractionQueue)
			{
				extractionQueue.Clear();
			}
		}
		#endregion
	}
}
