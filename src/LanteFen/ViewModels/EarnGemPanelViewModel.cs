/*
 * Credits EarnGem gems to the user in Init, tagged "EarnGemPanel", so each Init grants the reward
 * once. The stored UpdateUIProcess flag decides whether DoClose clears the panel-opened flag.
 */
using LanteFen.Models;
using LanteFen.Messages;


namespace LanteFen.ViewModels
{
    public class EarnGemPanelViewModel : BaseViewModel
    {
        public int EarnGem { get; set; }        
        bool _updateUI;

        public class Parameters : BaseViewModelParameters
        {
            public int EarnGem { get; set; }
        }

        public void Init(Parameters parameters)
        {
            if (parameters.UpdateUIProcess == true)
            {
                SubscribeClosePanelMessage();
            }
            _updateUI = parameters.UpdateUIProcess;

            EarnGem = parameters.EarnGem;

            UserModel.EarnGem(EarnGem, "EarnGemPanel", string.Empty);
        }

        protected override bool DoClose()
        {
            base.DoClose();
            if (_updateUI)
            {
                UpdateUIPanelOpened(false);
            }
            return true;
        }
    }
}
