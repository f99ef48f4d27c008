/*
 * Picks a random reward for the user's sent order boat when the panel is initialised and keeps the
 * chosen item and quantity. When the panel closes it grants that reward and clears the user's
 * order boat info. Init must run before DoClose, because DoClose reads the Item and Quantity that
 * Init sets.
 */
using System;
using System.Linq;
using LanteFen.Messages;
using UnityEngine;
using LanteFen.Models.DB;

namespace LanteFen.ViewModels
{
    public class PearlRewardPanelViewModel : BaseViewModel
    {
        public PearlRewardPanelViewModel()
        {
            
        }
        
        public Item Item { get; set; }
        private int Quantity;

        public void Init(BaseViewModel.BaseViewModelParameters parameters)
        {
            if (parameters.UpdateUIProcess)
                this.SubscribeClosePanelMessage();

            var orderBoat = UserModel.GetUserOrderBoat();

            if(orderBoat == null)
                Debug.Log("There's no UserOrderBoat object. Did you call this panel incorrectly? THERE'S SUPPOSED TO BE ONE!");

            if(orderBoat.Status != "sent")
                Debug.Log("UserOrderBoat has to be in the Sent state. It isn't! WHAT DID YOU DO YOU FUCKERRR!!R!!");
            
            var orderBoatModel = UserModel.GetOrderBoat(orderBoat.OrderBoatId);
            var rewards = UserModel.GetOrderBoatRewardsByOrderBoatId(orderBoatModel.OrderBoatId);
            // The pick is weighted: each reward's Chance is subtracted from a roll in [0,1) until
            // the roll falls under one of them. For example, with chances 0.5, 0.3 and 0.2 and a
            // roll of 0.65, the roll drops to 0.65-0.5=0.15, which is under 0.3, so the second
            // reward wins.
            var chance = UnityEngine.Random.Range (0f, 1f);
            OrderBoatReward chosenReward = null;

            foreach (var reward in rewards) 
            {
                // The last reward is taken whatever is left of the roll, so a reward is still
                // chosen when the earlier chances never cover it.
                if (reward == rewards.Last ()) 
                {
                    Debug.Log ("Setting reward to the last item in the rewards list. See this a lot and it could be a bug.");
                    chosenReward = reward;
                    break;
                }

                if (chance < reward.Chance) 
                {
                    chosenReward = reward;
                    break;
                } 
                else 
                {
                    chance -= reward.Chance;
                }
            }

            this.Item = UserModel.GetItem (chosenReward.ItemId);
            this.Quantity = chosenReward.Quantity;
        }
        
        protected override bool DoClose()
        {
            Publish(new CameraTapMessage(this));

            // The grant is queued onto the main thread after the close message is published, and
            // it reads the Item and Quantity set in Init.
            this.InvokeOnMainThread(() =>
                {
                    UserModel.EarnItem(this.Item.ItemId, this.Quantity, false);
                });

            UserModel.ClearUserOrderBoatInfo();

            base.DoClose();
            UpdateUIPanelOpened(false);
            return true;
        }
    }
}
