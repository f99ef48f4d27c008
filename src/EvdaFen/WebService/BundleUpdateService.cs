using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using EvdaFen.IO;
using EvdaFen.Net.Datamodel;
using EvdaFen.Net.Protocol;
using EvdaFen.Threading;

namespace EvdaFen.WebService
{
	/// <summary>
	/// Keeps the content bundles of one update service: asks the service for the latest version,
	/// downloads the bundles that are missing or changed and unpacks them into the streaming
	/// assets folder. What is installed is kept in a history file, so it is known without a
	/// connection. This service downloads one bundle at a time, in the order asked.
	/// </summary>
	public class BundleUpdateService
	{
		/// <summary>
		/// Sent as the name without its leading '_', e.g. _2x as "2x".
		/// </summary>
		public enum TextureQuality
		{
			sd,
			hd,
			hd2x,
			SD,
			HD,
			_2x,
			_3x
		}

		public enum ImageQuality
		{
			_2x
		}

		/// <summary>
		/// Seconds one download or one extraction may take before it fails; 0 means no limit.
		/// Shared by every service.
		/// </summary>
		public static int DownloadTimeout;
		public static int ExtractTimeout;

		private const string LastAppVersionKey = "bus_last_app_version";
		private const string GeneralUpdateInfo = "general";

		private static readonly Dictionary<string, BundleUpdateService> services = new Dictionary<string, BundleUpdateService>();

		protected readonly object sync = new object();
		internal readonly Dictionary<string, BundleUpdateInfo> UpdateInfos = new Dictionary<string, BundleUpdateInfo>();
		private readonly BundleFileDownloadProgressManager bundleFileDownloadProgressManager;
		private volatile bool checking;
		protected volatile bool stopped;

		public BundleUpdateService()
		{
			bundleFileDownloadProgressManager = new BundleFileDownloadProgressManager(this);
			SetupProgress = new BundleUpdateServiceSetupProgress();
			CheckForUpdateProgress = new BundleUpdateServiceCheckForUpdateProgress();
		}

		/// <summary>
		/// Returns the service registered under the update service's name, creating it when there
		/// is none. The settings given replace the service's; autoSetup starts its setup unless it
		/// has started.
		/// </summary>
		public static T GetOrCreate<T>(string UpdateServiceDmName, CheckForUpdateSettings settings, string bundleName = null, bool autoSetup = true) where T : BundleUpdateService, new()
		{
			return GetOrCreate<T>(UpdateServiceDmName, new GeneralBundleUpdateServiceWebService(UpdateServiceDmName), settings, bundleName, autoSetup);
		}

		internal static T GetOrCreate<T>(string name, IUpdateServiceWebService webService, CheckForUpdateSettings settings, string bundleName, bool autoSetup) where T : BundleUpdateService, new()
		{
			T service;
			lock (services)
			{
				BundleUpdateService existing;
				if (services.TryGetValue(name, out existing) && existing is T)
				{
					service = (T)existing;
				}
				else
				{
					service = new T();
					service.Name = name;
					service.WebService = webService;
					services[name] = service;
				}
				service.Settings = settings;
				service.BundleName = bundleName;
			}
			if (autoSetup && !service.IsStarted)
			{
				service.SetupAsync();
			}
			return service;
		}

		/// <summary>
		/// Stops the services of type T and forgets them.
		/// </summary>
		internal static void Reset<T>() where T : BundleUpdateService
		{
			List<BundleUpdateService> removed;
			lock (services)
			{
				removed = services.Values.Where(x => x is T).ToList();
				foreach (BundleUpdateService service in removed)
				{
					services.Remove(service.Name);
				}
			}
			foreach (BundleUpdateService service in removed)
			{
				service.Stop();
			}
		}

		public string Name { get; private set; }
		public IUpdateServiceWebService WebService { get; private set; }
		public CheckForUpdateSettings Settings { get; set; }
		/// <summary>
		/// Sent as the tag of the latest-version request.
		/// </summary>
		public string BundleName { get; set; }
		public BundleUpdateProgressState State { get; protected set; }

		public bool IsStarted { get; private set; }
		public bool IsSetupComplete { get; private set; }
		public bool IsCheckForUpdateComplete { get; private set; }

