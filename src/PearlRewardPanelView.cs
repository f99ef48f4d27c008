/*
 * A modal panel that shows the item picked by PearlRewardPanelViewModel, pops in with a scale
 * tween, and waits for the okay button. On that click it slides out, fades and runs the view
 * model's close command. The okay handler is attached only after the pop-in finishes and is
 * removed on the first click, so the panel can't be dismissed mid-animation or closed twice.
 */
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Unity.Views;
using LanteFen.ViewModels;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;

[MvxUnityView("Views/UserInterfaces/PearlRewardPanelView")]
public class PearlRewardPanelView : BaseViewController, IMvxModalUnityView
{
    public UIPanel PearlRewardPanel;
    public UISprite PearlSprite;
    public UIButton OkayButton;
    public UILabel TitleLabel;
    public GameObject RotateEffect;

    public new PearlRewardPanelViewModel ViewModel
    {
        get { return (PearlRewardPanelViewModel)base.ViewModel; }
        set { base.ViewModel = value; }
    }

    protected override void ViewDidLoad()
    {
        base.ViewDidLoad();

        var set = this.CreateBindingSet<PearlRewardPanelView, PearlRewardPanelViewModel>();

        set.Bind(this.PearlSprite).To(vm => vm.Item.ItemSpriteName);
        set.Bind(this.TitleLabel).To(vm => vm.Item.ItemName).WithConversion(Converters.StringFormat, "You found a {0}!");

        set.Apply();
            
        // The panel starts at 80% scale so that ViewDidAppear can grow it into place.
        this.PearlRewardPanel.transform.localScale = new UnityEngine.Vector3(0.8f, 0.8f, 0.8f);
    }

    public override void ViewDidAppear(bool animated)
    {
        base.ViewDidAppear(animated);

        // The pop-in has two steps: 0.8 to 0.98 over 0.25s with EaseOutBack overshoot 2.5, then
        // 0.98 to 1 over 0.05s.
        HOTween.To(this.PearlRewardPanel.transform, 0.25f, 
            new TweenParms().Prop("localScale", new UnityEngine.Vector3(0.98f, 0.98f, 0.98f)).Ease(EaseType.EaseOutBack, 2.5f).OnComplete
            (
                (TweenEvent data) =>
                {
                    HOTween.To(this.PearlRewardPanel.transform, 0.05f, 
                        new TweenParms().Prop("localScale", new UnityEngine.Vector3(1f, 1f, 1f)).OnComplete
                        (
                            (TweenEvent data2) =>
                            {
                                UIEventListener.Get(this.OkayButton.gameObject).onClick += this.OnOkayButtonClick;
                                this.ViewModel.IMvxSound.Play("QuestCompleted");
                            }
                        )
                    );
                }
            )
        );
    }

    private void OnOkayButtonClick(GameObject go)
    {
        // The handler is unhooked first so that more taps during the exit tweens do nothing.
        UIEventListener.Get(this.OkayButton.gameObject).onClick -= this.OnOkayButtonClick;

        HOTween.To(this.PearlRewardPanel.transform, 0.2f, 
            new TweenParms().Prop("localPosition", new UnityEngine.Vector3(0, -150, 0)));

        // The slide (0.2s) and the fade (0.3s) run together, and closing waits for the longer fade
        // to complete.
        HOTween.To(this.PearlRewardPanel, 0.3f, 
            new TweenParms().Prop("alpha", 0f).OnComplete
                (
                    (TweenEvent data) =>
                {
                    this.ViewModel.CloseCommand.Execute(null);
                }
            )
         );
    }

    void Update()
    {
        // The effect turns 2 degrees per frame, so its speed follows the frame rate: at 60 fps
        // that is 120 degrees a second.
        RotateEffect.transform.localEulerAngles = new UnityEngine.Vector3(0, 0, RotateEffect.transform.localEulerAngles.z - 2f);
    }
}
