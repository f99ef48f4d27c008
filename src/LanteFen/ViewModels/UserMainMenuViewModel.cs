/*
 * Holds the state that a main-menu view binds to: player level and XP, coin and gem totals,
 * storage counts, resort capacity text, the quest notice, the item search hint, the order boat and
 * the tutorial mask and dialog. Each public property returns its backing field. Each setter writes
 * the field and calls RaisePropertyChanged from BaseViewModel, so bound views learn of the change.
 * Some setters notify only when the value really differs, while others notify on every assignment,
 * even when the value is the same. UserCoin and UserGem also hand the previous and the new amount
 * to the notification call.
 */
namespace LanteFen.ViewModels
{
    using Cirrious.MvvmCross.Plugins.Messenger;
    using Cirrious.MvvmCross.Plugins.Sound;
    using EvdaFen;
    using EvdaFen.IO;
    using EvdaFen.SelbeTia;
    using EvdaFen.SelbeTia.Announcement;
    using EvdaFen.WebService;
    using LanteFen.Interactivity;
    using LanteFen.Models;
    using LanteFen.Models.DB;
    using LanteFen.Services;
    using System;
    using System.Threading;
    using System.Windows.Input;
    using UnityEngine;
    using Random = UnityEngine.Random;

    public partial class UserMainMenuViewModel : BaseViewModel
    {
        /// <summary>
        /// Backing field for UserLevel. Like every int field here, it holds 0 until a setter or
        /// other member assigns it.
        /// </summary>
        private int _userLevel;

        private int _userXp;

        /// <summary>
        /// Backing value for NextLevelXp. UserLevel, UserXp, NextLevelXp and IsMaxLevel each raise
        /// their own notice, so a view bound to all four is told once for each one that actually
        /// changes.
        /// </summary>
        private int _nextLevelXp;

        private bool _isMaxLevel;

        /// <summary>
        /// This flag and _showBonusGem have separate setters, and nothing here keeps them in step,
        /// so either can be true while the other is false.
        /// </summary>
        private bool _hasBonusGem;

        private bool _showBonusGem;

        private int _userCoin;

        private int _userGem;

        /// <summary>
        /// Backing value for CurrentStorageCount, whose setter raises a notice even when it is
        /// given the value it already holds.
        /// </summary>
        private int _currentStorageCount;

        private int _currentItemCount;

        private string _resortCapacityText;

        private bool _hasUserQuest;

        private string _questCharacterIconPath;

        private string _noticeQuestState;

        /// <summary>
        /// The search hint is spread over this field and the six fields below it. Their setters
        /// each notify on their own, so a listener can see the hint partly updated between two
        /// assignments.
        /// </summary>
        private Item _currentSearchHintItem;

        private UserItem _currentSearchHintUserItem;

        private Structure _currentSearchHintStructure;

        private StructureRating _currentSearchHintStructureRating;

        private Vector3 _currentSearchHintPosition;

        private string _searchHintState;

        private string _currentSearchHintText;

        private bool _currentSearchHintLeft;

        /// <summary>
        /// Backing value for UserOrderBoat. Changing members of the object it refers to raises no
        /// notice here; only assigning a new reference does.
        /// </summary>
        private UserFetcher _userOrderBoat;

        private bool _showOrderBoatButtonHint;

        private bool _showOrderBoatTickIcon;

        private bool _showOrderBoatButton;

        private bool _sendOrderBoat;

        private TutorialDialog _tutorialDialog;

        private Character _tutorialCharacter;

        /// <summary>
        /// The X and Y floats and _tutorialMaskPosition are stored separately. Setting one never
        /// updates the others, so code that moves the mask must set whichever ones the view reads.
        /// </summary>
        private float _tutorialMaskPositionX;

        private float _tutorialMaskPositionY;

        private Vector3 _tutorialMaskPosition;

        private bool _showTutorialMask;

        private float _tutorialMaskScale;

        private string _tutorialHintType;

        private bool _showTutorialContinueButton;

        private bool _showUserMainMenu;

        private bool _showMapCutsceneCollider;

        private bool _showCutsceneBorder;

        private bool _showBuildButton;

        private bool _showStorageButton;

        private bool _showOrderBoardButton;

        private bool _showOrderBoardTickIcon;

        private bool _showOrderBoardButtonHint;

        private bool _showScreenshotButton;

        private bool _showZoomButton;

        private bool _startTutorialCompleted;

        private int _resortInfoPanelCountDown;

        private string _resortInfoPanelText;

        private int _storageFullHintCountDown;

        private bool _storageFullHint;

