/*
 * Drives the university panel, which lists one element per factory structure that has boost
 * definitions and a positive count from GetUserStructureCountForBoost. Init publishes its opening
 * messages, saves the previous factory-panel flag, marks the panel open, hides the main menu and
 * the XP display, and builds the list through UpdateUI. Elements call UpdateUI again after their
 * boost panel closes, which rebuilds every entry. DoClose undoes Init's UI changes, restores the
 * saved flag and disposes the view model.
 */
using System.Linq;

using Cirrious.MvvmCross.ViewModels;
using System.Collections.ObjectModel;

using LanteFen.Models;
using LanteFen.Models.DB;
using LanteFen.Messages;
using EvdaFen;
using System.Collections.Generic;
using UnityEngine;

namespace LanteFen.ViewModels
{
    public class UniversityPanelViewModel : BaseViewModel
    {
        public class Parameters : BaseViewModelParameters
        {
            public int QuestId { get; set; }
            public bool AnimatePanel { get; set; }
        }

        private ObservableCollection<UniversityElementViewModel> _questList;

        /// <summary>
        /// UpdateUI assigns a fresh collection first and then adds to it, so bindings see the
        /// replacement followed by each individual Add.
        /// </summary>
        public ObservableCollection<UniversityElementViewModel> FactoryElementList
        {
            get { return _questList; }
            set
            {
                _questList = value;
                RaisePropertyChanged(() => FactoryElementList);
            }
        }

        private bool _animatePanel;
        public bool AnimatePanel
        {
            get { return _animatePanel; }
            set
            {
                _animatePanel = value;
                RaisePropertyChanged(() => AnimatePanel);
            }
        }

        private bool _isCheatEnabled;
        public bool IsCheatEnabled
        {
            get { return _isCheatEnabled; }
            set
            {
                _isCheatEnabled = value;
                RaisePropertyChanged(() => IsCheatEnabled);
            }
        } 

        private bool _showBlackBase;
        /// <summary>
        /// The value of IsFactoryPanelOpened from before this panel opened; DoClose writes it back.
        /// </summary>
        private bool _factoryPanelWasOpened;
        public bool ShowBlackBase
        {
            get { return _showBlackBase; }
            set
            {
                _showBlackBase = value;
                RaisePropertyChanged(() => ShowBlackBase);
            }
        }

        public UniversityPanelViewModel()
            : base()
        {
        }

        public void Init(Parameters parameters)
        {
            ShowBlackBase = true;
            Publish(new RemovePreBuildStructureMessage(this));
            // A camera tap is published and close-panel messages are subscribed only when
            // UpdateUIProcess is set.
            if (parameters.UpdateUIProcess)
            {
                Publish(new CameraTapMessage(this));
                SubscribeClosePanelMessage();
            }
            AnimatePanel = parameters.AnimatePanel;
            _factoryPanelWasOpened = UserModel.UserData.IsFactoryPanelOpened;
            UpdateFactoryPanelOpened(true);
            UpdatePanelHideMainMenu(true);
            UserModel.UserData.ShowXPDisplay = false;
            UpdateUI();
        }

        public void UpdateUI()
        {
            FactoryElementList = new ObservableCollection<UniversityElementViewModel>();
            // Only structures of type factory are considered, excluding StructureId 121.
            List<Structure> factories = UserModel.StructureList.Where(x => x.StructureType == "factory" && x.StructureId != 121).ToList();
            foreach (var factory in factories)
            {
                int boostCount = UserModel.StructureBoostList.Where(x => x.StructureId == factory.StructureId).Count();
                // A factory is listed only when it has at least one boost definition and
                // GetUserStructureCountForBoost returns a positive count.
                if (boostCount > 0)
                {
                    int storageCount = UserModel.GetUserStructureCountForBoost(factory.StructureId);
                    if (storageCount > 0) {
                        FactoryElementList.Add(CreateViewModel(factory));
                    }
                }
            }
        }        

        /// <summary>
        /// Both quest-finished handlers simply close the panel.
        /// </summary>
        private void OnUserQuestFinished(object sender, UserQuestFinishedEventArgs e)
        {
            DoClose();
        }

        private void OnUserDynamicQuestFinished(object sender, UserDynamicQuestFinishedEventArgs e)
        {
            DoClose();
        }

        private void OnUserDynamicQuestListCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Create a new view model for the item
        /// </summary>
        /// <param name='factory'>
        /// Factory structure shown by the element.
        /// </param>
        private UniversityElementViewModel CreateViewModel(Structure factory)
        {
            UniversityElementViewModel da = new UniversityElementViewModel(this);
            Structure structure = UserModel.GetStructure(factory.StructureId);
            LanteFen.Models.DB.StructureRating currentRating = UserModel.GetStructureRating(structure.StructureId, 1);
            da.StructureRating = currentRating;
            // Structure must be assigned before Init, which filters all of its boost lookups by
            // this structure's StructureId.
            da.Structure = structure;
            UniversityElementViewModel.Parameters parameters = new UniversityElementViewModel.Parameters();
            da.Init(parameters);
            return da;
        }        
        
        /// <summary>
        /// The saved factory-panel flag is restored before it is read to decide whether to show the
        /// XP display again. The view model is disposed last, and the method returns true on every
        /// path.
        /// </summary>
        protected override bool DoClose()
        {
            ShowBlackBase = false;
            base.DoClose();
            UpdatePanelHideMainMenu(false);
            UpdateUIPanelOpened(false);
            UpdateFactoryPanelOpened(_factoryPanelWasOpened);
            if (UserModel.UserData.IsFactoryPanelOpened)
            {
                //Do not set show xp display
            }
            else {
                UserModel.UserData.ShowXPDisplay = true;
            }
            Dispose(true);
            return true;
        }
        
        private System.Windows.Input.ICommand _addDynamicQuestCommand;

        public System.Windows.Input.ICommand AddDynamicQuestCommand
        {
            // The command is created on first access and reused afterwards; it runs
            // DoAddDynamicQuest.
            get { return _addDynamicQuestCommand = _addDynamicQuestCommand ?? new MvxCommand(DoAddDynamicQuest); }
        }
        
        private void DoAddDynamicQuest()
        {
        }        
    }
}
