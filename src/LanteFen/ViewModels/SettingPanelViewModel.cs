/*
 * Backs the settings panel: music, SFX and voice toggles, help and forum pages, support emails,
 * reset and uninstall confirmations, and Google Play leaderboards and achievements. Each audio
 * setter turns the bool into a volume of 0 or 1, saves it to Preferences at once, and passes it to
 * the sound service if one is registered. Reset and uninstall subscribe to ButtonClickMessage
 * before showing an AlertViewModel. On the first click they unsubscribe, and they publish their
 * message only for "OK". The three email commands check that email is available, then attach a
 * fresh copy of the user database made by UserDbRefDataPath.
 */
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.Plugins.Sound;
using EvdaFen;
using EvdaFen.CustomerService;
using EvdaFen.IO;
using EvdaFen.Services.GooglePlayGameServices;
using LanteFen.Controllers;
using LanteFen.Messages;
using System;
using System.IO;
using UnityEngine;

namespace LanteFen.ViewModels
{
  public class SettingPanelViewModel : BaseViewModel
  {
    /// <summary>
    /// Reset and uninstall share this token. Each flow overwrites it when its alert opens, and the
    /// matching confirm handler unsubscribes with it.
    /// </summary>
    private MvxSubscriptionToken _onButtonClickedToken;

    #region Initializing
    public SettingPanelViewModel ()
    {
    }

    public bool IsMusicEnabled 
    {
      get { return _isMusicEnabled; }
      set
      { 
        _isMusicEnabled = value;
        this.RaisePropertyChanged (() => IsMusicEnabled);
        // Only full or no volume exists here: true gives 1.0 and false gives 0.0. The value is
        // saved under "MusicVolume" on every set, even when it is unchanged.
        float volume = _isMusicEnabled == false ? 0.0f : 1.0f;
        Preferences.Instance.SetFloat ("MusicVolume", volume);
        Preferences.Instance.Save ();
        IMvxSound soundProvider;
        // The running audio changes only when an IMvxSound is registered. Otherwise only the
        // stored preference is updated.
        if (Mvx.TryResolve<IMvxSound> (out soundProvider)) {
          soundProvider.MusicVolume = volume;

          GameObject gameObject;
          // The volume is also applied to the first AudioSource under an "AudioController" object,
          // if there is one. Turning music off disables that source as well as setting its volume
          // to 0.
          gameObject = GameObject.Find ("AudioController");
          if (gameObject != null) {
            AudioSource audioSource = gameObject.GetComponentInChildren<AudioSource> ();
            if (audioSource != null) {
              audioSource.enabled = volume > 0.0f;
              audioSource.volume = volume;
            }
          }
        }
      }
    }

    public bool IsSFXEnabled 
    {
      get { return _isSFXEnabled; }
      set
      { 
        _isSFXEnabled = value; 
        this.RaisePropertyChanged (() => IsSFXEnabled);
        // Same 0/1 mapping as music, saved under "SFXVolume". Only the sound service's SFXVolume
        // is set; no AudioSource is touched.
        float volume = _isSFXEnabled == false ? 0.0f : 1.0f;
        Preferences.Instance.SetFloat ("SFXVolume", volume);
        Preferences.Instance.Save ();
        IMvxSound soundProvider;
        if (Mvx.TryResolve<IMvxSound> (out soundProvider)) {
          soundProvider.SFXVolume = volume;
        }
      }
    }

    public bool IsVoiceEnabled 
    {
      get { return _isVoiceEnabled; }
      set
      { 
        _isVoiceEnabled = value; 
        this.RaisePropertyChanged (() => IsVoiceEnabled);
        // Same 0/1 mapping, saved under "VoiceVolume" and passed only to the sound service's
        // VoiceVolume.
        float volume = _isVoiceEnabled == false ? 0.0f : 1.0f;
        Preferences.Instance.SetFloat ("VoiceVolume", volume);
        Preferences.Instance.Save ();
        IMvxSound soundProvider;
        if (Mvx.TryResolve<IMvxSound> (out soundProvider)) {
          soundProvider.VoiceVolume = volume;
        }
      }
    }

    public bool ShowEmailContainer 
    {
      get { return _showEmailContainer; }
      set
      { 
        _showEmailContainer = value; 
        this.RaisePropertyChanged (() => ShowEmailContainer);
      }
    }

    public void Init(BaseViewModelParameters parameters)
    {
      // CameraTapMessage is published and close messages are subscribed only when the caller asks
      // for a UI update.
      if(parameters.UpdateUIProcess)
      {
        this.Publish(new CameraTapMessage(this));
        SubscribeClosePanelMessage();
      }

      this.UpdatePanelHideMainMenu (true);

      // A missing key defaults to 1.0, so a fresh install starts with all audio on. Any stored
      // value above 0 counts as on; for example 0.4 is read as true, and the setter then saves it
      // back as 1.0.
      this.IsMusicEnabled = Preferences.Instance.GetFloat ("MusicVolume", 1.0f) > 0.0f;
      this.IsSFXEnabled = Preferences.Instance.GetFloat ("SFXVolume", 1.0f) > 0.0f;
      this.IsVoiceEnabled = Preferences.Instance.GetFloat ("VoiceVolume", 1.0f) > 0.0f;
      this.ShowEmailContainer = false;
    }

