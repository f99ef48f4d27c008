/*
 * Runs the build panel. Init checks the requested category, fills the badge counts and loads one
 * category's list of element view models. ShowStructureListCommand reloads the list when the user
 * switches tabs, and active tutorials can force which tab is shown. DoSubscribeClose adds the
 * build, focus and auto-popup message handlers. DoClose removes them, saves the selected tab and
 * drag-panel position for the next open, and turns the XP display back on, which Init had turned
 * off.
 */
using System;
using Cirrious.MvvmCross.ViewModels;
using LanteFen.Messages;
using System.Windows.Input;
using Cirrious.CrossCore;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using LanteFen.Models.DB;
using UnityEngine;
using Cirrious.MvvmCross.Plugins.Messenger;

namespace LanteFen.ViewModels
{
    public class BuildStructurePanelViewModel : BaseViewModel
    {
        /// <summary>
        /// The view binds to this list. LoadStructureByType replaces the whole list through the
        /// property instead of changing it in place, so each reload raises a property change.
        /// </summary>
        private ObservableCollection<BuildStructureElementViewModel> _structureList = new ObservableCollection<BuildStructureElementViewModel>();

        public BuildStructurePanelViewModel()
        {

        }
        public ObservableCollection<BuildStructureElementViewModel> StructureList
        {
            get
            {
                return _structureList;
            }

            set
            {
                _structureList = value;
                RaisePropertyChanged(() => StructureList);
            }
        }
        private string _selectedStructureType;
        public string SelectedStructureType
        {
            get
            {
                return _selectedStructureType;
            }

            set
            {
                _selectedStructureType = value;
                RaisePropertyChanged(() => SelectedStructureType);
            }
        }

        /// <summary>
        /// Set from Init parameters. When true, LoadStructureByType keeps only entries whose rating
        /// needs zero coins and zero gems.
        /// </summary>
        private bool _pearlOnly;
        /// <summary>
        /// Scroll target for the loaded list, published through StructureHintElementIndex. It is
        /// reset to 0 on each load, set to 1 in the factory tutorial, and then moved forward to the
        /// hinted entry's position.
        /// </summary>
        private int _scrollElementIndex;

        /// <summary>
        /// Null when Init receives HintedStructureId &lt;= 0. Otherwise each element is marked
        /// IsHinted against it, and it sets where the list scrolls to.
        /// </summary>
        public Structure HintedStructure
        {
            get;set;
        }
        private float _structureHintElementIndex;
        public float StructureHintElementIndex
        {
            get
            {
                return _structureHintElementIndex;
            }

            set
            {
                _structureHintElementIndex = value;
                RaisePropertyChanged(() => StructureHintElementIndex);
            }
        }

        private int _newHouseCount;
        private int _newFacilityCount;
        private int _newFactoryCount;
        private int _newResourceCount;
        private int _newDecorationCount;
        private bool _showDragHint;
        private string _cannotBuildReason;
        private Vector3 _dragHintPosition;
        private bool _playClose;

        /// <summary>
        /// The badge counts are computed once in Init and are not refreshed when the tab changes.
        /// </summary>
        public int NewHouseCount
        {
            get
            {
                return _newHouseCount;
            }

            set
            {
                _newHouseCount = value;
                RaisePropertyChanged(() => NewHouseCount);
            }
        }
        
        /// <summary>
        /// Adds up four structure types (facility, market, order_board and casino), the same set
        /// the facility tab lists.
        /// </summary>
        public int NewFacilityCount
        {
            get
            {
                return _newFacilityCount;
            }

            set
            {
                _newFacilityCount = value;
                RaisePropertyChanged(() => NewFacilityCount);
            }
        }

        public int NewFactoryCount
        {
            get
            {
                return _newFactoryCount;
            }

            set
            {
                _newFactoryCount = value;
                RaisePropertyChanged(() => NewFactoryCount);
            }
        }
        /// <summary>
        /// Uses the remaining buildable count for resources, where the other tabs use the count of
        /// new structures.
        /// </summary>
        public int NewResourceCount
        {
            get
            {
                return _newResourceCount;
            }

            set
            {
                _newResourceCount = value;
                RaisePropertyChanged(() => NewResourceCount);
            }
        }

