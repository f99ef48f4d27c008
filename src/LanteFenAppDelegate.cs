/*
 * Sets up the Unity runtime and the MvvmCross container for the game, then drives the app
 * lifecycle through pause, resume, quit, reset, restart and uninstall. Awake configures the frame
 * rate, tweening and skin details. Start builds the setup, logs the launch and subscribes to
 * reset, restart and uninstall messages on the shared messenger. Pausing saves the user's sign-out
 * time and game time and schedules notifications; resuming recalculates game time and cancels
 * those notifications. Reset and restart tear down the database connection, network caches, every
 * GameObject and all singletons, then reload the current scene so Awake and Start build everything
 * again.
 */
using UnityEngine;
using System;
using System.Threading;

using Holoville.HOTween;

using Cirrious.CrossCore;
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.Platform;
using Cirrious.MvvmCross.ViewModels;

using EvdaFen;
using EvdaFen.Data;
using EvdaFen.IO;
using LanteFen;
using LanteFen.Messages;
using LanteFen.Services;

using EvdaFen.WebService;
using LanteFen.Models;

public class LanteFenAppDelegate : ApplicationDelegate
{
    public ApplicationSkin ApplicationSkin;
    public EvdaFenApplicationDetails[] ApplicationDetailsSettings;

    private LanteFenSetup setup = null;

    IMvxMessenger _messenger;
    MvxSubscriptionToken _resetGameToken;
    MvxSubscriptionToken _restartGameToken;
    MvxSubscriptionToken _uninstallToken;
    MvxSubscriptionToken _feedbackToken;

    /// <summary>
    /// The array is indexed by the enum's integer value, so ApplicationDetailsSettings must be
    /// ordered like ApplicationSkin; a skin with value 1 reads element 1.
    /// </summary>
    public override ApplicationDetails CurrentApplicationDetails
    {
        get
        {
            return ApplicationDetailsSettings[(int)ApplicationSkin];
        }
    }