    protected override void Dispose (bool disposing)
    {
      base.Dispose (disposing);
    }
    #endregion

    #region Commands

    private System.Windows.Input.ICommand _resetGameCommand;
    public System.Windows.Input.ICommand ResetGameCommand
    { get { return _resetGameCommand ?? (_resetGameCommand = new Cirrious.MvvmCross.ViewModels.MvxCommand(DoResetGame)); } }

    private void DoResetGame()
    { 
      // The subscription is made before the alert opens, so the button click reaches
      // ConfirmResetGame.
      _onButtonClickedToken = this.Subscribe<ButtonClickMessage> (ConfirmResetGame);
      AlertViewModel.Parameters param = new AlertViewModel.Parameters ();
      param.Message = "Warning! This will erase all progress and purchases. Note - if there are problems after reset update to a new version to fix.";
      param.ButtonTexts = "Cancel,OK";
      this.ShowViewModel <AlertViewModel> (param);
    }

    private void ConfirmResetGame(ButtonClickMessage message)
    {
      // Unsubscribing first makes this handler fire only once. Any button other than "OK", such as
      // "Cancel", ends the flow without publishing anything.
      this.Unsubscribe(_onButtonClickedToken);

      string buttonAction = message.ButtonAction;
      if (buttonAction == "OK") {
        this.Publish (new ResetGameMessage (this));
      }     
    }

    private System.Windows.Input.ICommand _helpCommand;
    public System.Windows.Input.ICommand HelpCommand
    { get { return _helpCommand ?? (_helpCommand = new Cirrious.MvvmCross.ViewModels.MvxCommand(DoHelp)); } }

    public void DoHelp()
    {
      // The skin picks the help site section: MGR uses "mgr" and every other skin uses
      // "loveisland". Both open the "faq" page.
      if(ApplicationDetails.CurrentSkin == ApplicationSkin.MGR)
        CustomerService.Instance.ShowHelpWebPage ("mgr", "faq");
      else    // MGLi
        CustomerService.Instance.ShowHelpWebPage ("loveisland", "faq");
    }

    private System.Windows.Input.ICommand _uninstallCommand;
    public System.Windows.Input.ICommand UninstallCommand
    {
      get { return _uninstallCommand ?? (_uninstallCommand = new Cirrious.MvvmCross.ViewModels.MvxCommand(DoUninstallGame)); }
    }

    private void DoUninstallGame()
    {
      // Same one-shot confirmation as reset. The only difference is that "OK" publishes
      // UninstallMessage.
      _onButtonClickedToken = this.Subscribe<ButtonClickMessage> (ConfirmUninstall);
      AlertViewModel.Parameters param = new AlertViewModel.Parameters ();
      param.Message = "Confirm uninstall game?";
      param.ButtonTexts = "Cancel,OK";
      this.ShowViewModel <AlertViewModel> (param);
    }

    private void ConfirmUninstall(ButtonClickMessage message)
    {
      this.Unsubscribe(_onButtonClickedToken);

      string buttonAction = message.ButtonAction;
      if (buttonAction == "OK") {
        this.Publish (new UninstallMessage (this));
      }     
    }

    private System.Windows.Input.ICommand _mailCommand;
    public System.Windows.Input.ICommand MailCommand
    {
      get { return _mailCommand ?? (_mailCommand = new Cirrious.MvvmCross.ViewModels.MvxCommand(DoMail)); }
    }

    public void DoMail()
    {
      // This only sets the bound flag that shows the email options. Nothing is sent here.
      this.ShowEmailContainer = true;
    }

    private System.Windows.Input.ICommand _closeMailCommand;
    public System.Windows.Input.ICommand CloseMailCommand
    {
      get { return _closeMailCommand ?? (_closeMailCommand = new Cirrious.MvvmCross.ViewModels.MvxCommand(DoCloseMail)); }
    }

    public void DoCloseMail()
    {
      this.ShowEmailContainer = false;
    }

    /// <summary>
    /// Copies user.db to "ref_data" in the secure document folder, overwriting any earlier copy,
    /// and returns the copy's path for use as an attachment. Each email command calls this again,
    /// so every email carries the database as it is at that moment.
    /// </summary>
    public static string UserDbRefDataPath()
    {
      string user_db_path = StoragePath.Instance.GetSecureDocumentPath ("user.db");
      string ref_db_path = StoragePath.Instance.GetSecureDocumentPath ("ref_data");
      File.Copy(user_db_path, ref_db_path, true);

      return ref_db_path;
    }
      
    private System.Windows.Input.ICommand _purchaseIssueCommand;
    public System.Windows.Input.ICommand PurchaseIssueCommand
    { get { return _purchaseIssueCommand ?? (_purchaseIssueCommand = new Cirrious.MvvmCross.ViewModels.MvxCommand(DoPurchaseIssue)); } }

