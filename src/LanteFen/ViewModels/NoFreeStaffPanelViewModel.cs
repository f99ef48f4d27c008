/*
 * Lets the player pay gems to end one guest's interaction early and then assign an interaction to
 * the guest who is waiting. Init reads the parameters and decides whether the close and quest
 * buttons show. It computes the rush cost from the time left on the fastest guest's interaction
 * and looks up the character of the given staff member. Button 0 works out the cost again at click
 * time. It then either stops the staff animation, rushes the interaction, spends the gems and
 * assigns the waiting guest, or closes and opens the gem store. Any other button opens the quest
 * panel, and closing publishes a Close button message.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

using Cirrious.CrossCore;
using UnityEngine;

using LanteFen.Messages;
using LanteFen.Models;
using LanteFen.Models.DB;

using Cirrious.MvvmCross.Localization;


using Cirrious.MvvmCross.ViewModels;
using Cirrious.CrossCore.IoC;
using Cirrious.CrossCore.Exceptions;

namespace LanteFen.ViewModels
{
    public class NoFreeStaffPanelViewModel : BaseViewModel
    {
        public NoFreeStaffPanelViewModel()
            : base()
        {
        }

        #region Properties

        /// <summary>
        /// Button labels; Init reads only their Count to decide ShowCloseButton, and
        /// ButtonTextAtIndex indexes into them.
        /// </summary>
        private Collection<string> _buttonTexts = new Collection<string>();

        public Collection<string> ButtonTexts
        {
            get { return _buttonTexts; }
            set
            {
                _buttonTexts = value;
            }
        }

        private Collection<string> _uiIconTexts = new Collection<string>();

        public Collection<string> UIIconTexts
        {
            get { return _uiIconTexts; }
            set
            {
                _uiIconTexts = value;
            }
        }

        private Collection<string> _itemSpriteNames = new Collection<string>();

        public Collection<string> ItemSpriteNames
        {
            get { return _itemSpriteNames; }
            set
            {
                _itemSpriteNames = value;
            }
        }

        private Collection<string> _itemIconTexts = new Collection<string>();

        public Collection<string> ItemIconTexts
        {
            get { return _itemIconTexts; }
            set
            {
                _itemIconTexts = value;
            }
        }

        private string _confirmButtonText;

        public string ConfirmButtonText
        {
            get { return _confirmButtonText; }
            set
            {
                _confirmButtonText = value;
                RaisePropertyChanged<string>(() => ConfirmButtonText);
            }
        }

        private bool _large;

        public bool Large
        {
            get { return _large; }
            set
            {
                _large = value;
                RaisePropertyChanged<bool>(() => Large);
            }
        }

        private string _message;

        /// <summary>
        /// Unlike ConfirmButtonText, Large and ShowCloseButton, this setter raises no change
        /// notification, so a later value reaches a bound view only when the view reads it again.
        /// </summary>
        public string Message
        {
            get { return _message; }
            set
            {
                _message = value;
            }
        }

        private string _title;

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
            }
        }

        private bool _showCloseButton;

        public bool ShowCloseButton
        {
            get { return _showCloseButton; }
            set
            {
                _showCloseButton = value;
                RaisePropertyChanged<bool>(() => ShowCloseButton);
            }
        }

        /// <summary>
        /// User character whose interaction is rushed; it is filled from Parameters.FastestGuestId,
        /// not from Parameters.GuestID.
        /// </summary>
        private int GuestID;

        private bool _showQuestButton;

        public bool ShowQuestButton
        {
            get { return _showQuestButton; }
            set
            {
                _showQuestButton = value;
                RaisePropertyChanged<bool>(() => ShowQuestButton);
            }
        }

        private int _rushCost;

        public int RushCost
        {
            get { return _rushCost; }
            set
            {
                _rushCost = value;
                RaisePropertyChanged<int>(() => RushCost);
            }
        }

        public Character Staff
        {
            get;
            set;
        }

        /// <summary>
        /// The guest waiting to be served, from Parameters.GuestID; it is given an interaction only
        /// after a successful rush.
        /// </summary>
        private int CurrentGuestID;

        /// <summary>
        /// Holds UpdateUIProcess so DoClose knows whether to clear the panel-opened flag.
        /// </summary>
        private bool _updateUI;

        private ButtonClickMessage _buttonClickMessage;

        public class Parameters : BaseViewModelParameters
        {
            /// <summary>
            /// The close button is requested by default, but Init can still hide it depending on
            /// ButtonTexts.Count.
            /// </summary>
            public Parameters()
            {
                this.ShowCloseButton = true;
            }

            public bool Large
            {
                get;
                set;
            }

            public string Title
            {
                get;
                set;
            }

            public string Message
            {
                get;
                set;
            }

            public bool ShowCloseButton
            {
                get;
                set;
            }

            public string ButtonTexts
            {
                get;
                set;
            }

            public string UIIconTexts
            {
                get;
                set;
            }

            public string ItemSpriteNames
            {
                get;
                set;
            }

            public string ItemIconTexts
            {
                get;
                set;
            }

            public string ConfirmButtonText
            {
                get;
                set;
            }

            public int FastestGuestId
            {
                get;
                set;
            }

            public int RushCost
            {
                get;
                set;
            }

            public int GuestID
            {
                get;
                set;
            }

            public int StaffID
            {
                get;
                set;
            }
        }

        /// <summary>
        /// All steps run inside one try block, so a failure part way, such as a missing guest
        /// interaction, is logged and the properties set after it keep their defaults; the panel is
        /// still created.
        /// </summary>
        public void Init(Parameters parameters)
        {
            try
            {
                _updateUI = parameters.UpdateUIProcess;
                // Only the update-UI flow subscribes to the close-panel message, and DoClose
                // clears the opened flag only in that flow.
                if (parameters.UpdateUIProcess)
                {
                    SubscribeClosePanelMessage();
                }
                Large = parameters.Large;
                Message = parameters.Message;
                Title = parameters.Title;
                ConfirmButtonText = parameters.ConfirmButtonText;
                Mvx.TaggedTrace(this.GetType().Name, "ButtonTexts.Count={0} parameters.ShowCloseButton={1} result={2}", ButtonTexts.Count, parameters.ShowCloseButton, (ButtonTexts.Count == 0 || ((ButtonTexts.Count != 2) && (parameters.ShowCloseButton))));
                // This is true when there are no button texts; otherwise it is true only when the
                // count isn't 2 and the caller asked for it. Count 0 gives true, count 2 gives
                // false, and count 3 follows parameters.ShowCloseButton.
                ShowCloseButton = ButtonTexts.Count == 0 || ((ButtonTexts.Count != 2) && (parameters.ShowCloseButton));

                GuestID = parameters.FastestGuestId;
                CurrentGuestID = parameters.GuestID;
                Debug.LogError("Checking Quest");


                // The quest button shows once quest 412 is finished or rewarded, and hides again
                // only when quests 408, 410 and 409 are all finished or rewarded; while 412 is
                // not, it stays hidden.
                if (UserModel.IsUserQuestFinishedOrRewarded(412))
                {
                    ShowQuestButton = true;
                    bool stage1 = false;
                    bool stage2 = false;
                    bool stage3 = false;
                    stage1 = UserModel.IsUserQuestFinishedOrRewarded(408);
                    stage2 = UserModel.IsUserQuestFinishedOrRewarded(410);
                    stage3 = UserModel.IsUserQuestFinishedOrRewarded(409);

                    if (stage1)
                    {
                        if (stage2)
                        {
                            if (stage3)
                            {
                                ShowQuestButton = false;
                            }
                        }
                    }
                }
                else
                {
                    ShowQuestButton = false;
                }
                Debug.LogError("Getting temp");
                // The cost and Staff both depend on the fastest guest; if that user character is
                // missing, RushCost and Staff keep their previous values.
                var temp = UserModel.GetUserCharacter(GuestID);
                if(temp != null)
                {
                    var gi = UserModel.GetGuestInteraction(temp.GuestInteractionId);
                    
                    // progress is the share of the interaction period still left. With progress
                    // 0.5 and InteractRush 10 the cost rounds to 5; a result such as 0.1 × 10 = 1
                    // is raised to the minimum of 2.
                    float progress = (temp.InteractEndGameTime - UserModel.CurrentGameTime) / gi.InteractPeriod;
                    var cost = (int)Math.Round(gi.InteractRush * progress);
                    if(cost < 2)
                    {
                        cost = 2;
                    }
                    RushCost = cost;
                    Debug.LogError("Staff user id:"+parameters.StaffID);
                    // Staff is the character definition found through the StaffID user character's
                    // CharacterId, not the user character itself.
                    var staffuserChar = UserModel.GetUserCharacter(parameters.StaffID);
                    Staff = UserModel.GetCharacter(staffuserChar.CharacterId);
                }
                else
                {
                    Debug.LogError("Showing NoFree staff Fucked !!!!!!");
                }
                
            } 
            catch(Exception ex)
            {
                Debug.LogError("FUCKED like hell");
                Debug.LogException(ex);
            }

        }

        #endregion

        /// <summary>
        /// An index outside the collection throws ArgumentOutOfRangeException from the Collection
        /// indexer.
        /// </summary>
        public string ButtonTextAtIndex(int i)
        {
            return ButtonTexts[i];
        }

        #region Commands

        private ICommand _itemButtonClickCommand;

        public ICommand ItemButtonClickCommand
        {
            get
            {
                // Created on first read and reused, so every binding gets the same command
                // instance.
                _itemButtonClickCommand = _itemButtonClickCommand ?? new MvxCommand<int>(OnItemButtonClick);
                return _itemButtonClickCommand;
            }
        }

        /// <summary>
        /// Only logs the index; it changes no state.
        /// </summary>
        private void OnItemButtonClick(int buttonIndex)
        {
            Debug.Log("Button click index:" + buttonIndex);
        }

        private ICommand _buttonClickCommand;

        public ICommand ButtonClickCommand
        {
            get
            {
                _buttonClickCommand = _buttonClickCommand ?? new MvxCommand<int>(OnButtonClick);
                return _buttonClickCommand;
            }
        }


        /// <summary>
        /// Index 0 is the rush button; every other index goes to the quest panel.
        /// </summary>
        private void OnButtonClick(int buttonIndex)
        {
            if(buttonIndex == 0)
            {
                var gi = UserModel.GetUserCharacter(GuestID);
                var item = UserModel.GetGuestInteraction(gi.GuestInteractionId);
                // The cost is computed again with the same formula as Init, so it reflects the
                // time passed since the panel opened and can be lower than the RushCost on
                // display.
                float progress = (gi.InteractEndGameTime - UserModel.CurrentGameTime) / item.InteractPeriod;
                var cost = (int)Math.Round(item.InteractRush * progress);
                if (cost < 2)
                {
                    cost = 2;
                }
                // The stop message goes out before the rush and gems are spent after it. The
                // waiting guest CurrentGuestID is assigned last, and then the panel closes.
                if (UserModel.CanSpendGem(cost))
                {
                    //Stop this Staff
                    var msg = new StaffStopAnimationMessage(this);
                    msg.StaffUserCharacterId = gi.StaffUserCharacterId;
                    Publish(msg);

                    //Finishes early
                    UserModel.RushGuestInteraction(GuestID);
                    //Spend gem
                    UserModel.SpendGem(cost, "RushInteraction");
                    
                    Debug.LogError("Assigning staff to next!!!");
                    UserModel.AssignGuestInteraction(CurrentGuestID);
                    CloseCommand.Execute(null);
                }
                else
                {
                    // Not enough gems: this panel closes first, then the gem store opens
                    // non-modally.
                    CloseCommand.Execute(null);
                    this.ShowViewModel<IapProductPanelViewModel>(new IapProductPanelViewModel.Parameters() { SelectedProductType = "gem" }, showAsModal:false);
                }
            }
            else
            {
                // Closes through DoClose directly, so the Close message is published before the
                // quest panel opens.
                DoClose();
                Debug.Log("Checking quest!!!!");
                this.ShowViewModel<QuestPanelViewModel>(new QuestPanelViewModel.Parameters() { AnimatePanel = true }, showAsModal: false);
            }
        }

        private ICommand _confirmButtonClickCommand;

        public ICommand ConfirmButtonClickCommand
        {
            get
            {
                _confirmButtonClickCommand = _confirmButtonClickCommand ?? new MvxCommand(OnConfirmButtonClick);
                return _confirmButtonClickCommand;
            }
        }

        private void OnConfirmButtonClick()
        {
            _buttonClickMessage = new ButtonClickMessage(this) { ButtonIndex = 0, ButtonAction = "Confirm" };
            CloseCommand.Execute(null);
        }

        /// <summary>
        /// Returns true whatever base.DoClose returns. Every call publishes a ButtonClickMessage
        /// with index 0 and action Close.
        /// </summary>
        protected override bool DoClose()
        {
            Debug.LogError("Closing the panel");
            base.DoClose();
            if(_updateUI)
            {
                UpdateUIPanelOpened(false);
            }
            var msg = new ButtonClickMessage(this) { ButtonIndex = 0, ButtonAction = "Close" };
            Publish(msg);
            Debug.LogError("Done closing");
            return true;
        }


        #endregion
    }
}
