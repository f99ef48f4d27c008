/*
 * Runs the loading screen between app launch and the first game view, feeding the bundle update
 * service's launch callbacks into a weighted ProgressReport. Init builds that report and may offer
 * an upgrade-time fresh start with currency redemption. InitProcess then queues main-thread
 * polling coroutines, and each is guarded by a TaskNode field so that at most one copy is queued
 * at a time. Bundles needed for the player's level are checked, downloaded and renamed to common
 * file names. Once the bundler reports enter-game and the world is loaded, StartGame opens the
 * database, prepares the user model and quest system, and shows the first game views.
 */
#define EVDAFEN_DEBUG_TRACE

using Cirrious.CrossCore;
using Cirrious.CrossCore.Plugins;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.Plugins.Sound;
using Cirrious.MvvmCross.ViewModels;
using EvdaFen;
using EvdaFen.Data;
using EvdaFen.IO;
using EvdaFen.Loader;
using EvdaFen.Net;
using EvdaFen.Quest;
using EvdaFen.Threading;
using EvdaFen.WebService;
using EvdaFen.Services.PacketZoom;
using LanteFen.Messages;
using LanteFen.Models;
using LanteFen.Models.DB;
using LanteFen.Services;
using SQLite;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Input;
using UnityEngine;
using Debug = UnityEngine.Debug;
using LanteFen.ViewModels;

namespace LanteFen.ViewModels
{
    /// <summary>
    /// Implements both bundler launch interfaces explicitly, so the service callbacks below can be
    /// reached only through those interface types, not as public members of the view model.
    /// </summary>
    public class StartViewModel : BaseViewModel, IBundleUpdateServiceLaunchingHandler, IParallelBundleUpdateServiceLaunchingHandler
    {
        /// <summary>
        /// Parameterless retry action that ShowNetworkErrorPanel stores in NetworkResumeCallback
        /// and that DoErrorConfirm runs once the connection test passes.
        /// </summary>
        public delegate void Callback();

        private bool _showInfo;
        private string _ApplicationVersion;
        private string _buildVersion;
        private string _versionText;
        private bool _showErrorPanel;
        private string _errorConfirmButtonText;
        private string _errorText;
        /// <summary>
        /// Holds the last non-null retry action given to ShowNetworkErrorPanel; a later call with
        /// null leaves it unchanged.
        /// </summary>
        public Callback NetworkResumeCallback;

        /// <summary>
        /// Token for whichever alert-button subscription is active. Each handler unsubscribes it on
        /// the first ButtonClickMessage, so one click drives one decision, and a new prompt
        /// overwrites the field.
        /// </summary>
        private MvxSubscriptionToken _onButtonClickedToken;

        /// <summary>
        /// Version parts of the previously installed app, read in Init; entries 0, 1 and 2 feed the
        /// three fields below. StartFresh and ResetGame replace the list with the running version
        /// before StartGame passes it to Database.Upgrade.
        /// </summary>
        private IList<int> _previousVersion;
        private int _previousMajorVersion;
        private int _previousMinorVersion;
        private int _previousContentVersion;

        /// <summary>
        /// Redemption amounts computed from the old database in CalculateRedeemCurrency, written to
        /// preferences on confirm, and read back from preferences in InitGameInFirstLaunch.
        /// </summary>
        private int _redeemCoinValue;
        private int _redeemGemValue;

        /// <summary>
        /// Model built by StartGame and registered as the IoC singleton; it is built again after a
        /// game reset.
        /// </summary>
        private LanteFen.Models.UserModel userModel;

        /// <summary>
        /// Progress object for the current level-bundle download. DownloadLevelBundles sets it
        /// before ShowLevelDownloadProgress is queued, so that coroutine never polls a null value.
        /// </summary>
        private BundleDownloadProgress _levelBundleDownloadProgress;
        private bool _gameStarted;
        private BundleDownloadProgress _structureExpansionDownloadProgress;

        public StartViewModel()
        {

        }

        /// <summary>
        /// Builds the update-check settings and hands them to ApplySettings under a fixed service
        /// name. Texture quality follows the UI atlas scale (Hd gives HD, anything else SD), image
        /// quality is always 2x, and the version hash is the lowercased bundle version, with
        /// minor-version differences ignored. The cast is needed because ApplySettings is reached
        /// through the interface type, and the skin argument is passed as null.
        /// </summary>
        void IParallelBundleUpdateServiceLaunchingHandler.Init()
        {
            EvdaFen.EvdaFenDebugTrace.TaggedTrace(GetType().Name, "Init");
            string serviceName = "Elvoria_Domain_Model_Mgr_UpdateService";
            CheckForUpdateSettings settings = new CheckForUpdateSettings()
            {
                Platform = GetCurrentPlatform(),
                TextureQuality = QualityManager.uiAtlasScale == UIAtlasScale.Hd ? BundleUpdateService.TextureQuality.HD : BundleUpdateService.TextureQuality.SD,
                ImageQuality = BundleUpdateService.ImageQuality._2x,
                VersionHash = LoaderDebugSettings.CurrentSettings.BundleVersion.ToString().ToLower(),
                IgnoreMinorVersion = true
            };

            string skin = null;
            (this as IParallelBundleUpdateServiceLaunchingHandler).ApplySettings(serviceName, settings, skin);
        }

        /// <summary>
        /// Queues the setup progress monitor. InitProcess has normally queued it already, in which
        /// case EnqueueOnMainThread only logs a warning instead of adding a second copy.
        /// </summary>
        void IBundleUpdateServiceLaunchingHandler.OnSetupStart()
        {
            EvdaFen.EvdaFenDebugTrace.TaggedTrace(GetType().Name, "OnSetupStart");
            EnqueueOnMainThread("OnSetupStart", ShowSetupProgress, ref _showSetupProgress);
        }

        /// <summary>
        /// Stops the setup monitor and shows an alert whose only button quits the app; setup has no
        /// retry path.
        /// </summary>
        void IBundleUpdateServiceLaunchingHandler.OnSetupFailure()
        {
            EvdaFen.EvdaFenDebugTrace.TaggedTrace(GetType().Name, "OnSetupFailure");
            RemoveTaskFromMainThread("OnSetupFailure", ref _showSetupProgress);
            ConfirmSetupError();
        }

        /// <summary>
        /// Clears the setup monitor node and starts the update check, whose callbacks continue with
        /// OnCheckForUpdateStart below.
        /// </summary>
        void IBundleUpdateServiceLaunchingHandler.OnSetupComplete()
        {
            EvdaFen.EvdaFenDebugTrace.TaggedTrace(GetType().Name, "OnSetupComplete");
            RemoveTaskFromMainThread("OnSetupComplete", ref _showSetupProgress);
            ParallelBundleUpdateService.TryCheckForUpdate();
        }


        void IBundleUpdateServiceLaunchingHandler.OnCheckForUpdateStart()
        {
            EvdaFen.EvdaFenDebugTrace.TaggedTrace(GetType().Name, "OnCheckForUpdateStart");
            EnqueueOnMainThread("OnCheckForUpdateStart", ShowCheckForUpdateProgress, ref _showCheckForUpdateProgress);
        }

        /// <summary>
        /// Shows the network panel with a retry that reruns the update check. The retry fires
        /// either on the Retry button or by itself when HttpRequest reports that the connection is
        /// back.
        /// </summary>
        void IBundleUpdateServiceLaunchingHandler.OnCheckForUpdateFailure()
        {
            EvdaFen.EvdaFenDebugTrace.TaggedTrace(GetType().Name, "OnCheckForUpdateFailure");

            ShowNetworkErrorPanel(() =>
            {
                ParallelBundleUpdateService.RetryCheckForUpdate();
            });
        }

        /// <summary>
        /// After the check monitor is cleared, the helper is told the check finished. Its allow
        /// flag is read only after that call, so the call's outcome decides whether the service may
        /// also use WWW downloads.
        /// </summary>
        void IBundleUpdateServiceLaunchingHandler.OnCheckForUpdateComplete()
        {
            EvdaFen.EvdaFenDebugTrace.TaggedTrace(GetType().Name, "OnCheckForUpdateComplete");
            RemoveTaskFromMainThread("OnCheckForUpdateComplete", ref _showCheckForUpdateProgress);



            PacketZoomForBundleUpdateService.OnCheckForUpdateComplete();
            if (PacketZoomForBundleUpdateService.AllowPacketZoom)
            {
                ParallelBundleUpdateService.AllowWWW = true;
            }
        }

        /// <summary>
        /// Queues the initial download monitor unless InitProcess already did.
        /// </summary>
        void IParallelBundleUpdateServiceLaunchingHandler.OnInitialDownloadStart()
        {
            EvdaFen.EvdaFenDebugTrace.TaggedTrace(GetType().Name, "OnInitialDownloadStart");
            EnqueueOnMainThread("OnInitialDownloadStart", ShowInitialDownloadProgress, ref _showInitialDownloadProgress);
        }

        /// <summary>
        /// Shows the error panel with no retry action: no callback is stored and no connection
        /// event is hooked, so Retry only hides the panel once a connection test passes.
        /// </summary>
        void IParallelBundleUpdateServiceLaunchingHandler.OnInitialDownloadFailure()
        {
            EvdaFen.EvdaFenDebugTrace.TaggedTrace(GetType().Name, "OnInitialDownloadFailure");

            ShowNetworkErrorPanel(null);
        }

        /// <summary>
        /// Once the essential download finishes, missing expansion bundles are requested, and every
        /// structure and expansion file already on disk is renamed to its common name.
        /// </summary>
        void IParallelBundleUpdateServiceLaunchingHandler.OnInitialDownloadComplete()
        {
            EvdaFen.EvdaFenDebugTrace.TaggedTrace(GetType().Name, "OnInitialDownloadComplete");
            RemoveTaskFromMainThread("OnInitialDownloadComplete", ref _showInitialDownloadProgress);

            PacketZoomForBundleUpdateService.OnInitialDownloadComplete();
            CheckEssentialExpansion();

            RenameFiles();
            RenameAllExpansionFiles();
        }

