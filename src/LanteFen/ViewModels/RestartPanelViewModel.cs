/*
 * Asks to be shown automatically through an AutoPopUpPanelMessage when Init runs. Closing logs the
 * user's level on the main thread, commits the user database, and only then quits the application.
 */
using UnityEngine;
using LanteFen.Messages;

namespace LanteFen.ViewModels
{
  public class RestartPanelViewModel : BaseViewModel
  {
    public RestartPanelViewModel ()
    {
    }

    public void Init(BaseViewModelParameters parameters)
    {
      this.Publish(new AutoPopUpPanelMessage(this));
    }

    protected override bool DoClose ()
    {
      base.DoClose ();

      this.InvokeOnMainThread(() =>
      {
          IStatisticsService.LogLevelBundleExitGame(UserModel.UserData.UserLevel);
      });
      this.UserModel.CommitDatabase();

      Application.Quit();
      return true;
    }
  }
}
