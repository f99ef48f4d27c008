/*
 * Backs the screenshot panel, which offers three commands: save to device, Facebook share and
 * Twitter share. Init asks for the panel to pop up automatically and hides the main menu. Every
 * command closes the panel, and closing shows the menu again and marks no UI panel as open. Saving
 * writes the Screenshot texture under one fixed file name in the secure document folder. The share
 * commands only close the panel.
 */
using UnityEngine;
using LanteFen.Controllers;
using LanteFen.Messages;
using EvdaFen;
using EvdaFen.IO;

namespace LanteFen.ViewModels
{
  public class ScreenShotPanelViewModel : BaseViewModel
  {
    private const string FILE_NAME = "LastScreenshot.jpg";
    private System.Windows.Input.ICommand _saveToDeviceCommand;
    private System.Windows.Input.ICommand _facebookShareCommand;
    private System.Windows.Input.ICommand _twitterShareCommand;

    public ScreenShotPanelViewModel ()
    {
    }

    #region Commands
    public System.Windows.Input.ICommand SaveToDeviceCommand
    {
      // The command is created on first access and cached in the field, so every binding gets the
      // same instance. The other two commands follow the same pattern.
      get { return _saveToDeviceCommand ?? (_saveToDeviceCommand = new Cirrious.MvvmCross.ViewModels.MvxCommand(DoSaveToDevice)); }
    }

    public void DoSaveToDevice()
    {
      // Closing comes first, and Screenshot is read after it. Screenshot is never assigned in this
      // class, so the code that opens the panel must set it.
      this.DoClose ();
      string fullFilename = StoragePath.Instance.GetSecureDocumentPath(FILE_NAME);
      ScreenCapturer.Save(fullFilename, Screenshot, false);
      Debug.Log (fullFilename);
    }

    public System.Windows.Input.ICommand FacebookShareCommand
    {
      get { return _facebookShareCommand ?? (_facebookShareCommand = new Cirrious.MvvmCross.ViewModels.MvxCommand(DoFacebookShare)); }
    }

    public void DoFacebookShare()
    {
      this.DoClose ();
    }

    public System.Windows.Input.ICommand TwitterShareCommand
    {
      get { return _twitterShareCommand ?? (_twitterShareCommand = new Cirrious.MvvmCross.ViewModels.MvxCommand(DoTwitterShare)); }
    }

    public void DoTwitterShare()
    {
      this.DoClose ();
    }
    #endregion

    #region Initializing
    public void Init(BaseViewModelParameters parameters)
    {
      this.Publish(new AutoPopUpPanelMessage(this));
      this.UpdatePanelHideMainMenu (true);
    }

    public ScreenCapturer Capturer { get; set; }
    /// <summary>
    /// DoSaveToDevice writes this texture to disk. The class itself never sets it.
    /// </summary>
    public Texture2D Screenshot { get; set; }
    #endregion

    /// <summary>
    /// Close the instance of this view.
    /// </summary>
    protected override bool DoClose()
    {
      base.DoClose();
      // Undoes Init: the opened-panel flag is cleared and the main menu is shown again.
      this.UpdateUIPanelOpened(false);
      this.UpdatePanelHideMainMenu (false);
      return true;
    }
  }
}
