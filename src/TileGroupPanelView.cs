/*
 * Modal panel that shows a tile group's unlock requirements and offers a buy button. On load it
 * binds the labels, requirement list and buy button to TileGroupPanelViewModel. It then parks the
 * panel off-screen and waits for the list to finish loading before animating in. The open
 * animation ends by running the view model's subscribe and update commands, and the close button
 * plays a reverse animation before CloseCommand runs.
 */
using Cirrious.CrossCore.Core;
using Cirrious.CrossCore.Unity.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Unity.Views;
using Cirrious.MvvmCross.Unity.Views;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using LanteFen.Models;
using LanteFen.Models.DB;
using LanteFen.ViewModels;
using UnityEngine;

[MvxUnityView("Views/UserInterfaces/TileGroupPanelView")]
public class TileGroupPanelView : BaseCollectionViewController, IMvxModalUnityView
{
    public UIPanel TileGroupPanel;
    public UIPanel BlackBase;
    public UIButton CloseButton;
    public UILabel UnlockMessageLabel;
    public UICollectionView ItemRequirementList;
    public UIButton BuyButton;

    public UILabel ResourceRequirementLabel;

    #region Property

    /// <summary>
    /// Hides the base property with a typed cast; a view model of another type throws on access.
    /// </summary>
    public new TileGroupPanelViewModel ViewModel
    {
        get { return ((TileGroupPanelViewModel)base.ViewModel); }
        set { base.ViewModel = value; }
    }

    #endregion Property

    #region Method

    protected override void ViewDidLoad()
    {
        base.ViewDidLoad();

        var set = this.CreateBindingSet<TileGroupPanelView, TileGroupPanelViewModel>();
        set.Bind(UnlockMessageLabel).For(a => a.text).To(vm => vm.UnlockMessage);

        var ItemSource = new MvxCollectionViewSource(this.ItemRequirementList);
        ItemRequirementList.Source = ItemSource;
        set.Bind(ItemSource).For(x => x.ItemsSource).To(vm => vm.ItemList);

        set.Bind(BuyButton).For(x => x.Command).To(vm => vm.BuyCommand);
        set.Bind(BuyButton.gameObject).For(x => x.Active).To(vm => vm.CanUnlock);

        // biding resource requirement
        set.Bind(ResourceRequirementLabel).
            For(x => x.text).
            To(vm => vm.TileGroup.BuyCoin).
            WithConversion(Converters.StringFormat, "[coin] {0}");

        // request completed check
        if (ViewModel.ItemList.Count == 0)
            OnItemListCompleted(this, null);

        // hide effect
        BlackBase.alpha = 0;
        // Parked 350 units below the origin; OnItemListCompleted slides it back to (0,0,0).
        TileGroupPanel.transform.localPosition = new Vector3(0, -350, 0);

        // When the list was already empty, the handler has run above yet is still subscribed here;
        // the open animation's completion removes it either way.
        ItemRequirementList.ProgressCompleted += OnItemListCompleted;
        UIEventListener.Get(CloseButton.gameObject).onClick += OnCloseButtonClick;

        set.Apply();
    }

    void OnItemListCompleted(object sender, System.EventArgs e)
    {        
        // Fades the backdrop to half opacity while the panel slides up over 0.4 s; EaseOutBack
        // with 0.6 overshoot carries it slightly past the origin before it settles.
        TweenAlpha.Begin(BlackBase.gameObject, 0.4f, 0.5f);
        HOTween.To(TileGroupPanel.transform, 0.4f, new TweenParms().Prop("localPosition", new Vector3(0, 0, 0))
            .Ease(EaseType.EaseOutBack, 0.6f)
            .OnComplete((data) =>
                {
                    // Unsubscribing keeps a later ProgressCompleted from replaying the open
                    // animation.
                    this.ItemRequirementList.ProgressCompleted -= OnItemListCompleted;
                    ViewModel.SubscribeCloseCommand.Execute(null);
				    ViewModel.UpdateGameCommand.Execute(null);
                }
        ));
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Covers teardown before the open animation completes; removing an absent handler does
            // nothing.
            this.ItemRequirementList.ProgressCompleted -= OnItemListCompleted;
        }

        base.Dispose(disposing);
    }

    #endregion Method

    #region Unity UI Callback

    private void OnCloseButtonClick(GameObject go)
    {
        // The three tweens run together: a 0.2 s slide 150 units down and 0.3 s fades of backdrop
        // and panel, and CloseCommand runs only when the panel fade ends.
        ViewModel.IMvxSound.Play("ClosePanel");
        TweenAlpha.Begin(BlackBase.gameObject, 0.3f, 0);
        HOTween.To(TileGroupPanel.transform, 0.2f, new TweenParms().Prop("localPosition", new Vector3(0, -150, 0)));
        HOTween.To(TileGroupPanel, 0.3f, new TweenParms().Prop("alpha", 0f).
            OnComplete((data) => { ViewModel.CloseCommand.Execute(null); }
            ));
    }

    #endregion Unity UI Callback
}
