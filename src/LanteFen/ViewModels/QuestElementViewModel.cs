/*
 * Backs one quest entry in a quest panel. Init loads one of three quest kinds from UserModel (a
 * regular quest, a user dynamic quest, or an initial quest read as ClientQuestData) and sets the
 * title and character. For regular quests it also counts total, complete and ready-to-complete
 * tasks. It fills QuestTaskList with at most three task icons, plus a trailing "more" icon when
 * TotalTaskCount exceeds three. DoGo, bound through GoCommand, reads the quest fields Init set, so
 * Init must run first. DoGo closes the parent panel, opens a dialog or quest task panel, then
 * calls UserModel's read method for regular and dynamic quests.
 */
using System.Linq;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Windows.Input;
using Cirrious.MvvmCross.ViewModels;
using LanteFen.Models.DB;
using EvdaFen.SelbeTia;
using EvdaFen.Quest;

namespace LanteFen.ViewModels
{
	public class QuestElementViewModel : BaseViewModel
	{
		/// <summary>
		/// Static and writable, so changing either affects every icon created afterwards.
		/// BorderSpriteName is the background for requirement and initial-quest icons.
		/// MoreSpriteName is the background for the overflow icon.
		/// </summary>
		public static string BorderSpriteName = "border";
		public static string MoreSpriteName = "more_item";

		/// <summary>
		/// Filled only by Init, in loop order. Its setter raises no property-changed event, unlike
		/// the counters below.
		/// </summary>
		private ObservableCollection<QuestTaskIconElementViewModel> _questTaskList;
		private int _completeTaskCount;
		private int _readyToCompleteCount;
		private int _totalTaskCount;
		private bool _canFinish;
		private QuestPanelViewModel _parent;
		private ICommand _goCommand;

		/// <summary>
		/// Points at UserQuest or UserDynamicQuest, whichever Init loaded. DoGo reads its State to
		/// decide whether to open anything.
		/// </summary>
		public ICustomUserQuest IUserQuest { get; set; }
		public UserQuest UserQuest { get; set; }
		public UserDynamicQuest UserDynamicQuest { get; set; }
		/// <summary>
		/// Set to Quest in the regular branch and to DynamicQuestTemplate in the dynamic branch.
		/// Init uses its QuestCharacterId to pick Character when no initial quest was loaded.
		/// </summary>
		public IQuestDescribable IQuestDescribable { get; set; }
		public ICustomQuest IQuest { get; set; }
		public Quest Quest { get; set; }
		public DynamicQuest DynamicQuest { get; set; }
		public DynamicQuestTemplate DynamicQuestTemplate { get; set; }
		public ClientQuestData InitialSelbeTiaQuest { get; set; }
		public string QuestTitle { get; set; }
		public string QuestManualLabel { get; set; }
		public Character Character { get; set; }
		public ObservableCollection<QuestTaskIconElementViewModel> QuestTaskList
		{
			get { return _questTaskList; }
			set
			{
				_questTaskList = value;
			}
		}
		public int CompleteTaskCount
		{
			get { return _completeTaskCount; }
			set
			{
				_completeTaskCount = value;
				RaisePropertyChanged(() => CompleteTaskCount);
			}
		}
		public int ReadyToCompleteCount
		{
			get { return _readyToCompleteCount; }
			set
			{
				_readyToCompleteCount = value;
				RaisePropertyChanged(() => ReadyToCompleteCount);
			}
		}
		public int TotalTaskCount
		{
			get { return _totalTaskCount; }
			set
			{
				_totalTaskCount = value;
				RaisePropertyChanged(() => TotalTaskCount);
			}
		}
		public bool CanFinish
		{
			get { return _canFinish; }
			set
			{
				_canFinish = value;
				RaisePropertyChanged(() => CanFinish);
			}
		}
		/// <summary>
		/// Supplied by the constructor. DoGo executes its CloseCommand before showing the next
		/// panel.
		/// </summary>
		public QuestPanelViewModel Parent { get { return _parent; } }

		/// <summary>
		/// Callers set one of these ids. Init takes the first positive one in declaration order and
		/// ignores the rest.
		/// </summary>
		public class Parameters
		{
			public int QuestId { get; set; }
			public int UserDynamicQuestId { get; set; }
			public int InitialSelbeTiaQuestId { get; set; }
		}

