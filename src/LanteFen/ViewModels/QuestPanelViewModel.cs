/*
 * Builds and keeps up to date the list of quest entries shown in the quest panel, and closes the
 * panel when any quest finishes. Init sets up the screen state and wraps each visible user quest
 * in a QuestElementViewModel. It then subscribes weakly to the dynamic quest list and to the two
 * quest-finished events. Dynamic quests reach QuestList only through the collection-changed
 * handler. DoClose undoes the black base, main-menu hiding and XP-display changes that Init made,
 * then disposes this view model.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Input;
using Cirrious.CrossCore;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.ViewModels;
using LanteFen.Models;
using LanteFen.Models.DB;
using LanteFen.Messages;
using EvdaFen.SelbeTia;
using Debug = UnityEngine.Debug;

namespace LanteFen.ViewModels
{
    public class QuestPanelViewModel : BaseViewModel
    {
        #region Contructors, Initialization

        #region Parameters
        /// <summary>
        /// Values passed to Init; of these, Init reads AnimatePanel and the inherited
        /// UpdateUIProcess.
        /// </summary>
        public new class Parameters : BaseViewModel.BaseViewModelParameters
        {
            public int QuestId { get; set; }
            public bool AnimatePanel { get; set; }
        }
        #endregion

        public QuestPanelViewModel() { }

        ObservableCollection<QuestElementViewModel> _questList;
        public ObservableCollection<QuestElementViewModel> QuestList
        {
            get { return _questList; }
            set { _questList = value; RaisePropertyChanged(() => QuestList); }
        }

        bool _animatePanel;
        public bool AnimatePanel
        {
            get { return _animatePanel; }
            set { _animatePanel = value; RaisePropertyChanged(() => AnimatePanel); }
        }

        bool _isCheatEnabled;
        public bool IsCheatEnabled
        {
            get { return _isCheatEnabled; }
            set { _isCheatEnabled = value; RaisePropertyChanged(() => IsCheatEnabled); }
        }

        private bool _showBlackBase;

        public bool ShowBlackBase
        {
            get { return _showBlackBase; }
            set
            {
                _showBlackBase = value;
                RaisePropertyChanged(() => ShowBlackBase);
            }
        }

        public void Init(Parameters parameters)
        {
            ShowBlackBase = true;

            Publish(new RemovePreBuildStructureMessage(this));

            // The camera-tap message and the close-panel subscription happen only when the caller
            // set UpdateUIProcess.
            if (parameters.UpdateUIProcess)
            {
                Publish(new CameraTapMessage(this));
                SubscribeClosePanelMessage();
            }

            AnimatePanel = parameters.AnimatePanel;

            UpdatePanelHideMainMenu(true);

            // Hidden while the panel is open and shown again in DoClose.
            UserModel.UserData.ShowXPDisplay = false;

            // Init builds its starting list from VisibleUserQuestList alone, so dynamic quests
            // enter QuestList only through this handler. WeakSubscribe keeps the model's event
            // from holding this view model alive.
            AddDisposable(UserModel.VisibleUserDynamicQuestList.WeakSubscribe(OnUserDynamicQuestListCollectionChanged));

            // LINQ ordering is stable, so the second sort becomes the primary key and the QuestId
            // order survives as the tie-break. For example, quests (id 3, level 2), (id 5, level
            // 1) and (id 4, level 2) come out as 4, 3, 5.
            var questList = UserModel.VisibleUserQuestList
                .OrderByDescending(x => x.QuestId)
                .OrderByDescending(x => UserModel.GetQuest(x.QuestId).UnlockLevel)
                .ToList();

            var viewModelList = new System.Collections.Generic.List<QuestElementViewModel>();

            foreach (var userQuest in questList)
            {
                // CreateViewModel returns null when building an element throws, so that quest is
                // left out rather than stopping the panel from opening.
                var adviser = CreateViewModel(userQuest);
                if (adviser != null)
                    viewModelList.Add(adviser);
            }

            // Assigned in one step, so the bound view sees a single property change instead of one
            // collection change per element.
            QuestList = new ObservableCollection<QuestElementViewModel>(viewModelList);

            // Finishing any regular or dynamic quest closes this panel through DoClose.
            AddDisposable(UserModel.UserQuestFinished.WeakSubscribe(OnUserQuestFinished));
            AddDisposable(UserModel.UserDynamicQuestFinished.WeakSubscribe(OnUserDynamicQuestFinished));
        }
        #endregion

        void OnUserQuestFinished(object sender, UserQuestFinishedEventArgs e)
        {
            DoClose();
        }

        void OnUserDynamicQuestFinished(object sender, UserDynamicQuestFinishedEventArgs e)
        {
            DoClose();
        }

        void OnUserDynamicQuestListCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The edit to the bound QuestList runs on the main thread, whichever thread raised the
            // collection change.
            InvokeOnMainThread(() =>
            {
                // Removal uses FirstOrDefault, so a dynamic quest with no element in QuestList
                // is ignored.
                e.OnNotifyCollectionChangedAction<UserDynamicQuest>(
                    x => QuestList.Add(CreateViewModel(x)),
                    userDynamicQuest => QuestList.Remove(QuestList.FirstOrDefault(y => y.UserDynamicQuest == userDynamicQuest)));
            });
        }

        #region IDisposable Implementation
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
            }

            base.Dispose(disposing);
        }
        #endregion

        /// <summary>
        /// If element creation throws, the quest id is logged and null is returned; Init filters
        /// that null out.
        /// </summary>
        QuestElementViewModel CreateViewModel(UserQuest userQuest)
        {
            try
            {
                var adviser = new QuestElementViewModel(this);
                adviser.Init(new QuestElementViewModel.Parameters
                {
                    QuestId = userQuest.QuestId,
                });
                return adviser;
            }
            catch (Exception)
            {
                var exception = new Exception("Exception on user quest:" + userQuest.QuestId);
                UnityEngine.Debug.LogException(exception);
            }

            return null;
        }

        /// <summary>
        /// Unlike the UserQuest overload, this one lets exceptions from Init propagate. When the
        /// collection handler calls it, they surface inside the main-thread callback.
        /// </summary>
        QuestElementViewModel CreateViewModel(LanteFen.Models.DB.UserDynamicQuest userDynamicQuest)
        {
            var adviser = new QuestElementViewModel(this);
            adviser.Init(new QuestElementViewModel.Parameters
            {
                UserDynamicQuestId = userDynamicQuest.UserDynamicQuestId,
            });
            return adviser;
        }
        QuestElementViewModel CreateViewModel(ClientQuestData initialSelbeTiaQuest)
        {
            var adviser = new QuestElementViewModel(this);
            adviser.Init(new QuestElementViewModel.Parameters
            {
                InitialSelbeTiaQuestId = initialSelbeTiaQuest.QuestId,
            });
            return adviser;
        }

        /// <summary>
        /// Reached from the close path and from both quest-finished handlers. It returns true
        /// whatever base.DoClose reports, and the instance has been disposed by the time it
        /// returns.
        /// </summary>
        protected override bool DoClose()
        {
            ShowBlackBase = false;

            base.DoClose();

            UpdatePanelHideMainMenu(false);
            UpdateUIPanelOpened(false);

            // Restores the XP display that Init hid.
            UserModel.UserData.ShowXPDisplay = true;

            Dispose(true);

            return true;
        }

        #region Commands
        ICommand _addDynamicQuestCommand;
        /// <summary>
        /// The command is created on first read, and the same instance is returned on every later
        /// read.
        /// </summary>
        public ICommand AddDynamicQuestCommand
        {
            get { return _addDynamicQuestCommand = _addDynamicQuestCommand ?? new MvxCommand(DoAddDynamicQuest); }
        }

        private void DoAddDynamicQuest()
        {
        }

        #endregion
    }
}
