/*
 * Drives a factory crafting panel: it loads a user's structure, lists that structure's craft
 * recipes and the materials each needs, shows what the structure's slot 1 is producing, and lets
 * the player start, rush or pay gems for crafts. Init must run first; it reads the model, builds
 * the recipe and slot view models, subscribes to model changes and messenger messages, selects a
 * starting recipe and zooms the camera, while DoClose restores the zoom, releases the messenger
 * tokens and clears the panel flags. Slot 1 is shown by this view model itself through
 * UserFactorySlot and FactorySlotItem, while every slot above 1 gets its own entry in SlotList.
 * Crafting goes through DoCheckCraft, which either calls DoCraft or opens an alert whose button
 * click returns as a ButtonClickMessage to a one-shot handler. Gem shortfalls open
 * IapProductPanelViewModel with the missing amount.
 */
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.ViewModels;
using LanteFen.Messages;
using LanteFen.Models;
using LanteFen.Models.DB;
using LanteFen.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using UnityEngine;
namespace LanteFen.ViewModels
{
    public class FactoryPanelViewModel : BaseViewModel
    {
        /// <summary>
        /// Index in SlotList of the slot view model found by OnUserFactorySlotUpdated for the
        /// latest craft into a slot above 1.
        /// </summary>
        public int SlotIndex;
        /// <summary>
        /// Holds view models only for slots numbered above 1; slot 1 is represented by
        /// UserFactorySlot on this class.
        /// </summary>
        private ObservableCollection<UserFactorySlotViewModel> _slotList;
        /// <summary>
        /// Screen position passed to OnUserSlotUpdated for the slot whose craft is being shown.
        /// </summary>
        public Vector3 CraftItemSpritePosition { get; set; }
        /// <summary>
        /// Set by DoCraft: true when the first empty slot it found was slot 1, false otherwise,
        /// including when no slot was empty.
        /// </summary>
        public bool CraftToDefault { get; set; }

        #region properties

        public ObservableCollection<UserFactorySlotViewModel> SlotList
        {
            get { return _slotList; }
            set
            {
                _slotList = value;
                RaisePropertyChanged(() => SlotList);
            }
        }

        #endregion

        private ObservableCollection<ItemCraftRecipeViewModel> _recipeList;

        public ObservableCollection<ItemCraftRecipeViewModel> RecipeList
        {
            get { return _recipeList; }
            set
            {
                _recipeList = value;
                RaisePropertyChanged(() => RecipeList);
            }
        }

        /// <summary>
        /// Starts empty and is replaced with a new collection on each recipe selection rather than
        /// edited in place.
        /// </summary>
        private ObservableCollection<ItemElementViewModel> _materialList = new ObservableCollection<ItemElementViewModel>();

        public ObservableCollection<ItemElementViewModel> MaterialList
        {
            get { return _materialList; }
            set
            {
                _materialList = value;
                RaisePropertyChanged(() => MaterialList);
            }
        }

        /// <summary>
        /// Result of the last CanCraftItem check for CurrentItem, set by SelectItemCraftRecipe and
        /// UpdateCurrentSelectedUI.
        /// </summary>
        private bool _canCraftCurrentItem = false;

        public bool CanCraftCurrentItem
        {
            get { return _canCraftCurrentItem; }
            set
            {
                _canCraftCurrentItem = value;
                RaisePropertyChanged(() => CanCraftCurrentItem);
            }
        }

        /// <summary>
        /// Assigned last in SelectItemCraftRecipe, so it matches an item id only after that
        /// selection completed; UpdateCurrentSelectedUI and DoCraft assign it to itself just to
        /// raise PropertyChanged again.
        /// </summary>
        private Item _currentItem;

        public Item CurrentItem
        {
            get { return _currentItem; }
            set
            {
                _currentItem = value;
                RaisePropertyChanged(() => CurrentItem);
            }
        }

        /// <summary>
        /// Craft period of the selected recipe after the speed_up boost, rounded with Math.Round,
        /// whose default sends halves to the even neighbour, so 44.5 becomes 44.
        /// </summary>
        private int _currentItemCraftTime;

        public int CurrentItemCraftTime
        {
            get { return _currentItemCraftTime; }
            set
            {
                _currentItemCraftTime = value;
                RaisePropertyChanged(() => CurrentItemCraftTime);
            }
        }

        private ItemCraftRecipe _currentItemCraftRecipe;

        public ItemCraftRecipe CurrentItemCraftRecipe
        {
            get { return _currentItemCraftRecipe; }
            set
            {
                _currentItemCraftRecipe = value;
                RaisePropertyChanged(() => CurrentItemCraftRecipe);
            }
        }

        private bool _showDragHint;

        public bool ShowDragHint
        {
            get { return _showDragHint; }
            set
            {
                _showDragHint = value;
                RaisePropertyChanged(() => ShowDragHint);
            }
        }

        private bool _showStorageButton;

        public bool ShowStorageButton
        {
            get { return _showStorageButton; }
            set
            {
                _showStorageButton = value;
                RaisePropertyChanged(() => ShowStorageButton);
            }
        }

        private int _userGem;

        public int UserGem
        {
            get { return _userGem; }
            set
            {
                _userGem = value;
                RaisePropertyChanged(() => UserGem);
            }
        }