		public QuestElementViewModel(QuestPanelViewModel parent)
		{
			_parent = parent;
		}

		/// <summary>
		/// Only the first positive id among QuestId, UserDynamicQuestId and InitialSelbeTiaQuestId
		/// is used, checked in that order. Each branch replaces QuestTaskList with a new
		/// collection; no property-changed event is raised for it.
		/// </summary>
		public void Init(Parameters parameters)
		{
			// Icon budget shared by every requirement loop below. Each added icon decrements it,
			// so icons come from the earliest requirement kinds in loop order: structure, item,
			// remove, move, event, currency, storage, tile group, imo, read.
			int maxQuestDisplay = 3;

			if (parameters.QuestId > 0)
			{
			  QuestTaskList = new ObservableCollection<QuestTaskIconElementViewModel>();
              // The user's progress record and the quest definition are both fetched with the same
              // QuestId.
              UserQuest = UserModel.GetUserQuest(parameters.QuestId);
              IUserQuest = UserQuest;
			  Quest = UserModel.GetQuest(parameters.QuestId);
			  IQuest = Quest;
			  IQuestDescribable = Quest;
              var questTitle = IQuestDescribable.QuestTitle;
			  // With cheats enabled the id is prefixed, e.g. QuestId 42 and title "Harvest" give
			  // "#42 Harvest".
			  if (FeatureSwitch.CurrentSettings.CheatEnabled)
			  {
				questTitle = "#" + parameters.QuestId + " " + questTitle;
			  }
              QuestTitle = questTitle;
              QuestManualLabel = Quest.QuestManualLabel;
              // Counters are reset because every loop below only increments them. Each increment
              // goes through a setter and raises a change event.
              CompleteTaskCount = 0;
              ReadyToCompleteCount = 0;
              TotalTaskCount = 0;
              CanFinish = false;

              foreach (var questStructureRequirement in UserModel.GetQuestStructureRequirementByQuestId(parameters.QuestId))
              {
                // Every requirement counts toward the total even once the icon budget is spent.
                // Example: two structure and two item requirements give icons for both structures
                // and the first item. TotalTaskCount then reaches 4, so the "more" icon is
                // appended at the end.
                TotalTaskCount++;
                if (maxQuestDisplay > 0)
                {
                  QuestTaskList.Add(CreateViewModel(questStructureRequirement));
                  maxQuestDisplay--;
                }
                // A structure requirement is complete once the user owns at least Quantity of that
                // structure at the required Rating.
                if (UserModel.GetRequireUserStructureCount(questStructureRequirement.StructureId, questStructureRequirement.Rating) >= questStructureRequirement.Quantity)
                {
                  CompleteTaskCount++;
                }
              }

              foreach (var questItemRequirement in UserModel.GetQuestItemRequirementByQuestId(parameters.QuestId))
              {
                TotalTaskCount++;
                if (maxQuestDisplay > 0)
                {
                  QuestTaskList.Add(CreateViewModel(questItemRequirement));
                  maxQuestDisplay--;
                }
                // Consumed items count as complete only after the user requirement record is
                // flagged Complete. Holding enough of a consumed item only raises
                // ReadyToCompleteCount, which CanFinish treats as not blocking.
                if (questItemRequirement.Consume)
                {
                  var userQuestItemRequirement = UserModel.GetUserQuestItemRequirementByQuestItemRequirementId(questItemRequirement.QuestItemRequirementId);
                  if (userQuestItemRequirement.Complete)
                  {
                    CompleteTaskCount++;
                  }
                  else
                  {
                    var userItem = UserModel.GetUserItem(questItemRequirement.ItemId);
                    if (userItem != null && userItem.Quantity >= questItemRequirement.Quantity)
                    {
                      ReadyToCompleteCount++;
                    }
                  }
                }
                else
                {
                  // Non-consumed items are complete as soon as the held quantity reaches the
                  // requirement. A missing user item counts as neither complete nor ready.
                  var userItem = UserModel.GetUserItem(questItemRequirement.ItemId);
                  if (userItem != null && userItem.Quantity >=    questItemRequirement.Quantity)
                  {
                    CompleteTaskCount++;
                  }              
                }
              }

              foreach (var questRemoveRequirement in UserModel.GetQuestRemoveRequirementByQuestId(parameters.QuestId))
              {
                TotalTaskCount++;
                if (maxQuestDisplay > 0)
                {
                  QuestTaskList.Add(CreateViewModel(questRemoveRequirement));
                  maxQuestDisplay--;
                }
                var userQuestRemoveRequirement = UserModel.GetUserQuestRemoveRequirementByQuestRemoveRequirementId(questRemoveRequirement.QuestRemoveRequirementId);
                // Complete when the user record's Quantity reaches the required Quantity.
                if (userQuestRemoveRequirement.Quantity >= questRemoveRequirement.Quantity)
                {
                  CompleteTaskCount++;
                }
              }

              foreach( var questMoveRequirement in UserModel.GetQuestMoveRequirementByQuestId(parameters.QuestId) )
              {
                TotalTaskCount++;
                if (maxQuestDisplay > 0)
                {
                  QuestTaskList.Add(CreateViewModel(questMoveRequirement));
                  maxQuestDisplay--;
                }
                var userQuestImoRequirement = UserModel.GetUserQuestMoveRequirementByQuestMoveRequirementId(questMoveRequirement.QuestMoveRequirementId);
                // For move, event and currency requirements, a missing user record counts as
                // incomplete rather than failing.
                if (userQuestImoRequirement != null && userQuestImoRequirement.Complete )
                {
                  CompleteTaskCount++;
                }
              }

              foreach (var questEventRequirement in UserModel.GetQuestEventRequirementByQuestId(parameters.QuestId))
              {
                TotalTaskCount++;
                if (maxQuestDisplay > 0)
                {
                  QuestTaskList.Add(CreateViewModel(questEventRequirement));
                  maxQuestDisplay--;
                }
                var userQuestImoRequirement = UserModel.GetUserQuestEventRequirementByQuestEventRequirementId(questEventRequirement.QuestEventRequirementId);
                if (userQuestImoRequirement != null && userQuestImoRequirement.Complete)
                {
                  CompleteTaskCount++;
                }
              }

              foreach( var questCurrencyRequirement in UserModel.GetQuestCurrencyRequirementByQuestId(parameters.QuestId) )
              {
                TotalTaskCount++;
                if (maxQuestDisplay > 0)
                {
                  QuestTaskList.Add(CreateViewModel(questCurrencyRequirement));
                  maxQuestDisplay--;
                }
                var userQuestImoRequirement = UserModel.GetUserQuestCurrencyRequirementByQuestCurrencyRequirementId(questCurrencyRequirement.QuestCurrencyRequirementId);
                if (userQuestImoRequirement != null && userQuestImoRequirement.Complete)
                {
                  CompleteTaskCount++;
                }
              }

              foreach( var questStorageRequirement in UserModel.GetQuestStorageRequirementByQuestId(parameters.QuestId) )
              {
                TotalTaskCount++;
                if (maxQuestDisplay > 0)
                {
                  QuestTaskList.Add(CreateViewModel(questStorageRequirement));
                  maxQuestDisplay--;
                }
                // Compares the user's global StorageCount, not a per-requirement record.
                if (UserModel.UserData.StorageCount >= questStorageRequirement.StorageCount)
                {
                  CompleteTaskCount++;
                }
              }

              foreach( var questTileGroupRequirement in UserModel.GetQuestTileGroupRequirementByQuestId(parameters.QuestId) )
              {
                TotalTaskCount++;
                if (maxQuestDisplay > 0)
                {
                  QuestTaskList.Add(CreateViewModel(questTileGroupRequirement));
                  maxQuestDisplay--;
                }
                // Complete when the user has any record for that tile group.
                if (UserModel.GetUserTileGroup(questTileGroupRequirement.TileGroupId) != null)
				{
					CompleteTaskCount++;
				}
              }

              foreach (var questImoRequirement in UserModel.GetQuestImoRequirementByQuestId(parameters.QuestId))
              {
				// Invisible imo requirements are skipped entirely: they are neither counted nor
				// shown.
				if (questImoRequirement.Visible)
				{
                	TotalTaskCount++;
	                if (maxQuestDisplay > 0)
	                {
	                  QuestTaskList.Add(CreateViewModel(questImoRequirement));
	                  maxQuestDisplay--;
	                }
	                var imoTrigger = UserModel.GetImoTrigger(questImoRequirement.ImoTriggerId);
	                // Completion depends on the trigger's target. Character triggers use the user
	                // record's Complete flag. Structure triggers compare the completed count for
	                // that structure against Quantity. A trigger with neither id adds to the total
	                // but never to the complete count.
	                if (imoTrigger.CharacterId > 0)
	                {
							var userQuestImoRequirement = UserModel.GetUserQuestImoRequirementByQuestImoRequirementId(questImoRequirement.QuestImoRequirementId);
							if (userQuestImoRequirement.Complete)
							{
								CompleteTaskCount++;
							}
					}
	                else if (imoTrigger.StructureId > 0)
	                {
							var currentCount = UserModel.GetQuestImoRequirementCompleteCountForStructure(questImoRequirement.QuestId, imoTrigger.StructureId);
							if (currentCount >= questImoRequirement.Quantity)
					   		{
								CompleteTaskCount++;
							}
	                }
		        }
              }

              foreach( var questReadRequirement in UserModel.GetQuestReadRequirementByQuestId(parameters.QuestId) )
              {
				TotalTaskCount++;
                if (maxQuestDisplay > 0)
                {
                  QuestTaskList.Add(CreateViewModel(questReadRequirement));
                  maxQuestDisplay--;
                }
                // Read requirements never count as complete. Each one is counted as
                // ready-to-complete instead.
                ReadyToCompleteCount++;
              }

              // Ready tasks are subtracted from what must be complete. Example: total 3, with one
              // finished structure, one consumed item held in enough quantity, and one read
              // requirement. That gives complete 1 and ready 2, and 1 == 3 - 2 makes CanFinish
              // true.
              CanFinish = CompleteTaskCount == (TotalTaskCount - ReadyToCompleteCount);
			}
			else if (parameters.UserDynamicQuestId > 0)
			{
			  QuestTaskList = new ObservableCollection<QuestTaskIconElementViewModel>();
			  UserDynamicQuest = UserModel.GetUserDynamicQuest(parameters.UserDynamicQuestId);
			  IUserQuest = UserDynamicQuest;
			  // The dynamic quest definition and its description template are both looked up by
			  // the user record's QuestType and UserLevel.
			  DynamicQuest = UserModel.GetDynamicQuest(UserDynamicQuest.QuestType, UserDynamicQuest.UserLevel);
			  IQuest = DynamicQuest;
			  DynamicQuestTemplate = UserModel.GetDynamicQuestTemplate(UserDynamicQuest.QuestType, UserDynamicQuest.UserLevel);
			  IQuestDescribable = DynamicQuestTemplate;
			  // The title comes from UserModel's formatted title for this user dynamic quest, not
			  // from the template.
			  var questTitle = UserModel.GetUserDynamicQuestFormattedTitle(parameters.UserDynamicQuestId);
			  if (FeatureSwitch.CurrentSettings.CheatEnabled)
			  {
				questTitle = "#" + parameters.QuestId + " " + questTitle;
			  }
              QuestTitle = questTitle;
              // Quest is assigned only in the QuestId branch, so on a freshly constructed instance
              // this yields null.
              QuestManualLabel = Quest != null ? Quest.QuestManualLabel : null;
			  // Here the counters hold quantities rather than task counts. Example: required 10
			  // and current 4 give 4 of 10. CanFinish is not assigned in this branch. A required
			  // quantity above 3 also appends the "more" icon at the end of Init, after the single
			  // dynamic icon.
			  TotalTaskCount = DynamicQuest.Quantity;
			  CompleteTaskCount = UserDynamicQuest.Quantity;
			  if (maxQuestDisplay > 0)
			  {
				QuestTaskList.Add(CreateViewModel(DynamicQuest));
				maxQuestDisplay--;
			  }
			}
			else if (parameters.InitialSelbeTiaQuestId > 0)
			{
				// This branch sets no counters. On a fresh instance TotalTaskCount stays 0, so
				// only the one quest icon is shown and no "more" icon.
				QuestTaskList = new ObservableCollection<QuestTaskIconElementViewModel>();
				InitialSelbeTiaQuest = UserModel.GetInitialSelbeTiaQuest(parameters.InitialSelbeTiaQuestId);
				if (maxQuestDisplay > 0)
				{
					UnityEngine.Debug.Log("12");
					QuestTaskList.Add(CreateViewModel(InitialSelbeTiaQuest));
					maxQuestDisplay--;
				}
			}

			// An initial quest supplies its character through QuestAvatarIcon. Otherwise a
			// positive QuestCharacterId on the describable is used, and any other case clears
			// Character.
			if (InitialSelbeTiaQuest != null)
			{
				Character = UserModel.GetCharacter(InitialSelbeTiaQuest.QuestAvatarIcon);
			}
			else if (IQuestDescribable.QuestCharacterId > 0)
			{
				Character = UserModel.GetCharacter(IQuestDescribable.QuestCharacterId);
			}
			else	
			{
				Character = null;
			}

			// At most three task icons are shown, so a fourth entry with the "more" sprite marks
			// the hidden remainder.
			if (TotalTaskCount > 3)
			{
			  QuestTaskList.Add(CreateViewModel());
			}
		}

