/*
 * Holds the main menu view-model's display state, which the UI binds to in order to show or hide
 * menu buttons, hints, cutscene elements, the story intro and camera states. Most setters return
 * early when the value is unchanged, otherwise store it and raise a change notification, so bound
 * views react only to real changes. A few setters notify on every assignment, and some add side
 * effects: statistics logging for the story intro, a write-through to feature settings for cheats,
 * and a debug log for camera interaction. The interaction requests are created lazily and then
 * reused.
 */
using LanteFen.Interactivity;
using LanteFen.Models;
using LanteFen.Models.DB;
using Pathfinding;
using UnityEngine;

namespace LanteFen.ViewModels
{
    public partial class UserMainMenuViewModel : BaseViewModel
    {
        #region Observable property
        /// <summary>
        /// This setter has no equality check, so assigning the current value still raises a
        /// notification and makes bound views update again.
        /// </summary>
        public bool ShowTutorialContinueButton
        {
            get => _showTutorialContinueButton;
            set
            {
                _showTutorialContinueButton = value;
                RaisePropertyChanged(() => ShowTutorialContinueButton);
            }
        }

        public bool ShowUserMainMenu
        {
            get => _showUserMainMenu;
            set
            {
                // The equality guard stops redundant notifications. Setting true twice raises only
                // one change event.
                if (_showUserMainMenu == value)
                    return;
                _showUserMainMenu = value;
                RaisePropertyChanged(() => ShowUserMainMenu);
            }
        }

        public bool ShowMapCutsceneCollider
        {
            get => _showMapCutsceneCollider;
            set
            {
                if (_showMapCutsceneCollider == value)
                    return;
                _showMapCutsceneCollider = value;
                RaisePropertyChanged(() => ShowMapCutsceneCollider);
            }
        }

        public bool ShowCutSceneBorder
        {
            get => _showCutsceneBorder;
            set
            {
                if (_showCutsceneBorder == value)
                    return;
                _showCutsceneBorder = value;
                RaisePropertyChanged(() => ShowCutSceneBorder);
            }
        }

        public bool ShowBuildButton
        {
            get => _showBuildButton;
            set
            {
                if (_showBuildButton == value)
                    return;
                _showBuildButton = value;
                RaisePropertyChanged(() => ShowBuildButton);
            }
        }

        public bool ShowStorageButton
        {
            get => _showStorageButton;
            set
            {
                if (_showStorageButton == value)
                    return;
                _showStorageButton = value;
                RaisePropertyChanged(() => ShowStorageButton);
            }
        }

        public bool ShowOrderBoardButton
        {
            get => _showOrderBoardButton;
            set
            {
                if (_showOrderBoardButton == value)
                    return;
                _showOrderBoardButton = value;
                RaisePropertyChanged(() => ShowOrderBoardButton);
            }
        }

        public bool ShowOrderBoardTickIcon
        {
            get => _showOrderBoardTickIcon;
            set
            {
                if (_showOrderBoardTickIcon == value)
                    return;
                _showOrderBoardTickIcon = value;
                RaisePropertyChanged(() => ShowOrderBoardTickIcon);
            }
        }

        /// <summary>
        /// Like the tutorial continue button, this always notifies, even when the value is
        /// unchanged.
        /// </summary>
        public bool ShowOrderBoardButtonHint
        {
            get => _showOrderBoardButtonHint;
            set
            {
                _showOrderBoardButtonHint = value;
                RaisePropertyChanged(() => ShowOrderBoardButtonHint);
            }
        }

        public bool ShowScreenshotButton
        {
            get => _showScreenshotButton;
            set
            {
                if (_showScreenshotButton == value)
                    return;
                _showScreenshotButton = value;
                RaisePropertyChanged(() => ShowScreenshotButton);
            }
        }

        public bool ShowZoomButton
        {
            get => _showZoomButton;
            set
            {
                if (_showZoomButton == value)
                    return;
                _showZoomButton = value;
                RaisePropertyChanged(() => ShowZoomButton);
            }
        }

        public bool StartTutorialCompleted
        {
            get => _startTutorialCompleted;
            set
            {
                if (_startTutorialCompleted == value)
                    return;
                _startTutorialCompleted = value;
                RaisePropertyChanged(() => StartTutorialCompleted);
            }
        }

        public bool AllowInteractWithCamera
        {
            get { return _allowInteractWithCamera; }
            set
            {
                // The log runs before the equality check, so every assignment is logged, including
                // ones that change nothing.
                Debug.Log("Allow interaction:" + value);
                if (_allowInteractWithCamera == value)
                    return;
                _allowInteractWithCamera = value;
                RaisePropertyChanged(() => AllowInteractWithCamera);
            }
        }

        public string ResortInfoPanelText
        {
            get => _resortInfoPanelText;
            set
            {
                // String == compares by value, so assigning an equal string (or null over null)
                // raises no notification.
                if (_resortInfoPanelText == value)
                    return;
                _resortInfoPanelText = value;
                RaisePropertyChanged(() => ResortInfoPanelText);
            }
        }
        public bool StorageFullHint
        {
            get => _storageFullHint;
            set
            {
                if (_storageFullHint == value)
                    return;
                _storageFullHint = value;
                RaisePropertyChanged(() => StorageFullHint);
            }
        }