        private string _craftingText;

        public string CraftingText
        {
            get { return _craftingText; }
            set
            {
                _craftingText = value;
                RaisePropertyChanged(() => CraftingText);
            }
        }

        private string _recipeText;

        public string RecipeText
        {
            get { return _recipeText; }
            set
            {
                _recipeText = value;
                RaisePropertyChanged(() => RecipeText);
            }
        }

        /// <summary>
        /// Item to highlight and preselect: taken from the parameters when positive, otherwise the
        /// value GetLastSelectedItem returns for this structure.
        /// </summary>
        public int HintItemId { get; set; }
        public Structure Structure { get; set; }
        /// <summary>
        /// Init always loads the rating row for level 1 of the structure.
        /// </summary>
        public StructureRating StructureRating { get; set; }
        public UserStructure UserStructure { get; set; }

        /// <summary>
        /// Token for ItemCraftRecipeMessage; it and _onFocusStructureToken are released in DoClose.
        /// </summary>
        private MvxSubscriptionToken _mvxSubscription;
        private MvxSubscriptionToken _onFocusStructureToken;
        /// <summary>
        /// Shared by every alert branch in DoCheckCraft; each handler it points to unsubscribes it
        /// on the first click, so one alert answer is handled once.
        /// </summary>
        private MvxSubscriptionToken _onButtonClickedToken;

        #region vm initialization

        public class Parameters : BaseViewModel.BaseViewModelParameters
        {
            public int UserStructureId { get; set; }
            public int HintItemId { get; set; }
        }

        /// <summary>
        /// The model's slot collection for this structure; unlike SlotList it is not filtered by
        /// slot number. DoCraft, ConfirmGemBuyItem and AssignCraftItem search it for an empty slot,
        /// and additions to it are mirrored into SlotList.
        /// </summary>
        private ObservableCollection<UserFactorySlot> _userFactorySlotList { get; set; }

        /// <summary>
        /// Order matters here: HintItemId is set before InitRecipeList so the recipe view models
        /// get their IsHinted flag, and InitCurrentFactorySlot runs before any recipe is selected
        /// because UpdateItemInformation reads UserFactorySlot. RecipeList[0] is indexed outside
        /// any try block, so the structure must have at least one recipe.
        /// </summary>
        public void Init(Parameters parameters)
        {
            if (parameters.UpdateUIProcess)
            {
                // Only when the caller asks for the UI process is the camera-tap message sent and
                // the close-panel message subscribed.
                Publish(new CameraTapMessage(this));

                SubscribeClosePanelMessage();
            }

            UpdateFactoryPanelOpened(true);

            UpdatePanelHideMainMenu(true);

            UserStructure = UserModel.GetUserStructure(parameters.UserStructureId);
            Structure = UserModel.GetStructure(UserStructure.StructureId);
            StructureRating = UserModel.GetStructureRating(UserStructure.StructureId, 1);
            ShowStorageButton = false;
            _userFactorySlotList = UserModel.GetUserFactorySlotListForStructure(UserStructure.UserStructureId);
            // The Where clause keeps slot 1 out of the list. Example: slots 1, 2 and 3 give two
            // view models, for slots 2 and 3.
            SlotList = new ObservableCollection<UserFactorySlotViewModel>(_userFactorySlotList.Where(x => x.Slot > 1).Select(x => CreateViewModel(x)));

            if (parameters.HintItemId > 0)
            {
                HintItemId = parameters.HintItemId;
            }
            else
            {
                HintItemId = UserModel.GetLastSelectedItem(UserStructure.UserStructureId);
            }

            InitRecipeList();

            UpdateUserGem();

            InitCurrentFactorySlot();

            // Weak subscriptions are registered with AddDisposable so their lifetime is tied to
            // this view model.
            AddDisposable(_userFactorySlotList.WeakSubscribe(OnUserFactorySlotCollectionChanged));

            AddDisposable(UserModel.UserData.WeakSubscribe(() => UserModel.UserData.UserGem, UpdateUserGem));

            _mvxSubscription = Subscribe<ItemCraftRecipeMessage>(AssignCraftItem);
            _onFocusStructureToken = Subscribe<FocusStructureMessage>(OnFocusStructure);

            // The first recipe is selected unconditionally so the panel always has a selection; a
            // positive hint then replaces it. If the hint is the first recipe's item, the second
            // call returns early because CurrentItem already matches.
            SelectItemCraftRecipe(RecipeList[0].Item.ItemId);

            if (HintItemId > 0)
            {
                SelectItemCraftRecipe(HintItemId, updateScroll: true);
            }

            // The current zoom is saved so DoClose can restore it after this panel forces a zoom
            // of 2.
            _previousZoomAmount = GameObject.FindGameObjectWithTag("CameraPivot").GetComponent<CameraController>().ZoomAmount;
            GameObject.FindGameObjectWithTag("CameraPivot").GetComponent<CameraController>().ZoomAmount = 2;

            // The boost button is shown only when GetUserStructureCountForBoost reports at least
            // one structure for the reduced crafting time boost.
            if (UserModel.GetUserStructureCountForBoost(OfflineBoostType.ReducedCraftingTime) > 0)
            {
                ShowBoostButton = true;
            }
            else
            {
                ShowBoostButton = false;
            }
            if (CurrentItemCraftRecipe != null)
            {
                // Same formula as UpdateItemInformation: the multiplier is taken off 1 and the
                // result scales CraftPeriod. Example: CraftPeriod 60 with a multiplier of 0.25
                // gives 60 × 0.75 = 45.
                var booster = 1 - UserModel.GetUserStructureBoostMultiplier(UserFactorySlot.StructureId, "speed_up");
                CurrentItemCraftTime = (int)Math.Round(CurrentItemCraftRecipe.CraftPeriod * booster);
            }

            UpdateFactoryPanelOpened(true);
            UserModel.UserData.ShowXPDisplay = false;
            // Slot updates from the model drive the display of crafts into slots above 1 through
            // OnUserFactorySlotUpdated.
            AddDisposable(UserModel.UserFactorySlotUpdated.WeakSubscribe(OnUserFactorySlotUpdated));
        }
        /// <summary>
        /// Stores the position supplied for a slot view model and raises IsCrafting; the vm
        /// argument is not read here.
        /// </summary>
        public void OnUserSlotUpdated(UserFactorySlotViewModel vm, Vector3 position)
        {
            CraftItemSpritePosition = position;
            IsCrafting = true;
        }
        /// <summary>
        /// A null view model stands for slot 1, which DoCraft marks by setting CurrentCrafting to
        /// null; slot 1's display lives on this class, so its own UpdateItemInformation runs
        /// instead.
        /// </summary>
        public void UpdateSlotVM(UserFactorySlotViewModel vm)
        {
            if (vm != null)
            {
                vm.UpdateItemInformation();
            }
            else
            {
                Debug.Log("Update default on animation done");
                UpdateItemInformation();
            }
        }
        /// <summary>
        /// Reacts only to updates for this structure and for slots above 1; slot 1 is covered by
        /// the ItemId subscription set up in InitCurrentFactorySlot. The matching view model
        /// becomes CurrentCrafting, is asked for its position and has its item hidden, and its
        /// index is kept in SlotIndex. An update for a slot not in SlotList changes nothing.
        /// </summary>
        private void OnUserFactorySlotUpdated(object sender, UserFactorySlotUpdatedEventArgs e)
        {
            if (e.StructureId != UserFactorySlot.StructureId)
            {
                return;
            }
            if (e.Slot == 1)
            {
                return;
            }
            for (int i = 0; i < SlotList.Count; i++)
            {
                UserFactorySlotViewModel vm = SlotList[i];
                if (vm.UserFactorySlot.Slot == e.Slot)
                {
                    CurrentCrafting = vm;
                    vm.GetPosition = true;
                    vm.HideItem();
                    SlotIndex = i;
                    break;
                }
            }
        }