		public ICommand GoCommand
		{
			// Created on first access and cached, so every binding shares one command instance.
			get { return _goCommand ?? (_goCommand = new MvxCommand(this.DoGo)); }
		}

		public void DoGo()
		{
			// The sound plays and the parent panel closes before any branch runs. A quest whose
			// state is not "started" and has no initial quest does nothing else.
			IMvxSound.Play("ClosePanel");
			
			Parent.CloseCommand.Execute(null);
			if (InitialSelbeTiaQuest != null)
			{
				// An initial quest with opening slides goes to the dialog panel in "opening" mode.
				// Without slides it goes straight to the quest task panel.
				if (InitialSelbeTiaQuest.OpeningSlideList.Count > 0)
				{
					var dialogPanelViewModelArgs = new DialogPanelViewModel.Parameters();
					dialogPanelViewModelArgs.SelbeTiaQuestId = InitialSelbeTiaQuest.QuestId;
					dialogPanelViewModelArgs.SelbeTiaDialogType = "opening";
					dialogPanelViewModelArgs.UpdateUIProcess = true;
					ShowViewModel<DialogPanelViewModel>(dialogPanelViewModelArgs, true);
				}
				else
				{
					var args = new QuestTaskPanelViewModel.Parameters();
					args.InitialSelbeTiaQuestId = InitialSelbeTiaQuest.QuestId;
					args.UpdateUIProcess = true;
					ShowViewModel<QuestTaskPanelViewModel>(args, true);
				}
			}
			else if (IUserQuest.State == QuestState.started.ToString())
			{
			  // A non-null UserQuest means Init took the regular quest branch. Otherwise the
			  // dynamic branch was taken and UserDynamicQuest is used.
			  if (UserQuest != null)
			  {
				// Only a new quest with a start dialog group gets the cutscene path. Already seen
				// quests, or quests without that group, open the task panel.
				if (Quest.StartDialogGroupId > 0 && UserQuest.NewQuest)
				{
					UserModel.StartMapCutsceneByDialogGroupId(Quest.StartDialogGroupId);
					// The map cutscene is started even when the group holds no dialogs. The dialog
					// panel opens only if at least one dialog exists, starting from DialogId 0.
					if (UserModel.GetDialogByDialogGroupId(Quest.StartDialogGroupId).ToList().Count > 0)
					{
						var dialogPanelViewModelArgs = new DialogPanelViewModel.Parameters();
						dialogPanelViewModelArgs.QuestId = UserQuest.QuestId;
						dialogPanelViewModelArgs.DialogGroupId = Quest.StartDialogGroupId;
						dialogPanelViewModelArgs.DialogId = 0;
						dialogPanelViewModelArgs.UpdateUIProcess = true;
						ShowViewModel<DialogPanelViewModel>(dialogPanelViewModelArgs, true);
					}
				}
				else
				{
					var args = new QuestTaskPanelViewModel.Parameters();
					args.QuestId = UserQuest.QuestId;
					args.UpdateUIProcess = true;
					ShowViewModel<QuestTaskPanelViewModel>(args, true);
				}
				// Runs after the panel is shown, on both the dialog path and the task panel path.
				UserModel.ReadUserQuest(UserQuest.QuestId);
			  }
			  else
			  {
				var args = new QuestTaskPanelViewModel.Parameters();
				args.UserDynamicQuestId = UserDynamicQuest.UserDynamicQuestId;
				args.UpdateUIProcess = true;
				ShowViewModel<QuestTaskPanelViewModel>(args, true);
				UserModel.ReadUserDynamicQuest(UserDynamicQuest.UserDynamicQuestId);
			  }
			}
		}