		public BundleFileDownloadProgressManager BundleFileDownloadProgressManager
		{
			get { return bundleFileDownloadProgressManager; }
		}

		internal BundleUpdateServiceSetupProgress SetupProgress { get; private set; }
		internal BundleUpdateServiceCheckForUpdateProgress CheckForUpdateProgress { get; private set; }

		private Dictionary<string, BundleHistoryInfo> history;

		/// <summary>
		/// The installed bundles by file name, loaded from the history file on first use.
		/// </summary>
		internal Dictionary<string, BundleHistoryInfo> History
		{
			get
			{
				lock (sync)
				{
					if (history == null)
					{
						history = BundleHistoryInfo.Load(HistoryPath);
					}
					return history;
				}
			}
		}

		private string HistoryPath
		{
			get { return Path.Combine(StoragePath.Instance.SecureDocumentPath, "bus_history_" + Name + ".json"); }
		}

		internal BundleHistoryInfo GetHistory(string fileName)
		{
			lock (sync)
			{
				BundleHistoryInfo info;
				return History.TryGetValue(fileName, out info) ? info : null;
			}
		}

		internal bool IsInstalled(BundleFileInfo info)
		{
			BundleHistoryInfo installed = GetHistory(info.FileName);
			return installed != null && installed.Md5 == info.Md5;
		}

		internal void MarkInstalled(BundleFileInfo info)
		{
			lock (sync)
			{
				History[info.FileName] = new BundleHistoryInfo(info);
				BundleHistoryInfo.Save(HistoryPath, History.Values);
			}
		}

		/// <summary>
		/// Downloads land here before they are unpacked.
		/// </summary>
		internal string DownloadFolder
		{
			get { return Path.Combine(StoragePath.Instance.TemporaryPath, "bus_" + Name); }
		}

		internal string ContentFolder
		{
			get { return StoragePath.Instance.GetStreamingAssetsPath(); }
		}

		/// <summary>
		/// The bundles of the last latest-version answer, else the installed ones.
		/// </summary>
		internal BundleUpdateInfo GeneralInfo
		{
			get { return BundleUpdateInfo.GetOrCreate(this, GeneralUpdateInfo, null); }
		}

		#region Setup
		public void SetupAsync()
		{
			IsStarted = true;
			ThreadService.StartThread("BundleUpdateServiceSetup", Setup, WorkItemPriority.Normal);
		}

		/// <summary>
		/// Loads the history, forgets it when the application's version moved on too far, and
		/// unpacks the bundles the application ships in its own streaming assets that are not yet
		/// installed.
		/// </summary>
		public virtual void Setup()
		{
			IsStarted = true;
			State = BundleUpdateProgressState.Processing;
			SetupProgress.Set(ProgressState.Extracting, 0f);
			try
			{
				// The launching handler starts the setup a few frames before the application
				// delegate's setup creates the storage paths and preferences read below.
				while (StoragePath.Instance == null || Preferences.Instance == null)
				{
					Thread.Sleep(10);
				}
				string lastAppVersion = null;
				UIThreadDispatcher.Instance.ExecuteOnMainThread(() => lastAppVersion = Preferences.Instance.GetString(LastAppVersionKey));
				if (string.IsNullOrEmpty(lastAppVersion))
				{
					// A first start has no older content, so the current version stands as the last one.
					SaveLastAppVersion();
				}
				else if (!IsSameContentVersion(lastAppVersion))
				{
					lock (sync)
					{
						History.Clear();
						BundleHistoryInfo.Save(HistoryPath, History.Values);
					}
				}
				// The handler may read the last version as soon as it is told.
				OnSetupStart();

				BundleUpdateInfo general = GeneralInfo;
				general.SetBundles(History.Values.Select(x => x.BundleFileInfo).ToList());

				string shipped = UnityEngine.Application.streamingAssetsPath;
				string[] packed = Directory.Exists(shipped) ? Directory.GetFiles(shipped, "*.zip") : new string[0];
				for (int i = 0; i < packed.Length; i++)
				{
					string fileName = Path.GetFileName(packed[i]);
					BundleFileInfo info = new BundleFileInfo(Path.GetFileNameWithoutExtension(fileName), fileName, null, new FileInfo(packed[i]).Length, BundleFileInfo.ComputeMd5(packed[i]));
					if (!IsInstalled(info))
					{
						BundleFileExtractionTask.Extract(packed[i], ContentFolder, Path.Combine(DownloadFolder, "setup"));
						MarkInstalled(info);
						general.AddBundle(info);
					}
					SetupProgress.Set(ProgressState.Extracting, (float)(i + 1) / packed.Length);
				}
				IsSetupComplete = true;
				State = BundleUpdateProgressState.SetupComplete;
				SetupProgress.Set(ProgressState.Complete, 1f);
				OnSetupComplete();
			}
			catch (Exception e)
			{
				EvdaFenDebugTrace.TaggedError(GetType().Name, "Setup failed", e);
				State = BundleUpdateProgressState.Error;
				SetupProgress.Fail(BundleErrorType.Unknown, e.Message);
				OnSetupFailure();
			}
		}

