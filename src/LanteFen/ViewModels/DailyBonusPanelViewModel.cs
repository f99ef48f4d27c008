/*
 * Presents the daily bonus panel and pays out the day's reward. Init announces an automatic popup,
 * builds tiles ordered by DayRef and records the reward for the day equal to
 * LastDailyBonusTakenDay in DayRef, CoinToEarn and GemToEarn. DoCollect raises a view interaction
 * request for the coin and gem effects. The effect's OnAfterEffect callback then credits the user
 * and sets ClosePanel for the view, so Init must run before DoCollect.
 */
using System.Collections.ObjectModel;
using Cirrious.MvvmCross.ViewModels;
using System.Windows.Input;
using Cirrious.CrossCore;
using LanteFen.Interactivity;
using Cirrious.MvvmCross.Plugins.Sound;
using LanteFen.Messages;
using System.Linq;
using System.Collections.Generic;
using LanteFen.Models.DB;

namespace LanteFen.ViewModels 
{	
	public class DailyBonusPanelViewModel : BaseViewModel 
	{
        /// <summary>
        /// Public, non-notifying fields filled by CreateViewModel for the matching day; zero means
        /// nothing left to collect.
        /// </summary>
        public int DayRef = 0;
        public int CoinToEarn = 0;
        public int GemToEarn = 0;

        private ObservableCollection<DailyBonusElementViewModel> _list;
        private InteractionRequest<CollectEffect<int>> _displayCollectCoinRequest;
        private InteractionRequest<CollectEffect<int>> _displayCollectGemRequest;
        private bool _closePanel;

        public DailyBonusPanelViewModel()
        {
        }

        public ObservableCollection<DailyBonusElementViewModel> List 
        {
			get 
            {							
				return _list;
			}
			set 
            {				
				_list = value;
				RaisePropertyChanged(() => List);
			}
		}

        /// <summary>
        /// Created lazily and kept, so the view and DoCollect always share the same request
        /// instance.
        /// </summary>
        public InteractionRequest<CollectEffect<int>> DisplayCollectCoinRequest
        {
            get { return _displayCollectCoinRequest ?? (_displayCollectCoinRequest = new InteractionRequest<CollectEffect<int>>()); }
        }

        public InteractionRequest<CollectEffect<int>> DisplayCollectGemRequest
        {
            get { return _displayCollectGemRequest ?? (_displayCollectGemRequest = new InteractionRequest<CollectEffect<int>>()); }
        }

        /// <summary>
        /// Runs as the coin effect's callback. It records the income, then credits the coins and
        /// flags the panel to close.
        /// </summary>
        private void EarnCoin(int amount)
        {
            UserModel.UpdateUserIncomeRecord("coin", "daily_bonus", amount);
            UserModel.EarnCoin(amount, "DailyBonus", string.Empty);
            ClosePanel = true;
        }

        private void EarnGem(int amount)
        {
            UserModel.UpdateUserIncomeRecord("gem", "daily_bonus", amount);
            UserModel.EarnGem(amount, "DailyBonus", string.Empty);
            ClosePanel = true;
        }

        /// <summary>
        /// Raises notification only on an actual change; Init resets it to false so a reused panel
        /// starts open.
        /// </summary>
        public bool ClosePanel
        {
            get { return _closePanel; }
            set
            {
                if (_closePanel == value)
                {
                    return;
                }
                _closePanel = value;
                RaisePropertyChanged(() => ClosePanel);
            }
        }

        public void Init(BaseViewModelParameters parameters)
        {
            // Published first, so listeners such as an open upgrade panel close before this panel
            // fills in.
            Publish(new AutoPopUpPanelMessage(this));

            var list = new List<DailyBonusElementViewModel>();

            // Sorting by DayRef puts day 1 first. CreateViewModel overwrites the reward fields on
            // every match, so if several entries share the taken day, the last one wins.
            List<LevelDailyBonus> dailyBonusList = UserModel.GetLevelDailyBonusByLevel().OrderBy(x => x.DayRef).ToList();

            foreach (var dailyBonus in dailyBonusList)
            {
                list.Add(CreateViewModel(dailyBonus));
            }

            List = new ObservableCollection<DailyBonusElementViewModel>(list);
            ClosePanel = false;

            IMvxSound.Play("QuestCompleted");
        }

        private DailyBonusElementViewModel CreateViewModel(
            LevelDailyBonus dailyBonus)
        {
            var level = UserModel.UserData.UserLevel;
            // Any gem amount makes it a gem tile showing only the gem count, but CoinToEarn is
            // still recorded. For example, Coin 100 and Gem 5 shows "5 gems" while collecting pays
            // both.
            var isGem = dailyBonus.Gem > 0;
            var lastDailyBonusTaken = UserModel.UserData.LastDailyBonusTakenDay;
            var triggerEffect = lastDailyBonusTaken == dailyBonus.DayRef;
            
            if (triggerEffect)
            {
                DayRef = dailyBonus.DayRef;
                CoinToEarn = dailyBonus.Coin;
                GemToEarn = dailyBonus.Gem;
            }

            var viewModel = new DailyBonusElementViewModel();
            viewModel.Init(new DailyBonusElementViewModel.Parameters
            {
                Image = !isGem ? "buycenter_coin_01" : "buycenter_gem_01",
                Amount = !isGem ? dailyBonus.Coin : dailyBonus.Gem,
                DayNumber = dailyBonus.DayRef,
                IsTaken = dailyBonus.DayRef <= lastDailyBonusTaken,
                TriggerEffect = triggerEffect
            });

            return viewModel;
        }

        private IMvxCommand _collectCommand;

        public ICommand CollectCommand
        {
			get
			{
				if (this._collectCommand == null)
				{
					this._collectCommand = new MvxCommand(this.DoCollect);
				}
				return this._collectCommand;
			}
		}

        /// <summary>
        /// Each amount is zeroed right after its request, so a second tap raises nothing. Crediting
        /// happens only in EarnCoin and EarnGem when the effect's callback runs.
        /// </summary>
        public void DoCollect()
        {
            if (CoinToEarn > 0)
            {
                this.RaiseRequest(DisplayCollectCoinRequest,
                                  new CollectEffect<int>
                                      {
                                          Value = CoinToEarn,
                                          OnAfterEffect = EarnCoin

                                      });
                CoinToEarn = 0;
                IMvxSound.Play("BuyCoin");
            }

            if (GemToEarn > 0)
            {
                this.RaiseRequest(DisplayCollectGemRequest,
                                  new CollectEffect<int>
                                  {
                                      Value = GemToEarn,
                                      OnAfterEffect = EarnGem

                                  }); 
                GemToEarn = 0;
                IMvxSound.Play("BuyGem");
            }
        }

        protected override bool DoClose()
        {
            base.DoClose();
            UpdateUIPanelOpened(false);
            return true;
        }
    }
}