		/// <summary>
		/// Each requirement overload builds a child with this element as parent and passes only
		/// that requirement's id plus the border background. IsQuestProgressed reflects UserQuest,
		/// so it is false whenever UserQuest is null, as in the dynamic branch on a fresh instance.
		/// The overloads below differ only in which id field they set.
		/// </summary>
		private QuestTaskIconElementViewModel CreateViewModel(QuestStructureRequirement questStructureRequirement)
		{
		  QuestTaskIconElementViewModel childViewModel = new QuestTaskIconElementViewModel(this);
		  childViewModel.Init(new QuestTaskIconElementViewModel.Parameters
		  {
			 QuestStructureRequirementId = questStructureRequirement.QuestStructureRequirementId,
			 IsQuestProgressed = UserQuest != null && UserQuest.IsProgressed,
			 BackgroundSpriteName = BorderSpriteName
		  });
		  return childViewModel;
		}

		private QuestTaskIconElementViewModel CreateViewModel(QuestItemRequirement questItemRequirement)
		{
		  QuestTaskIconElementViewModel childViewModel = new QuestTaskIconElementViewModel(this);
		  childViewModel.Init(new QuestTaskIconElementViewModel.Parameters
		  {
			 QuestItemRequirementId = questItemRequirement.QuestItemRequirementId,
			 IsQuestProgressed = UserQuest != null && UserQuest.IsProgressed,
			 BackgroundSpriteName = BorderSpriteName
		  });
		  return childViewModel;
		}

