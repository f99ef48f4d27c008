/*
 * Shows a quest's task panel as a modal view: ViewDidLoad binds the title, description, task list
 * and buttons to QuestTaskPanelViewModel and builds the reward text once from the view model. The
 * panel starts off-screen. When the task list reports that it has finished loading, the panel
 * slides up, or it slides up right away if the list is empty. Closing fades and slides the panel
 * out and only then runs CloseCommand.
 */
using Cirrious.CrossCore.Unity.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Unity.Views;
using Cirrious.MvvmCross.Unity.Views;
using LanteFen.ViewModels;
using UnityEngine;
using Holoville.HOTween;

[MvxUnityView("Views/UserInterfaces/QuestTaskPanelView")]
public class QuestTaskPanelView : BaseCollectionViewController, IMvxModalUnityView
{
    #region Unity Interface
    public UIButton CloseButton;
    public UIButton BackButton;
    public UIButton ReplayButton;
    public UICollectionView QuestTaskList;
    public UILabel QuestTitleLabel;
    public UILabel QuestDescLabel;
    public UILabel QuestRewardLabel;
    public UIPanel QuestTaskPanelContainer;
    public UITexture BlackBase;
    #endregion

    // Reference viewModel
    public new QuestTaskPanelViewModel ViewModel
    {
        get
        {
            return (QuestTaskPanelViewModel)base.ViewModel;
        }
        set
        {
            base.ViewModel = value;
        }
    }
    protected override void ViewDidLoad()
    {
        base.ViewDidLoad();
        var set = this.CreateBindingSet<QuestTaskPanelView, QuestTaskPanelViewModel>();

        set.Bind(QuestTitleLabel).To(vm => vm.Title);

        set.Bind(QuestDescLabel).To(vm => vm.Description);

        var sourceForQuestTaskList = new MvxCollectionViewSource(QuestTaskList);
        this.QuestTaskList.Source = sourceForQuestTaskList;

        set.Bind(sourceForQuestTaskList).To(vm => vm.QuestTaskList);

        UIEventListener.Get(CloseButton.gameObject).onClick += OnCloseButtonClick; // 绑定关闭按钮事件

        set.Bind(BlackBase.gameObject).To(vm => vm.ShowBlackBase);

        set.Bind(BackButton).To(vm => vm.BackCommand);

        set.Bind(ReplayButton).To(vm => vm.ReplayCommand);

        set.Bind(ReplayButton.gameObject).To(vm => vm.Quest).WithConversion(Converters.NotNull, null);

        // The reward text is built once here, not bound, so later reward changes don't update the
        // label. Zero values are left out: gem 5, coin 0 and xp 20 give "Reward: [gem] 5  [exp]
        // 20".
        var reward = @"Reward: ";
        if (ViewModel.RewardGem > 0)
        {
            reward += "[gem] " + ViewModel.RewardGem;
        }
        if (ViewModel.RewardCoin > 0)
        {
            reward += "  [coin] " + ViewModel.RewardCoin;
        }
        if (ViewModel.RewardXp > 0)
        {
            reward += "  [exp] " + ViewModel.RewardXp;
        }
        QuestRewardLabel.text = reward;
        // The panel is parked below its final place so OnQuestTaskListCompleted can slide it up to
        // the origin.
        QuestTaskPanelContainer.transform.localPosition = new Vector3(0, -320, 0);// 初始的最下面
        BlackBase.alpha = 0.5f;
        QuestTaskList.ProgressCompleted += OnQuestTaskListCompleted;
        set.Apply();

        // An empty list would never raise ProgressCompleted, so the slide-in is started directly
        // here.
        if (ViewModel.QuestTaskList.Count == 0) OnQuestTaskListCompleted(this, null);
    }

    void OnQuestTaskListCompleted(object sender, System.EventArgs e)
    {
        // The panel slides from its start position to the origin in 0.3 seconds with an
        // overshooting ease. The handler unsubscribes only when the tween ends, so the slide-in
        // runs for the first completion.
        HOTween.To(QuestTaskPanelContainer.transform, 0.3f, new TweenParms().Prop("localPosition", new Vector3(0, 0, 0))
            .Ease(EaseType.EaseOutBack, 0.6f).OnComplete(delegate(TweenEvent data)
        {
            QuestTaskList.ProgressCompleted -= OnQuestTaskListCompleted;
        }));
    }

    int _addedCharacterId;

    void OnCloseButtonClick(GameObject go)
    {
        ViewModel.IMvxSound.Play("ClosePanel");

        // The click handler is removed at once, so repeated taps during the close animation can't
        // start the tweens or CloseCommand again.
        UIEventListener.Get(CloseButton.gameObject).onClick -= OnCloseButtonClick;

        TweenAlpha.Begin(BlackBase.gameObject, 0.3f, 0);

        HOTween.To(QuestTaskPanelContainer.transform, 0.2f, new TweenParms().Prop("localPosition",
            new Vector3(0, -150, 0)));

        // CloseCommand runs only after the 0.3-second fade finishes, so the panel is gone from
        // view before the view model closes it.
        HOTween.To(QuestTaskPanelContainer, 0.3f, new TweenParms().Prop("alpha", 0f).OnComplete(delegate(TweenEvent data)
        {
            ViewModel.CloseCommand.Execute(null);
        }));
    }
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Removing the handler again is harmless if a close click already removed it, because
            // removing a delegate that isn't subscribed does nothing.
            UIEventListener.Get(CloseButton.gameObject).onClick -= OnCloseButtonClick;
        }
        base.Dispose(disposing);
    }
}