        /// <summary>
        /// Reached when too little content is on disk to continue offline. The retry reruns the
        /// update check rather than the download.
        /// </summary>
        void IParallelBundleUpdateServiceLaunchingHandler.OnNotEnoughContentToProceedAndNoInternetConnection()
        {
            EvdaFen.EvdaFenDebugTrace.TaggedTrace(GetType().Name, "OnNotEnoughContentToProceedAndNoInternetConnection");

            ShowNetworkErrorPanel(() =>
            {
                // retry check for update
                ParallelBundleUpdateService.RetryCheckForUpdate();
            });
        }

        /// <summary>
        /// Decides whether the game can start now. The level bundles for every mapping unlocked at
        /// the player's level, plus Level_1 up to the next threshold, must be ready before
        /// StartGame is queued. Otherwise the missing ones are downloaded when online, or the error
        /// panel waits for a connection and then retries through RetryLevelBundleMapping.
        /// </summary>
        void IParallelBundleUpdateServiceLaunchingHandler.OnEnterGame()
        {
            try
            {

                EvdaFen.EvdaFenDebugTrace.TaggedTrace(GetType().Name, "OnEnterGame");
                // Entering the game ends the initial download phase, so its monitor is removed
                // here.
                RemoveTaskFromMainThread("OnEnterGame", ref _showInitialDownloadProgress);
                List<LevelBundleMapping> levelBundleMappingList = InitLevelBundleMappingList();
                if (IsBundleAssetDownloadFinished(levelBundleMappingList))
                {
                    // Marks the level-bundle phase as full even though no download ran, so the
                    // report reaches that task's share.
                    ProgressReport.Report("DownloadLevelBundles", 1.0f);
                    ParallelBundleUpdateService.ActivateBackgroundDownload();
                    // StartGame is an iterator, so calling it here only creates the enumerator;
                    // its body runs when the dispatcher steps it on the main thread.
                    UIThreadDispatcher.Instance.EnqueueOnMainThread(StartGame());
                }
                else
                {
                    // Connectivity is checked only on this path; CheckLevelBundles starts
                    // downloads without checking it.
                    if (HttpRequest.IsInternetConnectionAvailable)
                    {
                        DownloadLevelBundles(levelBundleMappingList);
                    }
                    else
                    {
                        EvdaFen.EvdaFenDebugTrace.TaggedTrace(GetType().Name, "OnEnterGame internet not available");

                        ShowNetworkErrorPanel(() =>
                        {
                            RetryLevelBundleMapping();
                        });
                    }
                }
            }
            catch (FileNotFoundException ex)
            {
                // Both catch blocks log with the class tag and rethrow with a bare throw, which
                // keeps the original stack trace.
                EvdaFen.EvdaFenDebugTrace.TaggedError(GetType().Name, ex.ToString());
                throw;
            }
            catch (Exception ex)
            {
                EvdaFen.EvdaFenDebugTrace.TaggedError(GetType().Name, ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Each bindable property below stores its value and raises PropertyChanged on every set,
        /// even when the value has not changed.
        /// </summary>
        public bool ShowInfo
        {
            get
            {
                return _showInfo;
            }
            set
            {
                _showInfo = value;

                RaisePropertyChanged(() => ShowInfo);
            }
        }

        public string ApplicationVersion
        {
            get
            {
                return _ApplicationVersion;
            }
            set
            {
                _ApplicationVersion = value;

                RaisePropertyChanged(() => ApplicationVersion);
            }
        }

        public string BuildVersion
        {
            get
            {
                return _buildVersion;
            }
            set
            {
                _buildVersion = value;

                RaisePropertyChanged(() => BuildVersion);
            }
        }

        public string VersionText
        {
            get
            {
                return _versionText;
            }
            set
            {
                _versionText = value;

                RaisePropertyChanged(() => VersionText);
            }
        }

        public bool ShowErrorPanel
        {
            get
            {
                return _showErrorPanel;
            }
            set
            {
                _showErrorPanel = value;

                RaisePropertyChanged(() => ShowErrorPanel);
            }
        }

        public string ErrorConfirmButtonText
        {
            get
            {
                return _errorConfirmButtonText;
            }
            set
            {
                _errorConfirmButtonText = value;

                RaisePropertyChanged(() => ErrorConfirmButtonText);
            }
        }

        public string ErrorText
        {
            get
            {
                return _errorText;
            }
            set
            {
                _errorText = value;

                RaisePropertyChanged(() => ErrorText);
            }
        }

        /// <summary>
        /// Weighted progress over the tasks array. Init creates it before InitProcess queues any
        /// monitor, and every Report call in this class goes through it.
        /// </summary>
        public ProgressReport ProgressReport
        {
            get;
            private set;
        }

        /// <summary>
        /// Turns true only near the end of StartGame, just before the progress change notification
        /// is raised again.
        /// </summary>
        public bool AutoStart
        {
            get;
            private set;
        }

        /// <summary>
        /// Creates the progress report, then recovers the previously installed version from
        /// preferences. On the two checked skins, an old install that still has user.db and a 1.x
        /// version up to minor 35 goes through ConfirmStartFresh, which continues to InitProcess
        /// itself. Otherwise, cheat builds that still ask get the story-intro prompt, and all other
        /// builds go straight to InitProcess.
        /// </summary>
        public void Init()
        {
            ProgressReport = new ProgressReport(tasks);
            // Every finished task is logged through OnTaskCompleted on the main thread.
            ProgressReport.TaskCompleted += OnTaskCompleted;

            string tmpAppVersion = Preferences.Instance.GetString("bus_last_app_version");

            if (!string.IsNullOrEmpty(tmpAppVersion))
            {
                // Build suffixes start at '@' or '#', so a stored "a.b.c#n" becomes "a.b.c" before
                // parsing. A missing or empty preference skips the trim and is passed on
                // unchanged.
                int indexOfHashOrAt = tmpAppVersion.IndexOfAny(new char[] { '@', '#' });

                if (indexOfHashOrAt != -1)
                {
                    // remove build version
                    tmpAppVersion = tmpAppVersion.Substring(0, indexOfHashOrAt);
                }
            }

            // Only the first three entries are read, as major, minor and content versions.
            _previousVersion = ApplicationDetails.GetApplicationVersion(tmpAppVersion);
            _previousMajorVersion = _previousVersion[0];
            _previousMinorVersion = _previousVersion[1];
            _previousContentVersion = _previousVersion[2];

            if (ApplicationDetails.CurrentSkin == ApplicationSkin.evdafen ||
                ApplicationDetails.CurrentSkin == ApplicationSkin.amazon)
            {
                bool needConfirmStartFresh = false;

                string previousUserDatabasePath = StoragePath.Instance.GetSecureDocumentPath("user.db");
                // A previous 1.35 with user.db present matches (1 == 1 and 35 <= 35). A previous
                // 1.36 or 2.0 does not, and no version matches when user.db is absent.
                if (File.Exists(previousUserDatabasePath) &&
                    _previousMajorVersion == 1 &&
                    _previousMinorVersion <= 35)
                {
                    needConfirmStartFresh = true;
                }

                if (needConfirmStartFresh)
                {
                    ConfirmStartFresh();
                    return;
                }
            }

            // AskForStartFresh repeats this same check, so with cheats on and NoAsk off, both
            // paths end at AskForSkipStoryIntro.
            if (FeatureSwitch.CurrentSettings.CheatEnabled && !FeatureSwitch.CurrentSettings.NoAsk)
            {
                AskForStartFresh();
            }
            else
            {
                InitProcess();
            }
        }

        /// <summary>
        /// Reads the user's level and purchase records from the old database. Coins are (level − 1)
        /// × 1000 plus three times every coin purchase amount; gems are (level − 1) × 5 plus three
        /// times every gem purchase amount. For example, level 4 with a 100-coin record and a
        /// 10-gem record gives 3000 + 300 = 3300 coins and 15 + 30 = 45 gems. Records of any other
        /// type are ignored.
        /// </summary>
        private void CalculateRedeemCurrency()
        {
            Database database = Mvx.Resolve<Database>();
            database.Connect();

            ISQLiteConnection connection = database.Connection;

            // First() throws when the UserData table is empty; the version check in Init requires
            // only that user.db exists.
            int userLevel = connection.Table<UserData>().First().UserLevel;

            _redeemCoinValue = (userLevel - 1) * 1000;
            _redeemGemValue = (userLevel - 1) * 5;

            UserIapRecord[] userIapRecordList = connection.Table<UserIapRecord>().ToArray();

            foreach (UserIapRecord record in userIapRecordList)
            {
                if (record.Type == "coin")
                {
                    _redeemCoinValue += record.Amount * 3;
                }
                else if (record.Type == "gem")
                {
                    _redeemGemValue += record.Amount * 3;
                }
            }

            // The connection is closed again before StartFresh purges the stored files.
            database.Disconnect();
        }

        /// <summary>
        /// With nothing to redeem, the fresh start happens without a prompt. Otherwise the button
        /// subscription is set up before the alert is shown, so the click is caught. The alert has
        /// one confirm button and no close button, and only the "Confirm" action goes on to wipe
        /// the data and save the amounts.
        /// </summary>
        private void ConfirmStartFresh()
        {
            // Update logic
            CalculateRedeemCurrency();

            if (_redeemGemValue == 0 && _redeemCoinValue == 0)
            {
                StartFresh();

                if (FeatureSwitch.CurrentSettings.CheatEnabled && !FeatureSwitch.CurrentSettings.NoAsk)
                {
                    AskForSkipStoryIntro();
                }
                else
                {
                    InitProcess();
                }
            }
            else
            {
                _onButtonClickedToken = this.Subscribe<ButtonClickMessage>((message) =>
                {
                    Unsubscribe(_onButtonClickedToken);
                    if (message.ButtonAction == "Confirm")
                    {
                        StartFresh();

                        // The amounts are written after StartFresh because StartFresh deletes all
                        // preferences, so values saved earlier would be wiped.
                        // InitGameInFirstLaunch reads them back under the same keys.
                        Preferences.Instance.SetInt("the_island_redeem_coin_version_1_36_0", _redeemCoinValue);
                        Preferences.Instance.SetInt("the_island_redeem_gem_version_1_36_0", _redeemGemValue);
                        Preferences.Instance.Save();

                        if (FeatureSwitch.CurrentSettings.CheatEnabled && !FeatureSwitch.CurrentSettings.NoAsk)
                        {
                            AskForSkipStoryIntro();
                        }
                        else
                        {
                            InitProcess();
                        }
                    }
                });

                AlertViewModel.Parameters param = new AlertViewModel.Parameters();
                param.Large = true;
                param.Message = " You're now being upgraded to an all new version of this game, with all new content!  As the story has changed you are starting at the beginning but with [gem]"
                        + _redeemGemValue.ToString() + " extra FREE gems and [coin]" +
                    _redeemCoinValue.ToString() + " extra FREE coins!";
                param.ConfirmButtonText = "OK, Redeem now";
                param.ShowCloseButton = false;
                ShowViewModel<AlertViewModel>(param);
            }
        }

        /// <summary>
        /// Applies the same cheat check as Init and does nothing else; it only chooses between the
        /// skip-intro prompt and InitProcess.
        /// </summary>
        private void AskForStartFresh()
        {
            if (FeatureSwitch.CurrentSettings.CheatEnabled && !FeatureSwitch.CurrentSettings.NoAsk)
            {
                AskForSkipStoryIntro();
            }
            else
            {
                InitProcess();
            }
        }

        /// <summary>
        /// Wipes preferences and all stored files, then recreates the folder layout. It also resets
        /// _previousVersion to the running version, so the later database upgrade starts from the
        /// current version instead of the old one.
        /// </summary>
        private void StartFresh()
        {
            // The game log service is paused for the purge and resumed only after the folders
            // exist again.
            Mvx.Resolve<IGameLogService>().Pause();

            Preferences.Instance.DeleteAll();
            Preferences.Instance.Save();

            StoragePath.Instance.PurgeAllFiles();
            StoragePath.Instance.SetupFolders();

            Mvx.Resolve<IGameLogService>().Resume();

            _previousVersion = ApplicationDetails.CurrentDetails.GetApplicationVersion();
        }

        /// <summary>
        /// Any answer continues to InitProcess; only "Yes" sets CanSkipStoryIntro first. The two
        /// button labels are given as one comma-separated string.
        /// </summary>
        private void AskForSkipStoryIntro()
        {
            _onButtonClickedToken = this.Subscribe<ButtonClickMessage>((message) =>
            {
                Unsubscribe(_onButtonClickedToken);
                if (message.ButtonAction == "Yes")
                {
                    FeatureSwitch.CurrentSettings.CanSkipStoryIntro = true;
                }

                InitProcess();
            });

            AlertViewModel.Parameters param = new AlertViewModel.Parameters();
            param.Message = "Skip Story Intro?";
            param.ButtonTexts = "No,Yes";
            ShowViewModel<AlertViewModel>(param);
        }

        /// <summary>
        /// Fills the version labels, subscribes to external progress messages and queues the five
        /// progress monitors. It then applies the saved volumes, renames bundle files, and checks
        /// the packing list on a background thread. Last, it queues the expansion check and
        /// NewStart, which leads to StartGame.
        /// </summary>
        private void InitProcess()
        {
            IStatisticsService.LogLoadComplete("Start_LoadingUI");

            ShowInfo = true;
            ApplicationVersion = ApplicationDetails.CurrentDetails.ApplicationVersion;
            BuildVersion = ApplicationDetails.CurrentDetails.BuildVersion;
            // Debug builds add the build number on a second line after '#'; release builds show
            // only the application version.
            VersionText = Debug.isDebugBuild ? string.Format("Version {0}\n#{1}", ApplicationVersion, BuildVersion) : string.Format("Version {0}", ApplicationVersion);

            // External components report progress through ProgressMessage, and OnProgressMessage
            // forwards each name and value into the same report.
            this.Subscribe<ProgressMessage>(OnProgressMessage);

            // These monitors are queued now rather than waiting for the bundler callbacks. When
            // the callbacks' own EnqueueOnMainThread calls run later, they find the node already
            // set and only log a warning.
            EnqueueOnMainThread("OnSetupStart", ShowSetupProgress, ref _showSetupProgress);
            EnqueueOnMainThread("OnCheckForUpdateStart", ShowCheckForUpdateProgress, ref _showCheckForUpdateProgress);
            EnqueueOnMainThread("OnInitialDownloadStart", ShowInitialDownloadProgress, ref _showInitialDownloadProgress);
            EnqueueOnMainThread("OnCheckWorldLoad", CheckWorldLoadProgress, ref _showWorldProgress);
            EnqueueOnMainThread("OnCheckIslandLoad", CheckIslandLoadProgress, ref _showIslandProgress);

            // Saved volumes default to 1.0 when they were never set.
            float musicVol = Preferences.Instance.GetFloat("MusicVolume", 1.0f);
            float sfxVol = Preferences.Instance.GetFloat("SFXVolume", 1.0f);
            float voiceVol = Preferences.Instance.GetFloat("VoiceVolume", 1.0f);

            IMvxSound sound;
            if (Mvx.TryResolve(out sound))
            {
                sound.PlayMusicPlaylist();
                sound.MusicVolume = musicVol;

                GameObject audioController = GameObject.Find("AudioController");
                if (audioController != null)
                {
                    AudioSource audioSource = audioController.GetComponentInChildren<AudioSource>();
                    if (audioSource != null)
                    {
                        // A music volume of 0 disables the scene's audio source entirely instead
                        // of only muting it.
                        audioSource.enabled = musicVol > 0 ? true : false;
                        audioSource.volume = musicVol;
                    }
                }

                sound.SFXVolume = sfxVol;
                sound.VoiceVolume = voiceVol;

            }

            // Files left on disk by an earlier run get their common names before any loading
            // begins.
            RenameFiles();
            RenameAllExpansionFiles();

            // The packing-list pass runs at lowest priority on its own thread. CopyDone is set
            // after the try/catch, so it turns true both on success and after a caught exception.
            ThreadService.StartThread("CopySA", () =>
            {
                try
                {
                    CopyFilesInPackingList();
                }
                catch (Exception ex)
                {
                    Debug.Log("Exception while copying files");
                    Debug.LogException(ex);
                }
                CopyDone = true;
            }, WorkItemPriority.Lowest);

            // Both coroutines wait for the bundler's setup flag before acting; NewStart drives the
            // path to StartGame.
            UIThreadDispatcher.Instance.EnqueueOnMainThread(CheckEssentialExpansionCoroutine());
            UIThreadDispatcher.Instance.EnqueueOnMainThread(NewStart());
        }

        /// <summary>
        /// Scans the pathfinding graph in one synchronous step inside the coroutine, then raises
        /// PathScanDone.
        /// </summary>
        private IEnumerator StartPathFinding()
        {
            AstarPath.active.Scan();
            PathScanDone = true;
            yield break;
        }

        /// <summary>
        /// Polls every 0.1 s until the BundleLaunchHandler on AppDelegate reports that setup is
        /// complete, then requests any missing essential expansion bundles.
        /// </summary>
        private IEnumerator CheckEssentialExpansionCoroutine()
        {
            // Let bundler launch first
            GameObject go = GameObject.Find("AppDelegate");
            BundleLaunchHandler blh = go.GetComponent<BundleLaunchHandler>();

            while (!blh.OnSetupComplete)
            {
                yield return new ContinueAfterSeconds(0.1f);
            }
            CheckEssentialExpansion();
        }

        /// <summary>
        /// Waits for the island, world and packing-list flags, then instantiates the loaded world
        /// prefab and activates each of its direct children. Next it queues the path scan, nests
        /// the island under the world as "IslandNew", and limits camera movement to the WorldBounds
        /// box collider.
        /// </summary>
        private IEnumerator WaitBoth()
        {
            while (!(IslandDone && WorldDone && CopyDone))
            {
                yield return new ContinueAfterSeconds(0.1f);
            }

            GameObject World = null;
            World = (GameObject)GameObject.Instantiate(WorldLoadRequest.asset);
            for (int i = 0; i < World.transform.childCount; i++)
            {
                GameObject child = World.transform.GetChild(i).gameObject;
                child.SetActive(true);
            }
            UIThreadDispatcher.Instance.EnqueueOnMainThread(StartPathFinding());

            GameObject Island = null;
            Island = (GameObject)GameObject.Instantiate(IslandLoadRequest.asset);
            Island.transform.parent = World.transform;
            Island.name = "IslandNew";

            GameObject cameraPivot = GameObject.FindGameObjectWithTag("CameraPivot");
            GameObject worldBounds = GameObject.FindGameObjectWithTag("WorldBounds");

            // The camera pivot and world bounds are found by tag, so both tagged objects must
            // exist once the world is instantiated.
            CameraController cam_control = cameraPivot.GetComponent<CameraController>();
            cam_control.moveArea = worldBounds.GetComponent<BoxCollider>();

            IStatisticsService.LogLoadComplete("Load_AssetIslandWorldSetupDone");

        }

        /// <summary>
        /// Copies the WorldLoader's world progress into the WorldLoad task every 0.1 s. The
        /// explicit 1.0 at the end fills the task even if the last polled value was below it.
        /// </summary>
        private IEnumerator CheckWorldLoadProgress()
        {
            // Let bundler launch first
            GameObject go = GameObject.Find("AppDelegate");
            BundleLaunchHandler blh = go.GetComponent<BundleLaunchHandler>();

            WorldLoader wl = go.GetComponent<WorldLoader>();

            while (!wl.WorldDone)
            {
                ProgressReport.Report("WorldLoad", wl.WorldProgress);
                yield return new ContinueAfterSeconds(0.1f);
            }

            ProgressReport.Report("WorldLoad", 1.0f);
            WorldDone = true;

            IStatisticsService.LogLoadComplete("Load_WorldLoadComplete");
            yield break;
        }

        /// <summary>
        /// Same pattern for the island, using the same WorldLoader on AppDelegate; IslandDone is
        /// raised only after the load-complete log.
        /// </summary>
        private IEnumerator CheckIslandLoadProgress()
        {
            // Let bundler launch first
            GameObject go = GameObject.Find("AppDelegate");
            BundleLaunchHandler blh = go.GetComponent<BundleLaunchHandler>();
            WorldLoader wl = go.GetComponent<WorldLoader>();

            while (!wl.IslandDone)
            {
                ProgressReport.Report("IslandLoad", wl.IslandProgress);
                yield return new ContinueAfterSeconds(0.1f);
            }
            ProgressReport.Report("IslandLoad", 1.0f);
            IStatisticsService.LogLoadComplete("Load_IslandLoadComplete");

            IslandDone = true;
            yield break;
        }

        /// <summary>
        /// Polls the setup progress object every 0.1 s into SetupBundles. It ends by itself only
        /// when State is Complete; otherwise OnSetupComplete or OnSetupFailure removes it through
        /// its TaskNode. The object is fetched once and read again on each pass.
        /// </summary>
        private IEnumerator ShowSetupProgress()
        {
            EvdaFen.EvdaFenDebugTrace.TaggedTrace(GetType().Name, "ShowSetupProgress");

            BundleUpdateServiceSetupProgress currentProgress = ParallelBundleUpdateService.GetSetupProgress();

            while (true)
            {
                ProgressReport.Report("SetupBundles", currentProgress.Progress);

                if (currentProgress.State == ProgressState.Complete)
                {
                    break;
                }
                else
                {
                    yield return new ContinueAfterSeconds(0.1f);
                }
            }

            EvdaFen.EvdaFenDebugTrace.TaggedTrace(GetType().Name, "ShowSetupProgress Completed");
        }

        /// <summary>
        /// Any click on the single OK button quits the application.
        /// </summary>
        private void ConfirmSetupError()
        {
            _onButtonClickedToken = this.Subscribe<ButtonClickMessage>((message) =>
            {
                Unsubscribe(_onButtonClickedToken);
                ApplicationUtils.Quit();
            });

            AlertViewModel.Parameters param = new AlertViewModel.Parameters();
            param.Message = "Setup failed. The game will close, please start again.";
            param.ButtonTexts = "OK";
            ShowViewModel<AlertViewModel>(param);
        }

        /// <summary>
        /// Same polling pattern for the update check, reported as CheckBundles.
        /// </summary>
        private IEnumerator ShowCheckForUpdateProgress()
        {
            EvdaFen.EvdaFenDebugTrace.TaggedTrace(GetType().Name, "ShowCheckForUpdateProgress");

            BundleUpdateServiceCheckForUpdateProgress currentProgress = ParallelBundleUpdateService.GetCheckForUpdateProgress();

            while (true)
            {
                ProgressReport.Report("CheckBundles", currentProgress.Progress);

                if (currentProgress.State == ProgressState.Complete)
                {
                    break;
                }
                else
                {
                    yield return new ContinueAfterSeconds(0.1f);
                }
            }

            EvdaFen.EvdaFenDebugTrace.TaggedTrace(GetType().Name, "ShowCheckForUpdateProgress Completed");
        }

        /// <summary>
        /// Shows the connection error panel. A non-null callback is stored, and DoErrorConfirm is
        /// hooked to the connection-available event, so the retry can fire either from the button
        /// or when connectivity returns. A null callback leaves both the stored callback and the
        /// event untouched.
        /// </summary>
        private void ShowNetworkErrorPanel(Callback networkResumeCallback)
        {
            if (networkResumeCallback != null)
            {
                NetworkResumeCallback = networkResumeCallback;
                HttpRequest.OnInternetConnectionAvailable += DoErrorConfirm;
            }

            ErrorText = "Please check your internet connection.";
            ErrorConfirmButtonText = "Retry";
            ShowErrorPanel = true;
        }

        private ICommand _errorConfirmButtonCommand;
        /// <summary>
        /// Created once on first access and reused by the binding; each execution runs
        /// DoErrorConfirm.
        /// </summary>
        public ICommand ErrorConfirmButtonCommand
        {
            get
            {
                return _errorConfirmButtonCommand ?? (_errorConfirmButtonCommand = new MvxCommand(() => DoErrorConfirm()));
            }
        }
        /// <summary>
        /// Unhooks itself from the connection event first, so that event subscription does not call
        /// it again, then tests the connection anew. Only when the test passes is the panel hidden
        /// and the stored callback run; while still offline, the panel stays and nothing runs.
        /// </summary>
        private void DoErrorConfirm()
        {
            HttpRequest.OnInternetConnectionAvailable -= DoErrorConfirm;
            HttpRequest.TestInternetConnection();

            if (HttpRequest.IsInternetConnectionAvailable)
            {
                ShowErrorPanel = false;

                if (NetworkResumeCallback != null)
                {
                    NetworkResumeCallback();
                }
            }
        }

        /// <summary>
        /// Polls the initial download progress into DownloadBundles until it is complete or until
        /// OnInitialDownloadComplete or OnEnterGame removes it.
        /// </summary>
        private IEnumerator ShowInitialDownloadProgress()
        {
            EvdaFen.EvdaFenDebugTrace.TaggedTrace(GetType().Name, "ShowInitialDownloadProgress");

            BundleDownloadProgress currentProgress = ParallelBundleUpdateService.GetInitialDownloadProgress();

            while (true)
            {
                ProgressReport.Report("DownloadBundles", currentProgress.Progress);

                if (currentProgress.State == ProgressState.Complete)
                {
                    break;
                }
                else
                {
                    yield return new ContinueAfterSeconds(0.1f);
                }
            }

            EvdaFen.EvdaFenDebugTrace.TaggedTrace(GetType().Name, "ShowInitialDownloadProgress Completed");
            yield break;
        }

        /// <summary>
        /// Bundle names requested by DownloadLevelBundles. The field keeps its entries between
        /// calls, and the download-error retry resubmits all of them.
        /// </summary>
        List<string> _levelBundleList = new List<string>();
        /// <summary>
        /// Polls the field _levelBundleDownloadProgress rather than a local copy, so it follows
        /// whichever download DownloadLevelBundles started last.
        /// </summary>
        private IEnumerator ShowLevelDownloadProgress()
        {
            EvdaFen.EvdaFenDebugTrace.TaggedTrace(GetType().Name, "ShowLevelDownloadProgress");
            while (true)
            {
                ProgressReport.Report("DownloadLevelBundles", _levelBundleDownloadProgress.Progress);

                if (_levelBundleDownloadProgress.State == ProgressState.Complete)
                {
                    break;
                }
                else
                {
                    yield return new ContinueAfterSeconds(0.1f);
                }
            }

            EvdaFen.EvdaFenDebugTrace.TaggedTrace(GetType().Name, "ShowLevelDownloadProgress Completed");
        }

        /// <summary>
        /// Weights for the progress bar; the seven shares add up to 1.0 (0.15 + 0.15 + 0.20 + 0.05
        /// + 0.20 + 0.15 + 0.10). Each Process string is the name passed to ProgressReport.Report
        /// elsewhere in this class, and Message is the text tied to that phase.
        /// </summary>
        private ProgressReportTask[] tasks = new ProgressReportTask[]
        {
            new ProgressReportTask{ Process = "IslandLoad",         Percentage = 0.15f, Message = "Unloading Cargo..."},
            new ProgressReportTask{ Process = "WorldLoad",          Percentage = 0.15f, Message = "Checking Passport..."},
            new ProgressReportTask{ Process = "SetupBundles",       Percentage = 0.20f, Message = "Preparing For Paradise..."},
            new ProgressReportTask{ Process = "CheckBundles",       Percentage = 0.05f, Message = "Preparing Trip Voucher..."},
            new ProgressReportTask{ Process = "DownloadBundles",    Percentage = 0.20f, Message = "All Aboard..."},
            new ProgressReportTask{ Process = "DownloadLevelBundles", Percentage = 0.15f, Message = "Almost there..."},
            new ProgressReportTask{ Process = "UserModelPreload",   Percentage = 0.10f, Message = "Journey Begins..."},
        };

        /// <summary>
        /// Runs on the background thread started in InitProcess. The packing list must decode to a
        /// JSON array because the result is cast to ArrayList; any other shape throws, and the
        /// thread's catch logs it. Each entry is resolved through FileRequestManager.FilePath, and
        /// missing ones are only logged. Afterwards, structure files are renamed on this same
        /// thread.
        /// </summary>
        private void CopyFilesInPackingList()
        {
            if (FileRequestManager.FileExists("packingLst.json"))
            {
                string fullPath;

                if (FileRequestManager.FilePath(@"packingLst.json", out fullPath))
                {
                    using (StreamReader sr = File.OpenText(fullPath))
                    {
                        // Stopwatch is used to record how much time has been spent in Milisecs.
                        Stopwatch watch = new Stopwatch();
                        string test = sr.ReadToEnd();
                        object decodedData = MiniJSON.jsonDecode(test);
                        ArrayList decodedDataList = (ArrayList)decodedData;

                        watch.Start();
                        watch.Stop();
                        watch.Start();
                        for (int i = 0; i < decodedDataList.Count; i++)
                        {
                            string fullPath2;
                            // Entries that are not strings become null through the as cast and are
                            // passed on as null.
                            if (!FileRequestManager.FilePath(@decodedDataList[i] as string, out fullPath2))
                            {
                                Debug.Log(@"No such file");
                            }
                        }
                        watch.Stop();

                        RenameFiles();
                    }
                }
                else
                {
                    // Reached only when the packing list passed the existence check but no path
                    // could be resolved for it.
                    Debug.LogError(@"No packing list?!?! Build will not work!!!!!");
                }
            }
        }

        /// <summary>
        /// Opens the database and upgrades it from _previousVersion, then loads the user model. It
        /// resets the game when the tutorial is unfinished and the player is below level 2. New
        /// players get first-launch setup, and returning players get an announcement request. The
        /// game state is then initialised, and the first game view models are queued on the main
        /// thread.
        /// </summary>
        private IEnumerator StartGame()
        {
            IStatisticsService.LogTutorialComplete(-4, "StartGame");
            Debug.Log("StartGame Enumerator");

            Database database = Mvx.Resolve<Database>();
            database.Connect();

            database.Upgrade(_previousVersion);
            Mvx.Resolve<LanteFen.Services.IStatisticsService>().InitCounterDatabase();

            userModel = LoadUserModel();

            // A player at level 1 with an unfinished tutorial is reset; at level 2 or above,
            // nothing is reset whatever the tutorial state. After a reset, Inited is cleared so
            // IsFirstLaunch sends the new model through first-launch setup.
            if (NeedResetGame(userModel) && userModel.UserData.UserLevel < 2)
            {
                Debug.Log("Tutorial not completed Reset Game!!");
                ResetGame(database);
                userModel = LoadUserModel();
                userModel.UserData.Inited = false;
            }

            ProgressReport.Report("UserModelPreload", 1.0f);

            if (IsFirstLaunch(userModel))
            {
                InitGameInFirstLaunch(userModel);
            }
            else
            {
                GetAnnouncement();
            }

            UserModel.HotfixLastSessionDroppedItemReward();

            InitGame(userModel);

            IStatisticsService.LogLoadComplete("ShowUI_Island");
            AutoStart = true;

            ProgressReport.Progress = ProgressReport.Progress; // this trigger OnProgressChanged

            // Each view is queued as its own main-thread action.
            UIThreadDispatcher.Instance.EnqueueOnMainThread(() =>

            {
                ShowViewModel<UserVehicleListViewModel>(false);
            });

            UIThreadDispatcher.Instance.EnqueueOnMainThread(() =>
            {
                ShowViewModel<DialogCharacterCollectionViewModel>(false);
            });

            UIThreadDispatcher.Instance.EnqueueOnMainThread(() =>
            {
                ShowViewModel<UserTileSystemViewModel>(false);
            });

            IStatisticsService.LogTutorialComplete(-3, "GameStarted");

            yield break;
        }

        /// <summary>
        /// Creates a new model and registers it as the IoC singleton, so components that resolve it
        /// after this call get this instance.
        /// </summary>
        private LanteFen.Models.UserModel LoadUserModel()
        {
            Mvx.TaggedTrace(GetType().Name, "Load UserModel");
            LanteFen.Models.UserModel userModel = new LanteFen.Models.UserModel();
            Mvx.RegisterSingleton(userModel);
            Mvx.TaggedTrace(GetType().Name, "Load UserModel completed");

            return userModel;
        }

        private bool NeedResetGame(LanteFen.Models.UserModel userModel)
        {
            return !userModel.IsTutorialEnded();
        }

        /// <summary>
        /// Replaces the database with a fresh one, then upgrades it from the running app version
        /// rather than from the old install's version; that version is also stored in
        /// _previousVersion.
        /// </summary>
        private void ResetGame(Database database)
        {
            Mvx.TaggedTrace(GetType().Name, "Reset game");

            database.Disconnect();
            database.ResetAndConnect();

            _previousVersion = ApplicationDetails.CurrentDetails.GetApplicationVersion();
            database.Upgrade(_previousVersion);
        }

        private bool IsFirstLaunch(LanteFen.Models.UserModel userModel)
        {
            return !userModel.UserData.Inited;
        }

        /// <summary>
        /// Sets up a brand-new player. Timestamps become now and spawn timers 0, while coins and
        /// gems are set to the level-1 reward, not added to it. Old item rewards are cleared and
        /// the level-1 rare and expansion drop items are granted, and resource-type structures are
        /// marked searchable. On the two checked skins, any saved redemption amount above 0 is then
        /// earned on top.
        /// </summary>
        private void InitGameInFirstLaunch(LanteFen.Models.UserModel userModel)
        {
            Mvx.TaggedTrace(GetType().Name, "Init game in first launch");

            // Level1 reward
            userModel.UserData.Inited = true;
            userModel.UserData.LaunchTime = DateTime.Now;
            userModel.UserData.SignOutTime = DateTime.Now;
            userModel.UserData.GuestLastSpawnGameTime = 0;
            userModel.UserData.BoatLastSpawnGameTime = 0;


            LevelConfig levelConfig = userModel.GetLevelConfig(1);           


            // These assignments overwrite the balance, while the redemption below is added through
            // EarnCoin and EarnGem, so a redeemed player ends with the reward plus the redemption.
            userModel.UserData.UserCoin = levelConfig.RewardCoin;
            userModel.UserData.UserGem = levelConfig.RewardGem;


            UserModel.ClearUserItemReward();
            int level_id = 1;

            List<LevelRareDropItem> rareItemList = UserModel.GetLevelRareDropItemList(level_id);
            List<LevelExpansionDropItem> expItemList = UserModel.GetLevelExpansionDropItemList(level_id);

            for (int i = 0; i < rareItemList.Count; i++)
            {
                UserModel.AddUserRareItemReward(level_id, rareItemList[i].ItemId, rareItemList[i].ItemXp, rareItemList[i].ItemQuantity);
            }

            for (int i = 0; i < expItemList.Count; i++)
            {
                UserModel.AddUserExpansionItemReward(level_id, expItemList[i].ItemId, expItemList[i].ItemXp, expItemList[i].ItemQuantity);
            }

            // Saving here stores the Inited flag and the new balances before the per-structure
            // saves in the loop.
            userModel.UserData.Save();

            // GetStructure must return a structure for every user structure, because its type is
            // read without a null check.
            foreach(UserStructure userStructure in userModel.UserStructureList)
            {
                Structure structure = userModel.GetStructure(userStructure.StructureId);
                if(structure.StructureType == "resource")
                {
                    userStructure.CanSearch = true;
                    userStructure.Save();
                }
            }

            // The keys exist only if the player confirmed the redemption in ConfirmStartFresh, and
            // a stored 0 earns nothing.
            if (ApplicationDetails.CurrentSkin == ApplicationSkin.evdafen ||
                ApplicationDetails.CurrentSkin == ApplicationSkin.amazon)
            {
                if (Preferences.Instance.HasKey("the_island_redeem_coin_version_1_36_0"))
                {
                    _redeemCoinValue = Preferences.Instance.GetInt("the_island_redeem_coin_version_1_36_0");
                    if (_redeemCoinValue > 0)
                    {
                        userModel.EarnCoin(_redeemCoinValue, "Redemption", string.Empty);
                    }
                }

                if (Preferences.Instance.HasKey("the_island_redeem_gem_version_1_36_0"))
                {
                    _redeemGemValue = Preferences.Instance.GetInt("the_island_redeem_gem_version_1_36_0");
                    if (_redeemGemValue > 0)
                    {
                        userModel.EarnGem(_redeemGemValue, "Redemption", string.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Runs on every launch, after first-launch setup when there is one. It clears the boat
        /// play time, records the launch version once and adds any missing tutorial, slot and spot
        /// records. It then builds and registers the quest system and simulates market purchases,
        /// board order times and game time from the last sign-out until now, before committing.
        /// </summary>
        private void InitGame(LanteFen.Models.UserModel userModel)
        {
            Mvx.TaggedTrace(GetType().Name, "Init game");

            userModel.UserData.BoatBeginPlayTime = -1;
            // Only an exactly empty string is replaced; a null value is left unchanged.
            if (userModel.UserData.LaunchVersion == string.Empty)
            {
                userModel.UserData.LaunchVersion = ApplicationDetails.CurrentDetails.ApplicationVersion;
            }

            userModel.UserData.Save();

            userModel.AddAllTutorial();
            userModel.UpdateAllUserFactorySlot();
            userModel.AddAllUserMarketSlot();
            userModel.AddAllUserStructureSpot();
            userModel.CheckBuggedUserStructureSpot();
            userModel.UnlockUniqueGuestByLevel();

            // The quest system is initialised after the model additions above, so it sees the
            // tutorials, slots and spots just added.
            QuestSystem questSystem = new QuestSystem();
            questSystem.Init(userModel);
            Mvx.RegisterSingleton(questSystem);

            // Both receive the stored sign-out time and the current time, so offline time is
            // passed to them as a span.
            UserModel.SimulateBuyItemFromMarket(userModel.UserData.SignOutTime, DateTime.Now);
            UserModel.UpdateUserBoardOrderTime(userModel.UserData.SignOutTime, DateTime.Now);

            GameTime.Calculate(userModel.UserData.GameTime, userModel.UserData.SignOutTime, DateTime.Now);

            userModel.CommitDatabase();

            Mvx.TaggedTrace(GetType().Name, "Init game completed");
        }

        /// <summary>
        /// Resolves the announcement service on the main thread and asks it for announcements only
        /// if one is registered; otherwise nothing happens.
        /// </summary>
        private void GetAnnouncement()
        {
            InvokeOnMainThread(() =>
            {
                AnnouncementService announcementService;
                //Announcement DB service
                if (Mvx.TryResolve<AnnouncementService>(out announcementService))
                {
                    announcementService.GetAnnouncement();
                }

            });
        }

        /// <summary>
        /// Logs each finished progress task by its process name, marshalled to the main thread.
        /// </summary>
        private void OnTaskCompleted(ProgressReportTask task)
        {
            InvokeOnMainThread(() =>
            {
                IStatisticsService.LogLoadComplete(task.Process);
            });
        }

        private void OnProgressMessage(ProgressMessage message)
        {
            ProgressReport.Report(message.Process, message.Progress);
        }

        /// <summary>
        /// Clears this view model, then queues the currency, level and main-menu overlays and a
        /// final load-complete log on the main thread, and reports the close as handled.
        /// </summary>
        override protected bool DoClose()
        {
            Debug.Log("Start View Model DoClose");
            Clear();

            InvokeOnMainThread(() =>
            {
                ShowViewModel<UserCurrencyOverlayViewModel>(false);
            });

            InvokeOnMainThread(() =>
            {
                ShowViewModel<UserLevelOverlayViewModel>(false);
            });

            InvokeOnMainThread(() =>
            {
                ShowViewModel<UserMainMenuViewModel>(false);
            });

            InvokeOnMainThread(() =>
            {
                IStatisticsService.LogLoadComplete();
            }); // StatisticsService use PlayerPrefs, so call it in main thread

            return true;
        }

        /// <summary>
        /// Queues a coroutine only when its node is empty and stores the returned node through the
        /// ref, so the field also serves as an "already queued" flag. The factory is called only
        /// when queueing, so a refused call creates no enumerator.
        /// </summary>
        private void EnqueueOnMainThread(string method, Func<IEnumerator> task, ref UIThreadDispatcher.TaskNode taskNode)
        {
            if (taskNode == null)
            {
                EvdaFen.EvdaFenDebugTrace.TaggedTrace(GetType().Name, "{0} add task", method);
                taskNode = UIThreadDispatcher.Instance.EnqueueOnMainThread(task());
            }
            else
            {
                EvdaFen.EvdaFenDebugTrace.TaggedWarning(GetType().Name, "{0} task already exists", method);
            }
        }

        /// <summary>
        /// Removes a queued coroutine and clears its node, which lets the matching start callback
        /// queue it again later. An empty node makes this a no-op, so repeated removals do nothing.
        /// </summary>
        private void RemoveTaskFromMainThread(string method, ref UIThreadDispatcher.TaskNode taskNode)
        {
            if (taskNode != null)
            {
                bool result = UIThreadDispatcher.Instance.RemoveTaskFromMainThread(taskNode);
                EvdaFen.EvdaFenDebugTrace.TaggedTrace(GetType().Name, "{0} remove task={1}", method, result);
                taskNode = null;
            }
        }

        /// <summary>
        /// One node per monitor coroutine, where null means not queued; each is passed by ref to
        /// the two helpers above.
        /// </summary>
        UIThreadDispatcher.TaskNode _showSetupProgress;
        UIThreadDispatcher.TaskNode _showCheckForUpdateProgress;
        UIThreadDispatcher.TaskNode _showInitialDownloadProgress;
        UIThreadDispatcher.TaskNode _showLevelDownloadProgress;

        UIThreadDispatcher.TaskNode _showWorldProgress;
        UIThreadDispatcher.TaskNode _showIslandProgress;
        /// <summary>
        /// Completion flags read by WaitBoth. WorldDone, IslandDone and CopyDone are set by the
        /// world monitor, the island monitor and the copy thread.
        /// </summary>
        bool PathScanDone;
        bool IslandDone;
        bool WorldDone;
        bool CopyDone;
        bool CanStart;

        private ResourceRequest WorldLoadRequest;
        private ResourceRequest IslandLoadRequest;

        ParallelBundleUpdateService _parallelBundleUpdateService;
        /// <summary>
        /// Fetched lazily from the BundleLaunchHandler on the AppDelegate object and cached. The
        /// setter stores nothing, so assignments such as the one in NewStart leave the cached value
        /// as the getter found it.
        /// </summary>
        public ParallelBundleUpdateService ParallelBundleUpdateService
        {
            get
            {
                if (_parallelBundleUpdateService == null)
                {
                    GameObject go = GameObject.Find("AppDelegate");
                    _parallelBundleUpdateService = go.GetComponent<BundleLaunchHandler>().ParallelBundleUpdateService;
                }
                return _parallelBundleUpdateService;
            }

            set
            {

            }
        }

        /// <summary>
        /// The amz platform is reported as ggl, so the update settings carry ggl for either; every
        /// other platform passes through unchanged.
        /// </summary>
        private static BuildPlatform.Platform GetCurrentPlatform()
        {
            BuildPlatform.Platform platform = BuildPlatform.GetCurrentPlatform(true);

            if (platform == BuildPlatform.Platform.amz)
            {
                platform = BuildPlatform.Platform.ggl;
            }

            return platform;
        }

        /// <summary>
        /// Same readiness decision as OnEnterGame, run from NewStart right after setup. A ready set
        /// activates background downloads, and a missing one starts the level download. It neither
        /// checks connectivity nor starts the game, and any exception is logged and swallowed.
        /// </summary>
        private void CheckLevelBundles()
        {
            try
            {
                List<LevelBundleMapping> levelBundleMappingList = InitLevelBundleMappingList();

                if (IsBundleAssetDownloadFinished(levelBundleMappingList))
                {
                    ProgressReport.Report("DownloadLevelBundles", 1.0f);
                    ParallelBundleUpdateService.ActivateBackgroundDownload();

                }
                else
                {
                    DownloadLevelBundles(levelBundleMappingList);
                }
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogException(ex);
            }
        }

        /// <summary>
        /// Main start sequence, polling every 0.1 s. It waits for bundler setup and checks the
        /// level bundles. It then waits for the bundler's enter-game flag and for the world to load
        /// before queueing StartGame.
        /// </summary>
        private IEnumerator NewStart()
        {
            GameObject go = GameObject.Find("AppDelegate");
            BundleLaunchHandler blh = go.GetComponent<BundleLaunchHandler>();

            WorldLoader wl = go.GetComponent<WorldLoader>();

            ParallelBundleUpdateService = blh.ParallelBundleUpdateService;

            while (!blh.OnSetupComplete)
            {
                yield return new ContinueAfterSeconds(0.1f);
            }

            CheckLevelBundles();

            IStatisticsService.LogLoadComplete("Load_WaitEnterGame");

            while (!blh.OnEnterGame)
            {
                yield return new ContinueAfterSeconds(0.1f);
            }

            // Waits on the WorldLoader's WorldLoaded flag, which is a different flag from the
            // WorldDone that CheckWorldLoadProgress watches.
            while (!wl.WorldLoaded)
            {
                yield return new ContinueAfterSeconds(0.1f);
            }

            IStatisticsService.LogLoadComplete("Load_EnterGame");
            UIThreadDispatcher.Instance.EnqueueOnMainThread(StartGame());


            yield break;
        }

        /// <summary>
        /// Returns every level-bundle mapping whose NotifyLevel is at or below the user's level.
        /// For example, at level 7 with NotifyLevels 1, 3, 6 and 10, it returns the first three.
        /// Without a UserData row it returns an empty list, and background downloads are activated
        /// first in either case.
        /// </summary>
        public List<LevelBundleMapping> InitLevelBundleMappingList()
        {
            ParallelBundleUpdateService.ActivateBackgroundDownload();
            EvdaFen.EvdaFenDebugTrace.TaggedTrace(GetType().Name, "OnEnterGame before connect");
            Database database = Mvx.Resolve<Database>();
            database.Connect();
            EvdaFen.EvdaFenDebugTrace.TaggedTrace(GetType().Name, "OnEnterGame after connect");
            EvdaFen.EvdaFenDebugTrace.TaggedTrace(GetType().Name, "OnEnterGame before getting level bundle mapping");
            List<LevelBundleMapping> levelBundleMappingList = new List<LevelBundleMapping>();
            // Disconnects even when the content is not downloaded yet (no user_data table), so a
            // later Connect opens the downloaded databases.
            try
            {
                UserData userData = database.Connection.Table<UserData>().FirstOrDefault();
                if (userData != null)
                {
                    levelBundleMappingList.AddRange(database.Connection.Table<LevelBundleMapping>().Where(x => userData.UserLevel >= x.NotifyLevel));
                }
                EvdaFen.EvdaFenDebugTrace.TaggedTrace(GetType().Name, "OnEnterGame after getting level bundle mapping");
            }
            finally
            {
                EvdaFen.EvdaFenDebugTrace.TaggedTrace(GetType().Name, "OnEnterGame before disconnect");
                database.Disconnect();
                EvdaFen.EvdaFenDebugTrace.TaggedTrace(GetType().Name, "OnEnterGame after disconnect");
            }

            return levelBundleMappingList;
        }

        /// <summary>
        /// Retry for the offline case in OnEnterGame; it reads the mappings from the database again
        /// before downloading.
        /// </summary>
        public void RetryLevelBundleMapping()
        {
            List<LevelBundleMapping> levelBundleMappingList = InitLevelBundleMappingList();
            DownloadLevelBundles(levelBundleMappingList);
        }

        /// <summary>
        /// True when every bundle the player's level needs is ready. Each unlocked mapping's
        /// structure bundle must be ready, but its structure-expansion and character bundles count
        /// only when their readiness check does not throw. After that, Level_1 up to one below the
        /// next mapping's NotifyLevel must be ready, and levels whose check throws are skipped. An
        /// empty mapping table, or no user row, returns true after the first loop.
        /// </summary>
        private bool IsBundleAssetDownloadFinished(List<LevelBundleMapping> levelBundleMappingList)
        {
            //Check level bundle
            for (int i = 0; i < levelBundleMappingList.Count; i++)
            {
                LevelBundleMapping levelBundleMapping = levelBundleMappingList[i];
                string structureExpansionBundleName = levelBundleMapping.StructureBundleName;

                if (!string.IsNullOrEmpty(levelBundleMapping.StructureBundleName))
                {
                    if (!ParallelBundleUpdateService.IsBundleReady(levelBundleMapping.StructureBundleName))
                    {
                        return false;
                    }
                }

                if (!string.IsNullOrEmpty(structureExpansionBundleName))
                {
                    // For example, "Structure_05" becomes "StructureExpansion_05".
                    structureExpansionBundleName = structureExpansionBundleName.Replace("Structure_", "StructureExpansion_");
                    try
                    {
                        if (!ParallelBundleUpdateService.IsBundleReady(structureExpansionBundleName))
                        {
                            return false;
                        }
                    }
                    catch (Exception)
                    {
                        // It is okay not to have Structure Expansion Bundle available.
                    }
                }
                try
                {
                    if (!string.IsNullOrEmpty(levelBundleMapping.CharacterBundleName))
                    {
                        if (!ParallelBundleUpdateService.IsBundleReady(levelBundleMapping.CharacterBundleName))
                        {
                            return false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // It is okay not to have Character Bundle available.
                }
            }

            //Check other level bundles from 1 up to the current level.
            Database database = Mvx.Resolve<Database>();
            database.Connect();
            UserData userData = database.Connection.Table<UserData>().FirstOrDefault();
            List<LevelBundleMapping> levelBundleMappingList2 = new List<LevelBundleMapping>();

            LevelBundleMapping levelBundleMappingWithBiggestLevel = null;
            if (userData != null)
            {
                levelBundleMappingList2.AddRange(database.Connection.Table<LevelBundleMapping>().ToList());
            }
            database.Disconnect();

            // Finds the mapping after the last unlocked one. With NotifyLevels 1, 3, 6, 10 in
            // table order and a user at level 7, the unlocked list ends at 6 and index 2 matches,
            // so the mapping with 10 is chosen and Level_1 to Level_9 are checked. The loop stops
            // at Count − 1, so a match on the last entry falls through to the fallback. The lookup
            // relies on the table enumerating in NotifyLevel order.
            for (int i = 0; i < levelBundleMappingList2.Count - 1 && levelBundleMappingList.Count > 0; i++)
            {
                if (levelBundleMappingList2[i].NotifyLevel == levelBundleMappingList[levelBundleMappingList.Count - 1].NotifyLevel)
                {
                    levelBundleMappingWithBiggestLevel = levelBundleMappingList2[i + 1];
                    break;
                }
            }

            // When there is no next mapping (the user is at or past the last threshold, or nothing
            // is unlocked), the last table entry is used; so at level 12 in the example, Level_1
            // to Level_9 are still checked.
            if (levelBundleMappingWithBiggestLevel == null)
            {
                if (levelBundleMappingList2.Count == 0)
                {
                    return true;
                }
                //levelBundleMapping of current level is not found. Use the last item.
                levelBundleMappingWithBiggestLevel = levelBundleMappingList2[levelBundleMappingList2.Count - 1];
            }

            for (int i = 1; i < levelBundleMappingWithBiggestLevel.NotifyLevel; i++)
            {
                try
                {
                    if (!ParallelBundleUpdateService.IsBundleReady("Level_" + i))
                    {
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    // Expansion assets are not required so we ignore.
                }
            }
            return true;
        }

        /// <summary>
        /// Collects the missing bundles for the unlocked mappings, plus Level_1 up to one below the
        /// next threshold. It starts one download for all of them and queues
        /// ShowLevelDownloadProgress. If a readiness check throws, only the remaining names of that
        /// mapping are skipped.
        /// </summary>
        private void DownloadLevelBundles(List<LevelBundleMapping> levelBundleMappingList)
        {
            for (int i = 0; i < levelBundleMappingList.Count; i++)
            {
                LevelBundleMapping levelBundleMapping = levelBundleMappingList[i];
                string structureExpansionBundleName = levelBundleMapping.StructureBundleName;

                try
                {
                    if (!ParallelBundleUpdateService.IsBundleReady(levelBundleMapping.StructureBundleName))
                    {
                    }

                    if (!string.IsNullOrEmpty(levelBundleMapping.StructureBundleName) && !ParallelBundleUpdateService.IsBundleReady(levelBundleMapping.StructureBundleName))
                    {
                        _levelBundleList.Add(levelBundleMapping.StructureBundleName);
                    }

                    // The structure-expansion name is added without a readiness check, so it is
                    // requested whenever a structure name exists.
                    if (!string.IsNullOrEmpty(structureExpansionBundleName))
                    {
                        structureExpansionBundleName = structureExpansionBundleName.Replace("Structure_", "StructureExpansion_");
                        _levelBundleList.Add(structureExpansionBundleName);
                    }

                    if (!string.IsNullOrEmpty(levelBundleMapping.CharacterBundleName) && !ParallelBundleUpdateService.IsBundleReady(levelBundleMapping.CharacterBundleName))
                    {
                        _levelBundleList.Add(levelBundleMapping.CharacterBundleName);
                    }
                }
                catch (Exception ex)
                {
                }
            }

            //Check other level bundles from 1 up to the current level.
            Database database = Mvx.Resolve<Database>();
            database.Connect();
            UserData userData = database.Connection.Table<UserData>().FirstOrDefault();
            List<LevelBundleMapping> levelBundleMappingQuery = new List<LevelBundleMapping>();
            LevelBundleMapping levelBundleMappingWithBiggestLevel = null;

            if (userData != null)
            {
                levelBundleMappingQuery.AddRange(database.Connection.Table<LevelBundleMapping>().ToList());
            }
            database.Disconnect();

            // Same next-threshold search as in IsBundleAssetDownloadFinished, except that an empty
            // table leaves the mapping null and no Level_ names are added.
            for (int i = 0; i < levelBundleMappingQuery.Count - 1 && levelBundleMappingList.Count > 0; i++)
            {
                if (levelBundleMappingQuery[i].NotifyLevel == levelBundleMappingList[levelBundleMappingList.Count - 1].NotifyLevel)
                {
                    levelBundleMappingWithBiggestLevel = levelBundleMappingQuery[i + 1];
                    break;
                }
            }

            if (levelBundleMappingWithBiggestLevel == null && levelBundleMappingQuery.Count > 0)
            {
                //levelBundleMapping of current level is not found. Use the last item.
                levelBundleMappingWithBiggestLevel = levelBundleMappingQuery[levelBundleMappingQuery.Count - 1];
            }

            for (int i = 1; levelBundleMappingWithBiggestLevel != null && i < levelBundleMappingWithBiggestLevel.NotifyLevel; i++)
            {
                _levelBundleList.Add("Level_" + i);
            }

            // The handlers are attached before DownloadBundle starts, so events raised by the
            // download reach them.
            _levelBundleDownloadProgress = ParallelBundleUpdateService.GetBundleDownloadProgress(_levelBundleList.ToArray());
            _levelBundleDownloadProgress.OnError += OnLevelBundleDownloadProgressError;
            _levelBundleDownloadProgress.OnComplete += OnLevelBundleDownloadProgressComplete;
            ParallelBundleUpdateService.DownloadBundle(_levelBundleList.ToArray());
            EvdaFen.EvdaFenDebugTrace.TaggedTrace(GetType().Name, "DownloadLevelBundles started!");

            EnqueueOnMainThread("DownloadLevelBundles", ShowLevelDownloadProgress, ref _showLevelDownloadProgress);

            // If the progress already reads Complete, the completion handler runs directly. That
            // handler also detaches both handlers and removes the monitor queued just above.
            if (_levelBundleDownloadProgress.State == ProgressState.Complete)
            {
                ProgressReport.Report("DownloadLevelBundles", 1.0f);
                OnLevelBundleDownloadProgressComplete(_levelBundleDownloadProgress);
            }

        }

        /// <summary>
        /// Shows the network panel with a retry that resubmits the whole _levelBundleList; the
        /// progress object and its handlers stay attached.
        /// </summary>
        private void OnLevelBundleDownloadProgressError(IStateAndProgress progress)
        {
            EvdaFen.EvdaFenDebugTrace.TaggedTrace(GetType().Name, "OnLevelBundleDownloadProgressError");

            ShowNetworkErrorPanel(() =>
            {
                ParallelBundleUpdateService.DownloadBundle(_levelBundleList.ToArray());
            });
        }

        /// <summary>
        /// Renames each StreamingAssets file whose name starts with Structure_ to plain Structure,
        /// keeping the rest of the path. For example, "Structure_Level_2.bundle" becomes
        /// "Structure.bundle", because \w+ takes letters, digits and underscores up to the dot. An
        /// existing target is deleted first because File.Move throws when the destination exists.
        /// When several files match, each later move replaces the earlier result.
        /// </summary>
        private void RenameFiles()
        {
            string streamingAssetsPath = StoragePath.Instance.GetStreamingAssetsPath();
            Stopwatch watch = new Stopwatch();
            watch.Start();
            string[] fileDirList = Directory.GetFiles(streamingAssetsPath, "Structure_*");
            for (int i = 0; i < fileDirList.Length; i++)
            {
                string newPath = fileDirList[i];
                newPath = Regex.Replace(fileDirList[i], @"Structure_\w+", "Structure");

                if (File.Exists(newPath))
                {
                    File.Delete(newPath);
                    File.Move(fileDirList[i], newPath);
                }
                else
                {
                    File.Move(fileDirList[i], newPath);
                }
            }
            watch.Stop();
        }

        /// <summary>
        /// Detaches both handlers, so a later completion of this object does not run this again. It
        /// then clears the monitor node, renames the structure and structure-expansion files, and
        /// restarts background downloads.
        /// </summary>
        private void OnLevelBundleDownloadProgressComplete(IStateAndProgress progress)
        {
            EvdaFen.EvdaFenDebugTrace.TaggedTrace(GetType().Name, "OnLevelBundleDownloadProgressComplete");

            _levelBundleDownloadProgress.OnError -= OnLevelBundleDownloadProgressError;
            _levelBundleDownloadProgress.OnComplete -= OnLevelBundleDownloadProgressComplete;

            RemoveTaskFromMainThread("OnLevelBundleDownloadProgressComplete", ref _showLevelDownloadProgress);

            RenameFiles();
            RenameStructureExpansionFiles();

            ParallelBundleUpdateService.ActivateBackgroundDownload();

        }

        /// <summary>
        /// Renames CharacterExpansion_ files to Character_ by replacing only the prefix word, so
        /// "CharacterExpansion_01.bundle" becomes "Character_01.bundle". A file already at the
        /// target path is deleted first.
        /// </summary>
        private void RenameCharacterExpansionFiles()
        {
            string streamingAssetsPath = StoragePath.Instance.GetStreamingAssetsPath();
            Stopwatch watch = new Stopwatch();
            watch.Start();
            string[] fileDirList = Directory.GetFiles(streamingAssetsPath, "CharacterExpansion_*");
            for (int i = 0; i < fileDirList.Length; i++)
            {
                string newPath = fileDirList[i];
                newPath = Regex.Replace(fileDirList[i], @"CharacterExpansion", "Character");

                if (File.Exists(newPath))
                {
                    File.Delete(newPath);
                    File.Move(fileDirList[i], newPath);
                }
                else
                {
                    File.Move(fileDirList[i], newPath);
                }
            }
            watch.Stop();

        }

        /// <summary>
        /// Vehicle counterpart: "VehicleExpansion_01.bundle" becomes "Vehicle_01.bundle", replacing
        /// any existing target.
        /// </summary>
        private void RenameVehicleExpansionFiles()
        {
            string streamingAssetsPath = StoragePath.Instance.GetStreamingAssetsPath();
            Stopwatch watch = new Stopwatch();
            watch.Start();
            string[] fileDirList = Directory.GetFiles(streamingAssetsPath, "VehicleExpansion_*");
            for (int i = 0; i < fileDirList.Length; i++)
            {
                string newPath = fileDirList[i];
                newPath = Regex.Replace(fileDirList[i], @"VehicleExpansion", "Vehicle");

                if (File.Exists(newPath))
                {
                    File.Delete(newPath);
                    File.Move(fileDirList[i], newPath);
                }
                else
                {
                    File.Move(fileDirList[i], newPath);
                }
            }
            watch.Stop();
        }

        /// <summary>
        /// Matches only files named ConstructionExpansion plus an extension, because the search
        /// pattern puts the dot right after the name; "ConstructionExpansion.bundle" becomes
        /// "Construction.bundle".
        /// </summary>
        private void RenameConstructionExpansionFiles()
        {
            string streamingAssetsPath = StoragePath.Instance.GetStreamingAssetsPath();
            Stopwatch watch = new Stopwatch();
            watch.Start();
            string[] fileDirList = Directory.GetFiles(streamingAssetsPath, "ConstructionExpansion.*");
            for (int i = 0; i < fileDirList.Length; i++)
            {
                string newPath = fileDirList[i];
                newPath = Regex.Replace(fileDirList[i], @"ConstructionExpansion", "Construction");

                if (File.Exists(newPath))
                {
                    File.Delete(newPath);
                    File.Move(fileDirList[i], newPath);
                }
                else
                {
                    File.Move(fileDirList[i], newPath);
                }
            }
            watch.Stop();
        }

        /// <summary>
        /// Runs two passes. First, files named StructureExpansion.ext become Structure.ext. Then
        /// StructureExpansion_ files lose their suffix as well, so "StructureExpansion_05.bundle"
        /// becomes "Structure.bundle". Both passes delete an existing target before moving.
        /// </summary>
        private void RenameStructureExpansionFiles()
        {
            string streamingAssetsPath = StoragePath.Instance.GetStreamingAssetsPath();
            Stopwatch watch = new Stopwatch();
            watch.Start();
            string[] fileDirList = Directory.GetFiles(streamingAssetsPath, "StructureExpansion.*");
            for (int i = 0; i < fileDirList.Length; i++)
            {
                string newPath = fileDirList[i];
                newPath = Regex.Replace(fileDirList[i], @"StructureExpansion", "Structure");

                if (File.Exists(newPath))
                {
                    File.Delete(newPath);
                    File.Move(fileDirList[i], newPath);
                }
                else
                {
                    File.Move(fileDirList[i], newPath);
                }
            }

            fileDirList = Directory.GetFiles(streamingAssetsPath, "StructureExpansion_*");
            for (int i = 0; i < fileDirList.Length; i++)
            {
                string newPath = fileDirList[i];
                newPath = Regex.Replace(fileDirList[i], @"StructureExpansion_\w+", "Structure");

                if (File.Exists(newPath))
                {
                    File.Delete(newPath);
                    File.Move(fileDirList[i], newPath);
                }
                else
                {
                    File.Move(fileDirList[i], newPath);
                }
            }
            watch.Stop();
        }

        /// <summary>
        /// Runs all four expansion renames. It is called from InitProcess, from
        /// OnInitialDownloadComplete and after the essential expansion download completes.
        /// </summary>
        private void RenameAllExpansionFiles()
        {
            RenameStructureExpansionFiles();
            RenameConstructionExpansionFiles();
            RenameCharacterExpansionFiles();
            RenameVehicleExpansionFiles();
        }

        private void OnStructureExpansionDownloadProgressError(IStateAndProgress progress)
        {

        }

        private void OnStructureExpansionDownloadProgressComplete(IStateAndProgress progress)
        {

        }

        private void OnStructureExpansionDownloadProgressStart(IStateAndProgress progress)
        {

        }

        /// <summary>
        /// Requests whichever of the four fixed essential expansion bundles are not ready, then
        /// renames all expansion files when that download completes. Each readiness check has its
        /// own try, so an exception for one name neither adds that name nor stops the others. With
        /// nothing missing, no download starts, but the handlers are still attached to the progress
        /// object.
        /// </summary>
        private void CheckEssentialExpansion_new()
        {
            ParallelBundleUpdateService.ActivateBackgroundDownload();
            List<string> temp = new List<string>();

            try
            {
                if (!ParallelBundleUpdateService.IsBundleReady("StructureExpansion"))
                {
                    temp.Add("StructureExpansion");
                }
            }
            catch (Exception ex)
            {
            }

            try
            {
                if (!ParallelBundleUpdateService.IsBundleReady("ConstructionExpansion"))
                {
                    temp.Add("ConstructionExpansion");
                }
            }
            catch (Exception ex)
            {
            }

            try
            {
                if (!ParallelBundleUpdateService.IsBundleReady("CharacterExpansion_01"))
                {
                    temp.Add("CharacterExpansion_01");
                }
            }
            catch (Exception ex)
            {
            }

            try
            {
                if (!ParallelBundleUpdateService.IsBundleReady("VehicleExpansion_01"))
                {
                    temp.Add("VehicleExpansion_01");
                }
            }
            catch (Exception ex)
            {
            }

            BundleDownloadProgress bundleDownloadProgress = ParallelBundleUpdateService.GetBundleDownloadProgress(temp.ToArray());
            bundleDownloadProgress.OnComplete += (ProgressState) =>
            {
                RenameAllExpansionFiles();
            };

            bundleDownloadProgress.OnError += (ProgressState) =>
            {
            };

            bundleDownloadProgress.OnStart += (ProgressState) =>
            {
            };

            if (temp.Count > 0)
            {
                ParallelBundleUpdateService.DownloadBundle(temp.ToArray());
            }
        }

        /// <summary>
        /// Current entry point for the essential expansion check, used by OnInitialDownloadComplete
        /// and CheckEssentialExpansionCoroutine.
        /// </summary>
        private void CheckEssentialExpansion()
        {
            CheckEssentialExpansion_new();
        }

        /// <summary>
        /// Per-bundle variant that covers three of the four essential bundles and does not catch
        /// readiness exceptions. A ready bundle is renamed at once; a missing one is downloaded on
        /// its own and renamed when its download completes.
        /// </summary>
        private void CheckEssentialExpansion_old()
        {
            ParallelBundleUpdateService.ActivateBackgroundDownload();

            List<string> temp = new List<string>();

            if (!ParallelBundleUpdateService.IsBundleReady("StructureExpansion"))
            {
                BundleDownloadProgress bundleDownloadProgress = ParallelBundleUpdateService.GetBundleDownloadProgress("StructureExpansion");

                bundleDownloadProgress.OnComplete += (ProgressState) =>
                {
                    RenameStructureExpansionFiles();
                };

                bundleDownloadProgress.OnError += (ProgressState) =>
                {
                };

                bundleDownloadProgress.OnStart += (ProgressState) =>
                {
                };

                ParallelBundleUpdateService.DownloadBundle("StructureExpansion");

            }
            else
            {
                RenameStructureExpansionFiles();
            }


            if (!ParallelBundleUpdateService.IsBundleReady("ConstructionExpansion"))
            {
                BundleDownloadProgress bundleDownloadProgress = ParallelBundleUpdateService.GetBundleDownloadProgress("ConstructionExpansion");

                bundleDownloadProgress.OnComplete += (ProgressState) =>
                {
                    RenameConstructionExpansionFiles();
                };

                bundleDownloadProgress.OnError += (ProgressState) =>
                {
                };

                bundleDownloadProgress.OnStart += (ProgressState) =>
                {
                };

                ParallelBundleUpdateService.DownloadBundle("ConstructionExpansion");

            }
            else
            {
                RenameConstructionExpansionFiles();
            }

            if (!ParallelBundleUpdateService.IsBundleReady("CharacterExpansion_01"))
            {
                BundleDownloadProgress bundleDownloadProgress = ParallelBundleUpdateService.GetBundleDownloadProgress("CharacterExpansion_01");

                bundleDownloadProgress.OnComplete += (ProgressState) =>
                {
                    RenameCharacterExpansionFiles();
                };

                bundleDownloadProgress.OnError += (ProgressState) =>
                {
                };

                bundleDownloadProgress.OnStart += (ProgressState) =>
                {
                };

                ParallelBundleUpdateService.DownloadBundle("CharacterExpansion_01");

            }
            else
            {
                RenameCharacterExpansionFiles();
            }
        }
    }
}