		private QuestTaskIconElementViewModel CreateViewModel(QuestRemoveRequirement questRemoveRequirement)
		{
		  QuestTaskIconElementViewModel childViewModel = new QuestTaskIconElementViewModel(this);
		  childViewModel.Init(new QuestTaskIconElementViewModel.Parameters
		  {
			 QuestRemoveRequirementId = questRemoveRequirement.QuestRemoveRequirementId,
			 IsQuestProgressed = UserQuest != null && UserQuest.IsProgressed,
			 BackgroundSpriteName = BorderSpriteName
		  });
		  return childViewModel;
		}

		private QuestTaskIconElementViewModel CreateViewModel(QuestMoveRequirement questMoveRequirement)
		{
		  QuestTaskIconElementViewModel childViewModel = new QuestTaskIconElementViewModel(this);
		  childViewModel.Init(new QuestTaskIconElementViewModel.Parameters
		  {
			 QuestMoveRequirementId = questMoveRequirement.QuestMoveRequirementId,
			 IsQuestProgressed = UserQuest != null && UserQuest.IsProgressed,
			 BackgroundSpriteName = BorderSpriteName
		  });
		  return childViewModel;
		}

		private QuestTaskIconElementViewModel CreateViewModel(QuestStorageRequirement questStorageRequirement)
		{
		  QuestTaskIconElementViewModel childViewModel = new QuestTaskIconElementViewModel(this);
		  childViewModel.Init(new QuestTaskIconElementViewModel.Parameters
		  {
			 QuestStorageRequirementId = questStorageRequirement.QuestStorageRequirementId,
			 IsQuestProgressed = UserQuest != null && UserQuest.IsProgressed,
			 BackgroundSpriteName = BorderSpriteName
		  });
		  return childViewModel;
		}