        /// <summary>
        /// Init always sets this to 0.
        /// </summary>
        public int NewDecorationCount
        {
            get
            {
                return _newDecorationCount;
            }

            set
            {
                _newDecorationCount = value;
                RaisePropertyChanged(() => NewDecorationCount);
            }
        }

        public bool ShowDragHint
        {
            get
            {
                return _showDragHint;
            }

            set
            {
                _showDragHint = value;
                RaisePropertyChanged(() => ShowDragHint);
            }
        }

        public string CannotBuildReason
        {
            get
            {
                return _cannotBuildReason;
            }

            set
            {
                _cannotBuildReason = value;
                RaisePropertyChanged(() => CannotBuildReason);
            }
        }
        public Vector3 DragHintPosition
        {
            get
            {
                return _dragHintPosition;
            }

            set
            {
                _dragHintPosition = value;
                RaisePropertyChanged(() => DragHintPosition);
            }
        }
        public bool PlayClose
        {
            get
            {
                return _playClose;
            }

            set
            {
                _playClose = value;
                RaisePropertyChanged(() => PlayClose);
            }
        }

        public class Parameters : BaseViewModelParameters
        {
            public string StructureType { get; set; }
            public int HintedStructureId { get; set; }
            public bool PearlOnly { get; set; }
        }

        /// <summary>
        /// Sets the panel up from its parameters. A StructureType outside the six accepted values,
        /// including null, closes the panel and loads nothing.
        /// </summary>
        public void Init(Parameters parameters)
        {
            // Any pending pre-build placement is removed before the panel shows.
            Publish(new RemovePreBuildStructureMessage(this));
            if (parameters.UpdateUIProcess)
            {
                Publish(new CameraTapMessage(this));
                SubscribeClosePanelMessage();
            }

            if (parameters.StructureType != "house"
                && parameters.StructureType != "facility"
                && parameters.StructureType != "factory"
                && parameters.StructureType != "order_board"
                && parameters.StructureType != "resource"
                && parameters.StructureType != "decoration")
            {
                DoClose();
            }
            else
            {
                // The requested StructureType opens only when a hinted structure is given.
                // Otherwise the tab remembered from the last close, through
                // UpdateLastBuildPanelInfo, is loaded.
                HintedStructure = parameters.HintedStructureId <= 0 ? null : UserModel.GetStructure(parameters.HintedStructureId);
                NewHouseCount = UserModel.GetUserNewStructureCountByType("house", false);
                NewFacilityCount = UserModel.GetUserNewStructureCountByType("facility", false) + UserModel.GetUserNewStructureCountByType("market", false) + UserModel.GetUserNewStructureCountByType("order_board", false) + UserModel.GetUserNewStructureCountByType("casino", false);
                NewFactoryCount = UserModel.GetUserNewStructureCountByType("factory", false);
                NewResourceCount = UserModel.GetRemainingBuildableStructureCountByType("resource", false);
                NewDecorationCount = 0;
                _pearlOnly = parameters.PearlOnly;

                if (this.HintedStructure != null)
                {
                    LoadStructureByType(parameters.StructureType);
                }
                else
                {
                    LoadStructureByType(UserModel.LastBuildPanelStructureType);
                }
            }
            
            // Runs on both paths, including the early DoClose path, so it comes after DoClose has
            // already set ShowXPDisplay back to true.
            UserModel.UserData.ShowXPDisplay = false;
        }

        private ICommand _subscribeCloseCommand;
        public ICommand SubscribeCloseCommand
        {
            get
            {
                // Created on first access and reused afterwards.
                return _subscribeCloseCommand ?? (_subscribeCloseCommand = new MvxCommand(DoSubscribeClose));
            }
        }

        /// <summary>
        /// Stores the tokens so DoClose can unsubscribe. Until this runs, build, focus and
        /// auto-popup messages do not reach this panel.
        /// </summary>
        public void DoSubscribeClose()
        {
            _onBuildStructureToken = Subscribe<BuildStructureMessage>(OnBuildStructure);
            _onFocusStructureToken = Subscribe<FocusStructureMessage>(OnFocusStructure);
            _onAutoPopUpPanelToken = Subscribe<AutoPopUpPanelMessage>(OnAutoPopUpPanel);
        }

