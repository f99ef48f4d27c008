/*
 * Confirmation panel for refilling energy. Init subscribes to the close-panel message when
 * UpdateUIProcess is set and fixes GemCost at 1. DoConfirm closes the panel first and then
 * compares the user's energy with MaxEnergy for the user's level.
 */
using System.Windows.Input;
using LanteFen.Models;
using LanteFen.Models.DB;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.Plugins.Sound;
using Cirrious.CrossCore;

namespace LanteFen.ViewModels
{
    public class EnergyPurchasePanelViewModel : BaseViewModel
    {
        MvxSubscriptionToken _onButtonClickedToken;

        public int GemCost { get; set; }

        public void Init(BaseViewModelParameters parameters)
        {
            if (parameters.UpdateUIProcess == true)
            {
                SubscribeClosePanelMessage();
            }

            LevelConfig levelConfig = UserModel.GetLevelConfig(UserModel.UserData.UserLevel);

            GemCost = 1;
        }

        /// <summary>
        /// Clears the panel-opened flag on every close, whatever UpdateUIProcess was.
        /// </summary>
        protected override bool DoClose()
        {
            base.DoClose();
            UpdateUIPanelOpened(false);
            return true;
        }

        ICommand _confirmCommand;
        public ICommand ConfirmCommand { get { return _confirmCommand ?? (_confirmCommand = new MvxCommand(DoConfirm)); } }

        public void DoConfirm()
        {
            DoClose();
            LevelConfig levelConfig = UserModel.GetLevelConfig(UserModel.UserData.UserLevel);
            // With energy already full, nothing happens after the close.
            if (levelConfig.MaxEnergy == UserModel.UserData.UserEnergy)
                return;
            // The gem check uses the missing energy as its amount: MaxEnergy 50 with 42 energy
            // checks 8. The sound plays only when that check passes.
            if (UserModel.CanSpendGem(levelConfig.MaxEnergy - UserModel.UserData.UserEnergy))
            {
                IMvxSound.Play("EnergyRecharged");
            }
        }
    }
}