		private QuestTaskIconElementViewModel CreateViewModel(QuestTileGroupRequirement questTileGroupRequirement)
		{
		  QuestTaskIconElementViewModel childViewModel = new QuestTaskIconElementViewModel(this);
		  childViewModel.Init(new QuestTaskIconElementViewModel.Parameters
		  {
			 QuestTileGroupRequirementId = questTileGroupRequirement.QuestTileGroupRequirementId,
			 IsQuestProgressed = UserQuest != null && UserQuest.IsProgressed,
			 BackgroundSpriteName = BorderSpriteName
		  });
		  return childViewModel;
		}

		private QuestTaskIconElementViewModel CreateViewModel(QuestImoRequirement questImoRequirement)
		{
		  QuestTaskIconElementViewModel childViewModel = new QuestTaskIconElementViewModel(this);
		  childViewModel.Init(new QuestTaskIconElementViewModel.Parameters
		  {
			 QuestImoRequirementId = questImoRequirement.QuestImoRequirementId,
			 IsQuestProgressed = UserQuest != null && UserQuest.IsProgressed,
			 BackgroundSpriteName = BorderSpriteName
		  });
		  return childViewModel;
		}

		private QuestTaskIconElementViewModel CreateViewModel(QuestEventRequirement questEventRequirement)
		{
		  QuestTaskIconElementViewModel childViewModel = new QuestTaskIconElementViewModel(this);
		  childViewModel.Init(new QuestTaskIconElementViewModel.Parameters
		  {
			 QuestEventRequirementId = questEventRequirement.QuestEventRequirementId,
			 IsQuestProgressed = UserQuest != null && UserQuest.IsProgressed,
			 BackgroundSpriteName = BorderSpriteName
		  });
		  return childViewModel;
		}

