/*
 * Drives one item cell in the storage grid. A click either finishes the factory-crafting tutorial,
 * if that tutorial has started, or logs the click and opens the discard item panel for this item.
 * DoDiscard shows a confirmation alert and listens for its button click. ConfirmDiscard then
 * spends the whole held quantity if "OK" was pressed. DiscardMode mirrors the parent panel's flag,
 * copied in Init and whenever UpdateDiscardMode is called.
 */
using System;
using System.Linq.Expressions;

using UnityEngine;

using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.ViewModels;

using LanteFen.Messages;
using LanteFen.Models.DB;
using LanteFen.Services;

namespace LanteFen.ViewModels
{
    public class StorageItemElementViewModel : BaseItemElementViewModel
    {
        /// <summary>
        /// Holds the button-click subscription from DoDiscard until ConfirmDiscard receives a
        /// message.
        /// </summary>
        private MvxSubscriptionToken _onButtonClickedToken;
        private bool _discardMode;
        
        public StorageItemElementViewModel(StoragePanelViewModel parent)
        {
            Parent = parent;
        }

        public StoragePanelViewModel Parent { get; set; }
        
        public bool DiscardMode
        {
            get { 
                return _discardMode;
            }
            set {
                _discardMode = value;
                // Change notification is raised on every set, even when the value is unchanged.
                RaisePropertyChanged(() => DiscardMode);
            }
        }

        public override void Init(BaseItemElementViewModel.Parameters parameters)
        {
            base.Init(parameters);
            
            // dirty but alternative way to mvvm bindable property
            UpdateDiscardMode();
        }
        
        protected override void DoClick()
        {
            /* tutorial start */
            if (UserModel.IsUserTutorialStarted(TutorialId.FactoryCrafting))
            {
                // A started tutorial uses up the click: the tutorial is finished and no panel
                // opens.
                UserModel.FinishUserTutorial(TutorialId.FactoryCrafting);
                return;
            }
            /* tutorial end */
            
            InvokeOnMainThread(() =>
            {
                /* log */
                IStatisticsService.LogItemIconClicked(Item.ItemName);
                /* log */
            });

            UnityEngine.Debug.Log("New storage UI");
            this.ShowViewModel< DiscardItemPanelViewModel > (new DiscardItemPanelViewModel.Parameters(){
				ItemId = base.Item.ItemId
			}, false);
        }

        public void DoDiscard()
        {
            // The alert appears only when at least one item is held and the full quantity can be
            // spent.
            if (UserItem.Quantity > 0 && UserModel.CanSpendItem(Item.ItemId, UserItem.Quantity))
            {
                _onButtonClickedToken = this.Subscribe<ButtonClickMessage>(ConfirmDiscard);

                AlertViewModel.Parameters alertParameters = new AlertViewModel.Parameters();
                alertParameters.Message = "Discard all " + Item.PluralName + " ?";
                alertParameters.ButtonTexts = "Cancel,OK";
                
                ShowViewModel<AlertViewModel>(alertParameters, false);
            }
        }

        private void ConfirmDiscard(ButtonClickMessage message)
        {
            // The first button message ends the subscription, whichever button was pressed.
            Unsubscribe(_onButtonClickedToken);

            string buttonAction = message.ButtonAction;

            if (buttonAction == "OK")
            {
                UserModel.SpendItem(Item.ItemId, UserItem.Quantity);

                InvokeOnMainThread(() =>
                {
                    /* log */
                    IStatisticsService.LogDiscard(Item.ItemSpriteName, UserItem.Quantity);
                    /* log */
                });
            }
        }
        
        public void UpdateDiscardMode()
        {
            // Parent must be set; the parent's current value is copied once per call.
            DiscardMode = Parent.DiscardMode;
        }
    }
}