        private int _storageCountHintCountDown;

        private bool _storageCountHint;

        private int _rareItemHintCountDown;

        private bool _rareItemHint;

        private Item _rareItem;

        private string _rareItemNoticeText;

        private bool _isDuringAutoUIProcess;

        private bool _levelUpFlag;

        private bool _levelBundleFlag;

        private bool _dailyBonusFlag;

        private bool _iapFailed;

        private AnnouncementData _announcementData;

        private PollQuestionData _pollQuestionData;

        private PJPoll _polljoyQuestionData;

        private string _pushNotificationMessage;

        private int _newStructureCount;

        private int _uiProcessCountDown;

        private int _currentFinishedQuestId;

        private int _currentFinishedInitialSelbeTiaQuestId;

        /// <summary>
        /// Public field rather than property, so it is assigned and read directly with no setter
        /// logic.
        /// </summary>
        public ClientQuestData GreetingTargetSelbeTiaQuest;

        /// <summary>
        /// MvvmCross messenger subscriptions end when their token is disposed, or, for the default
        /// weak subscriptions, when the token is collected. Keeping the token in a field keeps the
        /// subscription alive as long as this view model holds it.
        /// </summary>
        private MvxSubscriptionToken _onButtonClickedToken;

        private bool _showStoryIntro;

        /// <summary>
        /// The explicit initialiser equals the default value of a Vector3 struct.
        /// </summary>
        private Vector3 _previousCameraPosition = Vector3.zero;

        /// <summary>
        /// Starts true, unlike the other bool fields here, which default to false.
        /// </summary>
        private bool _allowInteractWithCamera = true;

        /// <summary>
        /// The zoom limits are instance fields with initialisers rather than constants, so each
        /// view model has its own copy that can be changed at run time.
        /// </summary>
        private float _defaultMinZoomAmount = -6f;

        private float _lowEndDeviceMinZoomAmount = -8f;

        private float _defaultMinZoomOutAmount = -60f;

        private bool _isCameraZoomed;

        private bool _isScreenshot;

        private bool _showAdsButton;

        private bool _showAds;

        private int _adsEarnGem;

        /// <summary>
        /// A System.Threading.Timer runs its callback on a thread-pool thread, not on Unity's main
        /// thread.
        /// </summary>
        private Timer _tickTimer;

        private IMvxSound _sound;

        private bool _isCheatEnabled = false;

        /// <summary>
        /// There is one request field for each reward kind, each typed CollectEffect&lt;int&gt;, so
        /// a view can handle each of them separately.
        /// </summary>
        private InteractionRequest<CollectEffect<int>> _displayQuestXpRequest;
        
        private InteractionRequest<CollectEffect<int>> _displayQuestCoinRequest;

        private InteractionRequest<CollectEffect<int>> _displayQuestGemRequest;

        private InteractionRequest<CollectEffect<int>> _displayBonusGemRequest;

        /// <summary>
        /// Command backing fields start null until something assigns them.
        /// </summary>
        private ICommand _uninstallCommand;

        private ICommand _resetGameCommand;

        private ICommand _exitGameCommand;

        private ICommand _closeSearchHintPanelCommand;

        private ICommand _structureHintGoCommand;

        private ICommand _structureHintBuildCommand;

        private BundleDownloadProgress _levelBundleDownloadProgress;

        private bool orderBoatArried;

        /// <summary>
        /// Public field with no change notice, like GreetingTargetSelbeTiaQuest.
        /// </summary>
        public bool HackQuestHydrationNation;

        private ICommand _openOrderBoardCommand;

        private ICommand _openStorageCommand;

        private bool once;

        private ICommand _openBuildCommand;

        private bool DisableBuildPanel;

        private ICommand _openOrderBoatPanelCommand;

        private ICommand _cheatSpawnGuestCommand;

        private ICommand _skipTutorialCommand;

        private ICommand _addXpCommand;

        private ICommand _addCoinCommand;

        private ICommand _addGemCommand;

        private ICommand _bonusGemCommand;

        private ICommand _resortCapacityCommand;

        private ICommand _storageFullButtonCommand;

        private ICommand _showSettingPanelCommand;

        private ICommand _showScreenShotPanelCommand;

        private ICommand _forumButtonCommand;

        private ICommand _zoomButtonCommand;

        private ICommand _adsButtonCommand;

        private ICommand _cheatQuestCommand;

        private ICommand _testCrossPromoQuestCommand;

        private ICommand _resetCrossPromoCommand;

        private ICommand _skipAllQuestTutorialCommand;