		private QuestTaskIconElementViewModel CreateViewModel(QuestReadRequirement questReadRequirement)
		{
		  QuestTaskIconElementViewModel childViewModel = new QuestTaskIconElementViewModel(this);
		  childViewModel.Init(new QuestTaskIconElementViewModel.Parameters
		  {
			 QuestReadRequirementId = questReadRequirement.QuestReadRequirementId,
			 IsQuestProgressed = UserQuest != null && UserQuest.IsProgressed,
			 BackgroundSpriteName = BorderSpriteName
		  });
		  return childViewModel;
		}

		private QuestTaskIconElementViewModel CreateViewModel(QuestCurrencyRequirement questCurrencyRequirement)
		{
		  QuestTaskIconElementViewModel childViewModel = new QuestTaskIconElementViewModel(this);
		  childViewModel.Init(new QuestTaskIconElementViewModel.Parameters
		  {
			 QuestCurrencyRequirementId = questCurrencyRequirement.QuestCurrencyRequirementId,
			 IsQuestProgressed = UserQuest != null && UserQuest.IsProgressed,
			 BackgroundSpriteName = BorderSpriteName
		  });
		  return childViewModel;
		}

		/// <summary>
		/// Passes the quest's own id and leaves IsQuestProgressed unset, since initial quests have
		/// no UserQuest record.
		/// </summary>
		private QuestTaskIconElementViewModel CreateViewModel(ClientQuestData initialSelbeTiaQuest)
		{
		  QuestTaskIconElementViewModel childViewModel = new QuestTaskIconElementViewModel(this);
		  childViewModel.Init(new QuestTaskIconElementViewModel.Parameters
		  {
			 InitialSelbeTiaQuestId = initialSelbeTiaQuest.QuestId,
			 BackgroundSpriteName = BorderSpriteName
		  });
		  return childViewModel;
		}

		/// <summary>
		/// Reads the id, type, item and current quantity from the UserDynamicQuest field, so Init
		/// must assign that field first. Only RequireQuantity comes from the argument, and no
		/// background sprite is passed.
		/// </summary>
		private QuestTaskIconElementViewModel CreateViewModel(DynamicQuest dynamicQuest)
		{
		  QuestTaskIconElementViewModel childViewModel = new QuestTaskIconElementViewModel(this);
		  childViewModel.Init(new QuestTaskIconElementViewModel.Parameters
		  {
			 UserDynamicQuestId = UserDynamicQuest.UserDynamicQuestId,
			 DynamicQuestType = UserDynamicQuest.QuestType,
			 DynamicQuestItemId = UserDynamicQuest.ItemId,
			 CurrentQuantity = UserDynamicQuest.Quantity,
			 RequireQuantity = dynamicQuest.Quantity
		  });
		  return childViewModel;
		}

		/// <summary>
		/// The overflow icon carries no requirement id. BackgroundVisible is forced on after Init
		/// so the "more" sprite shows regardless of what Init set.
		/// </summary>
		private QuestTaskIconElementViewModel CreateViewModel()
		{
		  QuestTaskIconElementViewModel childViewModel = new QuestTaskIconElementViewModel(this);
		  childViewModel.Init(new QuestTaskIconElementViewModel.Parameters
		  {
			 BackgroundSpriteName = MoreSpriteName
		  });
		  childViewModel.BackgroundVisible = true;
		  return childViewModel;
		}
	}
}
