/*
 * Modal settings panel. ViewDidLoad binds the toggles and buttons to SettingPanelViewModel, fades
 * in a dark backdrop and slides the container up into place. The close button is hooked only once
 * that entrance tween finishes. The On/Off labels are filled in at load and refreshed through weak
 * property subscriptions that are disposed with the view. Closing unhooks the button, plays the
 * exit tweens and runs CloseCommand only when the fade-out ends.
 */
using Cirrious.MvvmCross.Unity.Views;
using LanteFen.ViewModels;
using LanteFen.Views;
using UnityEngine;
using System.ComponentModel;
using Cirrious.MvvmCross.Binding.BindingContext;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Cirrious.CrossCore.WeakSubscription;

[MvxUnityView("Views/UserInterfaces/SettingPanelView")]
public class SettingPanelView : BaseCollectionViewController, IMvxModalUnityView
{
    /// <summary>
    /// The getter casts the base view model, so it throws if another type was assigned.
    /// </summary>
    public new SettingPanelViewModel ViewModel
    {
        get { return (SettingPanelViewModel)base.ViewModel; }
        set { base.ViewModel = value; }
    }

    public UIButton CloseButton;
    public UIPanel BlackBase;
    public UIPanel SettingContainer;

    public UIToggle MusicButton;
    public UILabel MusicButtonLabel;
    public UIToggle SFXButton;
    public UILabel SFXButtonLabel;
    public UIToggle VoiceButton;
    public UILabel VoiceButtonLabel;
    public UIButton ResetButton;
    public UIButton ForumButton;
    public UIButton HelpButton;
    public UIButton MailButton;
    public UIButton Leaderboard;
    public UIButton Achievement;
    public UIButton UninstallButton;

    public GameObject EmailContainer;
    public UIButton CloseEmailButton;
    public UIButton PurchaseIssueButton;
    public UIButton NetworkIssueButton;
    public UIButton OtherSuggestionButton;
    protected override void ViewDidLoad()
    {
        base.ViewDidLoad();
        this.CreateBindingSet<SettingPanelView, SettingPanelViewModel>()
            .Bind(UninstallButton).To(vm => vm.UninstallCommand)
            .Bind(MusicButton).To(vm => vm.IsMusicEnabled)
            .Bind(SFXButton).To(vm => vm.IsSFXEnabled)
            .Bind(VoiceButton).To(vm => vm.IsVoiceEnabled)
            .Bind(ResetButton).To(vm => vm.ResetGameCommand)
            .Bind(HelpButton).To(vm => vm.HelpCommand)
            .Bind(MailButton).To(vm => vm.MailCommand)
            .Bind(EmailContainer).To(vm => vm.ShowEmailContainer)
            .Bind(CloseEmailButton).To(vm => vm.CloseMailCommand)
            .Bind(PurchaseIssueButton).To(vm => vm.PurchaseIssueCommand)
            .Bind(NetworkIssueButton).To(vm => vm.NetworkIssueCommand)
            .Bind(OtherSuggestionButton).To(vm => vm.OtherSuggestionCommand)
            .Bind(ForumButton).To(vm => vm.ForumButtonCommand)
            .Bind(Leaderboard).To(vm => vm.ShowLeaderboardCommand)
            .Bind(Achievement).To(vm => vm.ShowAchievemntsCommand)
            .Apply();

        // The backdrop starts fully transparent and fades to half opacity over 0.4 seconds.
        BlackBase.alpha = 0;
        TweenAlpha.Begin(BlackBase.gameObject, 0.4f, 0.5f);
        // HOTween.From animates the container from (0, -370, 0) back to its current position.
        // Clicks on the close button during this entrance do nothing because the listener is added
        // only in OnComplete.
        HOTween.From(SettingContainer.transform, 0.4f, new TweenParms().Prop("localPosition", new Vector3(0, -370f, 0)).Ease(EaseType.EaseOutBack, 0.6f).OnComplete(data => { { UIEventListener.Get(CloseButton.gameObject).onClick += OnCloseButtonClick; }; }));

        // These calls set the labels from the current values, since the subscriptions below only
        // fire on later changes. The parameterless voice call also skips statistics logging.
        OnSFXEnabledChanged();
        OnVoiceEnabledChanged();
        OnMusicEnabledChanged();

        this.AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.IsSFXEnabled, OnSFXEnabledChanged));
        this.AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.IsVoiceEnabled, OnVoiceEnabledChanged));
        this.AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.IsMusicEnabled, OnMusicEnabledChanged));

        // Leaderboard and Achievement are hidden even though they are bound above.
        Leaderboard.gameObject.SetActive(false);

		Leaderboard.gameObject.SetActive(false);

		Achievement.gameObject.SetActive(false);
    }

    void OnCloseButtonClick(GameObject go)
    {
        ViewModel.IMvxSound.Play("ClosePanel");
		ViewModel.CloseMailCommand.Execute();
        // Removing the listener first means repeated clicks during the exit animation cannot start
        // a second close.
        UIEventListener.Get(CloseButton.gameObject).onClick -= OnCloseButtonClick;
        TweenAlpha.Begin(BlackBase.gameObject, 0.3f, 0f);
        HOTween.To(SettingContainer.transform, 0.2f, new TweenParms().Prop("localPosition", new Vector3(0f, -150f, 0)));
        // The 0.2-second slide down and the 0.3-second alpha fade run together. CloseCommand runs
        // only after the fade completes.
        HOTween.To(SettingContainer, 0.3f, new TweenParms().Prop("alpha", 0f).OnComplete(data => { { ViewModel.CloseCommand.Execute(); } }));
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Change handlers refresh the label and play a click. They are reached only through the
    /// subscriptions, so the initial label setup stays silent.
    /// </summary>
    private void OnSFXEnabledChanged(object sender, PropertyChangedEventArgs e)
    {
        OnSFXEnabledChanged();
        ViewModel.IMvxSound.Play("ButtonClick");
    }

    private void OnSFXEnabledChanged()
    {
        SFXButtonLabel.text = ViewModel.IsSFXEnabled ? "On" : "Off";
    }

    private void OnVoiceEnabledChanged(object sender, PropertyChangedEventArgs e)
    {
        // Passing true logs LogDisableVoiceOver only when the user switches voice off, not when
        // the panel first loads.
        OnVoiceEnabledChanged(true);
        ViewModel.IMvxSound.Play("ButtonClick");
    }

    private void OnVoiceEnabledChanged(bool updateStats = false)
    {
        VoiceButtonLabel.text = ViewModel.IsVoiceEnabled ? "On" : "Off";
        if (updateStats && !ViewModel.IsVoiceEnabled)
        {
            ViewModel.IStatisticsService.LogDisableVoiceOver();
        }
    }

    private void OnMusicEnabledChanged(object sender, PropertyChangedEventArgs e)
    {
        OnMusicEnabledChanged();
        ViewModel.IMvxSound.Play("ButtonClick");
    }

    private void OnMusicEnabledChanged()
    {
        MusicButtonLabel.text = ViewModel.IsMusicEnabled ? "On" : "Off";
    }

    private void OnOpenTweenComplete(TweenEvent data)
    {
        UIEventListener.Get(CloseButton.gameObject).onClick += OnCloseButtonClick;
    }
}