        private ICommand _questCommand;

        private ICommand _questRewardCommand;

        private ICommand _dynamicQuestRewardCommand;

        private ICommand _initialSelbeTiaQuestRewardCommand;

        private ICommand _hideResortInfoButtonCommand;

        private bool skip;

        private ICommand _tutorialContinueCommand;

        private ICommand _clearCurrencyCommand;

        private ICommand _addAllItemCommand;

        private ICommand _levelMaxCommand;

        private StructureGrid _grid;

        private ICommand _ClearAllObstacle;

        private ICommand _AutoGenerateObstacle;

        /// <summary>
        /// Takes no arguments and sets nothing, so every field starts at its declared initialiser
        /// or at its type's default value (zero, false or null).
        /// </summary>
        public UserMainMenuViewModel()
        {
        }

        /// <summary>
        /// Notifies only when the level really changes, so assigning the current level raises
        /// nothing.
        /// </summary>
        public int UserLevel
        {
            get
            {
                return this._userLevel;
            }
            set
            {
                // For example, with _userLevel at 5, assigning 5 skips the branch, while assigning
                // 6 stores 6 and raises one notice.
                if (this._userLevel != value)
                {
                    this._userLevel = value;
                    // The lambda gives the property's name to the base class without a string
                    // literal, so the name stays correct if the property is renamed.
                    this.RaisePropertyChanged(() => this.UserLevel);
                }
            }
        }

        /// <summary>
        /// Same guarded pattern as UserLevel: equal values are ignored.
        /// </summary>
        public int UserXp
        {
            get
            {
                return this._userXp;
            }
            set
            {
                if (this._userXp != value)
                {
                    this._userXp = value;
                    this.RaisePropertyChanged(() => this.UserXp);
                }
            }
        }

        public int NextLevelXp
        {
            get
            {
                return this._nextLevelXp;
            }
            set
            {
                if (this._nextLevelXp != value)
                {
                    this._nextLevelXp = value;
                    this.RaisePropertyChanged(() => this.NextLevelXp);
                }
            }
        }

        /// <summary>
        /// Guarded, so a view bound to IsMaxLevel is told only when the flag flips.
        /// </summary>
        public bool IsMaxLevel
        {
            get
            {
                return this._isMaxLevel;
            }
            set
            {
                if (this._isMaxLevel != value)
                {
                    this._isMaxLevel = value;
                    this.RaisePropertyChanged(() => this.IsMaxLevel);
                }
            }
        }

        /// <summary>
        /// Guarded bool, so setting true twice raises a single notice.
        /// </summary>
        public bool HasBonusGem
        {
            get
            {
                return this._hasBonusGem;
            }
            set
            {
                if (this._hasBonusGem != value)
                {
                    this._hasBonusGem = value;
                    this.RaisePropertyChanged(() => HasBonusGem);
                }
            }
        }

        public bool ShowBonusGem
        {
            get
            {
                return this._showBonusGem;
            }
            set
            {
                if (this._showBonusGem != value)
                {
                    this._showBonusGem = value;
                    this.RaisePropertyChanged(() => ShowBonusGem);
                }
            }
        }

        /// <summary>
        /// Unlike the plain properties, this hands the previous and the new amount to the
        /// notification call. Going from 100 to 150 stores 100 in oldValue, writes 150, then passes
        /// 100 and 150.
        /// </summary>
        public int UserCoin
        {
            get
            {
                return this._userCoin;
            }
            set
            {
                if (this._userCoin != value)
                {
                    // The old amount must be read before the assignment below; otherwise both
                    // values passed would be the new amount.
                    var oldValue = this._userCoin;
                    this._userCoin = value;
                    this.RaisePropertyChanged(() => this.UserCoin, oldValue, value);
                }
            }
        }

        /// <summary>
        /// Same old-and-new pattern as UserCoin, and it is skipped when the gem total is unchanged.
        /// </summary>
        public int UserGem
        {
            get
            {
                return this._userGem;
            }
            set
            {
                if (this._userGem != value)
                {
                    var oldValue = this._userGem;
                    this._userGem = value;
                    this.RaisePropertyChanged(() => this.UserGem, oldValue, value);
                }
            }
        }

        /// <summary>
        /// Has no equality check, unlike CurrentItemCount, so assigning the same count still raises
        /// a notice.
        /// </summary>
        public int CurrentStorageCount
        {
            get
            {
                return this._currentStorageCount;
            }
            set
            {
                this._currentStorageCount = value;
                this.RaisePropertyChanged(() => this.CurrentStorageCount);
            }
        }

