/*
 * Drives the storage panel. It lists the user's items for one selected item type, shows how full
 * storage is, and handles upgrading storage capacity with coins, required items or gems. Init
 * loads the last viewed type and weakly subscribes to storage count and item quantity changes,
 * which feed UpdateStoragePanel and OnUserItemQuantityChanged. DoAddCapacity either upgrades
 * directly or opens an alert, and the alert's ButtonClickMessage reply arrives in
 * ConfirmGemBuyItem or ConfirmAlertMessage. The static IsStoragePanelUp flag and the XP display
 * are set in Init and restored in DoClose, which also saves the selected type.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Cirrious.CrossCore;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.ViewModels;
using LanteFen.Messages;
using LanteFen.Models;
using LanteFen.Models.DB;
using LanteFen.Services;

namespace LanteFen.ViewModels
{
    public class StoragePanelViewModel : BaseViewModel
    {
        private bool _showUpgradeContainer;
        private bool _isMaxRating;
        private string _selectedItemType;
        private int _currentStorageCount;
        private StorageCapacityRating _nextStorageCapacityRating;
        private bool _isLevelLocked;
        /// <summary>
        /// Number of stored items as reported by GetStorageUserItemCount, recomputed on every
        /// quantity change and panel refresh.
        /// </summary>
        private int _itemCount;
        /// <summary>
        /// Fraction of capacity in use, ItemCount divided by CurrentStorageCount, for example 30 of
        /// 50 gives 0.6.
        /// </summary>
        private float _itemCountFill;
        private bool _initShowUpgrade;
        private ObservableCollection<StorageItemElementViewModel> _itemList;
        private ObservableCollection<ItemRequirementViewModel> _upgradeItemList;
        private bool _isCheatEnabled;
        /// <summary>
        /// Gem total computed by DoAddCapacity for the alert and read again by ConfirmGemBuyItem,
        /// so both must run for the same upgrade.
        /// </summary>
        private int _requireGem;
        /// <summary>
        /// Shared by both alert reply handlers; whichever handler was subscribed unsubscribes it on
        /// the first button click.
        /// </summary>
        private MvxSubscriptionToken _onButtonClickedToken;
        private MvxSubscriptionToken _onFocusStructureToken;
        private MvxSubscriptionToken _onAutoPopUpPanelToken;
        private bool _discardMode;
        /// <summary>
        /// True from Init until DoClose; it is static, so it is shared by all instances.
        /// </summary>
        public static bool IsStoragePanelUp = false;
        private ICommand _subscribeCloseCommand;

        public StoragePanelViewModel()
        {
        }

        public bool ShowUpgradeContainer { 
            get { return _showUpgradeContainer; }
            set { 
                _showUpgradeContainer = value;
                RaisePropertyChanged(() => ShowUpgradeContainer);
            }
        }
        public bool IsMaxRating {
            get { return _isMaxRating;}
            set {
                _isMaxRating = value;
                RaisePropertyChanged(() => IsMaxRating);
            }
        }
        public string SelectedItemType {
            get { return _selectedItemType;}
            set {
                _selectedItemType = value;
                RaisePropertyChanged(() => SelectedItemType);
            }
        }
        public int CurrentStorageCount {
            get { return _currentStorageCount;}
            set {
                _currentStorageCount = value;
                RaisePropertyChanged(() => CurrentStorageCount);
            }
        }
        public StorageCapacityRating NextStorageCapacityRating {
            get { return _nextStorageCapacityRating;}
            set {
                _nextStorageCapacityRating = value;
                RaisePropertyChanged(() => NextStorageCapacityRating);
            }
        }
        public bool IsLevelLocked {
            get { return _isLevelLocked;}
            set {
                _isLevelLocked = value;
                RaisePropertyChanged(() => IsLevelLocked);
            }
        }
        public int ItemCount {
            get { return _itemCount;}
            set {
                _itemCount = value;
                RaisePropertyChanged(() => ItemCount);
            }
        }
        public float ItemCountFill {
            get { return _itemCountFill;}
            set {
                _itemCountFill = value;
                RaisePropertyChanged(() => ItemCountFill);
            }
        }
        public bool InitShowUpgrade {
            get { return _initShowUpgrade;}
            set {
                _initShowUpgrade = value;
                RaisePropertyChanged(() => InitShowUpgrade);
            }
        }
        public ObservableCollection<StorageItemElementViewModel> ItemList {
            get { return _itemList;}
            set {
                _itemList = value;
                RaisePropertyChanged(() => ItemList);
            }
        }
        public ObservableCollection<ItemRequirementViewModel> UpgradeItemList {
            get { return _upgradeItemList;}
            set {
                _upgradeItemList = value;
                RaisePropertyChanged(() => UpgradeItemList);
            }
        }
        public bool IsCheatEnabled {
            get { return _isCheatEnabled; }
            set {
                _isCheatEnabled = value;
                RaisePropertyChanged(() => IsCheatEnabled);
            }
        }
        /// <summary>
        /// The field is stored before the elements' UpdateDiscardMode calls run. ItemList must
        /// already be loaded, which Init does through LoadUserItemByItemType.
        /// </summary>
        public bool DiscardMode {
            get { return _discardMode;}
            set {
                _discardMode = value;
                foreach( StorageItemElementViewModel item in ItemList){
                    item.UpdateDiscardMode();
                }
                RaisePropertyChanged(() => DiscardMode);
            }
        }

        /// <summary>
        /// Order matters here: the list is loaded and the panel refreshed before the weak
        /// subscriptions are added. Those subscriptions are handed to AddDisposable, not kept in
        /// fields.
        /// </summary>
        public void Init(Parameters parameters)
        {
            IsStoragePanelUp = true;
            Publish(new RemovePreBuildStructureMessage(this));
            LoadUserItemByItemType(UserModel.LastStorageItemType);
            ShowUpgradeContainer = false;
            InitShowUpgrade = parameters.InitShowUpgrade;
            // Any change to UserData.StorageCount reruns the full panel refresh through the
            // two-argument UpdateStoragePanel overload.
            AddDisposable( UserModel.UserData.WeakSubscribe( () => UserModel.UserData.StorageCount, UpdateStoragePanel));
            AddDisposable( UserModel.UserItemQuantityChanged.WeakSubscribe(OnUserItemQuantityChanged));
            UserModel.UserData.ShowXPDisplay = false;
        }

        public ICommand SubscribeCloseCommand{
            get { return _subscribeCloseCommand ?? (_subscribeCloseCommand = new MvxCommand(DoSubscribeClose)); }
        }

        /// <summary>
        /// Both subscribed messages close the panel. The tokens are kept so DoClose can unsubscribe
        /// them.
        /// </summary>
        public void DoSubscribeClose()
        {
            _onFocusStructureToken = Subscribe<FocusStructureMessage>(OnFocusStructure);
            _onAutoPopUpPanelToken = Subscribe<AutoPopUpPanelMessage>(OnAutoPopUpPanel);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Counts and fill are refreshed for every changed item, whatever its type. A list entry is
        /// added only for an item of the visible type that is not listed yet. Nothing is removed
        /// here.
        /// </summary>
        private void OnUserItemQuantityChanged(object sender, UserItemQuantityChangedEventArgs e)
        {
            ItemCount = UserModel.GetStorageUserItemCount();
            // This is float division, so a capacity of zero gives infinity or NaN rather than an
            // exception.
            ItemCountFill = (float)ItemCount / CurrentStorageCount;
            
            Item item = UserModel.GetItem( e.ItemId );
            if( !IsItemTypeFit( item.ItemType))
                return;
            
            // If an element for this item id is already listed, the method returns here, so no
            // duplicates are added.
            foreach( StorageItemElementViewModel itemViewModel in ItemList ){
                if( itemViewModel.Item.ItemId == e.ItemId )
                    return;
            }
            ItemList.Add( CreateViewModel(UserModel.GetUserItem(e.ItemId))); 
        }

        /// <summary>
        /// Builds one list element bound back to this panel, keyed by the user item's id, with its
        /// bubble on the left.
        /// </summary>
        private StorageItemElementViewModel CreateViewModel(UserItem item)
        {
            var viewModel = new StorageItemElementViewModel(this);
            viewModel.Init(new BaseItemElementViewModel.Parameters{
                ItemId = item.ItemId,
                BubbleLeft = true
            });
            return viewModel;
        }

        /// <summary>
        /// The tokens are checked and cleared so a panel that never called DoSubscribeClose, or
        /// that closes twice, does not unsubscribe a missing token. It always reports the close as
        /// handled by returning true.
        /// </summary>
        protected override bool DoClose()
        {
            IsStoragePanelUp = false;
            UserModel.UserData.ShowXPDisplay = true;
            UserModel.UpdateLastStorageItemType(SelectedItemType);
            if( _onFocusStructureToken != null ){
                Unsubscribe( _onFocusStructureToken );   
                _onFocusStructureToken = null;
            } 
            if( _onAutoPopUpPanelToken != null ){
                Unsubscribe( _onAutoPopUpPanelToken );   
                _onAutoPopUpPanelToken = null;
            } 
            base.DoClose();
            UpdateUIPanelOpened(false);
            return true;
        }

        private ICommand _loadItemCommand;
        public ICommand LoadItemCommand {
            get { return _loadItemCommand ?? (_loadItemCommand = new MvxCommand<string>(LoadUserItemByItemType)); }
        }

        /// <summary>
        /// Matches the type exactly, with one extra case: the "nonrecycle" tab also shows
        /// "expansion" items. For example, an "expansion" item fits when "nonrecycle" is selected,
        /// but not the reverse.
        /// </summary>
        private bool IsItemTypeFit(string itemType){
            return itemType == SelectedItemType || (SelectedItemType == "nonrecycle" && itemType == "expansion");
        }

        /// <summary>
        /// Rebuilds ItemList only when the type changes. Elements are ordered by ItemId, and the
        /// storage figures are refreshed afterwards.
        /// </summary>
        private void LoadUserItemByItemType(string itemType) {
            // Selecting the current type again only reassigns it, which raises PropertyChanged
            // again, and keeps the existing list.
            if (SelectedItemType == itemType) {
                SelectedItemType = itemType;
                return;
            }
            SelectedItemType = itemType;
            // Only the "nonrecycle" tab filters out user items whose Quantity is negative; the
            // other branch keeps every user item that fits.
            if (SelectedItemType == "nonrecycle") {
                ItemList = new ObservableCollection<StorageItemElementViewModel>(UserModel.UserItemList.Where(x => x.Quantity >= 0)
                    .Select(x => new {
                        UserItem = x,
                        Item = UserModel.GetItem(x.ItemId)
                    }).Where(x => IsItemTypeFit(x.Item.ItemType))
                    .OrderBy(x => x.Item.ItemId)
                    .Select(x => CreateViewModel(x.UserItem)));
            } else {
                ItemList = new ObservableCollection<StorageItemElementViewModel>(UserModel.UserItemList
                    .Select(x => new {
                        UserItem = x,
                        Item = UserModel.GetItem(x.ItemId)
                    }).Where(x => IsItemTypeFit(x.Item.ItemType))
                    .OrderBy(x => x.Item.ItemId)
                    .Select(x => CreateViewModel(x.UserItem)));
            }
            UpdateStoragePanel();
        }

        /// <summary>
        /// Adapter that lets the weak property subscription call the parameterless refresh.
        /// </summary>
        private void UpdateStoragePanel(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            UpdateStoragePanel();
        }

        /// <summary>
        /// Recomputes capacity, the next rating, lock and max flags, fill and the upgrade
        /// requirement list. A null next rating means storage is at its maximum.
        /// </summary>
        private void UpdateStoragePanel()
        {
            Mvx.Trace("StoragePanelViewModel: UpdatePanel");
            CurrentStorageCount = UserModel.UserData.StorageCount;
            NextStorageCapacityRating = UserModel.GetNextStorageCapacityRating();
            // Locked only when a next rating exists and the user level is below its unlock level.
            // For example, level 5 against UnlockLevel 8 is locked, and level 8 is not.
            IsLevelLocked = NextStorageCapacityRating != null && (UserModel.UserData.UserLevel < NextStorageCapacityRating.UnlockLevel);
            IsMaxRating = NextStorageCapacityRating == null;
            ItemCount = UserModel.GetStorageUserItemCount();
            ItemCountFill = (float)ItemCount / CurrentStorageCount;
            // The requirement list is built only when a next rating exists, because
            // CreateViewModel reads NextStorageCapacityRating.UnlockLevel.
            if (!IsMaxRating) {
                UpgradeItemList = new ObservableCollection<ItemRequirementViewModel>(
                    UserModel.GetStorageItemRequirementList(NextStorageCapacityRating.Rating)
                        .Select(x => CreateViewModel(x)));
            } else {
                // At maximum rating the requirement list is emptied and an open upgrade container
                // is closed.
                UpgradeItemList = new ObservableCollection<ItemRequirementViewModel>();
                if (ShowUpgradeContainer)
                    ShowUpgradeContainer = false;
            }            
        }

        /// <summary>
        /// Turns one requirement of the next rating into an element. It copies item id and quantity
        /// and takes the required level from NextStorageCapacityRating, so that rating must not be
        /// null.
        /// </summary>
        private ItemRequirementViewModel CreateViewModel(StorageItemRequirement storageItemRequirement){
            var viewModel = new ItemRequirementViewModel();
            viewModel.Init(new BaseItemRequirementViewModel.Parameters{
                ItemId = storageItemRequirement.ItemId, 
                RequireQuantity = storageItemRequirement.Quantity,
                RequireLevel = NextStorageCapacityRating.UnlockLevel
            });
            return viewModel;
        }

        /// <summary>
        /// Focusing a structure closes the panel.
        /// </summary>
        private void OnFocusStructure(FocusStructureMessage message)
        {
            DoClose();
        }

        /// <summary>
        /// An automatic pop-up panel also closes this one.
        /// </summary>
        private void OnAutoPopUpPanel(AutoPopUpPanelMessage message)
        {
            DoClose();
        }

        private ICommand _addCapacityCommand;
        public ICommand AddCapacityCommand {
            get { return _addCapacityCommand ?? (_addCapacityCommand = new MvxCommand(DoAddCapacity)); }
        }

        /// <summary>
        /// Reason flags are checked in order, and a coin shortage takes precedence over item
        /// requirements. If the flags hold neither, nothing happens; on success the capacity is
        /// added directly.
        /// </summary>
        private void DoAddCapacity()
        {
            Mvx.Trace("StoragePanelViewModel: DoAddCapacity" + CurrentStorageCount);
            CannotAddStorageCapacityReason reason;
            if (!UserModel.CanAddStorageCapacity(out reason)) {
                if ((reason & CannotAddStorageCapacityReason.NotEnoughCoin) != 0) {
                    // Opens the coin shop for the exact shortfall. For example, a requirement of
                    // 500 coins with 320 owned asks for 180.
                    ShowViewModel<IapProductPanelViewModel>(new IapProductPanelViewModel.Parameters{
                        CoinAmount = NextStorageCapacityRating.RequireCoin - UserModel.UserData.UserCoin,
                        ActionType = "upgrade_storage",
                        SelectedProductType = "coin",
                        UpdateUIProcess = false
                    });
                } else if ((reason & CannotAddStorageCapacityReason.ItemRequirement) != 0) {
                    // First pass: a missing or short "nonrecycle" requirement blocks gem buying.
                    // The user gets a plain alert, and the method returns before any gem cost is
                    // computed.
                    foreach (StorageItemRequirement itemRequire in UserModel.GetStorageItemRequirementList(NextStorageCapacityRating.Rating)) {
                        if (UserModel.GetItem(itemRequire.ItemId).ItemType == "nonrecycle") {
                            UserItem userItem = UserModel.GetUserItem(itemRequire.ItemId);
                            if (userItem == null || userItem.Quantity < itemRequire.Quantity) {
                                _onButtonClickedToken = Subscribe<ButtonClickMessage>(ConfirmAlertMessage);
                                ShowViewModel<AlertViewModel>( new AlertViewModel.Parameters{
                                    Message = "You need to collect quest item/s first. Tap them for details.",
                                    ConfirmButtonText = "OK"
                                });
                                return;
                            }
                        }
                    }
                    // Second pass: every short requirement adds its sprite name, an "x N" label
                    // and its gem cost. Both strings end with a trailing comma.
                    string spriteNames = string.Empty;
                    string iconText = string.Empty;
                    _requireGem = 0;
                    foreach (StorageItemRequirement itemRequire in UserModel.GetStorageItemRequirementList(NextStorageCapacityRating.Rating)) {
                        Item item = UserModel.GetItem(itemRequire.ItemId);
                        UserItem userItem = UserModel.GetUserItem(itemRequire.ItemId);
                        int quantity = userItem == null ? 0 : userItem.Quantity;
                        if (quantity < itemRequire.Quantity) {
                            spriteNames += item.ItemSpriteName + ",";
                            // For example, needing 3 with 1 owned at 4 gems each appends "x 2,"
                            // and adds 8 to _requireGem.
                            iconText += "x " + (itemRequire.Quantity - quantity) + ",";
                            _requireGem += (itemRequire.Quantity - quantity) * item.BuyGem;
                        }
                    }
                    //Alert to buy necessary item
                    _onButtonClickedToken = Subscribe<ButtonClickMessage>(ConfirmGemBuyItem);
                    // The reply to this alert goes to ConfirmGemBuyItem through the subscription
                    // just made.
                    ShowViewModel<AlertViewModel>( new AlertViewModel.Parameters{
                        Message = "you need the following items to upgrade",
                        ItemSpriteNames = spriteNames,
                        ItemIconTexts = iconText,
                        ConfirmButtonText = "Buy all for [gem] "+ _requireGem
                    });
                }
            } else {
                // All requirements are met, so capacity is added without an alert.
                UserModel.AddStorageCapacity(0);
            }
        }

        /// <summary>
        /// The handler unsubscribes first, so it runs once per alert. Only a "Confirm" action buys;
        /// any other button just dismisses.
        /// </summary>
        private void ConfirmGemBuyItem(ButtonClickMessage message){
            Unsubscribe(_onButtonClickedToken);
            if(message.ButtonAction == "Confirm"){
                if(UserModel.CanSpendGem(_requireGem)){
                    InvokeOnMainThread(() => {
                        IStatisticsService.LogGemUse(StatisticsService.GemAction.buyAll,_requireGem,"upgrade storage",NextStorageCapacityRating.Rating);
                    });
                    // Shortfalls are recomputed from current quantities, not reused from the alert
                    // strings, and each one is bought with gems before the capacity is added.
                    foreach (StorageItemRequirement itemRequire in UserModel.GetStorageItemRequirementList(NextStorageCapacityRating.Rating)) {
                        Item item = UserModel.GetItem(itemRequire.ItemId);
                        UserItem userItem = UserModel.GetUserItem(itemRequire.ItemId);
                        int quantity = userItem == null ? 0 : userItem.Quantity;
                        if (quantity < itemRequire.Quantity) {
                            int quantityChange = itemRequire.Quantity - quantity;
                            // item and quantityChange are declared inside the loop body, so each
                            // queued log captures its own iteration's values.
                            InvokeOnMainThread(() => {
                                IStatisticsService.LogIapActionSequence("gem",0,"buy_" + quantityChange + "_" + item.ItemSpriteName + "_for_upgrade_storage_rating_" + NextStorageCapacityRating.Rating, item.BuyGem * quantityChange);
                            });
                            UserModel.BuyItemWithGem(itemRequire.ItemId, itemRequire.Quantity - quantity);
                        }
                    }
                    UserModel.AddStorageCapacity(0);
                }else{
                    // Not enough gems opens the gem shop for the difference. For example, 40
                    // required with 25 owned asks for 15.
                    ShowViewModel<IapProductPanelViewModel>(new IapProductPanelViewModel.Parameters{
                        GemAmount = _requireGem - UserModel.UserData.UserGem,
                        ActionType = "buy_all_item",
                        SelectedProductType = "gem",
                        UpdateUIProcess = false
                    });
                }
            }
        }

        /// <summary>
        /// Reply handler for the quest item alert; it only ends the subscription.
        /// </summary>
        private void ConfirmAlertMessage(ButtonClickMessage message){
            Unsubscribe(_onButtonClickedToken);
        }

        private ICommand _toggleContainerCommand;
        public ICommand ToggleContainerCommand {
            get { return _toggleContainerCommand ?? (_toggleContainerCommand = new MvxCommand(DoToggleContainer));}
        }
        /// <summary>
        /// Opening is refused at maximum rating, while closing always works. The lock flag is
        /// recomputed with the same rule as in UpdateStoragePanel.
        /// </summary>
        public void DoToggleContainer()
        {
            if (ShowUpgradeContainer) {
                ShowUpgradeContainer = false;
            } else {
                ShowUpgradeContainer = !IsMaxRating;
            }
                
            IsLevelLocked = NextStorageCapacityRating != null && UserModel.UserData.UserLevel < NextStorageCapacityRating.UnlockLevel;
        }
        /// <summary>
        /// Navigation parameters; Init copies InitShowUpgrade into the property of the same name.
        /// </summary>
        public class Parameters : BaseViewModelParameters
        {
            public bool InitShowUpgrade { get; set; }
        }
    }
}
