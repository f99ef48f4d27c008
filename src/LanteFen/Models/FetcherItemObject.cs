/*
 * Carries one fetcher slot's data: the item and quantity requested, the reward item, quantity, xp
 * and coins, the slot number and its state, and the ids of the user fetcher and structure it
 * belongs to.
 */
using Cirrious.MvvmCross.ViewModels;

namespace LanteFen.Models
{
    public class FetcherItemObject : MvxNotifyPropertyChanged
    {
        public int RequestItemId
        {
            get;
            set;
        }

        public int RequestItemQuantity
        {
            get;
            set;
        }

        public int RewardItemId
        {
            get;
            set;
        }

        public int RewardItemQuantity
        {
            get;
            set;
        }

        public int RewardXp
        {
            get;
            set;
        }

        public int RewardCoins
        {
            get;
            set;
        }

        public int Slot
        {
            get;
            set;
        }

        public int UserFetcherId
        {
            get;
            set;
        }

        /// <summary>
        /// Both flags are set by whoever builds the object; nothing here computes them from the
        /// quantities.
        /// </summary>
        public bool CanSpendItem
        {
            get;
            set;
        }

        public bool CanEarnItem
        {
            get;
            set;
        }

        /// <summary>
        /// A free-form string; this class defines no allowed set of states.
        /// </summary>
        public string SlotState
        {
            get;
            set;
        }

        public int StructureId
        {
            get;
            set;
        }
    }
}