        /// <summary>
        /// Keeps every recipe unlocked at the user's level plus only the first locked one in
        /// unlock-level order, so the player sees one upcoming recipe. Example: user level 5 and
        /// recipes unlocking at 1, 3, 6 and 8 give 1, 3 and 6.
        /// </summary>
        private void InitRecipeList()
        {
            var recipeList = UserModel.GetItemCraftRecipeListForStructure(Structure.StructureId).OrderBy(x => x.UnlockLevel);
            List<ItemCraftRecipe> result = new List<ItemCraftRecipe>();
            // Number of locked recipes still allowed into the list.
            int lockCount = 1;
            foreach (ItemCraftRecipe recipe in recipeList)
            {
                if (recipe.UnlockLevel > UserModel.UserData.UserLevel)
                {
                    if (lockCount > 0)
                    {
                        lockCount--;
                        result.Add(recipe);
                    }
                    else
                    {
                        continue;
                    }
                }
                else
                {
                    result.Add(recipe);
                }
            }
            RecipeList = new ObservableCollection<ItemCraftRecipeViewModel>(result.Select(x => CreateViewModel(x, HintItemId)));
        }

        /// <summary>
        /// Binds this panel to slot 1 of the structure and re-runs UpdateItemInformation whenever
        /// that slot's ItemId changes.
        /// </summary>
        private void InitCurrentFactorySlot()
        {
            UserFactorySlot = UserModel.GetUserFactorySlot(UserStructure.UserStructureId, 1);
            FactorySlot = UserModel.GetFactorySlot(Structure.StructureId, 1);

            // CurrentItemCraftRecipe is still null at this point during Init, so only the slot 1
            // fields are filled here.
            UpdateItemInformation();

            AddDisposable(UserFactorySlot.WeakSubscribe(() => UserFactorySlot.ItemId, UpdateItemInformation));
        }

