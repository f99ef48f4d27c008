/*
 * Backs a panel that lists the facility events of one user structure and offers an upgrade to its
 * next rating. Init looks up the user structure, its structure definition and the next rating
 * through UserModel. It then builds one child element view model per facility event and derives
 * MaxRating, CanUpgrade and UnlockMessage from that data. Upgrading, a FocusStructureMessage or an
 * AutoPopUpPanelMessage all end in DoClose. DoClose restores the camera, drops whichever message
 * subscriptions DoSubscribeClose created and marks the UI panel as closed.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.MvvmCross.Plugins.Messenger;
using LanteFen.Messages;
using LanteFen.Models.DB;
using UnityEngine;
namespace LanteFen.ViewModels
{
    public class FacilityEventPanelViewModel : BaseViewModel
    {
        #region Parameters
        /// <summary>
        /// Init arguments; UserStructureId selects the user structure whose events and ratings the
        /// panel shows.
        /// </summary>
        public class Parameters : BaseViewModelParameters
        {
            public int UserStructureId { get; set; }
            public bool CloseOnStructureHint { get; set; }
        }
        #endregion
        #region Message Tokens
        /// <summary>
        /// Both tokens stay null until DoSubscribeClose runs. DoClose unsubscribes and nulls them,
        /// so a second close does not unsubscribe again.
        /// </summary>
        private MvxSubscriptionToken _onFocusStructureToken;
        private MvxSubscriptionToken _onAutoPopUpPanelToken;
        #endregion

        #region Constructor
        public FacilityEventPanelViewModel()
        {

        }
        #endregion

        #region Properties

        private ObservableCollection<FacilityEventElementViewModel> _eventList;
        public ObservableCollection<FacilityEventElementViewModel> EventList
        {
            get { return _eventList; }
            // Raises a change even when the same collection is assigned; Init always assigns a new
            // one.
            set { _eventList = value; RaisePropertyChanged(() => EventList); }
        }

        private bool _restoreCamera;
        public bool RestoreCamera
        {
            get { return _restoreCamera; }
            set { _restoreCamera = value; RaisePropertyChanged(() => RestoreCamera); }
        }

        public Structure Structure { get; private set; }
        public UserStructure UserStructure { get; private set; }

        private StructureRating _nextStructureRating;
        public StructureRating NextStructureRating
        {
            get { return _nextStructureRating; }
            set { _nextStructureRating = value; RaisePropertyChanged(() => NextStructureRating); }
        }

        private bool _canUpgrade;
        public bool CanUpgrade
        {
            get { return _canUpgrade; }
            set 
            {
                // The equality guard skips the change notification when the value is unchanged.
                if (_canUpgrade == value) return;
                _canUpgrade = value; RaisePropertyChanged(() => CanUpgrade); 
            }
        }

        private string _unlockMessage;
        public string UnlockMessage
        {
            get { return _unlockMessage; }
            set
            {
                if (_unlockMessage == value) return;
                _unlockMessage = value; RaisePropertyChanged(() => UnlockMessage);
            }
        }

        #endregion

        #region Init & Update

        public void Init(Parameters parameters)
        {
            // The camera tap and close subscription happen only when the caller set
            // UpdateUIProcess, and before any lookup below.
            Hotfix_NGUIPopupStage(parameters);
            UserStructure = UserModel.GetUserStructure(parameters.UserStructureId);
            Structure = UserModel.GetStructure(UserStructure.StructureId);
            // The next rating is capped at the maximum. For example, rating 2 with maximum 5 gives
            // rating 3, while rating 5 with maximum 5 stays at 5, so the unlock message then
            // refers to the top rating.
            NextStructureRating = UserModel.GetStructureRating(UserStructure.StructureId,
                Math.Min(UserStructure.Rating + 1, UserModel.GetMaxStructureRating(UserStructure.StructureId)));
            List<FacilityEventElementViewModel> items = new List<FacilityEventElementViewModel>();
            var fcs = UserModel.GetFacilityEventForStructure(Structure.StructureId);
            foreach (var fc in fcs)
            {
                items.Add(CreateViewModel(fc));
            }
            // The list shows the events in the opposite order to the one
            // GetFacilityEventForStructure returns.
            items.Reverse();
            EventList = new ObservableCollection<FacilityEventElementViewModel>(items);

            // Both updates read UserStructure and NextStructureRating, so they must follow the
            // assignments above.
            UpdateRating();
            UpdateUnlockMessage();
        }

        private void UpdateUnlockMessage()
        {
            UnlockMessage = "Need level " + NextStructureRating.UnlockLevel + " to unlock";
            // With an unlock level of 10, user level 9 gives false and level 10 gives true.
            // MaxRating is not consulted here.
            CanUpgrade = UserModel.UserData.UserLevel >= NextStructureRating.UnlockLevel;
        }

        private FacilityEventElementViewModel CreateViewModel(FacilityEvent FacilityEvent)
        {
            var vm = new FacilityEventElementViewModel();

            vm.Init(new FacilityEventElementViewModel.Parameters
            {
                FacilityEventId = FacilityEvent.FacilityEventId,
                UserStructureId = UserStructure.UserStructureId
            });
            // Gives the element a reference back to this panel.
            vm.Parent(this);
            return vm;
        }

        private bool _maxRating;
        public bool MaxRating
        {
            get { return _maxRating; }
            set 
            {
                if (_maxRating == value) return;
                _maxRating = value; RaisePropertyChanged(() => MaxRating); 
            }
        }

        private void UpdateRating()
        {
            // Uses >= so any rating at or above the maximum counts as maxed.
            MaxRating = UserStructure.Rating >= UserModel.GetMaxStructureRating(UserStructure.StructureId);
        }

        #endregion

        #region Upgrade

        private System.Windows.Input.ICommand _upgradeCommand;
        public System.Windows.Input.ICommand UpgradeCommand
        {
            // The command is created on first access and reused afterwards.
            get { return _upgradeCommand ?? (_upgradeCommand = new MvxCommand(DoUpgrade)); }
        }

        private void DoUpgrade()
        {
            Debug.LogError("Do Upgrade facility");
            // While the StartEventTutorial is running, upgrading does nothing, not even closing
            // the panel.
            if (UserModel.IsUserTutorialStarted(TutorialId.StartEventTutorial))
            {
                return;
            }

            Publish(new CameraTapMessage(this));
            // This panel closes first, which marks the UI panel as not opened. The upgrade panel
            // then opens for the same user structure.
            DoClose();

            var p = new CollectUpgradePanelViewModel.Parameters
            {
                UserStructureId = UserStructure.UserStructureId,
                UpdateUIProcess = true
            };

            this.ShowViewModel<CollectUpgradePanelViewModel>(p, true);
        }

        #endregion

        #region NGUI Popup Stage

        private void Hotfix_NGUIPopupStage(Parameters parameters)
        {
            if (parameters.UpdateUIProcess)
            {
                Publish(new CameraTapMessage(this));
                SubscribeClosePanelMessage();
            }
        }

        private System.Windows.Input.ICommand _subscribeCloseCommand;
        public System.Windows.Input.ICommand SubscribeCloseCommand
        {
            get { return _subscribeCloseCommand ?? (_subscribeCloseCommand = new MvxCommand(DoSubscribeClose)); }
        }

        public void DoSubscribeClose()
        {
            // Each call stores fresh tokens, and DoClose unsubscribes only the pair stored last.
            _onFocusStructureToken = Subscribe<FocusStructureMessage>(OnFocusStructure);
            _onAutoPopUpPanelToken = Subscribe<AutoPopUpPanelMessage>(OnAutoPopUpPanel);
        }

        private void OnFocusStructure(FocusStructureMessage message)
        {
            DoClose();
        }

        private void OnAutoPopUpPanel(AutoPopUpPanelMessage message)
        {
            DoClose();
        }

        protected override bool DoClose()
        {
            // Set before unsubscribing, so bound views are told to restore the camera on every
            // close.
            RestoreCamera = true;
            if (_onFocusStructureToken != null)
            {
                Unsubscribe(_onFocusStructureToken);
                _onFocusStructureToken = null;
            }
            if (_onAutoPopUpPanelToken != null)
            {
                Unsubscribe(_onAutoPopUpPanelToken);
                _onAutoPopUpPanelToken = null;
            }

            base.DoClose();
            UpdateUIPanelOpened(false);
            // Reports true whatever the base close did.
            return true;
        }

        #endregion

    }
}
