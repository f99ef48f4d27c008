/*
 * List cell that shows one facility event as either unlocked or locked, depending on whether the
 * structure's rating has reached the event's unlock level. All setup runs inside DelayBind, after
 * a view model is attached, because it reads event and structure data directly. Only the icon and
 * the button command go through bindings. Unlocked cells show the event name with its short
 * duration and a scaled coin reward. Locked cells grey out, hide the icon, and disable the button,
 * the background and any shake effect.
 */
using UnityEngine;
using EvdaFen.MvvmCross.Binding.Unity.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using LanteFen.ViewModels;
using Cirrious.MvvmCross.Binding.Unity.Views;
using LanteFen.Models.DB;
using System;
using Holoville.HOTween;
using Holoville.HOTween.Core;


public class FacilityEventElementView : BaseCollectionViewCell
{
	public UIButton ActiveButton;

	public UISprite EventSprite;

    public UISprite EventBackground;

    public UILabel EventTitle;

    public UISprite TitleBackground;

    public UILabel PayoutLabel;

    public GameObject Background;

    public GameObject LockIcon;

    public new FacilityEventElementViewModel ViewModel
    {
        get { return (FacilityEventElementViewModel)base.ViewModel; }
        set { base.ViewModel = value; }
    }

    protected override void Awake()
    {
        base.Awake();

        this.DelayBind(() =>
           { 
            var set = this.CreateBindingSet<FacilityEventElementView, FacilityEventElementViewModel>();
            set.Bind(EventSprite).To(vm => vm.FacilityEvent.IconPath);
            // Both branches set the button's enabled state, and the background and shake toggles
            // below read it, so they must come after this branch.
            if (CheckUnlockable())
            {
                LockIcon.SetActive(false);
                EventTitle.text = string.Format("{0} ({1})", ViewModel.FacilityEvent.EventName, ShortTime(ViewModel.FacilityEvent.Period));
                EventTitle.alpha = 1f;
                // The reward is EarnCoin scaled by a percentage modifier: 250 coins with modifier
                // 120 gives 1.0*250*120/100 = 300. The int cast truncates, so 99 coins with
                // modifier 50 gives 49.5, shown as 49.
                PayoutLabel.text = string.Format("Reward: [coin] {0}", (int)(1.0f * ViewModel.FacilityEvent.EarnCoin * ViewModel.StructureRating.FacilityEventRewardModifier / 100));
                PayoutLabel.alpha = 1f;
                ActiveButton.isEnabled = true;
            }
            else
            {
                LockIcon.SetActive(true);
                EventSprite.gameObject.SetActive(false);
                EventBackground.spriteName = "grey_circle";
                EventBackground.alpha = .7f;
                TitleBackground.spriteName = "button_grey_small";
                TitleBackground.alpha = .7f;
                EventTitle.text =  ViewModel.FacilityEvent.EventName;
                EventTitle.alpha = .7f;
                PayoutLabel.text =  "Upgrade to unlock";
                PayoutLabel.alpha = .7f;
                ActiveButton.isEnabled = false;
            }
            NGUITools.SetActive(Background, ActiveButton.isEnabled);
    
            // The shake component is optional; when one exists among the children, it is enabled
            // only for unlocked cells.
            ShakeTarget shakeTarget = GetComponentInChildren<ShakeTarget>();
            if (shakeTarget != null)
            {
                shakeTarget.enabled = ActiveButton.isEnabled;
            }
            
            set.Bind(ActiveButton).To(vm => vm.ActiveEventCommand);

            set.Apply(); });
    }

    bool CheckUnlockable()
    {
        // An equal rating and unlock level counts as unlocked.
        return ViewModel.FacilityEvent.UnlockLevel <= ViewModel.UserStructure.Rating;
    }

    string RatingText(int rating)
    {
        return (string)(new RatingTextConverter()).Convert(rating, typeof(string), RatingFormat.LONG, null);
    }

    string ShortTime(int second)
    {
        // Formats a second count with the SHORT timer style; here it is used for the event period
        // in the title.
        return (string)(new TimerTextConverter()).Convert(second, typeof(string), TimerTextConverterType.SHORT, null);
    }
}