        /// <summary>
        /// Handler shape for the weak property subscription on UserFactorySlot.ItemId.
        /// </summary>
        private void UpdateItemInformation(object sender, PropertyChangedEventArgs e)
        {
            UpdateItemInformation();
        }
        /// <summary>
        /// Shows slot 1 as idle on this view model without touching the model; DoCraft calls it
        /// when a craft goes into slot 1.
        /// </summary>
        public void HideItem()
        {
            FactorySlotRecipe = null;
            FactorySlotItem = null;
            CraftingText = "Idle";
        }
        /// <summary>
        /// The craft time shows the selected recipe with the speed_up boost applied. The remaining
        /// fields describe whatever slot 1 is producing now. When slot 1 is busy,
        /// CurrentItemCraftRecipe stays the selected recipe.
        /// </summary>
        private void UpdateItemInformation()
        {
            if (CurrentItemCraftRecipe != null)
            {
                var booster = 1 - UserModel.GetUserStructureBoostMultiplier(UserFactorySlot.StructureId, "speed_up");
                CurrentItemCraftTime = (int)Math.Round(CurrentItemCraftRecipe.CraftPeriod * booster);
            }
            // An ItemId above zero means slot 1 is busy; that id is passed to GetItemCraftRecipe,
            // and the recipe's ItemId then gives the item shown.
            if (UserFactorySlot.ItemId > 0)
            {
                FactorySlotRecipe = UserModel.GetItemCraftRecipe(UserFactorySlot.ItemId);
                FactorySlotItem = UserModel.GetItem(FactorySlotRecipe.ItemId);
                CraftingText = FactorySlotRecipe.ItemCraftText;
            }
            else
            {
                FactorySlotRecipe = null;
                FactorySlotItem = null;
                CraftingText = "Idle";
            }
            // Only structures whose type string is "factory" supply recipe text; any other type
            // shows an empty string.
            RecipeText = Structure.StructureType == "factory" ? (Structure as Factory).RecipeText : string.Empty;
        }

        #endregion

        #region commands

        private ICommand _factorySlotRushCommand;

        public ICommand FactorySlotRushCommand
        {
            get
            {
                // The command is created on first access and reused afterwards.
                return _factorySlotRushCommand ?? (_factorySlotRushCommand = new MvxCommand(RushCraftingFactorySlot));
            }
        }

        private Item _factorySlotItem;

        public Item FactorySlotItem
        {
            get { return _factorySlotItem; }
            set
            {
                _factorySlotItem = value;
                RaisePropertyChanged(() => FactorySlotItem);
            }
        }

        private ItemCraftRecipe _factorySlotRecipe;

        public ItemCraftRecipe FactorySlotRecipe
        {
            get { return _factorySlotRecipe; }
            set
            {
                _factorySlotRecipe = value;
                RaisePropertyChanged(() => FactorySlotRecipe);
            }
        }

        public FactorySlot FactorySlot { get; set; }

        private UserFactorySlot _userFactorySlot;

        public UserFactorySlot UserFactorySlot
        {
            get { return _userFactorySlot; }
            set
            {
                _userFactorySlot = value;
                RaisePropertyChanged(() => UserFactorySlot);
            }
        }


        private int _factorySlotRushGem;
        private float _previousZoomAmount;
        private int _requireGem;

