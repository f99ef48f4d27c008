/*
 * Shows which currency the player lacks, how much, and for what action, and offers to buy more.
 * Init copies the shortfall and action type, looks up the structure and its rating or the item
 * given by id, and builds the title and description text. GoCommand closes the panel and opens the
 * in-app product panel on the coin or gem tab. In the update-UI flow it also publishes a camera
 * tap, listens for the close-panel message and clears the panel-opened flag on close.
 */
using System.ComponentModel;
using System.Windows.Input;


using LanteFen.Messages;

using LanteFen.Models;
using LanteFen.Models.DB;

using Cirrious.MvvmCross.Localization;


using Cirrious.MvvmCross.ViewModels;
using Cirrious.CrossCore.IoC;

namespace LanteFen.ViewModels
{
    public class NotEnoughCurrencyPanelViewModel : BaseViewModel
    {

        public NotEnoughCurrencyPanelViewModel() : base()
        {

        }

        #region Properties

        public int CoinAmount
        {
            get;
            set;
        }

        public int GemAmount
        {
            get;
            set;
        }

        public Item Item
        {
            get;
            set;
        }

        public Structure Structure
        {
            get;
            set;
        }

        public StructureRating StructureRating
        {
            get;
            set;
        }

        public StorageCapacityRating StorageCapacityRating
        {
            get;
            set;
        }

        public string TitleText
        {
            get;
            set;
        }

        public string DescriptionText
        {
            get;
            set;
        }

        public string ActionType
        {
            get;
            set;
        }

        /// <summary>
        /// Holds Parameters.UpdateUIProcess; it decides whether the store panel opens modally and
        /// whether DoClose clears the panel-opened flag.
        /// </summary>
        private bool _updateUI;

        public class Parameters : BaseViewModelParameters
        {
            public Parameters()
                : base()
            {
            }


            public int CoinAmount
            {
                get;
                set;
            }

            public int GemAmount
            {
                get;
                set;
            }

            public int StructureId
            {
                get;
                set;
            }

            public int Rating
            {
                get;
                set;
            }

            public int ItemId
            {
                get;
                set;
            }

            public string ActionType
            {
                get;
                set;
            }
        }

        public void Init(Parameters parameters)
        {
            if (parameters.UpdateUIProcess)
            {
                // Only in the update-UI flow, the camera tap is published before the close-panel
                // subscription.
                Publish(new CameraTapMessage(this));
                SubscribeClosePanelMessage();
            }
            _updateUI = parameters.UpdateUIProcess;
            CoinAmount = parameters.CoinAmount;
            GemAmount = parameters.GemAmount;
            ActionType = parameters.ActionType;

            // A positive StructureId wins over ItemId. With neither set, Structure and Item stay
            // null, so only actions that don't name a structure can be described.
            if (parameters.StructureId > 0)
            {
                Structure = UserModel.GetStructure(parameters.StructureId);
                StructureRating = UserModel.GetStructureRating(parameters.StructureId, parameters.Rating);
            }
            else if (parameters.ItemId > 0)
            {
                Item = UserModel.GetItem(parameters.ItemId);
            }

            UpdateDisplayText();
        }
        #endregion
        #region Methods
        private void UpdateDisplayText()
        {
            // Coins take priority, so with both amounts positive only the coin shortfall is shown.
            // With neither, TitleText stays unset and DescriptionText becomes just the suffix,
            // because appending to a null string yields the suffix alone.
            if (CoinAmount > 0)
            {
                TitleText = "Need more coins";
                DescriptionText = "[coin] " + CoinAmount;
            }
            else if (GemAmount > 0)
            {
                TitleText = "Need more gems";
                DescriptionText = "[gem] " + GemAmount;
            }

            // Cases that use Structure.DisplayName need a positive StructureId in Init, or
            // Structure is null. Example: CoinAmount 150 with "upgrade" gives "[coin] 150 needed
            // to upgrade the " followed by the display name, and an unknown action only appends "
            // needed".
            switch (ActionType)
            {
                case "build":
                    DescriptionText += " needed to buy the " + Structure.DisplayName;
                    break;
                case "rush_build":
                    DescriptionText += " needed to rush building the " + Structure.DisplayName;
                    break;
                case "upgrade":
                    DescriptionText += " needed to upgrade the " + Structure.DisplayName;
                    break;
                case "rush_upgrade":
                    DescriptionText += " needed to rush upgrading the " + Structure.DisplayName;
                    break;
                case "rush_search":
                    DescriptionText += " needed to rush search the " + Structure.DisplayName;
                    break;
                case "rush_interaction":
                    DescriptionText += " needed to rush the interaction";
                    break;
                case "upgrade_storage":
                    DescriptionText += " needed to expand your Storage";
                    break;
                case "buy_one_item":
                    DescriptionText += " needed to buy this";
                    break;
                case "buy_all_item":
                    DescriptionText += " needed for the items";
                    break;
                case "restock_guest":
                    DescriptionText += " needed to restock and serve this";
                    break;
                case "rush_order_board_order":
                    DescriptionText += " needed to rush this order";
                    break;
                case "buy_slot":
                    DescriptionText += " needed to buy this slot";
                    break;
                case "buy_land":
                    DescriptionText += " needed to unlock this land";
                    break;
                case "currency_task":
                    DescriptionText += " needed to complete this task";
                    break;
                case "rush_generic":
                    DescriptionText += " needed to rush this";
                    break;
                default:
                    DescriptionText += " needed";
                    break;
            }
        }

        private ICommand _goCommand;

        public ICommand GoCommand
        {
            get
            {
                return _goCommand ?? (_goCommand = new MvxCommand(DoGo));
            }
        }

        /// <summary>
        /// Closes first, then opens the store. Any positive CoinAmount selects the coin tab;
        /// everything else, including zero amounts, selects the gem tab. The store inherits
        /// UpdateUIProcess and is modal only in that flow.
        /// </summary>
        private void DoGo()
        {
            DoClose();

            if (CoinAmount > 0)
            {
                this.ShowViewModel<IapProductPanelViewModel>(
                    new IapProductPanelViewModel.Parameters()
                    {
                        SelectedProductType = "coin",
                        UpdateUIProcess = _updateUI,
                    },
                    showAsModal: _updateUI);
            }
            else
            {
                this.ShowViewModel<IapProductPanelViewModel>(
                    new IapProductPanelViewModel.Parameters()
                    {
                        SelectedProductType = "gem",
                        UpdateUIProcess = _updateUI,
                    },
                    showAsModal: _updateUI);
            }
        }

        /// <summary>
        /// Returns true whatever base.DoClose returns.
        /// </summary>
        protected override bool DoClose()
        {
            base.DoClose();
            if (_updateUI)
            {
                UpdateUIPanelOpened(false);
            }
            return true;
        }

        #endregion
    }
}
