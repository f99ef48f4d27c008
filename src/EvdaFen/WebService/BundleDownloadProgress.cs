using System;
using System.Collections.Generic;
using System.Linq;

namespace EvdaFen.WebService
{
	/// <summary>
	/// The state of a set of bundle files taken together: complete when all are installed (an
	/// empty set is complete), in error when one failed, downloading while one is under way.
	/// OnStart, OnComplete and OnError are raised on the main thread when the set's state moves
	/// there; a set that is complete when it is made raises nothing. A set made without files
	/// stays idle until it is given them.
	/// </summary>
	public class BundleDownloadProgress : IStateAndProgress
	{
		private List<BundleFileDownloadProgress> files;
		private ProgressState lastState;

		public event Action<IStateAndProgress> OnStart;
		public event Action<IStateAndProgress> OnComplete;
		public event Action<IStateAndProgress> OnError;

		public BundleDownloadProgress(IEnumerable<BundleFileDownloadProgress> files)
		{
			this.files = files == null ? null : files.ToList();
			lastState = State;
		}

		internal void SetFiles(IEnumerable<BundleFileDownloadProgress> newFiles)
		{
			files = newFiles.ToList();
		}

		public IList<BundleFileDownloadProgress> Files
		{
			get { return files ?? new List<BundleFileDownloadProgress>(); }
		}

		public ProgressState State
		{
			get
			{
				List<BundleFileDownloadProgress> files = this.files;
				if (files == null)
				{
					return ProgressState.Idle;
				}
				if (files.All(x => x.State == ProgressState.Complete))
				{
					return ProgressState.Complete;
				}
				if (files.Any(x => x.State == ProgressState.Error))
				{
					return ProgressState.Error;
				}
				if (files.Any(x => x.State == ProgressState.Moving))
				{
					return ProgressState.Moving;
				}
				if (files.Any(x => x.State == ProgressState.Extracting))
				{
					return ProgressState.Extracting;
				}
				if (files.Any(x => x.State == ProgressState.Downloading))
				{
					return ProgressState.Downloading;
				}
				if (files.Any(x => x.State == ProgressState.Queued))
				{
					return ProgressState.Queued;
				}
				return ProgressState.Idle;
			}
		}

		/// <summary>
		/// Weighted by the files' sizes.
		/// </summary>
		public float Progress
		{
			get
			{
				List<BundleFileDownloadProgress> files = this.files;
				if (files == null)
				{
					return 0f;
				}
				if (files.Count == 0)
				{
					return 1f;
				}
				long total = files.Sum(x => Size(x));
				if (total == 0)
				{
					return files.Average(x => x.Progress);
				}
				return files.Sum(x => x.Progress * Size(x)) / total;
			}
		}

		private static long Size(BundleFileDownloadProgress file)
		{
			return file.BundleFileInfo == null ? 0 : file.BundleFileInfo.Size;
		}

		public BundleErrorType ErrorType
		{
			get
			{
				BundleFileDownloadProgress failed = Files.FirstOrDefault(x => x.State == ProgressState.Error);
				return failed == null ? BundleErrorType.None : failed.ErrorType;
			}
		}

		public string GetErrorMessage()
		{
			BundleFileDownloadProgress failed = Files.FirstOrDefault(x => x.State == ProgressState.Error);
			return failed == null ? null : failed.GetErrorMessage();
		}

		public long GetDiskSpaceRequired()
		{
			return Files.Sum(x => x.GetDiskSpaceRequired());
		}

		public bool IsSpaceAvailableEnough
		{
			get { return BundleFileDownloadProgress.FreeSpace() >= GetDiskSpaceRequired(); }
		}

		/// <summary>
		/// Compares the state with the last one seen and raises the matching event. Returns
		/// whether the set is finished with, complete.
		/// </summary>
		internal bool Update()
		{
			ProgressState state = State;
			ProgressState previous;
			lock (this)
			{
				previous = lastState;
				lastState = state;
			}
			if (state != previous)
			{
				Action<IStateAndProgress> handler = null;
				if (state == ProgressState.Complete)
				{
					handler = OnComplete;
				}
				else if (state == ProgressState.Error)
				{
					handler = OnError;
				}
				else if ((previous == ProgressState.Idle || previous == ProgressState.Queued || previous == ProgressState.Error) && state != ProgressState.Queued && state != ProgressState.Idle)
				{
					handler = OnStart;
				}
				if (handler != null)
				{
					ParallelBundleUpdateServiceThreadManager.Enqueue(() => handler(this));
				}
			}
			return state == ProgressState.Complete;
		}
	}
}
