using System;
using System.Collections;
using System.Collections.Generic;
using Cirrious.MvvmCross.Plugins.Messenger;
using EvdaFen.SelbeTia;
using EvdaFen.Threading;
using EvdaFen.WebService;
using UnityEngine;

using Cirrious.CrossCore;
using Cirrious.CrossCore.Plugins;
using Cirrious.CrossCore.Platform;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.MvvmCross.Binding;

using LanteFen.Services;

using EvdaFen;
using EvdaFen.Data;
using EvdaFen.Diagnostics;
using EvdaFen.IO;
using EvdaFen.IO.Compression.TinyInflater;
using EvdaFen.Imaging;
using EvdaFen.Imaging.JpegTurbo;
using EvdaFen.MvvmCross.Unity.Platform;
using EvdaFen.Net;
using EvdaFen.UserService;
using EvdaFen.Services.Facebook;
using EvdaFen.Services.ScheduledNotification;
using EvdaFen.Services.Tapjoy;
using EvdaFen.Services.Chartboost;
using EvdaFen.Services.Twitter;
using EvdaFen.Services.Review;
using EvdaFen.Services.MobileAppTracker;
using EvdaFen.Services.Adcolony;
using EvdaFen.Services.Adjust;
using EvdaFen.Services.Polljoy;
using com.adjust.sdk;
using SQLite;

using Cirrious.MvvmCross.Plugins.Sqlite;
using Cirrious.MvvmCross.Plugins.Sound;

public class LanteFenSetup : BaseSetup
{
	private ApplicationSkin ApplicationSkin;

    public string ABTestGroup = string.Empty;

	public LanteFenSetup(LanteFenAppDelegate applicationDelegate) : base(applicationDelegate)
	{
		this.ApplicationSkin = applicationDelegate.ApplicationSkin;		
	}
    
    protected override IMvxApplication CreateApp()
    {
        LanteFenApp r = new LanteFenApp();
        return r;
    }

	protected override MvxBindingBuilder CreateBindingBuilder()
    {
        return new LanteFenBindingBuilder();
    }

	protected override Action<Action> CreateDispatcher()
    {
		return action => UIThreadDispatcher.Instance.InvokeOrEnqueueOnMainThread(action);
    }

	protected override void AddPluginsLoaders(MvxLoaderPluginRegistry registry)
	{
		registry.AddConventionalPlugin<Cirrious.MvvmCross.Plugins.Sqlite.Unity.Plugin>();
		registry.AddConventionalPlugin<Cirrious.MvvmCross.Plugins.Sound.Unity.Plugin>();
		
		base.AddPluginsLoaders(registry);
	}

	protected override IMvxTrace CreateDebugTrace()
	{
		return new LanteFenTrace();
	}

	protected override void InitializeDebugServices()
	{
		base.InitializeDebugServices();
		MvxTrace.DefaultTag = EvdaFenDebugTrace.DefaultTag;
	}

	protected override void InitializeLastChance()
	{
		base.InitializeLastChance();
		
		ApplicationDetails.CurrentSkin = this.ApplicationSkin;
		
		// STORAGE & FILE REQUEST SERVICE
		StoragePath.Instantiate(ApplicationDetails.CurrentDetails);
		PlatformFileUtilities.Instantiate();
        FileRequestManager.Instantiate(StoragePath.Instance, PlatformFileUtilities.Instance);

		// PREFERENCES
		Preferences.Instantiate(StoragePath.Instance, ApplicationDetails.CurrentDetails);

        // INITIALIZE MVVMCROSS PLUGINS
        Cirrious.MvvmCross.Plugins.Messenger.PluginLoader.Instance.EnsureLoaded();
        Cirrious.MvvmCross.Plugins.Sqlite.PluginLoader.Instance.EnsureLoaded();
        Cirrious.MvvmCross.Plugins.Sound.PluginLoader.Instance.EnsureLoaded();
		
		// INITIALIZE LIBRARY WRAPPERS
        TinyInflaterWrapper.InitLibrary();
        JpegTurboWrapper.InitLibrary();
		ImagingWrapper.InitLibrary();
		
		// REGISTER THE SINGLETONS
		RegisterDatabase();
		RegisterCrossPromoService();
		RegisterGameLogService();
		RegisterVoiceOverService();
		RegisterInternetConnectionService();
		RegisterScheduledNotificationService();
		RegisterStatisticsService();
        
        UIThreadDispatcher.Instance.EnqueueOnMainThread(InitializeServicesEnumerator());
	}

    IEnumerator InitializeServicesEnumerator()
    {
        HttpRequest.Init();
        yield return new WaitForEndOfFrame();

        StandardCloudBackupManager.DailyBackup();
        RegisterReviewService();
        yield return new WaitForEndOfFrame();

        RegisterAnnouncementService();
        yield return new WaitForEndOfFrame();

        RegisterTapjoyService();
        yield return new WaitForEndOfFrame();

        RegisterAdColonyService();
        yield return new WaitForEndOfFrame();

        RegisterMobileAppTrackerService();
        yield return new WaitForEndOfFrame();

        RegisterAdjustService();
        yield return new WaitForEndOfFrame();

        RegisterChartboostService();
        yield return new WaitForEndOfFrame();

        RegisterPolljoyService();
        yield return new WaitForEndOfFrame();
       
        RegisterPushNotificationService();
        yield return new WaitForEndOfFrame();
        
        // test code
        object temp = null;
        if (BundleUpdateServiceConfiguration.Instance.TryGetValue("bundle", out temp) && temp is Hashtable)
        {
            Debug.Log("AOK!!! Config");
        }
    }