    protected override void Awake()
    {
        base.Awake();

        EvdaFen.Net.JitFix.Execute();

        Application.targetFrameRate = 30;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        HOTween.Init(true, true, false);

        // Skins that are already registered are skipped, so a later Awake, such as one after a
        // scene reload, does not add them twice. An array shorter than the enum makes the indexing
        // throw, and that is only logged.
        foreach (ApplicationSkin skin in Enum.GetValues(typeof(ApplicationSkin)))
        {
            try
            {
                if (!ApplicationDetails.Has(skin))
                {
                    ApplicationDetails.Add(skin, ApplicationDetailsSettings[(int)skin]);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Probelm with skin");
            }
        }

        try
        {
            // A thread's name can be set only once, so a second Awake on the same thread throws
            // here and the exception is ignored.
            Thread.CurrentThread.Name = "UnityMain";
        }
        catch (Exception e)
        {

        }
    }

    protected override void Start()
    {
        base.Start();

        SecondaryStart();
    }

    public void SecondaryStart()
    {
        // The setup is created and initialized first because the Mvx.Resolve calls below need the
        // container it fills.
        setup = new LanteFenSetup(this);
        setup.Initialize();

        ( (EvdaFen.Diagnostics.IStatisticsCollectable)Mvx.Resolve<IStatisticsService>()).LogApplicationLaunched();
        Mvx.Resolve<IStatisticsService>().LogAppLaunchResume();

        // Notifications scheduled by OnPause on an earlier run are cancelled on launch, just as
        // OnResume cancels them.
        Mvx.Resolve<MgrScheduledNotificationService>().CancelNotifications();

        _messenger = Mvx.Resolve<IMvxMessenger>();
        // The handlers run on the main thread because they call Unity APIs. The tokens are kept in
        // fields because an MvvmCross subscription lasts only while its token is referenced.
        _resetGameToken = _messenger.SubscribeOnMainThread<ResetGameMessage> (OnResetGame);
        _restartGameToken = _messenger.SubscribeOnMainThread<RestartGameMessage> (OnRestartGame);
        _uninstallToken = _messenger.SubscribeOnMainThread<UninstallMessage>(OnUninstall);
    }

    public void StartUI()
    {
        IMvxAppStart startup = Mvx.Resolve<IMvxAppStart>();
        startup.Start();
    }

    void OnResetGame(ResetGameMessage message)
    {
        // Unsubscribing first means a second reset message that arrives during teardown is
        // ignored. The subscription is made again when SecondaryStart runs after the reload.
        _messenger.Unsubscribe<ResetGameMessage>(_resetGameToken);

        OnResetGame();
    }

    void OnRestartGame(RestartGameMessage message)
    {
        _messenger.Unsubscribe<RestartGameMessage>(_restartGameToken);

        OnRestartGame();
    }

    void OnUninstall(UninstallMessage message)
    {
        OnUninstall();
    }

    void OnResetGame()
    {
        // Time is frozen during teardown and the saved scale is put back afterwards; a scale of 1
        // becomes 0 and is then restored to 1.
        float timeScale = Time.timeScale;
        Time.timeScale = 0;

        Mvx.Resolve<IGameLogService>().Pause();

        _messenger.Publish(new ApplicationPauseMessage(this));

        GameTime.Reset();

        // Disconnect from the database
        Database db;
        if (Mvx.TryResolve(out db))
        {
            if (db.IsConnected)
            {
                db.Disconnect();
            }
            // The user database is removed only after any open connection is closed.
            db.RemoveUserDB();
        }

        EvdaFen.SelbeTia.CrossPromoService.DetachSelbeTiaDB();

        // Saving after DeleteAll makes the emptied preferences persist.
        Preferences.Instance.DeleteAll();
        Preferences.Instance.Save();

        EvdaFen.Net.Datamodel.DataModelRequest.ResetCache();
        EvdaFen.Net.HttpRequestControl.Reset();
        EvdaFen.Net.HttpRequest.Reset();
        // This destroys this delegate's own GameObject as well, which is why the scene is reloaded
        // below to rebuild everything.
        foreach (GameObject go in FindObjectsOfType(typeof(GameObject)))
        {
            Destroy(go);
        }

        BundleUpdateService<ParallelBundleUpdateService>.Reset();

        // Clearing the singletons lets the reloaded setup register fresh instances instead of
        // finding stale ones.
        MvxSingleton.ClearAllSingletons();
        Harness.InstanceList.Clear();

        Application.LoadLevel(Application.loadedLevel);
        Time.timeScale = timeScale;
    }

    /// <summary>
    /// Unlike OnResetGame, this keeps the user database and preferences. It runs OnPause first, so
    /// the user's data is committed before teardown.
    /// </summary>
    void OnRestartGame()
    {
        float timeScale = Time.timeScale;
        Time.timeScale = 0;

        OnPause(false);

        _messenger.Publish(new ApplicationPauseMessage(this));

        // Disconnect from the database
        Database db;
        if (Mvx.TryResolve(out db))
        {
            if (db.IsConnected)
            {
                db.Disconnect();
            }
        }

        EvdaFen.SelbeTia.CrossPromoService.DetachSelbeTiaDB();

        EvdaFen.Net.Datamodel.DataModelRequest.ResetCache();
        EvdaFen.Net.HttpRequestControl.Reset();
        EvdaFen.Net.HttpRequest.Reset();
        foreach (GameObject go in FindObjectsOfType(typeof(GameObject)))
        {
            Destroy(go);
        }

        BundleUpdateService<ParallelBundleUpdateService>.Reset();

        MvxSingleton.ClearAllSingletons();
        Harness.InstanceList.Clear();

        Application.LoadLevel(Application.loadedLevel);
        Time.timeScale = timeScale;
    }

    /// <summary>
    /// This removes the whole database and purges the cache, temporary and secure storage. It does
    /// not reload the scene, because ApplicationUtils.Uninstall finishes the process.
    /// </summary>
    void OnUninstall()
    {
        Mvx.Resolve<IGameLogService>().Pause();

        _messenger.Publish(new ApplicationPauseMessage(this));

        Database db;
        if (Mvx.TryResolve(out db))
        {
            if (db.IsConnected)
            {
                db.Disconnect();
            }
            db.Remove();
        }

        EvdaFen.SelbeTia.CrossPromoService.DetachSelbeTiaDB();

        EvdaFen.Net.Datamodel.DataModelRequest.ResetCache();
        EvdaFen.Net.HttpRequestControl.Reset();

        StoragePath.Instance.PurgeCachePath();
        StoragePath.Instance.PurgeTemporaryPath();
        StoragePath.Instance.PurgeSecureDocument();

        ApplicationUtils.Uninstall();
    }

    static private string GetRandomString()
    {
        int length = 3;
        string chars = "abcdefghijklmnopqrstuvwyxzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";

        char[] stringChars = new char[length];
        System.Random random = new System.Random(DateTime.Now.Millisecond);  //Used System for unity

        for (int i=0;i<length;i++)

        {

            stringChars[i] = chars[random.Next(chars.Length)];

        }

        string randomString = new string(stringChars);

        return randomString;
    }

    protected override void OnApplicationFocus(bool focusStatus)
    {
        if (focusStatus)
        {
            // Internet connectivity is checked again each time the app regains focus.
            EvdaFen.Net.HttpRequest.TestInternetConnection();
        }
    }

    protected override void OnApplicationPause(bool pause)
    {
        base.OnApplicationPause(pause);

        // Pauses caused by the editor's own pause are ignored, so they do not save data or
        // schedule notifications.
        if (IsEditorPaused)
        {
            return;
        }

        if (pause)
        {
            if (_messenger != null)
            {
                // The pause message goes out before services pause, and the resume message after
                // they resume, so subscribers always see services running. _messenger is null
                // until SecondaryStart has run.
                _messenger.Publish(new ApplicationPauseMessage(this));
            }
            OnPause();
        }
        else
        {
            OnResume();
            if (_messenger != null)
            {
                _messenger.Publish(new ApplicationResumeMessage(this));
            }
        }
    }

    /// <summary>
    /// The consistency functions are separated from each other to prevent screw-ups
    /// where one capability depends on another.
    /// </summary>
    void OnPause(bool IsQuit = false)
    {
        // Each step resolves its own service and checks it separately, so one that is missing does
        // not stop the others.
        UserModel userModel;
        // Log Pause while the tutorial is still running
        if (Mvx.TryResolve(out userModel) && !userModel.IsTutorialEnded() && (GAHelper.Instance != null))
        {
            GAHelper.LogScreen("Pause");
        }

        // Analytics are reported only when a GameObject with this tag is in the scene.
        GameObject obj = GameObject.FindGameObjectWithTag("GoogleAnalytics");
        if (obj != null)
        {
            GoogleAnalyticsV4 ga = obj.GetComponent<GoogleAnalyticsV4>();
            ga.StopSession();
            ga.LogEvent("Google Analytics", "Auto Instrumentation", "Game Pause", 0);
        }

        Mvx.Resolve<IStatisticsService>().SessionPause();

        // Send all log events remaining in the queue
        IGameLogService gameLog;
        if (Mvx.TryResolve<IGameLogService>(out gameLog))
        {
            gameLog.Pause();
        }

        MgrScheduledNotificationService schedulerService;
        if (Mvx.TryResolve<MgrScheduledNotificationService>(out schedulerService))
        {
            schedulerService.ScheduleNotifications();
        }

        if(Mvx.TryResolve(out userModel))
        {
            // only update gametime if GameTime has finished Calculating
            if (GameTime.Calculated)
            {
                userModel.UserData.SignOutTime = DateTime.Now;
                userModel.UserData.GameTime = GameTime.CurrentGameTime;
                userModel.UserData.Save();
            }
            // The commit runs even when game time is not yet calculated, so other pending user
            // changes are still written.
            userModel.CommitDatabase();
        }

        // reset in both cases.. so both sides start out with 0 gime time.. when gamtime has not been calculated
        GameTime.Reset();
    }

    void OnResume()
    {
        GameObject obj = GameObject.FindGameObjectWithTag("GoogleAnalytics");
        if (obj != null)
        {
            GoogleAnalyticsV4 ga = obj.GetComponent<GoogleAnalyticsV4>();
            ga.StartSession();
            ga.LogEvent("Google Analytics", "Auto Instrumentation", "Game Resume", 0);
        }

        // A resume can arrive before Start has initialized the setup. Until then the resolves
        // below would have nothing to return, so they are skipped.
        if ((setup != null) && (setup.State == Cirrious.MvvmCross.Platform.MvxSetup.MvxSetupState.Initialized))
        {
            Mvx.Resolve<IStatisticsService>().LogAppLaunchResume();

            UserModel userModel;
            if (Mvx.TryResolve(out userModel))
            {
                userModel.UpdateUserBoardOrderTime(userModel.UserData.SignOutTime, DateTime.Now);
                // The game time is rebuilt from the value saved in OnPause and the time between
                // SignOutTime and now.
                GameTime.Calculate(userModel.UserData.GameTime, userModel.UserData.SignOutTime, DateTime.Now);
                userModel.UpdateHasAskedForReview(false); // at this stage, SignOut/In is making the board show up on appDelegate.resume
                userModel.CheckBuggedUserStructureSpot();
            }

            Mvx.Resolve<MgrScheduledNotificationService>().CancelNotifications();

            Mvx.Resolve<IGameLogService>().Resume();
        }
    }

    protected override void OnApplicationQuit()
    {
        base.OnApplicationQuit ();


        // Quitting first saves user data the same way a pause does. It then disconnects without
        // removing the database and clears the caches and singletons, with no scene reload.
        OnPause(true);

        if (_messenger != null)
        {
            _messenger.Publish(new ApplicationQuitMessage(this));
        }

        // Disconnect from the database
        Database db;
        if (Mvx.TryResolve(out db))
        {
            if (db.IsConnected)
            {
                db.Disconnect();
            }
        }

        EvdaFen.SelbeTia.CrossPromoService.DetachSelbeTiaDB();

        EvdaFen.Net.Datamodel.DataModelRequest.ResetCache();
        EvdaFen.Net.HttpRequestControl.Reset();
        EvdaFen.Net.HttpRequest.Reset();

        BundleUpdateService<ParallelBundleUpdateService>.Reset();

        MvxSingleton.ClearAllSingletons();
        Harness.InstanceList.Clear();
    }
}