		/// <summary>
		/// Content of another major version is stale; of another minor version too, unless the
		/// settings ignore the minor version.
		/// </summary>
		private bool IsSameContentVersion(string lastAppVersion)
		{
			int suffix = lastAppVersion.IndexOfAny(new char[] { '@', '#' });
			if (suffix != -1)
			{
				lastAppVersion = lastAppVersion.Substring(0, suffix);
			}
			IList<int> last = ApplicationDetails.GetApplicationVersion(lastAppVersion);
			IList<int> current = ApplicationDetails.CurrentDetails.GetApplicationVersion();
			if (last[0] != current[0])
			{
				return false;
			}
			return (Settings != null && Settings.IgnoreMinorVersion) || last.Count < 2 || current.Count < 2 || last[1] == current[1];
		}

		/// <summary>
		/// Remembers the current version, with its build after '#', as the one the content is for.
		/// </summary>
		protected void SaveLastAppVersion()
		{
			ApplicationDetails details = ApplicationDetails.CurrentDetails;
			UIThreadDispatcher.Instance.ExecuteOnMainThread(() =>
			{
				Preferences.Instance.SetString(LastAppVersionKey, details.ApplicationVersion + "#" + details.BuildVersion);
				Preferences.Instance.Save();
			});
		}

		protected virtual void OnSetupStart()
		{
		}

		protected virtual void OnSetupComplete()
		{
		}

		protected virtual void OnSetupFailure()
		{
		}
		#endregion

		#region Check for update
		/// <summary>
		/// Asks for the latest version; the answer arrives on a worker thread. A check already
		/// under way is not started twice.
		/// </summary>
		public void CheckForUpdate()
		{
			lock (sync)
			{
				if (checking)
				{
					return;
				}
				checking = true;
			}
			IsCheckForUpdateComplete = false;
			State = BundleUpdateProgressState.Checking;
			CheckForUpdateProgress.Set(ProgressState.Downloading, 0f);
			OnCheckForUpdateStart();

			CheckForUpdateSettings settings = Settings ?? new CheckForUpdateSettings();
			WebService.ActionLatestVersion(
				ApplicationDetails.CurrentDetails.ApplicationVersion,
				settings.Platform.ToString(),
				QualityName(settings.TextureQuality),
				QualityName(settings.ImageQuality),
				BundleName,
				settings.VersionHash,
				false,
				(JsonResponse jsonResponse, DataModelRequest request) => OnLatestVersion(jsonResponse.DataAsHashtable))
				.OnError((string error, DataModelRequest request) => FailCheckForUpdate(error))
				.Commit();
		}

		private static string QualityName(object quality)
		{
			return quality.ToString().TrimStart('_');
		}

		private void OnLatestVersion(Hashtable data)
		{
			if (stopped)
			{
				return;
			}
			if (data == null || !(data["bundles"] is ArrayList))
			{
				FailCheckForUpdate("The latest version lists no bundles");
				return;
			}

			Hashtable configs = data["configs"] as Hashtable;
			if (configs != null)
			{
				BundleUpdateServiceConfiguration.Instance.Data = configs;
				BundleUpdateServiceConfiguration.Instance.Save();
			}

			State = BundleUpdateProgressState.Verifying;
			BundleUpdateInfo general = BundleUpdateInfo.GetOrCreate(this, GeneralUpdateInfo, data);
			foreach (BundleFileInfo info in general.Bundles)
			{
				BundleFileDownloadProgressManager.GetOrCreate(info.FileName, info, GetHistory(info.FileName));
			}

			lock (sync)
			{
				checking = false;
			}
			IsCheckForUpdateComplete = true;
			State = BundleUpdateProgressState.CheckComplete;
			CheckForUpdateProgress.Set(ProgressState.Complete, 1f);
			OnCheckForUpdateComplete();
		}