        /// <summary>
        /// The property name differs from its backing field _storageCountHint. The setter has no
        /// guard and notifies on every assignment.
        /// </summary>
        public bool ShowStorageCountHint
        {
            get => _storageCountHint;
            set
            {
                _storageCountHint = value;
                RaisePropertyChanged(() => ShowStorageCountHint);
            }
        }

        public bool RareItemHint
        {
            get => _rareItemHint;
            set
            {
                if (_rareItemHint == value)
                    return;
                _rareItemHint = value;
                RaisePropertyChanged(() => RareItemHint);
            }
        }

        /// <summary>
        /// There is no guard here, so assigning the same item again still notifies listeners.
        /// </summary>
        public Item RareItem
        {
            get => _rareItem;
            set
            {
                _rareItem = value;
                RaisePropertyChanged(() => RareItem);
            }
        }

        /// <summary>
        /// This always notifies, so listeners refresh even when the same text is set again.
        /// </summary>
        public string RareItemNoticeText
        {
            get => _rareItemNoticeText;
            set
            {
                _rareItemNoticeText = value;
                RaisePropertyChanged(() => RareItemNoticeText);
            }
        }

        /// <summary>
        /// This is a private pass-through with no change notification, so nothing bound to the view
        /// observes it.
        /// </summary>
        private bool dailyBonusFlag
        {
            get => _dailyBonusFlag;
            set => _dailyBonusFlag = value;
        }

        /// <summary>
        /// Because of the guard, notifications fire only when the count actually changes. Setting 3
        /// after 3 raises nothing.
        /// </summary>
        public int NewStructureCount
        {
            get => _newStructureCount;
            set
            {
                if (_newStructureCount == value)
                    return;
                _newStructureCount = value;
                RaisePropertyChanged(() => NewStructureCount);
            }
        }

        public bool ShowStoryIntro
        {
            get => _showStoryIntro;
            set
            {
                if (_showStoryIntro == value)
                    return;
                _showStoryIntro = value;
                // Logging happens after the field is stored and before listeners are notified.
                // Because of the guard above, going from false to true logs "IntroStart" once, and
                // a second true returns before logging again.
                if (_showStoryIntro)
                    IStatisticsService.LogLoadComplete("IntroStart");
                else
                    IStatisticsService.LogLoadComplete("IntroEnd");
                RaisePropertyChanged(() => ShowStoryIntro);
            }
        }

        public bool IsCameraZoomed
        {
            get => _isCameraZoomed;
            set
            {
                if (_isCameraZoomed == value)
                    return;
                _isCameraZoomed = value;
                RaisePropertyChanged(() => IsCameraZoomed);
            }
        }

        public bool IsScreenshot
        {
            get => _isScreenshot;
            set
            {
                if (_isScreenshot == value)
                    return;
                _isScreenshot = value;
                RaisePropertyChanged(() => IsScreenshot);
            }
        }

        public bool ShowAdsButton
        {
            get => _showAdsButton;
            set
            {
                if (_showAdsButton == value)
                    return;
                _showAdsButton = value;
                RaisePropertyChanged(() => ShowAdsButton);
            }
        }

        /// <summary>
        /// Each assignment, even of the current value, is written through to
        /// FeatureSwitch.CurrentSettings before notifying, so the global setting follows the last
        /// value set here.
        /// </summary>
        public bool IsCheatEnabled
        {
            get => _isCheatEnabled;
            set
            {
                _isCheatEnabled = value;
                FeatureSwitch.CurrentSettings.IsCheatEnabled = value;
                RaisePropertyChanged(() => IsCheatEnabled);
            }
        }
        #endregion

        #region Interaction Request

        /// <summary>
        /// Each request is created on first access and the same instance is returned afterwards.
        /// Views that subscribe and code that raises the request therefore share one object.
        /// </summary>
        public InteractionRequest<CollectEffect<int>> DisplayQuestXpRequest
        {
            get { return _displayQuestXpRequest ?? (_displayQuestXpRequest = new InteractionRequest<CollectEffect<int>>()); }
        }

        public InteractionRequest<CollectEffect<int>> DisplayQuestCoinRequest
        {
            get { return _displayQuestCoinRequest ?? (_displayQuestCoinRequest = new InteractionRequest<CollectEffect<int>>()); }
        }

        public InteractionRequest<CollectEffect<int>> DisplayQuestGemRequest
        {
            get { return _displayQuestGemRequest ?? (_displayQuestGemRequest = new InteractionRequest<CollectEffect<int>>()); }
        }

        /// <summary>
        /// This follows the same lazy pattern as the quest requests, with its own backing field.
        /// </summary>
        public InteractionRequest<CollectEffect<int>> DisplayBonusGemRequest
        {
            get { return _displayBonusGemRequest ?? (_displayBonusGemRequest = new InteractionRequest<CollectEffect<int>>()); }
        }
        #endregion

    }
}
