/*
 * Shows the player's level and XP progress. A binding set connects the level label, the bonus gem
 * button and the XP button to the view model. Weak property subscriptions redraw the XP bar and
 * the bonus gem button when XP, next-level XP or the gem flags change, and each subscription is
 * passed to AddDisposable.
 */
using System.ComponentModel;
using LanteFen.Interactivity;
using Cirrious.CrossCore.Converters;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Unity.Views;
using Cirrious.CrossCore.WeakSubscription;
using LanteFen.ViewModels;
using LanteFen.Views;
using UnityEngine;

[MvxUnityView("Views/UserInterfaces/UserLevelOverlayView")]
public class UserLevelOverlayView : BaseCollectionViewController
{
    public UIButton XpButton;
    public UILabel XpLabel;
    public UILabel LevelLabel;
    public GameObject XpIcon;
    public UISlider XpSlider;
    public GameObject XpContainer;
    public GameObject MaxLevelContainer;
    public UIButton BonusGemButton;
    public UISprite BonusGemIcon;

    public new UserLevelOverlayViewModel ViewModel
    {
        get { return (UserLevelOverlayViewModel) base.ViewModel; }
        set { base.ViewModel = value; }
    }

    protected override void ViewDidLoad()
    {
        base.ViewDidLoad();

        var set = this.CreateBindingSet<UserLevelOverlayView, UserLevelOverlayViewModel>();
        // The N0 format adds digit grouping, so a level of 12345 shows as "12,345" under cultures
        // that use commas.
        set.Bind(LevelLabel).To(vm => vm.UserLevel).WithConversion(Converters.StringFormat, "{0:N0}");
        set.Bind(BonusGemButton).To(vm => vm.BonusGemCommand);
        set.Bind(XpButton).To(vm => vm.AddXpCommand);
        // The button's enabled state and its GameObject's visibility are bound to separate flags.
        set.Bind(XpButton).For(v => v.enabled).To(vm => vm.IsCheatEnabled);
        set.Bind(XpButton.gameObject).To(vm => vm.ShowDisplay);
        set.Apply();

        // Both XP properties go to the same handler, so every change redraws the bar with the
        // pulse animation.
        AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.UserXp, UpdateXpBar));
        AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.NextLevelXp, UpdateXpBar));

        AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.HasBonusGem, UpdateBonusGemButton));
        AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.ShowBonusGem, UpdateShowBonusGemButton));

        // Draws the bar once at load, because the subscriptions only fire on later changes.
        UpdateXpBar(true);
    }

    private void UpdateXpBar(object sender, PropertyChangedEventArgs e)
    {
        UpdateXpBar(true);
    }

    private void UpdateXpBar(bool animate)
    {
        MaxLevelContainer.SetActive(ViewModel.IsMaxLevel);
        if (ViewModel.IsMaxLevel)
        {
            UpdateBonusGemButton();
            // Below 60% progress toward the next level, the gem icon stays at its minimum alpha of
            // 0.4.
            if ((float)ViewModel.UserXp / ViewModel.NextLevelXp < 0.6f)
            {
                BonusGemIcon.alpha = 0.4f;
            }
            else
            {
                // Alpha rises in a straight line from 0.4 at 60% progress to 1 at full. With
                // NextLevelXp 100 and UserXp 80: 1 - 0.6*20/40 = 0.7.
                BonusGemIcon.alpha = 1f - 0.6f * (ViewModel.NextLevelXp - ViewModel.UserXp) / (ViewModel.NextLevelXp * 0.4f);
            }
        }
        
        // The float cast happens before the division, so integer XP values give a fractional
        // slider position.
        XpSlider.value = (float) ViewModel.UserXp/ViewModel.NextLevelXp;
        XpLabel.text = string.Format("{0}/{1}", ViewModel.UserXp, ViewModel.NextLevelXp);

        if (animate)
        {
            var anim = TweenScale.Begin(XpIcon.gameObject, 0.1f, new Vector3(1.15f, 1.15f, 1));
            // The icon scales up to 1.15 over 0.1s, then the finish callback scales it back to 1
            // over another 0.1s.
            EventDelegate.Set(anim.onFinished, () => TweenScale.Begin(XpIcon.gameObject, 0.1f, new Vector3(1f, 1f, 1)));
        }
    }

    
    private void UpdateShowBonusGemButton(object sender, PropertyChangedEventArgs e)
    {
        UpdateShowBonusGemButton();
    }

    private void UpdateShowBonusGemButton()
    {
        if (ViewModel.ShowBonusGem)
        {
            BonusGemButton.gameObject.SetActive(true);
        }
        else
        {
            BonusGemButton.gameObject.SetActive(false);
        }

        UpdateBonusGemButton();
    }

    
    private void UpdateBonusGemButton(object sender, PropertyChangedEventArgs e)
    {
        UpdateBonusGemButton();
    }

    private void UpdateBonusGemButton()
    {
    }
    
    
    private void ShowBonusGemEffect(object sender, InteractionRequestedEventArgs e)
    {
    }
    
    
}