        public int CurrentItemCount
        {
            get
            {
                return this._currentItemCount;
            }
            set
            {
                if (this._currentItemCount != value)
                {
                    this._currentItemCount = value;
                    this.RaisePropertyChanged(() => this.CurrentItemCount);
                }
            }
        }

        /// <summary>
        /// Guarded string property. C#'s string != compares contents, not references.
        /// </summary>
        public string ResortCapacityText
        {
            get
            {
                return this._resortCapacityText;
            }
            set
            {
                // A different string object with the same text raises nothing, and null to null is
                // skipped, but null to an empty string counts as a change and notifies.
                if (this._resortCapacityText != value)
                {
                    this._resortCapacityText = value;
                    this.RaisePropertyChanged(() => this.ResortCapacityText);
                }
            }
        }

        public bool HasUserQuest
        {
            get
            {
                return this._hasUserQuest;
            }
            set
            {
                if (this._hasUserQuest != value)
                {
                    this._hasUserQuest = value;
                    this.RaisePropertyChanged(() => this.HasUserQuest);
                }
            }
        }

        /// <summary>
        /// Guarded like ResortCapacityText, so the view is told only when the path text differs.
        /// </summary>
        public string QuestCharacterIconPath
        {
            get
            {
                return this._questCharacterIconPath;
            }
            set
            {
                if (this._questCharacterIconPath != value)
                {
                    this._questCharacterIconPath = value;
                    this.RaisePropertyChanged(() => this.QuestCharacterIconPath);
                }
            }
        }

        /// <summary>
        /// Guarded string, so repeating the same state text raises nothing.
        /// </summary>
        public string NoticeQuestState
        {
            get
            {
                return this._noticeQuestState;
            }
            set
            {
                if (this._noticeQuestState != value)
                {
                    this._noticeQuestState = value;
                    this.RaisePropertyChanged(() => this.NoticeQuestState);
                }
            }
        }

        /// <summary>
        /// Notifies on every assignment, including when the same reference is assigned again, so a
        /// bound view refreshes each time.
        /// </summary>
        public Item CurrentSearchHintItem
        {
            get
            {
                return this._currentSearchHintItem;
            }
            set
            {
                this._currentSearchHintItem = value;
                this.RaisePropertyChanged(() => this.CurrentSearchHintItem);
            }
        }

        public UserItem CurrentSearchHintUserItem
        {
            get
            {
                return this._currentSearchHintUserItem;
            }
            set
            {
                this._currentSearchHintUserItem = value;
                this.RaisePropertyChanged(() => this.CurrentSearchHintUserItem);
            }
        }

        /// <summary>
        /// Always notifies, like the other search hint properties.
        /// </summary>
        public Structure CurrentSearchHintStructure
        {
            get
            {
                return this._currentSearchHintStructure;
            }
            set
            {
                this._currentSearchHintStructure = value;
                this.RaisePropertyChanged(() => this.CurrentSearchHintStructure);
            }
        }

        public StructureRating CurrentSearchHintStructureRating
        {
            get
            {
                return this._currentSearchHintStructureRating;
            }
            set
            {
                this._currentSearchHintStructureRating = value;
                this.RaisePropertyChanged(() => this.CurrentSearchHintStructureRating);
            }
        }

        /// <summary>
        /// Vector3 is a struct, so the getter returns a copy. Changing x on the returned value
        /// alters neither the field nor raises a notice; the whole vector must be assigned back.
        /// </summary>
        public Vector3 CurrentSearchHintPosition
        {
            get
            {
                return this._currentSearchHintPosition;
            }
            set
            {
                this._currentSearchHintPosition = value;
                this.RaisePropertyChanged(() => this.CurrentSearchHintPosition);
            }
        }

        /// <summary>
        /// No equality check, so assigning the same state string still notifies.
        /// </summary>
        public string SearchHintState
        {
            get
            {
                return this._searchHintState;
            }
            set
            {
                this._searchHintState = value;
                this.RaisePropertyChanged(() => this.SearchHintState);
            }
        }

        public string CurrentSearchHintText
        {
            get
            {
                return this._currentSearchHintText;
            }
            set
            {
                this._currentSearchHintText = value;
                this.RaisePropertyChanged(() => this.CurrentSearchHintText);
            }
        }

        /// <summary>
        /// Always notifies, even when the side is unchanged.
        /// </summary>
        public bool CurrentSearchHintLeft
        {
            get
            {
                return this._currentSearchHintLeft;
            }
            set
            {
                this._currentSearchHintLeft = value;
                this.RaisePropertyChanged(() => this.CurrentSearchHintLeft);
            }
        }

