using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EvdaFen.Net;
using EvdaFen.Net.FileDownloader;

namespace EvdaFen.WebService
{
	/// <summary>
	/// The state of one bundle file from queued through downloaded to unpacked. The download is
	/// nine tenths of its progress, the unpacking the rest.
	/// </summary>
	public class BundleFileDownloadProgress : IStateAndProgress
	{
		private readonly object sync = new object();
		private volatile FileDownloader downloader;
		private volatile string errorMessage;
		private volatile bool cancelled;

		public BundleFileDownloadProgress(string fileName, int orderId)
		{
			FileName = fileName;
			OrderId = orderId;
		}

		public string FileName { get; private set; }
		/// <summary>
		/// Lower is downloaded first among bundles of the same priority.
		/// </summary>
		public int OrderId { get; set; }
		public BundleFileInfo BundleFileInfo { get; set; }
		public BundleHistoryInfo BundleHistoryInfo { get; set; }
		public ProgressState State { get; private set; }
		public BundleErrorType ErrorType { get; private set; }

		/// <summary>
		/// Where the downloaded file waits to be unpacked.
		/// </summary>
		public string DownloadedPath { get; private set; }

		public float Progress
		{
			get
			{
				switch (State)
				{
				case ProgressState.Complete:
					return 1f;
				case ProgressState.Extracting:
				case ProgressState.Moving:
					return 0.9f;
				case ProgressState.Downloading:
					FileDownloader current = downloader;
					return current == null ? 0f : current.Progress * 0.9f;
				default:
					return 0f;
				}
			}
		}

		public string GetErrorMessage()
		{
			return errorMessage;
		}

		/// <summary>
		/// The bundle's size until it is installed; the downloaded file and its unpacked content
		/// are on disk together.
		/// </summary>
		public long GetDiskSpaceRequired()
		{
			if (State == ProgressState.Complete || BundleFileInfo == null)
			{
				return 0;
			}
			return BundleFileInfo.Size * 2;
		}

		public bool IsSpaceAvailableEnough
		{
			get { return FreeSpace() >= GetDiskSpaceRequired(); }
		}

		/// <summary>
		/// Free bytes on the drive of the temporary folder, where downloads land.
		/// </summary>
		internal static long FreeSpace()
		{
			string folder = EvdaFen.IO.StoragePath.Instance.TemporaryPath;
			return new DriveInfo(Path.GetPathRoot(Path.GetFullPath(folder))).AvailableFreeSpace;
		}

		/// <summary>
		/// Waits for a download unless it is under way or installed. False when nothing changed.
		/// </summary>
		internal bool Queue()
		{
			lock (sync)
			{
				if (State == ProgressState.Queued || State == ProgressState.Downloading || State == ProgressState.Extracting || State == ProgressState.Moving || State == ProgressState.Complete)
				{
					return false;
				}
				cancelled = false;
				errorMessage = null;
				ErrorType = BundleErrorType.None;
				State = ProgressState.Queued;
				return true;
			}
		}

		internal void SetState(ProgressState state)
		{
			lock (sync)
			{
				State = state;
			}
		}

		/// <summary>
		/// A new answer with another file under this name makes the installed one out of date.
		/// </summary>
		internal void Update(BundleFileInfo info, BundleHistoryInfo history)
		{
			lock (sync)
			{
				if (info != null)
				{
					BundleFileInfo = info;
				}
				if (history != null)
				{
					BundleHistoryInfo = history;
				}
				bool installed = BundleFileInfo != null && BundleHistoryInfo != null && BundleHistoryInfo.Md5 == BundleFileInfo.Md5;
				if (installed && State == ProgressState.Idle)
				{
					State = ProgressState.Complete;
				}
				else if (!installed && State == ProgressState.Complete)
				{
					State = ProgressState.Idle;
				}
			}
		}

		/// <summary>
		/// Downloads the file into the folder and checks its md5. Failures end in the Error state.
		/// </summary>
		internal void Download(string folder, bool allowWWW)
		{
			DownloadedPath = Path.Combine(folder, FileName);
			try
			{
				Directory.CreateDirectory(folder);
				downloader = FileDownloaderFactory.Create(BundleFileInfo.Url, DownloadedPath, allowWWW);
				SetState(ProgressState.Downloading);
				downloader.Download();
				if (cancelled || downloader.State == States.Cancelled)
				{
					Fail(BundleErrorType.Unknown, "Download of " + FileName + " was cancelled");
					return;
				}
				if (!string.IsNullOrEmpty(BundleFileInfo.Md5) && BundleFileInfo.ComputeMd5(DownloadedPath) != BundleFileInfo.Md5)
				{
					File.Delete(DownloadedPath);
					Fail(BundleErrorType.Unknown, "Download of " + FileName + " does not match its md5");
					return;
				}
				SetState(ProgressState.Extracting);
			}
			catch (Exception e)
			{
				Fail(ErrorTypeOf(e), e.Message);
			}
		}

		internal static BundleErrorType ErrorTypeOf(Exception e)
		{
			if (e is IOException && (e.HResult & 0xFFFF) == 28)
			{
				return BundleErrorType.NotEnoughDiskSpace;
			}
			if (e is HTTPRequestFileDownloaderException || e is WWWFileDownloaderException)
			{
				return HttpRequest.IsInternetConnectionAvailable ? BundleErrorType.Unknown : BundleErrorType.InternetConnection;
			}
			return BundleErrorType.Unknown;
		}

		internal void Cancel()
		{
			cancelled = true;
			FileDownloader current = downloader;
			if (current != null)
			{
				current.Cancel();
			}
		}

		internal void Fail(BundleErrorType errorType, string message)
		{
			lock (sync)
			{
				ErrorType = errorType;
				errorMessage = message;
				State = ProgressState.Error;
			}
			EvdaFenDebugTrace.TaggedWarning(GetType().Name, "{0}: {1}", FileName, message);
		}
	}

	/// <summary>
	/// One progress per bundle file of a service, numbered in the order they were first asked for.
	/// </summary>
	public class BundleFileDownloadProgressManager
	{
		private readonly BundleUpdateService service;
		private readonly Dictionary<string, BundleFileDownloadProgress> progresses = new Dictionary<string, BundleFileDownloadProgress>();
		private int nextOrderId;

		public BundleFileDownloadProgressManager(BundleUpdateService service)
		{
			this.service = service;
		}

		/// <summary>
		/// Info and history, when given, are set on the progress.
		/// </summary>
		public BundleFileDownloadProgress GetOrCreate(string fileName, BundleFileInfo bundleFileInfo, BundleHistoryInfo bundleHistoryInfo)
		{
			BundleFileDownloadProgress progress;
			lock (progresses)
			{
				if (!progresses.TryGetValue(fileName, out progress))
				{
					progress = new BundleFileDownloadProgress(fileName, nextOrderId++);
					progresses[fileName] = progress;
				}
			}
			progress.Update(bundleFileInfo, bundleHistoryInfo);
			return progress;
		}

		public List<BundleFileDownloadProgress> All()
		{
			lock (progresses)
			{
				return progresses.Values.ToList();
			}
		}

		/// <summary>
		/// The next order id, so that later requests sort after earlier ones.
		/// </summary>
		internal int NextOrderId()
		{
			lock (progresses)
			{
				return nextOrderId++;
			}
		}
	}
}