        private MvxSubscriptionToken _onBuildStructureToken;
        private MvxSubscriptionToken _onFocusStructureToken;
        private MvxSubscriptionToken _onAutoPopUpPanelToken;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets PlayClose so the view can play its closing effect, then passes the structure to the
        /// pre-build step. The panel is not closed here.
        /// </summary>
        void OnBuildStructure(BuildStructureMessage message)
        {
            Mvx.Trace("BuildStructurePanelViewModel: OnBuildStructure");
            PlayClose = true;
            UserModel.PreBuildStructure(message.StructureId, message.KeepFingerGesture);
            IMvxSound.Play("ItemPurchased");
        }

        /// <summary>
        /// Builds one element view model. IsHinted compares against 0 when there is no hint. For
        /// example, with hint 12, structure 12 gives true and structure 7 gives false.
        /// </summary>
        private BuildStructureElementViewModel LoadStructure(int structureId)
        {
            var vm = new BuildStructureElementViewModel(this);
            vm.Init(new BuildStructureElementViewModel.Parameters
            {
                StructureId = structureId,
                IsHinted = structureId == (this.HintedStructure == null ? 0 : this.HintedStructure.StructureId),
            });
            return vm;
        }

        private void LoadStructureByType(String structureType)
        {
            // The scroll position is reset on every call, including calls that return early
            // without reloading.
            _scrollElementIndex = 0;

            UserStructure usPlant;
            // The resource tutorial forces the resource tab. This skips both the same-tab check
            // and the house-only check below.
            if (UserModel.IsUserTutorialStarted(TutorialId.BuildRecource))
            {
                this.SelectedStructureType = structureType = "resource";
            }
            else if (UserModel.IsUserTutorialStarted(TutorialId.BuildFactory))
            {
                // In the factory tutorial, if the user owns no Ice Cream Parlor, the factory tab
                // is forced and scrolled to index 1. One Ice is granted if the user has none.
                usPlant = UserModel.GetUserStructureByName("Ice Cream Parlor");
                int userStructureCount = usPlant != null ? UserModel.GetUserStructureCount(usPlant.StructureId) : 0;

                if (userStructureCount == 0)
                {
                    _scrollElementIndex = 1;
                    var itemIce = UserModel.GetItem("Ice");
                    UserItem userIce = itemIce != null ? UserModel.GetUserItem(itemIce.ItemId) : null;
                    if (userIce == null || userIce.Quantity == 0)
                    {
                        UserModel.EarnItem(itemIce.ItemId, 1);
                    }

                    this.SelectedStructureType = structureType = "factory";
                }
                else if (SelectedStructureType == structureType)
                {
                    // Once the parlor is owned, a request for the current tab does nothing. Any
                    // other tab loads without the house-only restriction.
                    return; // The structureType have already selected.
                }
            }
            else
            {
                // Before the tutorial has ended, and outside the two tutorials above, only the
                // house tab can be loaded.
                if (!UserModel.IsTutorialEnded() && structureType != "house")
                {
                    return; // it has no effect if it is not tutorial done or house options
                }

                if (SelectedStructureType == structureType)
                {
                    // Assigning the same value again still raises PropertyChanged, so bindings
                    // refresh even though the list is not rebuilt.
                    this.SelectedStructureType = structureType;
                    return; // The structureType have already selected.
                }
            }
            // The click sound plays only when a list is actually being built.
            IMvxSound.Play("ButtonClick");

            // A deferred LINQ query, so LoadStructure runs on every enumeration. The hint scan and
            // the ObservableCollection constructor each build their own element view models, in
            // the same order.
            IEnumerable<BuildStructureElementViewModel> structures;
            if (structureType == "house")
            {
                // Every tab sorts ascending by UnlockLevel. The house list is not filtered by
                // NotAllowBuild.
                structures = from x in UserModel.HouseList.OrderBy((x) => UserModel.GetStructureRating(x.StructureId).UnlockLevel)
                             select LoadStructure(x.StructureId);
            }
            else if (structureType == "facility")
            {
                structures = from x in UserModel.StructureList.Where(x => !x.NotAllowBuild && (x.StructureType == "facility" || x.StructureType == "market" || x.StructureType == "casino" || x.StructureType == "order_board")).OrderBy(x => UserModel.GetStructureRating(x.StructureId).UnlockLevel)
                             select LoadStructure(x.StructureId);
            }
            else if (structureType == "factory")
            {
                structures = from x in UserModel.StructureList.Where(x => !x.NotAllowBuild && x.StructureType == "factory").OrderBy(x => UserModel.GetStructureRating(x.StructureId).UnlockLevel)
                             select LoadStructure(x.StructureId);
            }
            else if (structureType == "decoration")
            {
                structures = from x in UserModel.DecorationList.Where(x => !x.NotAllowBuild).OrderBy(x => UserModel.GetStructureRating(x.StructureId).UnlockLevel)
                             select LoadStructure(x.StructureId);
            }
            else
            {
                // Covers "resource" and "order_board". It matches the exact type and does not
                // exclude NotAllowBuild entries.
                structures = from x in UserModel.StructureList.Where(x => x.StructureType == structureType).OrderBy(x => UserModel.GetStructureRating(x.StructureId).UnlockLevel)
                             select LoadStructure(x.StructureId);
            }

            if (_pearlOnly)
            {
                // Filters on the element view model's StructureRating, so elements are created
                // before they are filtered.
                structures = structures.Where(x => x.StructureRating.RequireCoin == 0 && x.StructureRating.RequireGem == 0); 
            }

            // Counts the elements before the hinted one, starting from the current value. For
            // example, if the hint is the third element, the index goes from 0 to 2. If the hint
            // is missing from the list, the index ends at the list's count.
            if (this.HintedStructure != null)
            {
                foreach (var structure in structures)
                {
                    if (this.HintedStructure != null && structure.Structure.StructureId == this.HintedStructure.StructureId)
                    {
                        break;
                    }
                    _scrollElementIndex++;
                }
            }

            this.StructureList = new ObservableCollection<BuildStructureElementViewModel>(structures);
            this.StructureHintElementIndex = _scrollElementIndex;

            // Set after the list and the scroll index, so the tab change comes last.
            this.SelectedStructureType = structureType;
        }