        /// <summary>
        /// Assigning raises a notice every time, including when the same object is assigned again.
        /// </summary>
        public UserFetcher UserOrderBoat
        {
            get
            {
                return this._userOrderBoat;
            }
            set
            {
                this._userOrderBoat = value;
                this.RaisePropertyChanged(() => this.UserOrderBoat);
            }
        }

        /// <summary>
        /// The order boat flags below all notify on every assignment, with no equality check.
        /// </summary>
        public bool ShowOrderBoatButtonHint
        {
            get
            {
                return this._showOrderBoatButtonHint;
            }
            set
            {
                this._showOrderBoatButtonHint = value;
                this.RaisePropertyChanged(() => this.ShowOrderBoatButtonHint);
            }
        }

        public bool ShowOrderBoatTickIcon
        {
            get
            {
                return this._showOrderBoatTickIcon;
            }
            set
            {
                this._showOrderBoatTickIcon = value;
                this.RaisePropertyChanged(() => this.ShowOrderBoatTickIcon);
            }
        }
        
        public bool ShowOrderBoatButton
        {
            get
            {
                return this._showOrderBoatButton;
            }
            set
            {
                this._showOrderBoatButton = value;
                this.RaisePropertyChanged(() => this.ShowOrderBoatButton);
            }
        }

        /// <summary>
        /// Setting this raises a notice each time, so a listener sees repeated true assignments as
        /// separate events.
        /// </summary>
        public bool SendOrderBoat
        {
            get
            {
                return this._sendOrderBoat;
            }
            set
            {
                this._sendOrderBoat = value;
                this.RaisePropertyChanged(() => this.SendOrderBoat);
            }
        }

        /// <summary>
        /// Always notifies. Members changed on the held dialog object raise nothing unless the
        /// property is assigned again.
        /// </summary>
        public TutorialDialog TutorialDialog
        {
            get
            {
                return this._tutorialDialog;
            }
            set
            {
                this._tutorialDialog = value;
                this.RaisePropertyChanged(() => this.TutorialDialog);
            }
        }

        public Character TutorialCharacter
        {
            get
            {
                return this._tutorialCharacter;
            }
            set
            {
                this._tutorialCharacter = value;
                this.RaisePropertyChanged(() => this.TutorialCharacter);
            }
        }

        /// <summary>
        /// A plain float with an unguarded setter. TutorialMaskPositionY and TutorialMaskPosition
        /// are not touched by it.
        /// </summary>
        public float TutorialMaskPositionX
        {
            get
            {
                return this._tutorialMaskPositionX;
            }
            set
            {
                this._tutorialMaskPositionX = value;
                this.RaisePropertyChanged(() => this.TutorialMaskPositionX);
            }
        }

        public float TutorialMaskPositionY
        {
            get
            {
                return this._tutorialMaskPositionY;
            }
            set
            {
                this._tutorialMaskPositionY = value;
                this.RaisePropertyChanged(() => this.TutorialMaskPositionY);
            }
        }

        /// <summary>
        /// A struct value like CurrentSearchHintPosition: a returned copy must be assigned back for
        /// the view to hear of a change.
        /// </summary>
        public Vector3 TutorialMaskPosition
        {
            get
            {
                return this._tutorialMaskPosition;
            }
            set
            {
                this._tutorialMaskPosition = value;
                this.RaisePropertyChanged(() => this.TutorialMaskPosition);
            }
        }

        /// <summary>
        /// Always notifies, so toggling it to the value it already has still reaches bound views.
        /// </summary>
        public bool ShowTutorialMask
        {
            get
            {
                return this._showTutorialMask;
            }
            set
            {
                this._showTutorialMask = value;
                this.RaisePropertyChanged(() => this.ShowTutorialMask);
            }
        }

        /// <summary>
        /// Starts at 0 until assigned, since the field has no initialiser.
        /// </summary>
        public float TutorialMaskScale
        {
            get
            {
                return this._tutorialMaskScale;
            }
            set
            {
                this._tutorialMaskScale = value;
                this.RaisePropertyChanged(() => this.TutorialMaskScale);
            }
        }

        /// <summary>
        /// Unguarded string setter, so every assignment raises a notice, even when the text is the
        /// same.
        /// </summary>
        public string TutorialHintType
        {
            get
            {
                return this._tutorialHintType;
            }
            set
            {
                this._tutorialHintType = value;
                this.RaisePropertyChanged(() => this.TutorialHintType);
            }
        }
    }
}
