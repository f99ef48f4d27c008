/*
 * Shows a full-screen background behind a poll and announces itself as an auto pop-up panel. It
 * hides the main menu while open and closes itself when a ClosePollMessage arrives, then restores
 * the menu and clears the UI-panel-open flag.
 */
using Cirrious.MvvmCross.Plugins.Messenger;
using LanteFen.Messages;
using LanteFen.Services;

namespace LanteFen.ViewModels
{
	public class PolljoyBackgroundViewModel: BaseViewModel
	{
		/// <summary>
		/// Keeping the token in a field keeps the ClosePollMessage subscription alive for as long
		/// as this view model exists.
		/// </summary>
		private MvxSubscriptionToken _closePollToken;

		public PolljoyBackgroundViewModel(){}
		
		public void Init(BaseViewModelParameters parameters)
		{
			Publish(new AutoPopUpPanelMessage(this));
			_closePollToken = this.Subscribe<ClosePollMessage>(OnClosePollMessage);
			UpdatePanelHideMainMenu(true);
		}
		
		private void OnClosePollMessage(ClosePollMessage message)
		{
			DoClose();
		}
		
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
			}
			
			base.Dispose(disposing);
		}
		
		protected override bool DoClose()
		{
			base.DoClose();
			
			UpdatePanelHideMainMenu(false);
			UpdateUIPanelOpened(false);

			// Reports the close as handled no matter what the base DoClose returned.
			return true;
		}
	}
}