    void RegisterDatabase()
    {
        UnitOfWork uow = null;
        if (FeatureSwitch.CurrentSettings.UseUnitOfWork)
        {
            uow = new UnitOfWork();
            Mvx.RegisterSingleton<IUnitOfWork>(uow);
        }

        Database db = new Database
        {
            From = SQLiteDatabaseManager.LoadDatabaseFrom,
            Name = "user.db",
            AttachmentNames = new string[] { "app.db" },
        };
        db.OnPrimaryDBConnected += (connection) => {
            #if UNITY_ANDROID
            connection.ExecuteScalar<string>("PRAGMA journal_mode=TRUNCATE;");
            #endif
        };
        db.Connected += (connection) => {
            if (FeatureSwitch.CurrentSettings.UseUnitOfWork)
            {
                IDataAccessObjectExtensionMethods.UnitOfWork = uow;
                uow.Connection = connection;
            }

            IDataAccessObjectExtensionMethods.Connection = connection;
        };
        db.Disconnected += () => {
            if (FeatureSwitch.CurrentSettings.UseUnitOfWork)
            {
                IDataAccessObjectExtensionMethods.UnitOfWork = null;
                uow.Connection = null;
            }

            IDataAccessObjectExtensionMethods.Connection = null;
        };

        Mvx.RegisterSingleton(db);
    }

	void RegisterCrossPromoService()
	{
		CrossPromoService cp = new CrossPromoService();
        cp.InitSelbetiaDB();
		cp.Init(EvdaFen.SystemInfo.DeviceUniqueIdentifier, "mgr", true, () => {
        });
        Mvx.RegisterSingleton(cp);
	}

	void RegisterGameLogService()
	{
		GameLogService gameLog = new GameLogService();
		gameLog.Init(StoragePath.Instance.GetSecureDocumentPath("gameLog.txt"));
		Mvx.RegisterSingleton<IGameLogService>(gameLog);
	}

	void RegisterVoiceOverService()
	{
		VoiceOverService vo = new VoiceOverService();
		vo.Init(StoragePath.Instance.GetSecureDocumentPath("voiceOver.txt"));
		Mvx.RegisterSingleton<IVoiceOverService>(vo);
	}

	void RegisterInternetConnectionService()
	{
		Mvx.RegisterSingleton<IInternetConnectionService>(new InternetConnectionService());		
	}

	void RegisterAchievementService()
	{
		List<IAchievementReportable> achievementServices = new List<IAchievementReportable>();

		Mvx.RegisterSingleton<IAchievementReportable>(new AchievementService(achievementServices));
	}

    void RegisterLeaderBoardService()
    {
        List<ILeaderboardReportable> leaderboardServices = new List<ILeaderboardReportable>();

        Mvx.RegisterSingleton<LeaderboardService>(new LeaderboardService(leaderboardServices));
    }

	void RegisterStatisticsService()
	{
		List<IEventLoggable> eventLoggables = new List<IEventLoggable>();
		List<IStatisticsCollectable> statisticsLoggables = new List<IStatisticsCollectable>();
		
		StatisticsCollector statisticsCollector = new StatisticsCollector(ApplicationDetails.CurrentDetails);
		eventLoggables.Add(statisticsCollector);
		statisticsLoggables.Add(statisticsCollector);
		
		if (EvdaFenCrashReporter.HasInstance)
		{
			EvdaFenCrashReporter.Instance.StatisticLogger = statisticsCollector;
		}	
		
		EventLoggingService eventLoggingService = new EventLoggingService(eventLoggables);
		StatisticsService statisticsService = new StatisticsService(statisticsLoggables, eventLoggingService);
		
		Mvx.RegisterSingleton<IStatisticsService>(statisticsService);
		Mvx.RegisterSingleton<IEventLoggable>(eventLoggingService);
		Mvx.RegisterSingleton<StatisticsCollector>(statisticsCollector);
	}

	void RegisterScheduledNotificationService()
	{
		ScheduledNotificationService scheduledNotification = new ScheduledNotificationService(Preferences.Instance);
		
		Mvx.RegisterSingleton<MgrScheduledNotificationService>(new MgrScheduledNotificationService(scheduledNotification));
	}

	void RegisterReviewService()
	{
		Mvx.RegisterSingleton<IReviewService>(new ReviewService());
	}

	void RegisterAnnouncementService()
	{
		Mvx.RegisterSingleton<AnnouncementService>(new AnnouncementService());
	}