        /// <summary>
        /// Rush cost scales with the work left on slot 1 and rounds up. Example: RushGem 10 at
        /// ProcessProgress 0.35 gives ceil(10 × 0.65) = ceil(6.5) = 7. FactorySlotRecipe is read,
        /// and it is only non-null while slot 1 holds an item.
        /// </summary>
        private void RushCraftingFactorySlot()
        {
            var recipe = UserModel.GetItemCraftRecipe(UserFactorySlot.ItemId);
            _factorySlotRushGem = (int)Math.Ceiling(FactorySlotRecipe.RushGem * (1f - UserFactorySlot.ProcessProgress));
            // During the factory crafting tutorial the player is granted the rush cost in gems
            // before the affordability check.
            if (UserModel.IsUserTutorialStarted(TutorialId.FactoryCrafting))
            {
                UserModel.EarnGem(_factorySlotRushGem, "RushTutorial");
            }



            if (UserModel.CanRushUserFactorySlot(UserFactorySlot.UserFactorySlotId, _factorySlotRushGem))
            {
                UserModel.RushUserFactorySlot(UserFactorySlot.UserFactorySlotId, _factorySlotRushGem);
                IMvxSound.Play("Rush");
            }
            else
            {
                var parameters = new IapProductPanelViewModel.Parameters();
                // The purchase panel asks for the shortfall only. Example: a cost of 7 with 3 gems
                // held requests 4.
                parameters.GemAmount = _factorySlotRushGem - UserModel.UserData.UserGem;
                parameters.ItemId = UserFactorySlot.ItemId;
                parameters.ActionType = "rush_generic";
                parameters.SelectedProductType = "gem";
                parameters.UpdateUIProcess = false;
                this.ShowViewModel<IapProductPanelViewModel>(parameters);
            }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #region helper methods

        /// <summary>
        /// Each child view model gets this panel as its parent and loads its own slot data from the
        /// id.
        /// </summary>
        private UserFactorySlotViewModel CreateViewModel(UserFactorySlot userFactorySlot)
        {
            var viewModel = new UserFactorySlotViewModel(this);
            viewModel.Init(new UserFactorySlotViewModel.Parameters
            {
                UserFactorySlotId = userFactorySlot.UserFactorySlotId
            });
            return viewModel;
        }

        /// <summary>
        /// Marks the recipe as hinted when its item matches the id passed in, which Init supplies
        /// from HintItemId.
        /// </summary>
        private ItemCraftRecipeViewModel CreateViewModel(ItemCraftRecipe itemCraftRecipe, int HintItemId)
        {
            var viewModel = new ItemCraftRecipeViewModel(this);
            viewModel.Init(new ItemCraftRecipeViewModel.Parameters
            {
                ItemId = itemCraftRecipe.ItemId,
                UserStructureId = UserStructure.UserStructureId,
                IsHinted = itemCraftRecipe.ItemId == HintItemId
            });
            return viewModel;
        }

        private ItemElementViewModel CreateViewModel(ItemCraftMaterial itemCraftMaterial)
        {
            var viewModel = new ItemElementViewModel();
            // Clicking a material re-runs UpdateCurrentSelectedUI, which re-checks whether the
            // current item can be crafted.
            viewModel.OnClickAction = () => UpdateCurrentSelectedUI();
            viewModel.Init(new BaseItemElementViewModel.Parameters
            {
                ItemId = itemCraftMaterial.MaterialItemId,
                RequireQuantity = itemCraftMaterial.Quantity
            });
            return viewModel;
        }

        #endregion

        #region recipe commands

        private ICommand _selectItemCraftRecipeCommand;

        public ICommand SelectItemCraftRecipeCommand
        {
            get
            {
                return _selectItemCraftRecipeCommand ?? (_selectItemCraftRecipeCommand =
                    new MvxCommand<int>(SelectItemCraftRecipe));
            }
        }

        /// <summary>
        /// Overload bound to SelectItemCraftRecipeCommand; it passes false for updateScroll.
        /// </summary>
        public void SelectItemCraftRecipe(int itemId)
        {
            SelectItemCraftRecipe(itemId, false);
        }

        /// <summary>
        /// Selecting fills the craft recipe and craft time, marks the matching recipe entry,
        /// rebuilds the material list, sets CanCraftCurrentItem and sets CurrentItem last. If any
        /// step throws, the exception is only logged and CurrentItem keeps its old value, so
        /// selecting the same id again redoes the whole update. The updateScroll argument is not
        /// read in this body.
        /// </summary>
        public void SelectItemCraftRecipe(int itemId, bool updateScroll)
        {
            try
            {
                // The tutorial dialog is published before the duplicate check, so it fires even
                // when the current item is selected again.
                if (UserModel.IsUserTutorialStarted(TutorialId.FactoryCrafting))
                {
                    Publish(new TutorialDialogMessage(this)
                    {
                        TutorialDialogName = "FactoryCrafting3"
                    });
                }
                if (CurrentItem != null && CurrentItem.ItemId == itemId)
                {
                    return;
                }
                CurrentItemCraftRecipe = UserModel.GetItemCraftRecipe(itemId);
                UpdateItemInformation();

                // If the id is not in RecipeList, for example a hint for a recipe beyond the first
                // locked one, no entry ends up selected.
                foreach (var vm in RecipeList)
                {
                    vm.IsSelected = vm.ItemCraftRecipe.ItemId == itemId;
                }
                var materialViewModels = new List<ItemElementViewModel>();
                var itemCraftMaterials = UserModel.GetItemCraftMaterialListForRecipe(itemId);

                foreach (var material in itemCraftMaterials)
                {
                    materialViewModels.Add(CreateViewModel(material));
                }

                MaterialList = new ObservableCollection<ItemElementViewModel>(materialViewModels);

                var item = UserModel.GetItem(itemId);

                CannotCraftItemReason reason;
                if (!UserModel.CanCraftItem(item.ItemId, UserStructure.UserStructureId, out reason))
                {
                    CanCraftCurrentItem = false;
                }
                else
                {
                    CanCraftCurrentItem = true;
                }

                CurrentItem = item;
            }
            catch (Exception ex)
            {
                Debug.Log("Exception:");
                Debug.Log("Message:" + ex.Message);
                Debug.LogException(ex);
            }
        }

        /// <summary>
        /// Re-runs the craftability check for the current item without rebuilding materials or
        /// recipe state.
        /// </summary>
        public void UpdateCurrentSelectedUI()
        {
            if (CurrentItem != null)
            {
                CannotCraftItemReason reason;
                if (!UserModel.CanCraftItem(CurrentItem.ItemId, UserStructure.UserStructureId, out reason))
                {
                    CanCraftCurrentItem = false;
                }
                else
                {
                    CanCraftCurrentItem = true;
                }
                // Self-assignment raises PropertyChanged for CurrentItem so bound views refresh
                // with the same item.
                CurrentItem = CurrentItem;
            }
            else
            {
                Debug.Log("No selected item?!");
            }
        }

        #endregion

        #region updating collections and values

        /// <summary>
        /// Model collection changes are marshalled to the main thread before SlotList is touched.
        /// Only additions are mirrored; any other action throws NotImplementedException inside the
        /// main-thread callback.
        /// </summary>
        private void OnUserFactorySlotCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            InvokeOnMainThread(() =>
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        SlotList.AddRange(e.NewItems.Cast<UserFactorySlot>().Select(x => CreateViewModel(x)));
                        break;
                    default:
                        throw new NotImplementedException(e.Action.ToString());
                }
            });
        }

        private void UpdateUserGem(object sender, PropertyChangedEventArgs e)
        {
            UpdateUserGem();
        }

        /// <summary>
        /// Copies the gem balance; Init calls it once and the weak subscription on UserData.UserGem
        /// calls it on every change.
        /// </summary>
        private void UpdateUserGem()
        {
            UserGem = UserModel.UserData.UserGem;
        }

        #endregion

        #region crafting commands

        private ICommand _checkCraftCommand;
        private ICommand _showUniversityPanelCommand;
        private bool _showBoostButton;

        public ICommand CheckCraftCommand
        {
            get
            {
                return _checkCraftCommand ?? (_checkCraftCommand = new MvxCommand(DoCheckCraft));
            }
        }

        /// <summary>
        /// A null CurrentItem or UserStructure only logs and returns. The failure reasons are bit
        /// flags checked in a fixed order (no free slot, a locked slot to buy, level, then
        /// materials), and only the first flag set produces an alert. Each alert branch subscribes
        /// the matching ButtonClickMessage handler before showing the alert.
        /// </summary>
        public void DoCheckCraft()
        {
            if (CurrentItem == null)
            {
                Debug.Log("current item is null!!!");
                return;
            }
            if (UserStructure == null)
            {
                Debug.Log("User structure is null!!!");
                return;
            }

            CannotCraftItemReason reason;
            if (!UserModel.CanCraftItem(CurrentItem.ItemId, UserStructure.UserStructureId, out reason))
            {
                if ((reason & CannotCraftItemReason.NoFreeSlot) != 0)
                {
                    _onButtonClickedToken = Subscribe<ButtonClickMessage>(ConfirmAlertMessage);
                    var alertViewModelParameter = new AlertViewModel.Parameters
                    {
                        Message = "All of your slots are occupied!",
                        ButtonTexts = "OK"
                    };

                    this.ShowViewModel<AlertViewModel>(alertViewModelParameter);
                }
                else if ((reason & CannotCraftItemReason.NoFreeSlotCanUnlock) != 0)
                {
                    _onButtonClickedToken = Subscribe<ButtonClickMessage>(ConfirmBuyUserFactorySlot);

                    // The price shown comes from GetFactorySlot for the locked slot's structure
                    // and slot number.
                    var userFactorySlot = UserModel.GetLockedUserFactorySlot(UserStructure.UserStructureId);
                    var nextFactorySlot = UserModel.GetFactorySlot(userFactorySlot.StructureId, userFactorySlot.Slot);
                    var alertViewModelParameter = new AlertViewModel.Parameters
                    {
                        Title = "No more free slots!",
                        Message = "Pay to unlock",
                        ConfirmButtonText = "[gem] " + nextFactorySlot.BuyGem.ToString()
                    };
                    this.ShowViewModel<AlertViewModel>(alertViewModelParameter);
                }
                else if ((reason & CannotCraftItemReason.NotEnoughLevel) != 0)
                {
                    _onButtonClickedToken = Subscribe<ButtonClickMessage>(ConfirmAlertMessage);
                    var alertViewModelParameter = new AlertViewModel.Parameters
                    {
                        Message = "You need level " + CurrentItemCraftRecipe.UnlockLevel.ToString() + " to craft this item",
                        ButtonTexts = "OK"
                    };
                    this.ShowViewModel<AlertViewModel>(alertViewModelParameter);
                }
                else if ((reason & CannotCraftItemReason.NotEnoughItem) != 0)
                {
                    // Builds comma-terminated lists of missing materials for the alert and sums
                    // their gem price. Example: needing 3 wood with 1 held at 2 gems each and 2
                    // ice with none held at 5 gems each gives "x 2,x 2," and 2 × 2 + 2 × 5 = 14
                    // gems.
                    var iconNames = string.Empty;
                    var iconTexts = string.Empty;
                    int requireGem = 0;
                    var requireMaterials = UserModel.GetItemCraftMaterialListForRecipe(CurrentItem.ItemId);


                    foreach (var material in requireMaterials)
                    {
                        var item = UserModel.GetItem(material.MaterialItemId);
                        var userItem = UserModel.GetUserItem(material.MaterialItemId);
                        // A material with no user item row counts as zero held.
                        var quantity = userItem == null ? 0 : userItem.Quantity;
                        if (quantity < material.Quantity)
                        {
                            iconNames += item.ItemSpriteName + ",";
                            iconTexts += ("x " + (material.Quantity - quantity).ToString()) + ",";
                            requireGem += (material.Quantity - quantity) * item.BuyGem;
                        }
                    }
                    _onButtonClickedToken = Subscribe<ButtonClickMessage>(ConfirmGemBuyItem);
                    var alertViewModelParameter = new AlertViewModel.Parameters
                    {
                        Message = "you need the following items to craft",
                        ItemSpriteNames = iconNames,
                        ItemIconTexts = iconTexts,
                        ConfirmButtonText = "Buy all for [gem] " + requireGem.ToString()
                    };
                    // Saved for ConfirmGemBuyItem, which spends this amount if the player
                    // confirms.
                    _requireGem = requireGem;
                    this.ShowViewModel<AlertViewModel>(alertViewModelParameter);
                }
            }
            else
            {
                // On success the craft starts, its sound plays and every recipe entry's selection
                // mark is cleared.
                DoCraft();
                PlayCraftingSfx(CurrentItem);
                foreach (var vm in RecipeList)
                {
                    vm.IsSelected = false;
                }
            }
        }
        public ICommand ShowUniversityPanelCommand
        {
            get
            {
                return _showUniversityPanelCommand ?? (_showUniversityPanelCommand = new MvxCommand(ShowUniversityPanel));
            }
        }

        public bool ShowBoostButton
        {
            get { return _showBoostButton; }
            set
            {
                _showBoostButton = value;
                RaisePropertyChanged(() => ShowBoostButton);
            }
        }

        public void ShowUniversityPanel()
        {
            this.ShowViewModel<UniversityPanelViewModel>();
        }

        /// <summary>
        /// Slot view model being displayed for the latest craft into a slot above 1; null when the
        /// craft went to slot 1.
        /// </summary>
        public UserFactorySlotViewModel CurrentCrafting { get; set;}
        private bool _isCrafting;
        /// <summary>
        /// Set true when a craft display starts, either in DoCraft for slot 1 or in
        /// OnUserSlotUpdated for other slots; this class never sets it false.
        /// </summary>
        public bool IsCrafting
        {
            get { return _isCrafting; }
            set 
            { 
                _isCrafting = value;
                RaisePropertyChanged(() => IsCrafting);
            }
        }

        private ICommand _craftCommand;
        private ICommand _purchaseGemCommand;

        public ICommand CraftCommand
        {
            get
            {
                // This command calls DoCraft directly, without the CanCraftItem checks made by
                // DoCheckCraft.
                return _craftCommand ?? (_craftCommand = new MvxCommand(DoCraft));
            }
        }


        /// <summary>
        /// Does nothing when no slot has status "empty". The branch is chosen from the first empty
        /// slot found before CraftItem runs; when that is slot 1, this panel hides its own slot
        /// display and flags a craft to the default slot, while crafts into other slots reach the
        /// view through OnUserFactorySlotUpdated.
        /// </summary>
        private void DoCraft()
        {
            CraftToDefault = false;
            var availableSlots = _userFactorySlotList.FirstOrDefault(x => x.Status == "empty");
            if (availableSlots != null)
            {
                UserModel.CraftItem(CurrentItem.ItemId, UserStructure.UserStructureId);
                if (UserModel.IsUserTutorialStarted(TutorialId.FactoryCrafting))
                {
                    Publish(new TutorialDialogMessage(this)
                    {
                        TutorialDialogName = "FactoryCrafting4"
                    });
                }
                if (availableSlots.Slot == 1)
                {
                    CraftToDefault = true;
                    CurrentCrafting = null;
                    IsCrafting = true;
                    HideItem();
                }
                // Re-raises PropertyChanged so bindings refresh after the craft.
                CurrentItem = CurrentItem;
            }
        }
        /// <summary>
        /// Only items of type "crafted" play a sound; a sound already playing is stopped first so
        /// it restarts from the beginning.
        /// </summary>
        private void PlayCraftingSfx(Item item)
        {
            if (item.ItemType != "crafted")
                return;
            if (IMvxSound.IsPlaying(item.CraftingSfx))
            {
                IMvxSound.Stop(item.CraftingSfx);
            }
            IMvxSound.Play(item.CraftingSfx);
        }


        /// <summary>
        /// Unsubscribes first so the handler runs once per alert. On Confirm it reads the current
        /// locked slot again, buys it if affordable, or opens the purchase panel for the gem
        /// shortfall.
        /// </summary>
        private void ConfirmBuyUserFactorySlot(ButtonClickMessage message)
        {
            Unsubscribe(_onButtonClickedToken);
            if (message.ButtonAction == "Confirm")
            {
                var userFactorySlot = UserModel.GetLockedUserFactorySlot(UserStructure.UserStructureId);
                var nextFactorySlot = UserModel.GetFactorySlot(userFactorySlot.StructureId, userFactorySlot.Slot);

                if (UserModel.CanBuyUserFactorySlot(userFactorySlot.UserFactorySlotId))
                {
                    UserModel.BuyUserFactorySlot(userFactorySlot.UserFactorySlotId);
                }
                else
                {
                    var parameters = new IapProductPanelViewModel.Parameters();
                    parameters.GemAmount = nextFactorySlot.BuyGem - UserModel.UserData.UserGem;
                    parameters.ActionType = "buy_slot";
                    parameters.SelectedProductType = "gem";
                    parameters.UpdateUIProcess = false;
                    this.ShowViewModel<IapProductPanelViewModel>(parameters);
                }
            }
        }

        /// <summary>
        /// Alerts with only an OK button need nothing beyond releasing the subscription.
        /// </summary>
        private void ConfirmAlertMessage(ButtonClickMessage message)
        {
            Unsubscribe(_onButtonClickedToken);

        }

        /// <summary>
        /// On Confirm with enough gems, each material still short is bought with gems, the
        /// purchases are logged, and the craft starts if a slot is empty. Without enough gems, the
        /// purchase panel is asked for the difference between _requireGem and the current balance.
        /// </summary>
        private void ConfirmGemBuyItem(ButtonClickMessage message)
        {
            Unsubscribe(_onButtonClickedToken);

            if (message.ButtonAction == "Confirm")
            {
                if (UserModel.CanSpendGem(_requireGem))
                {
                    // Logging is queued to the main thread, while the purchases below run right
                    // away on the current thread.
                    InvokeOnMainThread(() => IStatisticsService.LogGemUse(StatisticsService.GemAction.buyAll, _requireGem, string.Empty, 0, CurrentItem.ItemSpriteName, string.Empty));

                    var requireMaterials = UserModel.GetItemCraftMaterialListForRecipe(CurrentItem.ItemId);

                    foreach (var material in requireMaterials)
                    {
                        var item = UserModel.GetItem(material.MaterialItemId);
                        var userItem = UserModel.GetUserItem(material.MaterialItemId);
                        // Shortfalls are computed again from current inventory rather than reused
                        // from the alert.
                        var quantity = userItem == null ? 0 : userItem.Quantity;
                        if (quantity < material.Quantity)
                        {
                            // Declared inside the loop so each logging lambda queued on the main
                            // thread captures its own value.
                            var quantityChange = material.Quantity - quantity;
                            InvokeOnMainThread(() => IStatisticsService.LogIapActionSequence("gem", 0, "buy_" + quantityChange.ToString() + "_" + item.ItemSpriteName + "_for_craft_" + CurrentItem.ItemSpriteName, item.BuyGem * quantityChange, string.Empty));
                            UserModel.BuyItemWithGem(material.MaterialItemId, material.Quantity - quantity);
                        }
                    }


                    // The empty slot is looked for after buying; without one, the bought materials
                    // are kept and nothing is crafted.
                    var availableSlots = _userFactorySlotList.FirstOrDefault(x => x.Status == "empty");
                    if (availableSlots != null)
                    {
                        DoCraft();
                        PlayCraftingSfx(CurrentItem);
                        foreach (var vm in RecipeList)
                        {
                            vm.IsSelected = false;
                        }
                    }
                }
                else
                {
                    var parameters = new IapProductPanelViewModel.Parameters();
                    parameters.GemAmount = _requireGem - UserModel.UserData.UserGem;
                    parameters.ActionType = "buy_all_item";
                    parameters.SelectedProductType = "gem";
                    parameters.UpdateUIProcess = false;
                    this.ShowViewModel<IapProductPanelViewModel>(parameters);
                }
            }
        }

        #endregion

        /// <summary>
        /// Crafts the item named in an ItemCraftRecipeMessage into the structure when any slot is
        /// empty and clears the selection; unlike DoCheckCraft, it does not call CanCraftItem.
        /// </summary>
        private void AssignCraftItem(ItemCraftRecipeMessage message)
        {
            var availableSlots = _userFactorySlotList.FirstOrDefault(x => x.Status == "empty");
            if (availableSlots != null)
            {
                UserModel.CraftItem(message.ItemId, UserStructure.UserStructureId);
                CurrentItem = null;
            }
        }

        /// <summary>
        /// Focusing a structure elsewhere closes this panel.
        /// </summary>
        private void OnFocusStructure(FocusStructureMessage message)
        {
            DoClose();
        }

        /// <summary>
        /// While the factory crafting tutorial runs, the panel refuses to close (returns false)
        /// until GetUserFactoryItemByItemId finds the item named "Ice", and then publishes the next
        /// tutorial dialog. On close it stores the selected item with UpdateLastSelectedItem, which
        /// Init falls back to through GetLastSelectedItem, releases the two messenger tokens,
        /// restores the camera zoom saved in Init and clears the panel flags.
        /// </summary>
        protected override bool DoClose()
        {
            if (UserModel.IsUserTutorialStarted(TutorialId.FactoryCrafting))
            {
                var item = UserModel.GetUserFactoryItemByItemId(UserModel.GetItem("Ice").ItemId);
                if (item != null)
                {
                    Publish(new TutorialDialogMessage(this)
                    {
                        TutorialDialogName = "FactoryCrafting6"
                    });
                }
                else
                {
                    return false;
                }
            }
            if (CurrentItem != null)
            {
                UserModel.UpdateLastSelectedItem(UserStructure.UserStructureId, CurrentItem.ItemId);
            }
            Unsubscribe(_mvxSubscription);
            Unsubscribe(_onFocusStructureToken);
            base.DoClose();
            GameObject.FindGameObjectWithTag("CameraPivot").GetComponent<CameraController>().ZoomAmount = _previousZoomAmount;
            UpdateFactoryPanelOpened(false);
            UpdatePanelHideMainMenu(false);
            UpdateUIPanelOpened(false);
            return true;
        }
        #region IAP Commands

        public ICommand PurchaseGemCommand
        {
            get { return _purchaseGemCommand ?? (_purchaseGemCommand = new MvxCommand(DoPurchaseGem)); }
        }

        /// <summary>
        /// Opens the purchase panel on the gem product type without a required amount.
        /// </summary>
        public void DoPurchaseGem()
        {
            var parameters = new IapProductPanelViewModel.Parameters();
            parameters.SelectedProductType = "gem";
            this.ShowViewModel<IapProductPanelViewModel>(parameters);
        }

        #endregion
    }
}
