using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using EvdaFen;
using EvdaFen.Threading;
using EvdaFen.WebService;

/// <summary>
/// A scene behaviour that drives one bundle update service by hand: it creates the service on
/// Start, and checks for an update and downloads the bundles of Tag (a comma-separated list)
/// when StartDownload is set. Results holds the tags found incomplete; IsTagReady tells whether
/// Tag's bundles are installed.
/// </summary>
public abstract class AbstractBundleUpdateServiceTester : MonoBehaviour
{
	public string UpdateServiceDmName;
	public string BundleName;
	public bool AutoSetup = true;
	public BuildPlatform.Platform Platform = BuildPlatform.Platform.ggl;
	public BundleUpdateService.TextureQuality TextureQuality = BundleUpdateService.TextureQuality.hd;
	public BundleUpdateService.ImageQuality ImageQuality = BundleUpdateService.ImageQuality._2x;
	public string VersionHash;
	public bool IgnoreMinorVersion = true;

	public string Tag;
	public bool StartDownload;
	public string[] Results;
	public bool IsTagReady;

	public bool IsCheckDone { get; protected set; }
	public bool IsDownloadDone { get; protected set; }

	private BundleUpdateService bundleUpdateService;

	public abstract BundleUpdateService CreateBundleUpdateService(string BundleUpdateServiceDmName, CheckForUpdateSettings settings, string bundleName = null, bool autoSetup = true);

	protected abstract object GetDebugger();

	protected abstract void OnInit();

	protected abstract void OnUpdate();

	public BundleUpdateService GetBundleUpdateService()
	{
		return bundleUpdateService;
	}

	void Start()
	{
		CheckForUpdateSettings settings = new CheckForUpdateSettings
		{
			Platform = Platform,
			TextureQuality = TextureQuality,
			ImageQuality = ImageQuality,
			VersionHash = VersionHash,
			IgnoreMinorVersion = IgnoreMinorVersion
		};
		bundleUpdateService = CreateBundleUpdateService(UpdateServiceDmName, settings, BundleName, AutoSetup);
		OnInit();
	}

	void Update()
	{
		if (StartDownload)
		{
			StartDownload = false;
			StartDownloadUpdate();
		}
		OnUpdate();
	}

	/// <summary>
	/// Checks for an update and records what is incomplete.
	/// </summary>
	protected virtual void StartDownloadUpdate()
	{
		IsDownloadDone = false;
		IsCheckDone = false;

		GetBundleUpdateService().CheckForUpdate();

		UIThreadDispatcher.Instance.EnqueueOnMainThread(WaitForCheckComplete(() =>
		{
			Results = GetBundleUpdateService().GetIncompleteTags().ToArray();
			UpdateTagReadyState();
		}));
	}

	/// <summary>
	/// Waits until the check is over, then runs onComplete if it succeeded.
	/// </summary>
	protected IEnumerator WaitForCheckComplete(Action onComplete)
	{
		BundleUpdateService service = GetBundleUpdateService();
		while (!service.IsCheckForUpdateComplete && service.State != BundleUpdateProgressState.Error)
		{
			yield return new ContinueAfterSeconds(0.1f);
		}
		IsCheckDone = true;
		if (service.IsCheckForUpdateComplete)
		{
			onComplete();
		}
	}

	/// <summary>
	/// Waits until no bundle file is queued or under way.
	/// </summary>
	protected IEnumerator WaitForDownloadComplete()
	{
		BundleUpdateService service = GetBundleUpdateService();
		while (service.BundleFileDownloadProgressManager.All().Any(x => x.State == ProgressState.Queued || x.State == ProgressState.Downloading || x.State == ProgressState.Extracting || x.State == ProgressState.Moving))
		{
			yield return new ContinueAfterSeconds(0.1f);
		}
		IsDownloadDone = true;
		UpdateTagReadyState();
	}

	protected void UpdateTagReadyState()
	{
		BundleUpdateService service = GetBundleUpdateService();
		try
		{
			IsTagReady = string.IsNullOrEmpty(Tag) ? service.IsAllBundleReady() : service.IsBundleReady(Tag.Split(','));
		}
		catch (ParallelBundleUpdateServiceException e)
		{
			EvdaFenDebugTrace.TaggedWarning(GetType().Name, e.Message);
			IsTagReady = false;
		}
	}
}