		private void FailCheckForUpdate(string error)
		{
			if (stopped)
			{
				return;
			}
			EvdaFenDebugTrace.TaggedWarning(GetType().Name, "Check for update failed: {0}", error);
			lock (sync)
			{
				checking = false;
			}
			State = BundleUpdateProgressState.Error;
			CheckForUpdateProgress.Fail(Net.HttpRequest.IsInternetConnectionAvailable ? BundleErrorType.Unknown : BundleErrorType.InternetConnection, error);
			OnCheckForUpdateFailure();
		}

		protected virtual void OnCheckForUpdateStart()
		{
		}

		protected virtual void OnCheckForUpdateComplete()
		{
		}

		protected virtual void OnCheckForUpdateFailure()
		{
		}
		#endregion

		#region Bundles
		/// <summary>
		/// The bundles carrying every one of the tags. Throws when a tag names no known bundle.
		/// </summary>
		public List<BundleFileInfo> GetBundles(params string[] BundleTags)
		{
			List<BundleFileInfo> bundles = new List<BundleFileInfo>();
			if (BundleTags == null)
			{
				return bundles;
			}
			BundleUpdateInfo general = GeneralInfo;
			foreach (string tag in BundleTags)
			{
				List<BundleFileInfo> tagged = general.Bundles.Where(x => x.HasTag(tag)).ToList();
				if (tagged.Count == 0)
				{
					throw new ParallelBundleUpdateServiceException("No bundle is tagged " + tag);
				}
				bundles.AddRange(tagged.Where(x => !bundles.Contains(x)));
			}
			return bundles;
		}

		/// <summary>
		/// As GetBundles, with unknown tags left out.
		/// </summary>
		protected List<BundleFileInfo> GetKnownBundles(string[] BundleTags)
		{
			List<BundleFileInfo> bundles = new List<BundleFileInfo>();
			if (BundleTags == null)
			{
				return bundles;
			}
			foreach (string tag in BundleTags)
			{
				foreach (BundleFileInfo info in GeneralInfo.Bundles.Where(x => x.HasTag(tag)))
				{
					if (!bundles.Contains(info))
					{
						bundles.Add(info);
					}
				}
			}
			return bundles;
		}

		public bool IsBundleReady(params string[] BundleTags)
		{
			return GetBundles(BundleTags).All(IsInstalled);
		}

		public bool IsAllBundleReady()
		{
			return GeneralInfo.Bundles.All(IsInstalled);
		}

		/// <summary>
		/// The tags of the bundles not installed yet.
		/// </summary>
		public List<string> GetIncompleteTags()
		{
			return GeneralInfo.Bundles.Where(x => !IsInstalled(x)).SelectMany(x => x.Tags).Distinct().ToList();
		}

		/// <summary>
		/// Downloads the bundles of the tags that are not installed, one after another on a
		/// worker thread. No tags means every bundle not installed.
		/// </summary>
		public virtual void DownloadBundle(params string[] BundleTags)
		{
			List<BundleFileInfo> bundles = BundleTags == null || BundleTags.Length == 0 ? GeneralInfo.Bundles.ToList() : GetKnownBundles(BundleTags);
			List<BundleFileDownloadProgress> queue = bundles
				.Where(x => !IsInstalled(x))
				.Select(x => BundleFileDownloadProgressManager.GetOrCreate(x.FileName, x, GetHistory(x.FileName)))
				.ToList();
			foreach (BundleFileDownloadProgress progress in queue)
			{
				progress.Queue();
			}
			State = BundleUpdateProgressState.Downloading;
			ThreadService.StartThread("BundleUpdateServiceDownload", () =>
			{
				foreach (BundleFileDownloadProgress progress in queue)
				{
					if (stopped || !Download(progress))
					{
						State = BundleUpdateProgressState.Error;
						return;
					}
					Extract(new BundleFileExtractionTask(this, progress));
				}
				State = BundleUpdateProgressState.UpdateComplete;
			}, WorkItemPriority.Normal);
		}