	void RegisterSocialMediaService()
	{
		FacebookService facebook = new FacebookService();
		facebook.Init();
		Mvx.RegisterSingleton<IFacebookService>(facebook);

		if (!string.IsNullOrEmpty(EvdaFenApplicationDetails.CurrentDetails.TwitterInfo.ApiKey) && !string.IsNullOrEmpty(EvdaFenApplicationDetails.CurrentDetails.TwitterInfo.SecretKey))
        {
            TwitterService twitter = new TwitterService();
            twitter.Init(EvdaFenApplicationDetails.CurrentDetails.TwitterInfo.ApiKey, EvdaFenApplicationDetails.CurrentDetails.TwitterInfo.SecretKey);
            Mvx.RegisterSingleton<ITwitterService>(twitter);
        }
        else
        {
            Debug.LogWarning("twitter apikey/secretkey invalid");
        }
    }

	void RegisterChartboostService()
	{
		var appId = EvdaFenApplicationDetails.CurrentDetails.ChartboostInfo.AppId;
		var appSignature = EvdaFenApplicationDetails.CurrentDetails.ChartboostInfo.AppSignature;
		
		if (!string.IsNullOrEmpty(appId) && !string.IsNullOrEmpty(appSignature))
        {
			Debug.Log("Setting up chartboost");
			//Chartboost is not initialized until we call this method.
			ChartboostService chartboost = new ChartboostService();
			chartboost.Init(appId, appSignature, true);
			chartboost.SetImpressionsUseActivities(true);
			chartboost.CacheInterstitial("None");
			Mvx.RegisterSingleton<IChartboostService>(chartboost);
		}
		else
		{
			Debug.LogWarning("chartboost appId/appSignature invalid");
		}
	}

    void RegisterTapjoyService()
    {
        var appId = EvdaFenApplicationDetails.CurrentDetails.TapjoyInfo.AppId;
        var privateKey = EvdaFenApplicationDetails.CurrentDetails.TapjoyInfo.SecretKey;

        if (!string.IsNullOrEmpty(appId))
        {	
            Debug.Log("Init tapjoy with:" + appId);
            TapjoyService tapjoy = new TapjoyService();
            tapjoy.Init(appId, false, null);
            Mvx.RegisterSingleton<ITapjoyService>(tapjoy);
		}
        else
        {
            Debug.LogWarning("Tapjoy appId/appSignature invalid");
        }
    }

	void RegisterAdColonyService()
	{
		var appId = EvdaFenApplicationDetails.CurrentDetails.AdColonyInfo.AppId;
        var zoneIds = EvdaFenApplicationDetails.CurrentDetails.AdColonyInfo.ZoneIds;
		
        if (!string.IsNullOrEmpty(appId) && zoneIds.Length > 0)
        {
			AdColonyService adColony = new AdColonyService();
			adColony.Init(EvdaFenApplicationDetails.CurrentDetails.ApplicationVersion, appId, zoneIds);
			Mvx.RegisterSingleton<IAdColonyService>(adColony);
		}
        else
        {
			Debug.LogWarning("AdColony appId/zoneIds invalid");
		}
	}

	void RegisterMobileAppTrackerService()
	{
		var advertiserId = EvdaFenApplicationDetails.CurrentDetails.MobileAppTrackingInfo.AdvertiserId;
		var key = EvdaFenApplicationDetails.CurrentDetails.MobileAppTrackingInfo.Key;
		
		if (!string.IsNullOrEmpty(advertiserId) && !string.IsNullOrEmpty(key))
        {
			MobileAppTrackerService tracker = new MobileAppTrackerService();
			tracker.Init(advertiserId, key);
			tracker.MeasureSession();
			Mvx.RegisterSingleton<IMobileAppTrackerService>(tracker);
		}
	}

	void RegisterVungleService()
	{
	}

	void RegisterAdjustService()
	{
		var appToken = EvdaFenApplicationDetails.CurrentDetails.AdjustInfo.AppToken;
		var logLevel = AdjustUtil.LogLevel.Info;
		var environment = AdjustUtil.AdjustEnvironment.Production;
		var eventBufferingEnabled = false;
		
		if (!string.IsNullOrEmpty(appToken))
        {
			AdjustService adjust = new AdjustService();
			adjust.AppDidLaunch(appToken, environment, logLevel, eventBufferingEnabled);
			Mvx.RegisterSingleton<IAdjustService>(adjust);
		}
        else
        {
			Debug.LogWarning("Adjust app token invalid");
		}
	}

	void RegisterPolljoyService()
	{
		var appId = EvdaFenApplicationDetails.CurrentDetails.PolljoyInfo.AppId;
		
		if (!string.IsNullOrEmpty(appId))
        {
			PolljoyService polljoy = new PolljoyService();
			polljoy.StartSession(appId);
			polljoy.AutoShowPoll = false; // default to manual the show
			Mvx.RegisterSingleton<IPolljoyService>(polljoy);
		}
        else
        {
			Debug.Log("Polljoy app id invalid");
		}
	}

	void RegisterPushNotificationService()
	{
	}

	public static void RegisterGooglePlayGameService()
	{
    }
}