    public void DoPurchaseIssue()
    {
      // Without an email account the user sees a single-button alert. The database is then neither
      // copied nor sent.
      if(CustomerService.Instance.IsEmailAvailable() == false)
      {
        AlertViewModel.Parameters param = new AlertViewModel.Parameters ();
        param.Message = "Please setup an email account first.";
        param.ConfirmButtonText = "OK";
        this.ShowViewModel <AlertViewModel> (param);
        return;
      }

      // The purchase and network emails pass the app's EmailInfo along with the details and the
      // device identifier.
      CustomerService.Instance.SendPurchaseIssueEmail (ApplicationDetails.CurrentDetails, EvdaFen.SystemInfo.DeviceUniqueIdentifier, ApplicationDetails.CurrentDetails.EmailInfo, new string[]{UserDbRefDataPath()});
    }

    private System.Windows.Input.ICommand _networkIssueCommand;
    public System.Windows.Input.ICommand NetworkIssueCommand
    { get { return _networkIssueCommand ?? (_networkIssueCommand = new Cirrious.MvvmCross.ViewModels.MvxCommand(DoNetworkIssue)); } }

    public void DoNetworkIssue()
    {
      if(CustomerService.Instance.IsEmailAvailable() == false)
      {
        AlertViewModel.Parameters param = new AlertViewModel.Parameters ();
        param.Message = "Please setup an email account first.";
        param.ConfirmButtonText = "OK";
        this.ShowViewModel <AlertViewModel> (param);
        return;
      }

      CustomerService.Instance.SendNetworkIssueEmail (ApplicationDetails.CurrentDetails, EvdaFen.SystemInfo.DeviceUniqueIdentifier, ApplicationDetails.CurrentDetails.EmailInfo, new string[]{UserDbRefDataPath()});
    }

    private System.Windows.Input.ICommand _otherSuggestionCommand;
    public System.Windows.Input.ICommand OtherSuggestionCommand
    { get { return _otherSuggestionCommand ?? (_otherSuggestionCommand = new Cirrious.MvvmCross.ViewModels.MvxCommand(DoOtherSuggestion)); } }

    public void DoOtherSuggestion()
    {
      if(CustomerService.Instance.IsEmailAvailable() == false)
      {
        AlertViewModel.Parameters param = new AlertViewModel.Parameters ();
        param.Message = "Please setup an email account first.";
        param.ConfirmButtonText = "OK";
        this.ShowViewModel <AlertViewModel> (param);
        return;
      }
      
      // Unlike the purchase and network emails, this one passes null instead of EmailInfo.
      CustomerService.Instance.SendOtherSuggestionsEmail (ApplicationDetails.CurrentDetails, EvdaFen.SystemInfo.DeviceUniqueIdentifier, null, new string[]{UserDbRefDataPath()});
    }

    private System.Windows.Input.ICommand _forumButtonCommand;
    public System.Windows.Input.ICommand ForumButtonCommand
    { get { return _forumButtonCommand ?? (_forumButtonCommand = new Cirrious.MvvmCross.ViewModels.MvxCommand(DoForumButton)); } }

    public void DoForumButton()
    {
      // Same skin choice as DoHelp, but with an empty page name instead of "faq".
      if(ApplicationDetails.CurrentSkin == ApplicationSkin.MGR)
        CustomerService.Instance.ShowHelpWebPage ("mgr", string.Empty);
      else      // MGLi
        CustomerService.Instance.ShowHelpWebPage ("loveisland", string.Empty);
    }

    #region Google Play Services
    private System.Windows.Input.ICommand _showLeaderboardCommand;
    public System.Windows.Input.ICommand ShowLeaderboardCommand
    { get { return _showLeaderboardCommand ?? (_showLeaderboardCommand = new Cirrious.MvvmCross.ViewModels.MvxCommand(ShowLeaderboards)); } }

    public void ShowLeaderboards()
    {
      // The service is resolved again on every call and not kept in a field.
      IGooglePlayGameServices googlePlayGameServices = Mvx.Resolve<IGooglePlayGameServices> ();
      googlePlayGameServices.ShowLeaderboards ();
    }

    private System.Windows.Input.ICommand _showAchievemntsCommand;
    public System.Windows.Input.ICommand ShowAchievemntsCommand
    { get { return _showAchievemntsCommand ?? (_showAchievemntsCommand = new Cirrious.MvvmCross.ViewModels.MvxCommand(ShowAchievements)); } }

    public void ShowAchievements()
    {
      IGooglePlayGameServices googlePlayGameServices = Mvx.Resolve<IGooglePlayGameServices> ();
      googlePlayGameServices.ShowAchievements ();
    }

    #endregion
    #endregion

    /// <summary>
    /// These backing fields are written only through the properties above, so bindings are always
    /// notified of changes.
    /// </summary>
    private bool _isMusicEnabled;
    private bool _isSFXEnabled;
    private bool _isVoiceEnabled;
    private bool _showEmailContainer;

    /// <summary>
    /// Close the instance of this view.
    /// </summary>
    protected override bool DoClose()
    {
      // Shows the main menu that Init hid, and marks no UI panel as open.
      base.DoClose();
      this.UpdatePanelHideMainMenu (false);
      this.UpdateUIPanelOpened (false);
      return true;
    }
  }
}