		/// <summary>
		/// Downloads one bundle file; false when it failed.
		/// </summary>
		internal bool Download(BundleFileDownloadProgress progress)
		{
			bool done = RunWithTimeout(() => progress.Download(DownloadFolder, AllowWWW), DownloadTimeout, progress.Cancel);
			if (!done)
			{
				progress.Fail(BundleErrorType.InternetConnection, "Download of " + progress.FileName + " timed out");
			}
			OnBundleFileProgressChanged(progress);
			return progress.State != ProgressState.Error;
		}

		/// <summary>
		/// Unpacks one downloaded bundle and records it as installed.
		/// </summary>
		internal void Extract(BundleFileExtractionTask task)
		{
			bool done = RunWithTimeout(task.Run, ExtractTimeout, null);
			if (!done)
			{
				task.Fail("Extraction of " + task.BundleFileDownloadProgress.FileName + " timed out");
			}
			if (task.State == BundleFileExtractionState.Complete)
			{
				MarkInstalled(task.BundleFileDownloadProgress.BundleFileInfo);
			}
			OnBundleFileProgressChanged(task.BundleFileDownloadProgress);
		}

		private static bool RunWithTimeout(Action work, int timeoutSeconds, Action cancel)
		{
			if (timeoutSeconds <= 0)
			{
				work();
				return true;
			}
			Exception error = null;
			Thread thread = new Thread(() =>
			{
				try
				{
					work();
				}
				catch (Exception e)
				{
					error = e;
				}
			});
			thread.IsBackground = true;
			thread.Start();
			if (!thread.Join(timeoutSeconds * 1000))
			{
				if (cancel != null)
				{
					cancel();
				}
				return false;
			}
			if (error != null)
			{
				throw error;
			}
			return true;
		}

		/// <summary>
		/// Lets the engine's web request do the downloads instead of the plain HTTP request.
		/// </summary>
		public bool AllowWWW { get; set; }

		/// <summary>
		/// Called on a worker thread whenever a bundle file's state moved.
		/// </summary>
		protected virtual void OnBundleFileProgressChanged(BundleFileDownloadProgress progress)
		{
		}

		/// <summary>
		/// Stops handing out work; downloads under way are cancelled.
		/// </summary>
		public virtual void Stop()
		{
			stopped = true;
			foreach (BundleFileDownloadProgress progress in BundleFileDownloadProgressManager.All())
			{
				progress.Cancel();
			}
		}
		#endregion
	}

	/// <summary>
	/// The registry of services of one type.
	/// </summary>
	public static class BundleUpdateService<T> where T : BundleUpdateService, new()
	{
		public static T GetOrCreate(string UpdateServiceDmName, CheckForUpdateSettings settings, string bundleName = null, bool autoSetup = true)
		{
			return BundleUpdateService.GetOrCreate<T>(UpdateServiceDmName, settings, bundleName, autoSetup);
		}

		/// <summary>
		/// The service is registered under the update service's name (or app code) of the web
		/// service.
		/// </summary>
		public static T GetOrCreate(IUpdateServiceWebService updateServiceWS, CheckForUpdateSettings settings, string bundleName = null, bool autoSetup = true)
		{
			string name;
			if (updateServiceWS is GeneralBundleUpdateServiceWebService)
			{
				name = ((GeneralBundleUpdateServiceWebService)updateServiceWS).UpdateServiceDmName;
			}
			else if (updateServiceWS is GeneralBundleUpdateServiceWebService3)
			{
				name = ((GeneralBundleUpdateServiceWebService3)updateServiceWS).UpdateServiceAppCode;
			}
			else
			{
				name = updateServiceWS.GetType().FullName;
			}
			return BundleUpdateService.GetOrCreate<T>(name, updateServiceWS, settings, bundleName, autoSetup);
		}

		/// <summary>
		/// Stops and forgets every service of this type, so the next GetOrCreate starts afresh.
		/// </summary>
		public static void Reset()
		{
			BundleUpdateService.Reset<T>();
		}
	}
}
