using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.ViewModels;
using LanteFen.Messages;
using LanteFen.Models.DB;

namespace LanteFen.ViewModels
{
    /// <summary>
    /// A guest's item order opened from its bubble: serve, skip or reject it, and when the item is
    /// missing, the way to get it: its craft materials and the factory that crafts it, or the
    /// resource structure it is found at.
    /// </summary>
    public class GuestItemOrderPanelViewModel : BaseUserItemOrderViewModel
    {
        private bool _updateUI;
        private bool _needToCraft;
        private bool _needToCollect;
        private bool _restoreCamera;
        private ObservableCollection<ItemRequirementViewModel> _itemList = new ObservableCollection<ItemRequirementViewModel>();
        private MvxSubscriptionToken _onFocusStructureToken;
        private ICommand _craftCommand;
        private ICommand _collectCommand;
        private ICommand _subscribeCloseCommand;

        public GuestItemOrderPanelViewModel() : base()
        {
        }

        public bool NeedToCraft
        {
            get { return _needToCraft; }
            set
            {
                _needToCraft = value;
                RaisePropertyChanged(() => NeedToCraft);
            }
        }

        public bool NeedToCollect
        {
            get { return _needToCollect; }
            set
            {
                _needToCollect = value;
                RaisePropertyChanged(() => NeedToCollect);
            }
        }

        /// <summary>
        /// Set when the panel closes, so the view gives the camera back.
        /// </summary>
        public bool RestoreCamera
        {
            get { return _restoreCamera; }
            set
            {
                _restoreCamera = value;
                RaisePropertyChanged(() => RestoreCamera);
            }
        }

        public ObservableCollection<ItemRequirementViewModel> ItemList
        {
            get { return _itemList; }
            set
            {
                _itemList = value;
                RaisePropertyChanged(() => ItemList);
            }
        }

        /// <summary>
        /// The structure the ordered item comes from; null when nothing makes it.
        /// </summary>
        public Structure SourceStructure { get; private set; }

        public string CollectStructureSpriteName
        {
            get { return SourceStructure == null ? string.Empty : UserModel.GetStructureRating(SourceStructure.StructureId).IconPath; }
        }

        public string CollectLabel
        {
            get { return SourceStructure == null ? string.Empty : "Search from " + SourceStructure.StructureName; }
        }

        public override void Init(Parameters parameters)
        {
            base.Init(parameters);

            _updateUI = parameters.UpdateUIProcess;
            if (parameters.UpdateUIProcess)
            {
                SubscribeClosePanelMessage();
            }

            var isCrafted = UserModel.GetItemCraftRecipe(Item.ItemId) != null;
            var structureId = isCrafted ? UserModel.GetStructureIdForCraftedItem(Item.ItemId) : UserModel.GetStructureIdForResourceItem(Item.ItemId);
            SourceStructure = structureId > 0 ? UserModel.GetStructure(structureId) : null;

            // What is missing decides the way shown: the materials of a crafted item, or the
            // structure a raw item is found at.
            NeedToCraft = isCrafted && !CanComplete;
            NeedToCollect = !isCrafted && !CanComplete && SourceStructure != null;

            if (NeedToCraft)
            {
                ItemList = new ObservableCollection<ItemRequirementViewModel>(UserModel.GetItemCraftMaterialListForRecipe(Item.ItemId).Select(material =>
                {
                    var viewModel = new ItemRequirementViewModel();
                    viewModel.Init(new BaseItemRequirementViewModel.Parameters
                    {
                        ItemId = material.MaterialItemId,
                        RequireQuantity = material.Quantity
                    });
                    return viewModel;
                }));
            }
        }

        public ICommand SubscribeCloseCommand
        {
            get { return _subscribeCloseCommand ?? (_subscribeCloseCommand = new MvxCommand(DoSubscribeClose)); }
        }

        /// <summary>
        /// Focusing another structure closes the panel; subscribed once the panel is shown.
        /// </summary>
        public void DoSubscribeClose()
        {
            if (_onFocusStructureToken == null)
            {
                _onFocusStructureToken = Subscribe<FocusStructureMessage>(message => DoClose());
            }
        }

        public ICommand CraftCommand
        {
            get { return _craftCommand ?? (_craftCommand = new MvxCommand(DoCraft)); }
        }

        /// <summary>
        /// Closes the panel and shows the factory that crafts the item.
        /// </summary>
        private void DoCraft()
        {
            GoToSourceStructure(false);
        }

        public ICommand CollectCommand
        {
            get { return _collectCommand ?? (_collectCommand = new MvxCommand(DoCollect)); }
        }

        /// <summary>
        /// Closes the panel and shows a resource structure the item is found at.
        /// </summary>
        private void DoCollect()
        {
            GoToSourceStructure(true);
        }

        private void GoToSourceStructure(bool showHintButton)
        {
            if (SourceStructure == null)
            {
                return;
            }

            var userStructure = UserModel.GetUserStructure(SourceStructure.StructureId, showHintButton ? 1 : 2);
            DoClose();
            if (userStructure == null)
            {
                ShowViewModel<BuildStructurePanelViewModel>(new BuildStructurePanelViewModel.Parameters
                {
                    StructureType = SourceStructure.StructureType,
                    HintedStructureId = SourceStructure.StructureId,
                    UpdateUIProcess = true
                });
                return;
            }

            var message = new FocusStructureMessage(this);
            message.UserStructureId = userStructure.UserStructureId;
            message.ShowHintButton = showHintButton;
            message.FocusCamera = true;
            message.ItemId = Item.ItemId;
            Publish(message);
        }

        protected override bool DoSell()
        {
            var sold = base.DoSell();
            if (sold)
            {
                DoClose();
            }
            return sold;
        }

        protected override void DoSkip()
        {
            base.DoSkip();
            DoClose();
        }

        protected override void DoReject()
        {
            base.DoReject();
            DoClose();
        }

        protected override bool DoClose()
        {
            if (_onFocusStructureToken != null)
            {
                Unsubscribe(_onFocusStructureToken);
                _onFocusStructureToken = null;
            }

            RestoreCamera = true;
            base.DoClose();
            if (_updateUI)
            {
                UpdateUIPanelOpened(false);
            }
            return true;
        }
    }
}
