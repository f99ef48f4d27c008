/*
 * Builds a detail panel for one quest. Init resolves the quest through UserModel, fills
 * QuestTaskList with one QuestTaskElementViewModel per task, and copies the title, description,
 * rewards and quest character into plain properties. For fixed and dynamic quests it also
 * subscribes to focus-structure messages and to quest-finished events, and each of these closes
 * the panel. DoClose undoes what Init changed: it restores the XP display and main menu, drops the
 * focus subscription and disposes this view model. Both commands call DoClose before they open
 * another panel.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.ViewModels;

using LanteFen.Messages;
using LanteFen.Models;
using LanteFen.Models.DB;

namespace LanteFen.ViewModels
{
  /// <summary>
  /// Panel for one quest's tasks, rewards and character. It is opened for exactly one of three
  /// sources: a fixed quest, a user dynamic quest or an initial SelbeTia quest, picked in that
  /// order by which id is positive.
  /// </summary>
  public class QuestTaskPanelViewModel : BaseViewModel
  {
    /// <summary>
    /// QuestId wins over UserDynamicQuestId, and InitialSelbeTiaQuestId is used only when both are
    /// zero or negative.
    /// </summary>
    public class Parameters : BaseViewModel.BaseViewModelParameters
    {
      public int QuestId { get; set; }
      public int UserDynamicQuestId { get; set; }
      public int InitialSelbeTiaQuestId { get; set; }
    }

    /// <summary>
    /// Replaced with a new empty collection on every Init, then filled by Add calls, so bound views
    /// see one property change followed by collection changes.
    /// </summary>
    private ObservableCollection<QuestTaskElementViewModel> _questTaskList;
    private bool _showBlackBase;
    /// <summary>
    /// Kept so DoClose can unsubscribe. It stays null for SelbeTia quests, which is why DoClose
    /// checks for null first.
    /// </summary>
    private MvxSubscriptionToken _onFocusStructureToken;
    /// <summary>
    /// Created lazily on first read of BackCommand, so the same command instance is handed out
    /// every time.
    /// </summary>
    private ICommand _backCommand;
    private ICommand _replayCommand;

    public QuestTaskPanelViewModel()
        : base()
    {
    }

    /// <summary>
    /// Title, Description, the reward values and Character are auto-properties that raise no change
    /// notification, so changing them after Init will not update bound views.
    /// </summary>
    public string Title
    {
      get;
      set;
    }

    public string Description
    {
      get;
      set;
    }

    /// <summary>
    /// Supplies QuestCharacterId. It is the Quest for fixed quests and the dynamic quest template
    /// for dynamic quests, and it is left unset for SelbeTia quests.
    /// </summary>
    public IQuestDescribable IQuestDescribable
    {
      get;
      set;
    }

    public Quest Quest
    {
      get;
      set;
    }

    public UserQuest UserQuest
    {
      get;
      set;
    }

    public UserDynamicQuest UserDynamicQuest
    {
      get;
      set;
    }

    public EvdaFen.SelbeTia.ClientQuestData InitialSelbeTiaQuest
    {
      get;
      set;
    }

    /// <summary>
    /// Source of the coin, gem and XP rewards. It is the Quest itself, or the dynamic quest row
    /// matched by type and user level.
    /// </summary>
    public ICustomQuest IQuest
    {
      get;
      set;
    }

    public int RewardCoin
    {
      get;
      set;
    }

    public int RewardGem
    {
      get;
      set;
    }

    public int RewardXp
    {
      get;
      set;
    }

    public Character Character
    {
      get;
      set;
    }

    public ObservableCollection<QuestTaskElementViewModel> QuestTaskList
    {
      get
      {
        return _questTaskList;
      }

      set
      {
        _questTaskList = value;
        RaisePropertyChanged(() => QuestTaskList);
      }
    }

    public bool ShowBlackBase
    {
      get
      {
        return _showBlackBase;
      }

      set
      {
        _showBlackBase = value;
        RaisePropertyChanged(() => ShowBlackBase);
      }
    }

    /// <summary>
    /// Hides the main menu and the XP display before anything else; DoClose shows both again. The
    /// close-message subscription is added only when the caller sets UpdateUIProcess.
    /// </summary>
    public void Init(Parameters parameters)
    {
      if (parameters.UpdateUIProcess)
      {
        SubscribeClosePanelMessage();
      }

      UpdatePanelHideMainMenu(true);
      UserModel.UserData.ShowXPDisplay = false;
      ShowBlackBase = true;

      QuestTaskList = new ObservableCollection<QuestTaskElementViewModel>();

      // The branch is chosen by the first positive id. For example, QuestId 0 and
      // UserDynamicQuestId 5 take the dynamic branch. When both are 0, the SelbeTia branch runs
      // with whatever InitialSelbeTiaQuestId holds, even 0.
      if (parameters.QuestId > 0)
      {
        Quest = UserModel.GetQuest(parameters.QuestId);
        IQuestDescribable = Quest;
        IQuest = Quest;

        // This must be set before the loops run, because every CreateViewModel overload reads
        // UserQuest. A null UserQuest makes each row's IsQuestProgressed false.
        UserQuest = UserModel.GetUserQuest(parameters.QuestId);

        // The order of the loops fixes the row order: storage, move, tile group, structure,
        // remove, event, currency, item, imo, read.
        foreach (var questStorageRequirement in UserModel.GetQuestStorageRequirementByQuestId(parameters.QuestId))
        {
          QuestTaskList.Add(CreateViewModel(questStorageRequirement));
        }

        foreach (var questMoveRequirement in UserModel.GetQuestMoveRequirementByQuestId(parameters.QuestId))
        {
          QuestTaskList.Add(CreateViewModel(questMoveRequirement));
        }

        foreach (var questTileGroupRequirement in UserModel.GetQuestTileGroupRequirementByQuestId(parameters.QuestId))
        {
          QuestTaskList.Add(CreateViewModel(questTileGroupRequirement));
        }

        foreach (var questStructureRequirement in UserModel.GetQuestStructureRequirementByQuestId(parameters.QuestId))
        {
          QuestTaskList.Add(CreateViewModel(questStructureRequirement));
        }

        foreach (var questRemoveRequirement in UserModel.GetQuestRemoveRequirementByQuestId(parameters.QuestId))
        {
          QuestTaskList.Add(CreateViewModel(questRemoveRequirement));
        }

        foreach (var questEventRequirement in UserModel.GetQuestEventRequirementByQuestId(parameters.QuestId))
        {
          QuestTaskList.Add(CreateViewModel(questEventRequirement));
        }

        foreach (var questCurrencyRequirement in UserModel.GetQuestCurrencyRequirementByQuestId(parameters.QuestId))
        {
          QuestTaskList.Add(CreateViewModel(questCurrencyRequirement));
        }

        foreach (var questItemRequirement in UserModel.GetQuestItemRequirementByQuestId(parameters.QuestId))
        {
          QuestTaskList.Add(CreateViewModel(questItemRequirement));
        }

        // Imo requirements are the only kind filtered here; those with Visible false get no row.
        foreach (var questImoRequirement in UserModel.GetQuestImoRequirementByQuestId(parameters.QuestId))
        {
          if (questImoRequirement.Visible)
          {
            QuestTaskList.Add(CreateViewModel(questImoRequirement));
          }
        }

        foreach (var questReadRequirement in UserModel.GetQuestReadRequirementByQuestId(parameters.QuestId))
        {
          QuestTaskList.Add(CreateViewModel(questReadRequirement));
        }

        Title = Quest.QuestTitle;
        Description = Quest.QuestDescription;
        // The rows were already created above, so their IsQuestProgressed values come from
        // UserQuest as it was read earlier in this method.
        UserModel.ReadUserQuestProgressed(parameters.QuestId);

        RewardCoin = IQuest.RewardCoin;
        RewardGem = IQuest.RewardGem;
        RewardXp = IQuest.RewardXp;
      }
      else if (parameters.UserDynamicQuestId > 0)
      {
        UserDynamicQuest = UserModel.GetUserDynamicQuest(parameters.UserDynamicQuestId);

        // Both lookups use the type and user level stored on the user quest. The template supplies
        // text and character, and the quest row supplies the required quantity and rewards.
        var dynamicQuest = UserModel.GetDynamicQuest(UserDynamicQuest.QuestType, UserDynamicQuest.UserLevel);
        var dynamicQuestTemplate = UserModel.GetDynamicQuestTemplate(UserDynamicQuest.QuestType, UserDynamicQuest.UserLevel);

        IQuestDescribable = dynamicQuestTemplate;
        IQuest = dynamicQuest;

        // A dynamic quest shows a single row. It pairs the user's current quantity with the
        // quantity the dynamic quest requires.
        var dynamicQuestElement = new QuestTaskElementViewModel(this);
        dynamicQuestElement.Init(new QuestTaskElementViewModel.Parameters
        {
          UserDynamicQuestId = UserDynamicQuest.UserDynamicQuestId,
          DynamicQuestType = UserDynamicQuest.QuestType,
          DynamicQuestItemId = UserDynamicQuest.ItemId,
          CurrentQuantity = UserDynamicQuest.Quantity,
          RequireQuantity = dynamicQuest.Quantity
        });
        QuestTaskList.Add(dynamicQuestElement);

        // Description is not set in this branch and keeps whatever value it already had.
        Title = UserModel.GetUserDynamicQuestFormattedTitle(parameters.UserDynamicQuestId);

        // For "give" quests the coin reward is computed per user quest by UserModel, not taken
        // from the dynamic quest row.
        if (UserDynamicQuest.QuestType == "give")
        {
          RewardCoin = UserModel.GetGiveQuestRewardCoin(UserDynamicQuest.UserDynamicQuestId);
        }
        else
        {
          RewardCoin = IQuest.RewardCoin;
        }

        RewardGem = IQuest.RewardGem;
        RewardXp = IQuest.RewardXp;
      }
      else
      {
        // The id is not checked in this branch; whatever GetInitialSelbeTiaQuest returns is used
        // directly.
        InitialSelbeTiaQuest = UserModel.GetInitialSelbeTiaQuest(parameters.InitialSelbeTiaQuestId);
        QuestTaskList.Add(CreateViewModel(InitialSelbeTiaQuest));

        Title = InitialSelbeTiaQuest.QuestTitle;
        Description = InitialSelbeTiaQuest.QuestDesc;

        RewardCoin = InitialSelbeTiaQuest.RewardCoins;
        RewardGem = InitialSelbeTiaQuest.RewardGems;
        // SelbeTia quests grant no XP here.
        RewardXp = 0;
      }

      // SelbeTia quests show no character and set up no focus or finish subscriptions, so only
      // DoBack, DoReplay or an external close ends them.
      if(InitialSelbeTiaQuest != null)
      {
        Character = null;
      }
      else
      {
        // A QuestCharacterId of zero or less means the panel shows no character.
        if (IQuestDescribable.QuestCharacterId > 0)
        {
          Character = UserModel.GetCharacter(IQuestDescribable.QuestCharacterId);
        }
        else
        {
          Character = null;
        }

        // The token is kept so DoClose can unsubscribe it. The finished-event subscriptions are
        // weak and are handed to AddDisposable, so their lifetime is tied to this view model's
        // disposal.
        _onFocusStructureToken = Subscribe<FocusStructureMessage>(OnFocusStructure);
        AddDisposable(UserModel.UserQuestFinished.WeakSubscribe(OnUserQuestFinished));
        AddDisposable(UserModel.UserDynamicQuestFinished.WeakSubscribe(OnUserDynamicQuestFinished));
      }
    }

    /// <summary>
    /// Closes the panel only when the finished quest is the one shown; Quest is null for dynamic
    /// and SelbeTia quests.
    /// </summary>
    private void OnUserQuestFinished(object sender, UserQuestFinishedEventArgs e)
    {
      if (Quest != null && e.QuestId == Quest.QuestId)
      {
        DoClose();
      }
    }

    /// <summary>
    /// UserDynamicQuest is null for fixed and SelbeTia quests, so this handler only closes a
    /// dynamic quest panel, and only when the ids match.
    /// </summary>
    private void OnUserDynamicQuestFinished(object sender, UserDynamicQuestFinishedEventArgs e)
    {
      if (UserDynamicQuest != null && e.UserDynamicQuestId == UserDynamicQuest.UserDynamicQuestId)
      {
        DoClose();
      }
    }

    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);
    }

    /// <summary>
    /// Each requirement overload passes only its requirement id and the quest's progressed flag;
    /// the element view model receives nothing else from this panel.
    /// </summary>
    private QuestTaskElementViewModel CreateViewModel(QuestStructureRequirement questStructureRequirement)
    {
      var viewModel = new QuestTaskElementViewModel(this);
      viewModel.Init(new QuestTaskElementViewModel.Parameters
      {
        QuestStructureRequirementId = questStructureRequirement.QuestStructureRequirementId,
        IsQuestProgressed = ((UserQuest == null) ? false : UserQuest.IsProgressed)
      });
      return viewModel;
    }

    private QuestTaskElementViewModel CreateViewModel(QuestItemRequirement questItemRequirement)
    {
      var viewModel = new QuestTaskElementViewModel(this);
      viewModel.Init(new QuestTaskElementViewModel.Parameters
      {
        QuestItemRequirementId = questItemRequirement.QuestItemRequirementId,
        IsQuestProgressed = ((UserQuest == null) ? false : UserQuest.IsProgressed)
      });
      return viewModel;
    }

    private QuestTaskElementViewModel CreateViewModel(QuestRemoveRequirement questRemoveRequirement)
    {
      var viewModel = new QuestTaskElementViewModel(this);
      viewModel.Init(new QuestTaskElementViewModel.Parameters
      {
        QuestRemoveRequirementId = questRemoveRequirement.QuestRemoveRequirementId,
        IsQuestProgressed = ((UserQuest == null) ? false : UserQuest.IsProgressed)
      });
      return viewModel;
    }

    private QuestTaskElementViewModel CreateViewModel(QuestMoveRequirement questMoveRequirement)
    {
      var viewModel = new QuestTaskElementViewModel(this);
      viewModel.Init(new QuestTaskElementViewModel.Parameters
      {
        QuestMoveRequirementId = questMoveRequirement.QuestMoveRequirementId,
        IsQuestProgressed = ((UserQuest == null) ? false : UserQuest.IsProgressed)
      });
      return viewModel;
    }

    private QuestTaskElementViewModel CreateViewModel(QuestStorageRequirement questStorageRequirement)
    {
      var viewModel = new QuestTaskElementViewModel(this);
      viewModel.Init(new QuestTaskElementViewModel.Parameters
      {
        QuestStorageRequirementId = questStorageRequirement.QuestStorageRequirementId,
        IsQuestProgressed = ((UserQuest == null) ? false : UserQuest.IsProgressed)
      });
      return viewModel;
    }

    private QuestTaskElementViewModel CreateViewModel(QuestTileGroupRequirement questTileGroupRequirement)
    {
      var viewModel = new QuestTaskElementViewModel(this);
      viewModel.Init(new QuestTaskElementViewModel.Parameters
      {
        QuestTileGroupRequirementId = questTileGroupRequirement.QuestTileGroupRequirementId,
        IsQuestProgressed = ((UserQuest == null) ? false : UserQuest.IsProgressed)
      });
      return viewModel;
    }

    private QuestTaskElementViewModel CreateViewModel(QuestImoRequirement questImoRequirement)
    {
      var viewModel = new QuestTaskElementViewModel(this);
      viewModel.Init(new QuestTaskElementViewModel.Parameters
      {
        QuestImoRequirementId = questImoRequirement.QuestImoRequirementId,
        IsQuestProgressed = ((UserQuest == null) ? false : UserQuest.IsProgressed)
      });
      return viewModel;
    }

    private QuestTaskElementViewModel CreateViewModel(QuestEventRequirement questEventRequirement)
    {
      var viewModel = new QuestTaskElementViewModel(this);
      viewModel.Init(new QuestTaskElementViewModel.Parameters
      {
        QuestEventRequirementId = questEventRequirement.QuestEventRequirementId,
        IsQuestProgressed = ((UserQuest == null) ? false : UserQuest.IsProgressed)
      });
      return viewModel;
    }

    private QuestTaskElementViewModel CreateViewModel(QuestReadRequirement questReadRequirement)
    {
      var viewModel = new QuestTaskElementViewModel(this);
      viewModel.Init(new QuestTaskElementViewModel.Parameters
      {
        QuestReadRequirementId = questReadRequirement.QuestReadRequirementId,
        IsQuestProgressed = ((UserQuest == null) ? false : UserQuest.IsProgressed)
      });
      return viewModel;
    }

    private QuestTaskElementViewModel CreateViewModel(QuestCurrencyRequirement questCurrencyRequirement)
    {
      var viewModel = new QuestTaskElementViewModel(this);
      viewModel.Init(new QuestTaskElementViewModel.Parameters
      {
        QuestCurrencyRequirementId = questCurrencyRequirement.QuestCurrencyRequirementId,
        IsQuestProgressed = ((UserQuest == null) ? false : UserQuest.IsProgressed)
      });
      return viewModel;
    }

    /// <summary>
    /// SelbeTia rows carry only the quest id and no progressed flag.
    /// </summary>
    private QuestTaskElementViewModel CreateViewModel(EvdaFen.SelbeTia.ClientQuestData initialSelbeTiaQuest)
    {
      var viewModel = new QuestTaskElementViewModel(this);
      viewModel.Init(new QuestTaskElementViewModel.Parameters
      {
        InitialSelbeTiaQuestId = initialSelbeTiaQuest.QuestId
      });
      return viewModel;
    }

    /// <summary>
    /// Every FocusStructureMessage closes the panel; the message contents are not inspected.
    /// </summary>
    private void OnFocusStructure(FocusStructureMessage message)
    {
      DoClose();
    }

    public ICommand BackCommand
    {
      get
      {
        return _backCommand ?? (_backCommand = new MvxCommand(DoBack));
      }
    }

    /// <summary>
    /// ShowBlackBase is cleared before closing. After the close, the quest list panel is opened
    /// again.
    /// </summary>
    private void DoBack()
    {
      ShowBlackBase = false;
      DoClose();
      ShowViewModel<QuestPanelViewModel>(new QuestPanelViewModel.Parameters
      {
        UpdateUIProcess = true
      }, true);
    }

    public ICommand ReplayCommand
    {
      get
      {
        return _replayCommand ?? (_replayCommand = new MvxCommand(DoReplay));
      }
    }

    /// <summary>
    /// Only a fixed quest with a positive StartDialogGroupId replays. Dynamic and SelbeTia quests
    /// just close.
    /// </summary>
    private void DoReplay()
    {
      DoClose();

      if (Quest != null && Quest.StartDialogGroupId > 0)
      {
        UserModel.StartMapCutsceneByDialogGroupId(Quest.StartDialogGroupId);

        // The map cutscene always starts. The dialog panel opens only when the group has at least
        // one dialog, and it starts at DialogId 0.
        if (UserModel.GetDialogByDialogGroupId(Quest.StartDialogGroupId).ToList().Count > 0)
        {
          ShowViewModel<DialogPanelViewModel>(new DialogPanelViewModel.Parameters
          {
            QuestId = Quest.QuestId,
            DialogGroupId = Quest.StartDialogGroupId,
            DialogId = 0,
            UpdateUIProcess = true
          }, true);
        }
      }
    }

    /// <summary>
    /// The token is set to null after unsubscribing so a second call does not unsubscribe it again.
    /// The method always returns true, and it ends by disposing this view model, so nothing should
    /// use the panel after it returns.
    /// </summary>
    protected override bool DoClose()
    {
      UserModel.UserData.ShowXPDisplay = true;

      if (_onFocusStructureToken != null)
      {
        Unsubscribe(_onFocusStructureToken);
        _onFocusStructureToken = null;
      }

      base.DoClose();
      UpdatePanelHideMainMenu(false);
      UpdateUIPanelOpened(false);
      Dispose(true);
      return true;
    }
  }
}
