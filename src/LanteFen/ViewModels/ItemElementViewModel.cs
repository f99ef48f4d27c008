/*
 * A clickable item element that, after a click, waits for a CloseBuyPanelMessage and then runs
 * OnClickAction if one was set.
 */
using System;
using LanteFen.Models.DB;
using UnityEngine;
using LanteFen.Messages;
using Cirrious.MvvmCross.Plugins.Messenger;

namespace LanteFen.ViewModels
{
    public class ItemElementViewModel : BaseItemElementViewModel
    {
        public ItemElementViewModel()
        {
        }

        public Action OnClickAction;

        MvxSubscriptionToken _onClosePanelToken;

        protected override void DoClick()
        {
            Debug.Log("Item Do click");
            // The subscription is made on every click and dropped again by OnCloseBuyPanel, so the
            // action runs once per close message received.
            _onClosePanelToken = this.Subscribe<CloseBuyPanelMessage>(OnCloseBuyPanel);
            base.DoClick();
        }
        void OnCloseBuyPanel(CloseBuyPanelMessage message)
        {
            Debug.Log("On close buypanel");
            if (_onClosePanelToken != null)
            {
                Unsubscribe(_onClosePanelToken);
            }

            if (OnClickAction != null)
            {
                OnClickAction();
            }
        }
    }
}