        private ICommand _showStructureListCommand;
        public ICommand ShowStructureListCommand
        {
            get
            {
                // The command parameter is the category string for the tab that was clicked.
                return _showStructureListCommand ?? (_showStructureListCommand = new MvxCommand<string>(LoadStructureByType));
            }
        }

        public void UpdateShowDragHint(Vector3 position, bool showDragHint)
        {

        }

        /// <summary>
        /// Closes the panel when a structure is focused, except during the resource tutorial
        /// (started but not finished), when the list has to stay open.
        /// </summary>
        void OnFocusStructure(FocusStructureMessage message)
        {
            if (UserModel.IsUserTutorialStarted(TutorialId.BuildRecource) && !UserModel.IsUserTutorialFinished(TutorialId.BuildRecource))
            {
                return; // If on build resource tutorial, keep scrollview open
            }

            DoClose();
        }

        void OnAutoPopUpPanel(AutoPopUpPanelMessage message)
        {
            DoClose();
        }

        /// <summary>
        /// Restores the XP display, then saves the tab and the drag panel's local y. This needs an
        /// object tagged BuildPanelDragPanel to be in the scene. Tokens are cleared after
        /// unsubscribing, so closing again is harmless and closing without DoSubscribeClose skips
        /// the unsubscribe.
        /// </summary>
        protected override bool DoClose()
        {
            UserModel.UserData.ShowXPDisplay = true;

            var buildPanelDragPanel = GameObject.FindGameObjectWithTag("BuildPanelDragPanel");
            UserModel.UpdateLastBuildPanelInfo(SelectedStructureType, buildPanelDragPanel.transform.localPosition.y);

            if (_onBuildStructureToken != null)
            {
                Unsubscribe(_onBuildStructureToken);
                _onBuildStructureToken = null;
            }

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
            // Runs after the base close and clears the flag that other panels check before they
            // open.
            UpdateUIPanelOpened(false);

            return true;
        }
    }
}
