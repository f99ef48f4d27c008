/*
 * Holds one day's tile in the daily bonus panel: image, amount, day number, taken flag and whether
 * to play the collect effect; only TriggerEffect raises change notifications, the rest are set
 * once by Init.
 */
using Cirrious.MvvmCross.ViewModels;
using LanteFen.Models.DB;

namespace LanteFen.ViewModels
{
    public class DailyBonusElementViewModel : BaseViewModel
    {
        private bool _triggerEffect;

        public DailyBonusElementViewModel()
        {
        }

        public LevelDailyBonus DailyBonus
        {
            get;
            set;
        }

        public string Image
        {
            get;
            set;
        }

        public int Amount
        {
            get;
            set;
        }

        public int DayNumber
        {
            get;
            set;
        }

        public bool IsTaken
        {
            get;
            set;
        }

        /// <summary>
        /// Raises change notification only when the value actually changes, so setting the same
        /// value again does not retrigger the effect.
        /// </summary>
        public bool TriggerEffect
        {
            get
            {
                return _triggerEffect;
            }
            set
            {
                if (_triggerEffect != value)
                {
                    _triggerEffect = value;
                    RaisePropertyChanged(() => TriggerEffect);
                }
            }
        }

        /// <summary>
        /// If Image is empty or whitespace, Init leaves every property at its default, so the tile
        /// shows no amount or day number.
        /// </summary>
        public void Init(Parameters parameters)
        {
            if (!string.IsNullOrEmpty(parameters.Image.Trim()))
            {
                Image = parameters.Image;
                Amount = parameters.Amount;
                DayNumber = parameters.DayNumber;
                IsTaken = parameters.IsTaken;
                TriggerEffect = parameters.TriggerEffect;
            }
        }

        public class Parameters
        {
            public Parameters()
            {
            }

            public string Image { get; set; }
            public int Amount { get; set; }
            public int DayNumber { get; set; }
            public bool IsTaken { get; set; }
            public bool TriggerEffect { get; set; }
        }
    }
}
