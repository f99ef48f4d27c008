/*
 * Drives one row of a quest task list, for a fixed quest requirement or a dynamic quest. Init
 * reads which requirement id in the Parameters is positive and picks one nested state object,
 * which fills the bindable fields (title, current and required quantity, done flag, button
 * visibility). It also subscribes to the user model events that row needs. GoCommand and
 * GiveCommand forward to that same state, which focuses a structure or character, opens a build,
 * buy, storage or currency panel, or reports progress to the user model. The buy-all helpers store
 * the gem cost and missing count in fields that the alert's confirm handler reads later to spend
 * gems and advance the quest.
 */
using UnityEngine;
using System.Windows.Input;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Platform;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.ViewModels;

using LanteFen.Messages;
using LanteFen.Models;
using LanteFen.Models.DB;
using LanteFen.Services;

using EvdaFen.SelbeTia;

using SelbeTia.Models.DB;

namespace LanteFen.ViewModels 
{
	public class QuestTaskElementViewModel : BaseViewModel 
	{
		/// <summary>
		/// Properties with a backing field call RaisePropertyChanged on every set, so bound views
		/// refresh when a state or event handler writes them; the auto-properties further down
		/// notify nothing when they change.
		/// </summary>
		private string _titleLabelText;
		public string TitleLabelText 
		{	
			get 
			{
				return _titleLabelText;
			}
			set 
			{	
				_titleLabelText = value;
				RaisePropertyChanged(() => TitleLabelText);
			}
		}

		/// <summary>
		/// Shown as progress next to RequireQuantity; each state decides what it counts (owned
		/// items, built structures, event counts, or a 0/1 flag for single-step tasks).
		/// </summary>
		private int _currentQuantity;
		public int CurrentQuantity 
		{	
			get 
			{
				return _currentQuantity;
			}
			set 
			{	
				_currentQuantity = value;
				RaisePropertyChanged(() => CurrentQuantity);
			}
		}

		private int _requireQuantity;
		public int RequireQuantity
		{
			get
			{
				return _requireQuantity;
			}
			set
			{
				_requireQuantity = value;
				RaisePropertyChanged(() => RequireQuantity);
			}
		}

		/// <summary>
		/// Set by every state's Init except the SelbeTia one, and again by the event handlers,
		/// always by comparing a progress figure with a target or copying a Complete flag.
		/// </summary>
		private bool _taskDone;
		public bool TaskDone
		{
			get
			{
				return _taskDone;
			}
			set
			{
				_taskDone = value;
				RaisePropertyChanged(() => TaskDone);
			}		
		}

		/// <summary>
		/// Both hide flags are reset by Init (go shown, give hidden) before the chosen state runs,
		/// so a state only needs to override the ones that differ.
		/// </summary>
		private bool _hideGoButton = false;
		public bool HideGoButton
		{
			get
			{
				return _hideGoButton;
			}
			set
			{
				_hideGoButton = value;
				RaisePropertyChanged(() => HideGoButton);
			}		
		}

		private bool _hideGiveButton = false;
		public bool HideGiveButton
		{
			get
			{
				return _hideGiveButton;
			}
			set
			{
				_hideGiveButton = value;
				RaisePropertyChanged(() => HideGiveButton);
			}		
		}

		/// <summary>
		/// Only the fields that belong to the chosen state get filled; the rest stay null. The
		/// event handlers depend on this: they use a null requirement to ignore events meant for
		/// other kinds of task.
		/// </summary>
		public QuestStructureRequirement QuestStructureRequirement { get; set; }
		public Structure Structure { get; set; }
		public StructureRating StructureRating { get; set; }
		public StructureRating FirstStructureRating { get; set; }
		public bool NeedBuild { get; set; }
		public QuestItemRequirement QuestItemRequirement { get; set; }

		public UserQuestItemRequirement UserQuestItemRequirement { get; set; }

		public bool ShowItemActionButton { get; set; }
		public Item Item { get; set; }

		/// <summary>
		/// Replaced with a fresh lookup when a matching item-quantity event arrives. States that
		/// read inventory set a zero-quantity placeholder instead of null, so later reads of
		/// Quantity work even for items the user has never owned.
		/// </summary>
		private UserItem _userItem;
		public UserItem UserItem
		{
			get
			{
				return _userItem;
			}
			set
			{
				_userItem = value;
				RaisePropertyChanged(() => UserItem);
			}		
		}
		public QuestRemoveRequirement QuestRemoveRequirement { get; set; }

		private UserQuestRemoveRequirement _userQuestRemoveRequirement;
		public UserQuestRemoveRequirement UserQuestRemoveRequirement
		{
			get
			{
				return _userQuestRemoveRequirement;
			}
			set
			{
				_userQuestRemoveRequirement = value;
				RaisePropertyChanged(() => UserQuestRemoveRequirement);
			}		
		}

		public StructureRating RemoveStructureRating { get; set; }
		public QuestReadRequirement QuestReadRequirement { get; set; }

		private UserQuestReadRequirement _userQuestReadRequirement;
		public UserQuestReadRequirement UserQuestReadRequirement
		{
			get
			{
				return _userQuestReadRequirement;
			}
			set
			{
				_userQuestReadRequirement = value;
				RaisePropertyChanged(() => UserQuestReadRequirement);
			}		
		}

		/// <summary>
		/// Starts true so every non-read task shows its go button; only the read state and the
		/// handlers below replace it with the result of the quest-finish check.
		/// </summary>
		bool _showQuestReadGo = true;
		public bool ShowQuestReadGo
		{
			get
			{
				return _showQuestReadGo;
			}
			set
			{
				_showQuestReadGo = value;
				RaisePropertyChanged(() => ShowQuestReadGo);
			}		
		}

		public QuestCurrencyRequirement QuestCurrencyRequirement { get; set; }

		private UserQuestCurrencyRequirement _userQuestCurrencyRequirement;
		public UserQuestCurrencyRequirement UserQuestCurrencyRequirement
		{
			get
			{
				return _userQuestCurrencyRequirement;
			}
			set
			{
				_userQuestCurrencyRequirement = value;
				RaisePropertyChanged(() => UserQuestCurrencyRequirement);
			}		
		}

		public StructureRating EventStructureRating { get; set; }
		public FacilityEvent FacilityEvent { get; set; }
		public QuestEventRequirement QuestEventRequirement { get; set; }

		private UserQuestEventRequirement _userQuestEventRequirement;
		public UserQuestEventRequirement UserQuestEventRequirement
		{
			get
			{
				return _userQuestEventRequirement;
			}
			set
			{
				_userQuestEventRequirement = value;
				RaisePropertyChanged(() => UserQuestEventRequirement);
			}		
		}

		public QuestMoveRequirement QuestMoveRequirement { get; set; }
		public UserQuestMoveRequirement UserQuestMoveRequirement { get; set; }
		public QuestTileGroupRequirement QuestTileGroupRequirement { get; set; }
		public UserTileGroup UserTileGroup { get; set; }
		public QuestStorageRequirement QuestStorageRequirement { get; set; }
		public QuestImoRequirement QuestImoRequirement { get; set; }
		public UserQuestImoRequirement UserQuestImoRequirement { get; set; }
		public StructureRating ImoStructureRating { get; set; }
		public Character ImoCharacter { get; set; }
		/// <summary>
		/// Set only when Init falls through to the dynamic quest switch. OnUserItemQuantityChanged
		/// compares it with "give", and the purchase confirmation passes it on to
		/// UpdateUserDynamicQuestByType.
		/// </summary>
		public string DynamicQuestType { get; set; }

		public ClientQuestData InitialSelbeTiaQuest { get; set; }
		public Character Character { get; set; }
		public bool IsQuestProgressed { get; set; }

		/// <summary>
		/// May be null because the constructor parameter is optional. DoGo and ConfirmGemBuyItem
		/// call its CloseCommand, so an element reaching those paths needs a parent.
		/// </summary>
		private QuestTaskPanelViewModel Parent { get; set; }

		/// <summary>
		/// The one strategy object chosen by Init. GoCommand and GiveCommand forward to it without
		/// a null check, so Init must run before either command fires.
		/// </summary>
		private ITaskElementState TaskElementState;

		private ICommand _goCommand;
		private ICommand _giveCommand;

		/// <summary>
		/// Only stores the parent panel; all data loading happens in Init, which must be called
		/// before anything is bound.
		/// </summary>
		public QuestTaskElementViewModel(QuestTaskPanelViewModel parent = null)
		{
			Parent = parent;
		}

		/// <summary>
		/// An int id left at its default of 0 counts as absent. Init looks for the first positive
		/// id in a fixed order, so callers should set exactly one requirement id, or none together
		/// with DynamicQuestType for a dynamic quest.
		/// </summary>
		public class Parameters 
		{
			public Parameters () {}	
			public int QuestStructureRequirementId { get; set; }	
			public int QuestItemRequirementId { get; set; }
			public int QuestRemoveRequirementId { get; set; }	
			public int QuestReadRequirementId { get; set; }
			public int QuestCurrencyRequirementId { get; set; }	
			public int QuestEventRequirementId { get; set; }
			public int QuestMoveRequirementId { get; set; }	
			public int QuestStorageRequirementId { get; set; }
			public int QuestTileGroupRequirementId { get; set; }
			public int QuestImoRequirementId { get; set; }	
			
			public int UserDynamicQuestId { get; set; }
			public string DynamicQuestType { get; set; }
			public int DynamicQuestItemId { get; set; }
			public int CurrentQuantity { get; set; }
			public int RequireQuantity { get; set; }

			public int InitialSelbeTiaQuestId { get; set; }

			public bool IsQuestProgressed { get; set; }
		}

		/// <summary>
		/// Chooses the state in two steps: this method sometimes loads the requirement only to pick
		/// a subclass, and then the state's own Init loads it again and fills the fields.
		/// Subscriptions are added through AddDisposable with weak references, so they end with the
		/// view model's disposables and don't keep it alive.
		/// </summary>
		public void Init (QuestTaskElementViewModel.Parameters parameters) 
		{
			// These defaults are set before the state is chosen because several states' Init then
			// overrides them. Reversing the order would undo those overrides.
			HideGoButton = false;
			HideGiveButton = true;
			IsQuestProgressed = parameters.IsQuestProgressed;

			// The checks run in order: structure, item, remove, currency, event, move, storage,
			// tile group, imo, read, SelbeTia, then dynamic. For example, parameters with both an
			// item id of 7 and a read id of 3 produce an item task, and the read id is ignored.
			if (parameters.QuestStructureRequirementId > 0) 
			{
				QuestStructureRequirement requirement = UserModel.GetQuestStructureRequirement(parameters.QuestStructureRequirementId);
				// A required rating of exactly 1 means building a new structure; any other rating,
				// say 3, goes to the upgrade state, which asks for an existing structure at the
				// rating below.
				if (requirement.Rating == 1)
				{
					TaskElementState = new BuildStructureTaskElementState(this, UserModel);
				} else 
				{
					TaskElementState = new UpgradeStructureTaskElementState(this, UserModel);
				}
			} else if (parameters.QuestItemRequirementId > 0) 
			{
				QuestItemRequirement requirement = UserModel.GetQuestItemRequirement(parameters.QuestItemRequirementId);
				Item questItem = UserModel.GetItem(requirement.ItemId);
				// Consumed items are handed over through the give button, so their progress lives
				// in the user requirement record. That is why only this branch also listens for
				// requirement updates.
				if (requirement.Consume) 
				{
					TaskElementState = new ConsumeItemTaskElementState(this, UserModel);
					AddDisposable(UserModel.UserQuestItemRequirementUpdated.WeakSubscribe(OnUserQuestItemRequirementUpdated));
				} else 
				{

					// A non-consumed item is classified by where it comes from: a structure that
					// yields it as a resource, else a structure that crafts it, else neither
					// (expansion or quest-reward items). The first lookup returning a positive id
					// wins.
					int structureId = UserModel.GetStructureIdForResourceItem(questItem.ItemId);
					if (structureId > 0) 
					{
						TaskElementState = new HaveRawItemTaskElementState(this, UserModel);
					} else 
					{
						structureId = UserModel.GetStructureIdForCraftedItem(questItem.ItemId);
						if (structureId > 0) 
						{
							TaskElementState = new HaveCraftItemTaskElementState(this, UserModel);
						} else 
						{
							TaskElementState = new HaveExpansionOrQuestItemTaskElementState(this, UserModel);
						}
					}
				}

				// Every item branch, consumed or not, listens for inventory changes, so
				// CurrentQuantity follows the user's stock while the panel is open.
				AddDisposable(UserModel.UserItemQuantityChanged.WeakSubscribe(OnUserItemQuantityChanged));

			} else if (parameters.QuestRemoveRequirementId > 0) 
			{
				TaskElementState = new RemoveStructureTaskElementState(this, UserModel);
			} else if (parameters.QuestCurrencyRequirementId > 0) 
			{
				TaskElementState = new CurrencyTaskElementState(this, UserModel);
				AddDisposable(UserModel.UserQuestCurrencyRequirementCompleted.WeakSubscribe(OnUserQuestCurrencyRequirementCompleted));
			} else if (parameters.QuestEventRequirementId > 0) 
			{
				TaskElementState = new EventTaskElementState(this, UserModel);
			} else if (parameters.QuestMoveRequirementId > 0) 
			{
				TaskElementState = new MoveStructureTaskElementState(this, UserModel);
			} else if (parameters.QuestStorageRequirementId > 0) 
			{
				TaskElementState = new StorageTaskElementState(this, UserModel);
			} else if (parameters.QuestTileGroupRequirementId > 0) 
			{
				TaskElementState = new UnlockTileGroupTaskElementState(this, UserModel);
			} else if (parameters.QuestImoRequirementId > 0) 
			{
				QuestImoRequirement requirement = UserModel.GetQuestImoRequirement(parameters.QuestImoRequirementId);
				ImoTrigger trigger = UserModel.GetImoTrigger(requirement.ImoTriggerId);
				if (trigger.CharacterId > 0) 
				{
					TaskElementState = new ClickImoCharacterTaskElementState(this, UserModel);
				} else 
				{
					TaskElementState = new ClickImoStructureTaskElementState(this, UserModel);
				}
			} else if (parameters.QuestReadRequirementId > 0) 
			{
				// A read task is the quest's final step, so it listens to all three kinds of
				// progress event as well as its own completion. Each of them recomputes
				// ShowQuestReadGo, which makes the go button appear once the other tasks are done.
				TaskElementState = new ReadTaskElementState(this, UserModel);
				AddDisposable(UserModel.UserItemQuantityChanged.WeakSubscribe(OnUserItemQuantityChanged));
				AddDisposable(UserModel.UserQuestItemRequirementUpdated.WeakSubscribe(OnUserQuestItemRequirementUpdated));
				AddDisposable(UserModel.UserQuestCurrencyRequirementCompleted.WeakSubscribe(OnUserQuestCurrencyRequirementCompleted));
				AddDisposable(UserModel.UserQuestReadRequirementCompleted.WeakSubscribe(OnUserQuestReadRequirementCompleted));
			} else if (parameters.InitialSelbeTiaQuestId > 0) 
			{
				TaskElementState = new SelbeTiaQuestTaskElementState(this, UserModel);
			} else 
			{	
				// Dynamic quests carry no requirement id; their kind is chosen by the type string.
				// Only "give" subscribes to inventory changes, because it shows the live owned
				// count. Any other string assigns no state.
				DynamicQuestType = parameters.DynamicQuestType;
				switch (parameters.DynamicQuestType) {
				case "serve":
					TaskElementState = new ServeGuestTaskElementState(this, UserModel);
					break;				
				case "search":
					TaskElementState = new SearchItemTaskElementState(this, UserModel);
					break;
				case "craft":
					TaskElementState = new CraftItemTaskElementState(this, UserModel);
					break;
				case "give":
					TaskElementState = new GiveItemTaskElementState(this, UserModel);
					AddDisposable(UserModel.UserItemQuantityChanged.WeakSubscribe(OnUserItemQuantityChanged));
					break;	
				case "satisfy":
					TaskElementState = new SatisfyGuestTaskElementState(this, UserModel);
					break;
				default:
						break;
				}
			}

			// Runs after the subscriptions, so the state fills the fields the handlers filter on;
			// an event raised between the two steps is ignored because those fields are still
			// null.
			TaskElementState.Init(parameters);
		}

		/// <summary>
		/// Acts only when this row is a read task and the event names its requirement id. It
		/// reloads the record from the user model rather than trusting the event, then mirrors its
		/// Complete flag into TaskDone.
		/// </summary>
		void OnUserQuestReadRequirementCompleted(object sender, UserQuestReadRequirementCompletedEventArgs e)
		{
			if (QuestReadRequirement != null && UserQuestReadRequirement != null && QuestReadRequirement.QuestReadRequirementId == e.QuestReadRequirementId)
			{
				// Copies only the Complete flag onto the record already held. The object bound in
				// the view stays the same, so no property change is raised for
				// UserQuestReadRequirement itself.
				UserQuestReadRequirement.Complete = UserModel.GetUserQuestReadRequirementByQuestReadRequirementId(e.QuestReadRequirementId).Complete;
				TaskDone = UserQuestReadRequirement.Complete;
			}
		}

		void OnUserQuestCurrencyRequirementCompleted(object sender, UserQuestCurrencyRequirementCompletedEventArgs e)
		{
			// Filters by requirement id the same way as the read handler, then copies the reloaded
			// Complete flag into TaskDone.
			if (QuestCurrencyRequirement != null && UserQuestCurrencyRequirement != null && QuestCurrencyRequirement.QuestCurrencyRequirementId == e.QuestCurrencyRequirementId)
			{
				UserQuestCurrencyRequirement.Complete = UserModel.GetUserQuestCurrencyRequirementByQuestCurrencyRequirementId(e.QuestCurrencyRequirementId).Complete;
				TaskDone = UserQuestCurrencyRequirement.Complete;
			}

			// Runs even when the event belonged to another row. A read task on the same quest uses
			// it to re-ask the user model whether the quest could now finish; rows without a read
			// requirement just keep true.
			ShowQuestReadGo = QuestReadRequirement != null ? UserModel.CanFinishUserQuest(QuestReadRequirement.QuestId, true) : true;
		}

		void OnUserQuestItemRequirementUpdated(object sender, UserQuestItemRequirementUpdatedEventArgs e)
		{
			// Applies only to consumed-item rows: the delivered amount is reloaded from the user
			// model. For example, 4 delivered against a RequireQuantity of 5 leaves TaskDone
			// false.
			if (QuestItemRequirement != null && UserQuestItemRequirement != null && QuestItemRequirement.QuestItemRequirementId == e.QuestItemRequirementId)
			{
				UserQuestItemRequirement.Quantity = UserModel.GetUserQuestItemRequirementByQuestItemRequirementId(e.QuestItemRequirementId).Quantity;
				TaskDone = UserQuestItemRequirement.Quantity >= RequireQuantity;
			}

			ShowQuestReadGo = QuestReadRequirement != null ? UserModel.CanFinishUserQuest(QuestReadRequirement.QuestId, true) : true;
		}

		/// <summary>
		/// Matches by the item id the row already holds, so an unrelated item changing the
		/// inventory does not touch CurrentQuantity. The first branch covers quest item rows and
		/// the second covers dynamic "give" rows, which have no QuestItemRequirement.
		/// </summary>
		void OnUserItemQuantityChanged(object sender, UserItemQuantityChangedEventArgs e)
		{
			if (QuestItemRequirement != null && UserItem != null && UserItem.ItemId == e.ItemId) 
			{	
				UserItem = UserModel.GetUserItem(e.ItemId);
				CurrentQuantity = UserItem.Quantity;
				// A consumed-item row keeps its done flag from the delivered amount in the
				// requirement handler; only "have" rows, which have no user requirement record,
				// judge completion by what is owned.
				if (UserQuestItemRequirement == null)
				{
					TaskDone = CurrentQuantity >= RequireQuantity;
				}
			} else if ((DynamicQuestType == "give") && UserItem != null && UserItem.ItemId == e.ItemId)
			{
				// A give row shows the live stock but leaves TaskDone alone; its completion comes
				// from the parameters at Init and from the dynamic quest update made after giving.
				UserItem = UserModel.GetUserItem(e.ItemId);
				CurrentQuantity = UserItem.Quantity;
			}

			ShowQuestReadGo = QuestReadRequirement != null ? UserModel.CanFinishUserQuest(QuestReadRequirement.QuestId, true) : true;
		}

		public ICommand GoCommand
		{
			get
			{
				// Built once and cached, so bindings that read the property again receive the same
				// command instance.
				return _goCommand ?? (_goCommand = new MvxCommand(DoGo));
			}
		}

		public void DoGo()
		{
			// Closes the parent panel first for tasks with no item or with raw or crafted items,
			// so the map or panel the state opens is not hidden behind the quest list. Other item
			// types, such as ones that open a buy panel, keep the list open.
			if (Item == null || Item.ItemType == "raw" || Item.ItemType == "crafted")
			{
				Parent.CloseCommand.Execute(null);
			}

			TaskElementState.Go();
		}

		public ICommand GiveCommand
		{
			get
			{
				return _giveCommand ?? (_giveCommand = new MvxCommand(DoGive));
			}
		}

		public void DoGive()
		{
			// Forwards to the state; states without a give action have an empty Give, so the
			// command does nothing for them.
			TaskElementState.Give();
		}

		public void ShowBuildStructurePanelViewModel(string structureType, int hintedStructureId)
		{
			// UpdateUIProcess is set to true here and the view model is shown with the second
			// argument true, the same pair the storage panel uses; the buy panels below pass false
			// for both.
			BuildStructurePanelViewModel.Parameters parameters = new BuildStructurePanelViewModel.Parameters();
			parameters.StructureType = structureType;
			parameters.HintedStructureId = hintedStructureId;
			parameters.UpdateUIProcess = true;
			ShowViewModel<BuildStructurePanelViewModel>(parameters, true);
		}

		/// <summary>
		/// Holds the ButtonClickMessage subscription taken when the buy-all alert opens.
		/// ConfirmGemBuyItem releases it on the first click, so each alert is answered once.
		/// </summary>
		private MvxSubscriptionToken _onButtonClickedToken;

		/// <summary>
		/// Shared between the two buy-all methods and ConfirmGemBuyItem: they are written when the
		/// alert opens and read when the confirm message arrives, so opening a second alert first
		/// replaces the values the first would use.
		/// </summary>
		private int _requireGem;
		private int _remainQuantity;
		public void ShowBuyAllItemPanelViewModel(int itemId)
		{
			string spriteNames = string.Empty;
			string iconTexts = string.Empty;

			_requireGem = 0;
			// Missing count for a quest requirement. For example, a requirement of 5 with 2 owned
			// gives 3, and a gem price of 4 each gives a total of 12, shown as "Buy all for [gem]
			// 12" with icon text "x 3,".
			_remainQuantity = QuestItemRequirement.Quantity - UserItem.Quantity;
			spriteNames += Item.ItemSpriteName + ",";
			iconTexts += "x " + _remainQuantity + ",";
			_requireGem += _remainQuantity * Item.BuyGem;

			// Subscribes before showing the alert so the button message cannot arrive before a
			// handler exists.
			_onButtonClickedToken = Subscribe<ButtonClickMessage>(ConfirmGemBuyItem);

			AlertViewModel.Parameters parameters = new AlertViewModel.Parameters();
			parameters.Message = "you need the following items to complete this task";
			parameters.ItemSpriteNames = spriteNames;
			parameters.ItemIconTexts = iconTexts;
			parameters.ConfirmButtonText = "Buy all for [gem] " + _requireGem;
			ShowViewModel<AlertViewModel>(parameters, false);
		}

		public void ShowBuyItemPanelViewModel(int itemId)
		{
			BuyItemPanelViewModel.Parameters parameters = new BuyItemPanelViewModel.Parameters();
			parameters.ItemId = itemId;
			ShowViewModel<BuyItemPanelViewModel>(parameters, false);
		}

		public void ShowNotEnoughCurrencyPanelViewModel(int requireCoin, int requireGem)
		{
			IapProductPanelViewModel.Parameters parameters = new IapProductPanelViewModel.Parameters();
			// Asks only for the shortfall, never a negative amount. For example, a requirement of
			// 10 gems with 4 held asks for 6, and with 15 held asks for 0; the coin amount is
			// clamped the same way.
			parameters.CoinAmount = requireCoin <= UserModel.UserData.UserCoin ? 0 : requireCoin - UserModel.UserData.UserCoin;
			parameters.GemAmount = requireGem <= UserModel.UserData.UserGem ? 0 : requireGem - UserModel.UserData.UserGem; 
			parameters.ActionType = "currency_task";
			parameters.SelectedProductType = "gem";
			parameters.UpdateUIProcess = false;
			ShowViewModel<IapProductPanelViewModel>(parameters, false);
		}

		/// <summary>
		/// Same as ShowBuyAllItemPanelViewModel except that the missing count is taken from
		/// RequireQuantity, because dynamic quests have no QuestItemRequirement. For example,
		/// requiring 8 with 5 owned buys 3.
		/// </summary>
		public void DynamicQuestShowBuyAllItemPanelViewModel(int itemId)
		{
			string spriteNames = string.Empty;
			string iconTexts = string.Empty;

			_requireGem = 0;
			_remainQuantity = RequireQuantity - UserItem.Quantity;
			spriteNames += Item.ItemSpriteName + ",";
			iconTexts += "x " + _remainQuantity + ",";
			_requireGem += _remainQuantity * Item.BuyGem;

			_onButtonClickedToken = Subscribe<ButtonClickMessage>(ConfirmGemBuyItem);

			AlertViewModel.Parameters parameters = new AlertViewModel.Parameters();
			parameters.Message = "you need the following items to complete this task";
			parameters.ItemSpriteNames = spriteNames;
			parameters.ItemIconTexts = iconTexts;
			parameters.ConfirmButtonText = "Buy all for [gem] " + _requireGem;
			ShowViewModel<AlertViewModel>(parameters, false);
		}

		public void ShowStoragePanel()
		{
			// Returns without doing anything when the user data marks a panel as already open, so
			// a second panel is not stacked on top.
			if (UserModel.UserData.IsUIPanelOpened)
				return;

			StoragePanelViewModel.Parameters parameters = new StoragePanelViewModel.Parameters();
			parameters.InitShowUpgrade = true;
			parameters.UpdateUIProcess = true;
			ShowViewModel<StoragePanelViewModel>(parameters, true);
		}

		private void ConfirmGemBuyItem(ButtonClickMessage message)
		{
			// Unsubscribes before checking which button was pressed, so a cancel also ends the
			// subscription and the next alert must subscribe again.
			Unsubscribe(_onButtonClickedToken);
			if (message.ButtonAction == "Confirm")
			{
				// When the user cannot afford the total, nothing is bought and the gem shop opens;
				// when the missing count is zero or less, nothing happens.
				if (UserModel.CanSpendGem(_requireGem))
				{
					if (_remainQuantity > 0)
					{
						if (QuestItemRequirement != null)
						{
							// The statistics calls are sent to the main thread, while the purchase
							// below continues on the current thread without waiting for them.
							InvokeOnMainThread(() => {
								IStatisticsService.LogGemUse (StatisticsService.GemAction.buyAll, _requireGem, "quest_task", 0, Item.ItemSpriteName, string.Empty);
								IStatisticsService.LogIapActionSequence("gem", 0, "buy_" + _remainQuantity + "_" + Item.ItemSpriteName + "_for_task_in_quest_" + QuestItemRequirement.QuestId, Item.BuyGem * _remainQuantity, string.Empty);
							});
							// Buys exactly the missing count, so ownership then equals the
							// requirement. For example, with 2 owned and 5 required it buys 3.
							UserModel.BuyItemWithGem(Item.ItemId, _remainQuantity);

							// Closes the task list only if buying made the whole quest finishable;
							// otherwise the list stays open for the remaining tasks.
							if (UserModel.CanFinishUserQuest(QuestItemRequirement.QuestId, false))
							{
								Parent.CloseCommand.Execute(null);
							}

							// Consumed items still have to be handed in after being bought, so the
							// purchase is followed straight away by the same delivery call the
							// give button makes.
							if (QuestItemRequirement.Consume)
							{
								UserModel.UpdateUserQuestItemRequirement(QuestItemRequirement.QuestItemRequirementId);
							}
						} else 
						{
							InvokeOnMainThread(() => {
								IStatisticsService.LogIapActionSequence("gem", 0, "buy_" + _remainQuantity + "_" + Item.ItemSpriteName + "_for_task_in_dynamic_quest", Item.BuyGem * _remainQuantity, string.Empty);
							});
							// For dynamic quests the panel always closes, and the dynamic quest is
							// updated with the full RequireQuantity for this item.
							UserModel.BuyItemWithGem(Item.ItemId, _remainQuantity);
							Parent.CloseCommand.Execute(null);
							UserModel.UpdateUserDynamicQuestByType(DynamicQuestType, Item.ItemId, RequireQuantity);
						}
					}
				}
				else
				{
					IapProductPanelViewModel.Parameters parameters = new IapProductPanelViewModel.Parameters();
					// Asks for the gap between the total and the gems held, for example 12 needed
					// with 5 held asks for 7.
					parameters.GemAmount = _requireGem - UserModel.UserData.UserGem;
					parameters.ActionType = "buy_all_item";
					parameters.SelectedProductType = "gem";
					parameters.UpdateUIProcess = false;
					ShowViewModel<IapProductPanelViewModel>(parameters, false);
				}
			}
		}

		/// <summary>
		/// Base for all task kinds. A subclass receives the owning view model and the user model,
		/// writes its results straight into the view model's fields in Init, and reacts to the two
		/// buttons through Go and Give.
		/// </summary>
		public abstract class ITaskElementState 
		{
			protected ITaskElementState(QuestTaskElementViewModel viewModel, UserModel userModel)
			{
				ViewModel = viewModel;
				UserModel = userModel;
			}

			protected QuestTaskElementViewModel ViewModel { get; set; }

			protected UserModel UserModel { get; set; }

			public abstract void Init(QuestTaskElementViewModel.Parameters parameters);

			public abstract void Go();

			public abstract void Give();
		}

		/// <summary>
		/// Build task: progress is the count of the user's structures matching the required
		/// structure and rating.
		/// </summary>
		public class BuildStructureTaskElementState : ITaskElementState 
		{
			public BuildStructureTaskElementState (QuestTaskElementViewModel viewModel, UserModel userModel) : base(viewModel, userModel) {}

			public override void Init (QuestTaskElementViewModel.Parameters parameters) 
			{
				ViewModel.QuestStructureRequirement = UserModel.GetQuestStructureRequirement(parameters.QuestStructureRequirementId);

				ViewModel.Structure = UserModel.GetStructure(ViewModel.QuestStructureRequirement.StructureId);
				ViewModel.StructureRating = UserModel.GetStructureRating(ViewModel.QuestStructureRequirement.StructureId, ViewModel.QuestStructureRequirement.Rating);
				ViewModel.FirstStructureRating = UserModel.GetStructureRating(ViewModel.QuestStructureRequirement.StructureId, 1);

				// Houses read "Build the X House" and everything else reads "Build a X".
				if (ViewModel.Structure.StructureType == "house")
				{
					ViewModel.TitleLabelText = "Build the " + ViewModel.Structure.DisplayName + " House";
				} else 
				{
					ViewModel.TitleLabelText = "Build a " + ViewModel.Structure.DisplayName;
				}

				// For example, a requirement of 2 structures with 1 built shows 1 of 2 and
				// TaskDone false.
				ViewModel.CurrentQuantity = UserModel.GetRequireUserStructureCount(ViewModel.QuestStructureRequirement.StructureId, ViewModel.QuestStructureRequirement.Rating);
				ViewModel.RequireQuantity = ViewModel.QuestStructureRequirement.Quantity;
				ViewModel.TaskDone = ViewModel.CurrentQuantity >= ViewModel.RequireQuantity;
			}

			/// <summary>
			/// If a structure of this type is already under construction, the camera focuses it
			/// with a hint; otherwise the build panel opens on this structure.
			/// </summary>
			public override void Go()
			{
				UserStructure userStructure = UserModel.GetBuildingUserStructure(ViewModel.Structure.StructureId);
				if (userStructure != null)
				{
					ViewModel.Publish(new FocusStructureMessage(this) 
					                  { 
						UserStructureId = userStructure.UserStructureId,
						FocusCamera = true,
						ShowHintButton = true
					});
				} else 
				{
					string structureType = ViewModel.Structure.StructureType;
					// These three types have no build tab of their own here, so they open under
					// "facility"; all other types use their own type name.
					if (structureType == "casino" || structureType == "market" || structureType == "order_board")
					{
						structureType = "facility";
					}

					ViewModel.ShowBuildStructurePanelViewModel(structureType, ViewModel.Structure.StructureId);
				}
			}

			public override void Give ()
			{
			}
		}

		/// <summary>
		/// Upgrade task: shares the data loading with the build state but differs in title and in
		/// how Go finds a target.
		/// </summary>
		public class UpgradeStructureTaskElementState : ITaskElementState 
		{
			public UpgradeStructureTaskElementState (QuestTaskElementViewModel viewModel, UserModel userModel) : base(viewModel, userModel) {}

			public override void Init (QuestTaskElementViewModel.Parameters parameters) 
			{
				ViewModel.QuestStructureRequirement = UserModel.GetQuestStructureRequirement(parameters.QuestStructureRequirementId);

				ViewModel.Structure = UserModel.GetStructure(ViewModel.QuestStructureRequirement.StructureId);
				ViewModel.StructureRating = UserModel.GetStructureRating(ViewModel.QuestStructureRequirement.StructureId, ViewModel.QuestStructureRequirement.Rating);
				ViewModel.FirstStructureRating = UserModel.GetStructureRating(ViewModel.QuestStructureRequirement.StructureId, 1);

				if (ViewModel.Structure.StructureType == "factory")
				{
					ViewModel.TitleLabelText = "Open the " + ViewModel.Structure.DisplayName;
				} else 
				{
					// Adds one "[rating]" token per rating level, so a rating of 3 gives "Upgrade
					// X to [rating][rating][rating]".
					ViewModel.TitleLabelText = "Upgrade " + ViewModel.Structure.DisplayName + " to ";
					for (int i = 0; i < ViewModel.QuestStructureRequirement.Rating; i++)
					{
						ViewModel.TitleLabelText += "[rating]";
					}
				}

				ViewModel.CurrentQuantity = UserModel.GetRequireUserStructureCount(ViewModel.QuestStructureRequirement.StructureId, ViewModel.QuestStructureRequirement.Rating);
				ViewModel.RequireQuantity = ViewModel.QuestStructureRequirement.Quantity;
				ViewModel.TaskDone = ViewModel.CurrentQuantity >= ViewModel.RequireQuantity;
			}

			public override void Go()
			{
				// Passes one below the required rating, so a target rating of 3 looks for a
				// structure of this type at rating 2.
				UserStructure userStructure = UserModel.GetUpgradingUserStructure(ViewModel.Structure.StructureId, ViewModel.QuestStructureRequirement.Rating - 1);
				if (userStructure != null)
				{
					ViewModel.Publish(new FocusStructureMessage(this) 
					                  { 
						UserStructureId = userStructure.UserStructureId,
						FocusCamera = true,
						ShowHintButton = true
					});
				} else
				{
					// A factory is opened rather than built: if a locked copy exists the camera
					// focuses it as locked, and if not, nothing happens. Other types fall back to
					// the build panel.
					if (ViewModel.Structure.StructureType == "factory")
					{
						LockedUserStructure lockedUserStructure = UserModel.GetLockedUserStructure(ViewModel.Structure.StructureId, 1);
						if (lockedUserStructure != null)
						{
							ViewModel.Publish(new FocusStructureMessage(this) 
							                  { 
								UserStructureId = lockedUserStructure.LockedUserStructureId,
								FocusCamera = true,
								IsLocked = true
							});
						}
					} else 
					{
						ViewModel.ShowBuildStructurePanelViewModel(ViewModel.Structure.StructureType, ViewModel.Structure.StructureId);
					}
				}
			}

			public override void Give ()
			{
			}
		}

		/// <summary>
		/// Consumed-item task: items must be handed over, so Init hides go and shows give. Done is
		/// measured by the delivered amount, not the amount owned.
		/// </summary>
		public class ConsumeItemTaskElementState : ITaskElementState 
		{
			public ConsumeItemTaskElementState (QuestTaskElementViewModel viewModel, UserModel userModel) : base(viewModel, userModel) {}

			public override void Init (QuestTaskElementViewModel.Parameters parameters) 
			{
				ViewModel.QuestItemRequirement = UserModel.GetQuestItemRequirement(parameters.QuestItemRequirementId);
				ViewModel.UserQuestItemRequirement = UserModel.GetUserQuestItemRequirementByQuestItemRequirementId(parameters.QuestItemRequirementId);
				ViewModel.Item = UserModel.GetItem(ViewModel.QuestItemRequirement.ItemId);
				// A user who has never owned the item gets a placeholder with quantity 0, so the
				// comparisons below need no null checks.
				ViewModel.UserItem = UserModel.GetUserItem(ViewModel.QuestItemRequirement.ItemId) ?? new UserItem { ItemId = ViewModel.QuestItemRequirement.ItemId, Quantity = 0 };

				if (ViewModel.Item.ItemType == "raw")
				{
					int structureId = UserModel.GetStructureIdForResourceItem(ViewModel.Item.ItemId);

					// The action button is shown only while owned stock is below the requirement,
					// for example 2 owned of 5 needed.
					ViewModel.ShowItemActionButton = ViewModel.UserItem.Quantity < ViewModel.QuestItemRequirement.Quantity;
					ViewModel.Structure = UserModel.GetStructure(structureId);
					// For raw items NeedBuild means no user structure of the producing type
					// exists; for crafted items a locked copy also counts as present.
					ViewModel.NeedBuild = UserModel.GetUserStructure(ViewModel.Structure.StructureId, 1, string.Empty, 0.0f) == null;
				} else if (ViewModel.Item.ItemType == "crafted")
				{
					int structureId = UserModel.GetStructureIdForCraftedItem(ViewModel.Item.ItemId);

					ViewModel.ShowItemActionButton = ViewModel.UserItem.Quantity < ViewModel.QuestItemRequirement.Quantity;
					ViewModel.Structure = UserModel.GetStructure(structureId);
					ViewModel.NeedBuild = UserModel.GetUserStructure(ViewModel.Structure.StructureId, 1, string.Empty, 0.0f) == null &&
											UserModel.GetLockedUserStructure(ViewModel.Structure.StructureId, 1) == null;
				}

				// Quantities of 1 or less use the singular item name and anything larger uses the
				// plural, for example 3 required shows PluralName.
				ViewModel.TitleLabelText = string.Format("{0}", ViewModel.QuestItemRequirement.Quantity <= 1 ? ViewModel.Item.ItemName : ViewModel.Item.PluralName);
				ViewModel.CurrentQuantity = ViewModel.UserItem.Quantity;
				ViewModel.RequireQuantity = ViewModel.QuestItemRequirement.Quantity;
				// Done is read from the delivered amount in the user requirement record, so owning
				// enough items does not finish the task until they are given.
				ViewModel.TaskDone = ViewModel.UserQuestItemRequirement.Quantity >= ViewModel.RequireQuantity;

				ViewModel.HideGoButton = true;
				ViewModel.HideGiveButton = false; 
			}

			/// <summary>
			/// Only acts while owned stock is short. Factories open their panel with this item
			/// hinted; other structures get camera focus; a missing structure falls back to a
			/// locked copy and then to the build panel.
			/// </summary>
			public override void Go()
			{
				Debug.Log ("Task give go");
				if (ViewModel.CurrentQuantity < ViewModel.RequireQuantity)
				{
					UserStructure userStructure = UserModel.GetUserStructure(ViewModel.Structure.StructureId, 1, "none", 0.0f);
					if (userStructure != null)
					{
						if (ViewModel.Structure.StructureType == "factory")
						{
							ViewModel.ShowViewModel<FactoryPanelViewModel>(new FactoryPanelViewModel.Parameters 
							                                               { 
								UserStructureId = userStructure.UserStructureId,
								HintItemId = ViewModel.Item.ItemId,
								UpdateUIProcess = true
							}, true);
						} else 
						{
							ViewModel.Publish(new FocusStructureMessage(this) 
							                  { 
								UserStructureId = userStructure.UserStructureId,
								ShowHintButton = true,
								FocusCamera = true
							});
						}
					} else 
					{
						LockedUserStructure lockedUserStructure = UserModel.GetLockedUserStructure(ViewModel.Structure.StructureId, 1);
						if (lockedUserStructure != null)
						{
							ViewModel.Publish(new FocusStructureMessage(this) 
							                  { 
								UserStructureId = lockedUserStructure.LockedUserStructureId,
								FocusCamera = true,
								IsLocked = true
							});
						} else
						{
							ViewModel.ShowBuildStructurePanelViewModel(ViewModel.Structure.StructureType, ViewModel.Structure.StructureId);
						}
					}
				}
			}

			/// <summary>
			/// Re-reads the inventory instead of trusting CurrentQuantity. When short, "nonrecycle"
			/// items open a single-item buy panel and others open the buy-all alert; when enough is
			/// owned, the items are delivered to the requirement.
			/// </summary>
			public override void Give ()
			{
				UserItem ownedConsumeItem = UserModel.GetUserItem(ViewModel.Item.ItemId);
				if (ownedConsumeItem == null || ownedConsumeItem.Quantity < ViewModel.RequireQuantity)
				{
					if (ViewModel.Item.ItemType == "nonrecycle")
					{
						ViewModel.ShowBuyItemPanelViewModel(ViewModel.Item.ItemId);
					} else 
					{
						ViewModel.ShowBuyAllItemPanelViewModel(ViewModel.Item.ItemId);
					}
				} else 
				{
					ViewModel.UserModel.UpdateUserQuestItemRequirement(ViewModel.QuestItemRequirement.QuestItemRequirementId);
				}
			}
		}

		/// <summary>
		/// Raw-item task where owning the items is enough; there is no give step, and done compares
		/// inventory with the requirement.
		/// </summary>
		public class HaveRawItemTaskElementState : ITaskElementState 
		{
			public HaveRawItemTaskElementState (QuestTaskElementViewModel viewModel, UserModel userModel) : base(viewModel, userModel) {}

			public override void Init (QuestTaskElementViewModel.Parameters parameters) 
			{
				ViewModel.QuestItemRequirement = UserModel.GetQuestItemRequirement(parameters.QuestItemRequirementId);
				ViewModel.Item = UserModel.GetItem(ViewModel.QuestItemRequirement.ItemId);
				ViewModel.UserItem = UserModel.GetUserItem(ViewModel.QuestItemRequirement.ItemId) ?? new UserItem { ItemId = ViewModel.QuestItemRequirement.ItemId, Quantity = 0 };

				int structureId = UserModel.GetStructureIdForResourceItem(ViewModel.Item.ItemId);
				ViewModel.Structure = UserModel.GetStructure(structureId);
				// Names the producing structure in the title, for example "Search any X for Y"
				// with the plural item name when more than one is required.
				ViewModel.TitleLabelText = string.Format("Search any {0} for {1}", ViewModel.Structure.DisplayName, ViewModel.QuestItemRequirement.Quantity <= 1 ? ViewModel.Item.ItemName : ViewModel.Item.PluralName);
				ViewModel.CurrentQuantity = ViewModel.UserItem.Quantity;
				ViewModel.RequireQuantity = ViewModel.QuestItemRequirement.Quantity;
				ViewModel.TaskDone = ViewModel.CurrentQuantity >= ViewModel.RequireQuantity;
			}

			/// <summary>
			/// Does nothing once enough items are owned; otherwise it focuses a matching structure
			/// or opens the build panel for one.
			/// </summary>
			public override void Go()
			{
				if (ViewModel.CurrentQuantity < ViewModel.RequireQuantity)
				{	
					UserStructure userStructure = UserModel.GetUserStructure(ViewModel.Structure.StructureId, 1, "none", 0.0f);
					if (userStructure != null)
					{
						ViewModel.Publish(new FocusStructureMessage(this) 
						                  { 
							UserStructureId = userStructure.UserStructureId,
							ShowHintButton = true,
							FocusCamera = true
						});
					} else
					{
						ViewModel.ShowBuildStructurePanelViewModel(ViewModel.Structure.StructureType, ViewModel.Structure.StructureId);
					}
				}
			}

			public override void Give ()
			{
			}
		}

		/// <summary>
		/// Crafted-item task where owning is enough; the title names the crafting structure.
		/// </summary>
		public class HaveCraftItemTaskElementState : ITaskElementState 
		{
			public HaveCraftItemTaskElementState (QuestTaskElementViewModel viewModel, UserModel userModel) : base(viewModel, userModel) {}

			public override void Init (QuestTaskElementViewModel.Parameters parameters) 
			{
				ViewModel.QuestItemRequirement = UserModel.GetQuestItemRequirement(parameters.QuestItemRequirementId);
				ViewModel.Item = UserModel.GetItem(ViewModel.QuestItemRequirement.ItemId);
				ViewModel.UserItem = UserModel.GetUserItem(ViewModel.QuestItemRequirement.ItemId) ?? new UserItem { ItemId = ViewModel.QuestItemRequirement.ItemId, Quantity = 0 };

				int structureId = UserModel.GetStructureIdForCraftedItem(ViewModel.Item.ItemId);
				ViewModel.Structure = UserModel.GetStructure(structureId);
				ViewModel.TitleLabelText = string.Format("Craft {1} from the {0}", ViewModel.Structure.DisplayName, ViewModel.QuestItemRequirement.Quantity <= 1 ? ViewModel.Item.ItemName : ViewModel.Item.PluralName);
				ViewModel.CurrentQuantity = ViewModel.UserItem.Quantity;
				ViewModel.RequireQuantity = ViewModel.QuestItemRequirement.Quantity;
				ViewModel.TaskDone = ViewModel.CurrentQuantity >= ViewModel.RequireQuantity;
			}

			public override void Go()
			{
				if (ViewModel.CurrentQuantity < ViewModel.RequireQuantity)
				{
					// The first lookup, with string.Empty, checks whether the structure exists at
					// all; the second, with "none", picks the one to focus and passes the item id
					// so the hint can point at it.
					UserStructure userStructure = UserModel.GetUserStructure(ViewModel.Structure.StructureId, 1, string.Empty, 0.0f);
					if (userStructure != null)
					{
						userStructure = UserModel.GetUserStructure(ViewModel.Structure.StructureId, 1, "none", 0.0f);
						ViewModel.Publish(new FocusStructureMessage(this) 
						                  { 
							UserStructureId = userStructure.UserStructureId,
							ShowHintButton = true,
							FocusCamera = true,
							ItemId = ViewModel.Item.ItemId
						});	
					} else
					{
						LockedUserStructure lockedUserStructure = UserModel.GetLockedUserStructure(ViewModel.Structure.StructureId, 1);
						if (lockedUserStructure != null)
						{
							ViewModel.Publish(new FocusStructureMessage(this) 
							                  { 
								UserStructureId = lockedUserStructure.LockedUserStructureId,
								FocusCamera = true,
								IsLocked = true
							});	
						} else 
						{
							ViewModel.ShowBuildStructurePanelViewModel(ViewModel.Structure.StructureType, ViewModel.Structure.StructureId);
						}
					}
				}
			}

			public override void Give ()
			{
			}
		}

		/// <summary>
		/// Task for items no structure produces. The title explains where the item comes from, and
		/// the go button offers to buy it.
		/// </summary>
		public class HaveExpansionOrQuestItemTaskElementState : ITaskElementState 
		{
			public HaveExpansionOrQuestItemTaskElementState (QuestTaskElementViewModel viewModel, UserModel userModel) : base(viewModel, userModel) {}

			public override void Init (QuestTaskElementViewModel.Parameters parameters) 
			{
				ViewModel.QuestItemRequirement = UserModel.GetQuestItemRequirement(parameters.QuestItemRequirementId);
				ViewModel.Item = UserModel.GetItem(ViewModel.QuestItemRequirement.ItemId);
				ViewModel.UserItem = UserModel.GetUserItem(ViewModel.QuestItemRequirement.ItemId) ?? new UserItem { ItemId = ViewModel.QuestItemRequirement.ItemId, Quantity = 0 };

				// The title is picked by category in this order: search or clear drops, then guest
				// drops, then "nonrecycle" items named after the quest that rewards them. An item
				// in none of these keeps whatever title it had.
				if (ViewModel.UserModel.IsResourceRareItem(ViewModel.Item.ItemId) || ViewModel.UserModel.IsObstacleExpansionItem(ViewModel.Item.ItemId))
				{
					ViewModel.TitleLabelText = string.Format("{0} - drops during searching & clearing", ViewModel.Item.ItemName);
				} else if (ViewModel.UserModel.IsGuestExpansionItem(ViewModel.Item.ItemId))
				{
					ViewModel.TitleLabelText = string.Format("{0} - drops during guest serving", ViewModel.Item.ItemName);
				} else if (ViewModel.Item.ItemType == "nonrecycle")
				{
					// Assumes some quest rewards this item, since its reward row is used to look
					// up the quest title.
					QuestItemReward reward = UserModel.GetQuestItemRewardByItemId(ViewModel.Item.ItemId);
					Quest quest = UserModel.GetQuest(reward.QuestId);

					ViewModel.TitleLabelText = string.Format("{0} (unlocked in {1})", ViewModel.Item.ItemName, quest.QuestTitle);
				}

				ViewModel.CurrentQuantity = ViewModel.UserItem.Quantity;
				ViewModel.RequireQuantity = ViewModel.QuestItemRequirement.Quantity;
				ViewModel.TaskDone = ViewModel.CurrentQuantity >= ViewModel.RequireQuantity;
			}

			/// <summary>
			/// "nonrecycle" items always open the single-item buy panel; other items open buy-all
			/// only when short.
			/// </summary>
			public override void Go()
			{
				if (ViewModel.Item.ItemType == "nonrecycle")
				{
					ViewModel.ShowBuyItemPanelViewModel(ViewModel.Item.ItemId);
				} else 
				{
					UserItem ownedConsumeItem = UserModel.GetUserItem(ViewModel.Item.ItemId);
					if (ownedConsumeItem == null || ownedConsumeItem.Quantity < ViewModel.RequireQuantity)
					{
						ViewModel.ShowBuyAllItemPanelViewModel(ViewModel.Item.ItemId);
					}
				}
			}

			public override void Give ()
			{
			}
		}

		/// <summary>
		/// Remove task: progress is the removal count stored in the user requirement record against
		/// the required quantity.
		/// </summary>
		public class RemoveStructureTaskElementState : ITaskElementState 
		{
			public RemoveStructureTaskElementState (QuestTaskElementViewModel viewModel, UserModel userModel) : base(viewModel, userModel) {}

			public override void Init (QuestTaskElementViewModel.Parameters parameters) 
			{
				ViewModel.QuestRemoveRequirement = UserModel.GetQuestRemoveRequirement(parameters.QuestRemoveRequirementId);
				ViewModel.UserQuestRemoveRequirement = UserModel.GetUserQuestRemoveRequirementByQuestRemoveRequirementId(parameters.QuestRemoveRequirementId);

				ViewModel.Structure = UserModel.GetStructure(ViewModel.QuestRemoveRequirement.StructureId);
				ViewModel.RemoveStructureRating = UserModel.GetStructureRating(ViewModel.QuestRemoveRequirement.StructureId, ViewModel.QuestRemoveRequirement.Rating);

				ViewModel.TitleLabelText = "Remove " + ViewModel.Structure.DisplayName;
				ViewModel.CurrentQuantity = ViewModel.UserQuestRemoveRequirement.Quantity;
				ViewModel.RequireQuantity = ViewModel.QuestRemoveRequirement.Quantity;
				ViewModel.TaskDone = ViewModel.CurrentQuantity >= ViewModel.RequireQuantity;
			}

			public override void Go()
			{
				// Once enough structures are removed, or when no unlocked obstacle of this type
				// exists, nothing happens and no other panel is opened.
				if (ViewModel.UserQuestRemoveRequirement.Quantity < ViewModel.QuestRemoveRequirement.Quantity)
				{
					UserStructure userStructure = UserModel.GetUnlockedObstacle(ViewModel.Structure.StructureId);
					if (userStructure != null)
					{
						ViewModel.Publish(new FocusStructureMessage(this) 
						                  { 
							UserStructureId = userStructure.UserStructureId,
							ShowHintButton = true,
							FocusCamera = true
						});	
					}
				}
			}

			public override void Give ()
			{
			}
		}

		/// <summary>
		/// Activity task, tied either to a structure or to a facility event; the structure id is
		/// checked first.
		/// </summary>
		public class EventTaskElementState : ITaskElementState 
		{
			public EventTaskElementState (QuestTaskElementViewModel viewModel, UserModel userModel) : base(viewModel, userModel) {}

			public override void Init (QuestTaskElementViewModel.Parameters parameters) 
			{
				ViewModel.QuestEventRequirement = UserModel.GetQuestEventRequirement(parameters.QuestEventRequirementId);
				ViewModel.UserQuestEventRequirement = UserModel.GetUserQuestEventRequirementByQuestEventRequirementId(parameters.QuestEventRequirementId);

				// The rating lookup is kept so that Go can later tell which variant this is; Go
				// tests EventStructureRating before FacilityEvent.
				if (ViewModel.QuestEventRequirement.StructureId > 0)
				{
					ViewModel.EventStructureRating = UserModel.GetStructureRating(ViewModel.QuestEventRequirement.StructureId, 1);
					Structure structure = UserModel.GetStructure(ViewModel.QuestEventRequirement.StructureId);
					ViewModel.TitleLabelText = "Do activities in the " + structure.DisplayName;
				} else if (ViewModel.QuestEventRequirement.FacilityEventId > 0)
				{
					ViewModel.FacilityEvent = UserModel.GetFacilityEvent(ViewModel.QuestEventRequirement.FacilityEventId);
					ViewModel.TitleLabelText = ViewModel.FacilityEvent.EventName;
				}
				ViewModel.CurrentQuantity = ViewModel.UserQuestEventRequirement.Count;
				ViewModel.RequireQuantity = ViewModel.QuestEventRequirement.Count;
				ViewModel.TaskDone = ViewModel.CurrentQuantity >= ViewModel.RequireQuantity;

				ViewModel.HideGoButton = false;
				ViewModel.HideGiveButton = true;
			}

			/// <summary>
			/// Finds the user's structure for whichever variant Init filled. If it exists the
			/// camera focuses it; if not, the build panel opens under "facility".
			/// </summary>
			public override void Go()
			{
				Structure structure = null;
				UserStructure userStructure = null;
				if (ViewModel.EventStructureRating != null)
				{
					structure = UserModel.GetStructure(ViewModel.EventStructureRating.StructureId);
					userStructure = UserModel.GetUserStructure(ViewModel.EventStructureRating.StructureId, 1, string.Empty, 0.0f);
				} else if (ViewModel.FacilityEvent != null)
				{
					structure = UserModel.GetStructure(ViewModel.FacilityEvent.StructureId);
					userStructure = UserModel.GetUserStructure(ViewModel.FacilityEvent.StructureId, 1, string.Empty, 0.0f);
				}

				if (userStructure != null)
				{
					ViewModel.Publish(new FocusStructureMessage(this) 
					                  { 
						UserStructureId = userStructure.UserStructureId,
						ShowHintButton = true,
						FocusCamera = true
					});	
				} else
				{
					ViewModel.ShowBuildStructurePanelViewModel("facility", structure.StructureId);
				}
			}

			public override void Give ()
			{
			}
		}

		/// <summary>
		/// Read task: done comes from the user record's Complete flag, and go is shown only when
		/// the quest could otherwise finish.
		/// </summary>
		public class ReadTaskElementState : ITaskElementState 
		{
			public ReadTaskElementState (QuestTaskElementViewModel viewModel, UserModel userModel) : base(viewModel, userModel) {}

			public override void Init (QuestTaskElementViewModel.Parameters parameters) 
			{
				ViewModel.QuestReadRequirement = UserModel.GetQuestReadRequirement(parameters.QuestReadRequirementId);
				ViewModel.UserQuestReadRequirement = UserModel.GetUserQuestReadRequirementByQuestReadRequirementId(parameters.QuestReadRequirementId);

				ViewModel.TitleLabelText = ViewModel.QuestReadRequirement.TaskText;
				ViewModel.TaskDone = ViewModel.UserQuestReadRequirement.Complete;
				ViewModel.ShowQuestReadGo = ViewModel.UserModel.CanFinishUserQuest(ViewModel.QuestReadRequirement.QuestId, true);

				ViewModel.HideGoButton = false;
				ViewModel.HideGiveButton = true;
			}

			/// <summary>
			/// Repeats the finish check at click time because ShowQuestReadGo could be out of date;
			/// completion is then left to the user model.
			/// </summary>
			public override void Go()
			{
				if (ViewModel.UserModel.CanFinishUserQuest(ViewModel.QuestReadRequirement.QuestId, true))
				{
					ViewModel.UserModel.CheckUserQuestFinishedByQuestReadRequirement(ViewModel.QuestReadRequirement.QuestReadRequirementId);	
				}
			}

			public override void Give ()
			{
			}
		}

		/// <summary>
		/// Currency task paid with the give button. Coin requirements take precedence: a
		/// requirement with both coin and gem amounts is treated as coins only.
		/// </summary>
		public class CurrencyTaskElementState : ITaskElementState 
		{
			public CurrencyTaskElementState (QuestTaskElementViewModel viewModel, UserModel userModel) : base(viewModel, userModel) {}

			public override void Init (QuestTaskElementViewModel.Parameters parameters) 
			{
				ViewModel.QuestCurrencyRequirement = UserModel.GetQuestCurrencyRequirement(parameters.QuestCurrencyRequirementId);
				ViewModel.UserQuestCurrencyRequirement = UserModel.GetUserQuestCurrencyRequirementByQuestCurrencyRequirementId(parameters.QuestCurrencyRequirementId);

				if (ViewModel.QuestCurrencyRequirement.RequireCoin > 0)
				{
					ViewModel.TitleLabelText = "Give " + ViewModel.QuestCurrencyRequirement.RequireCoin.ToString() + " coins";
				} else if (ViewModel.QuestCurrencyRequirement.RequireGem > 0)
				{
					ViewModel.TitleLabelText = "Give " + ViewModel.QuestCurrencyRequirement.RequireGem.ToString() + " gems";
				}
				ViewModel.TaskDone = ViewModel.UserQuestCurrencyRequirement.Complete;

				ViewModel.HideGoButton = true;
				ViewModel.HideGiveButton = false;
			}

			public override void Go()
			{
			}

			/// <summary>
			/// If the user can pay, the user model checks and finishes the requirement; otherwise
			/// the currency shop opens with the other currency set to 0, which
			/// ShowNotEnoughCurrencyPanelViewModel clamps to a shortfall.
			/// </summary>
			public override void Give ()
			{
				if (ViewModel.QuestCurrencyRequirement.RequireCoin > 0)
				{
					if (ViewModel.UserModel.CanSpendCoin(ViewModel.QuestCurrencyRequirement.RequireCoin))
					{
						ViewModel.UserModel.CheckUserQuestFinishedByQuestCurrencyRequirement(ViewModel.QuestCurrencyRequirement.QuestCurrencyRequirementId);
					} else
					{
						ViewModel.ShowNotEnoughCurrencyPanelViewModel(ViewModel.QuestCurrencyRequirement.RequireCoin, 0);
					}
				} else if (ViewModel.QuestCurrencyRequirement.RequireGem > 0)
				{
					if (ViewModel.UserModel.CanSpendGem(ViewModel.QuestCurrencyRequirement.RequireGem))
					{
						ViewModel.UserModel.CheckUserQuestFinishedByQuestCurrencyRequirement(ViewModel.QuestCurrencyRequirement.QuestCurrencyRequirementId);
					} else
					{
						ViewModel.ShowNotEnoughCurrencyPanelViewModel(0, ViewModel.QuestCurrencyRequirement.RequireGem);
					}
				}
			}
		}

		/// <summary>
		/// Move task: a single step shown as 0 or 1 of 1, taken from the user record's Complete
		/// flag.
		/// </summary>
		public class MoveStructureTaskElementState : ITaskElementState 
		{
			public MoveStructureTaskElementState (QuestTaskElementViewModel viewModel, UserModel userModel) : base(viewModel, userModel) {}

			public override void Init (QuestTaskElementViewModel.Parameters parameters) 
			{
				ViewModel.QuestMoveRequirement = UserModel.GetQuestMoveRequirement(parameters.QuestMoveRequirementId);
				ViewModel.UserQuestMoveRequirement = UserModel.GetUserQuestMoveRequirementByQuestMoveRequirementId(parameters.QuestMoveRequirementId);

				ViewModel.Structure = UserModel.GetStructure(ViewModel.QuestMoveRequirement.StructureId);
				ViewModel.StructureRating = UserModel.GetStructureRating(ViewModel.QuestMoveRequirement.StructureId, 1);
				ViewModel.FirstStructureRating = UserModel.GetStructureRating(ViewModel.QuestMoveRequirement.StructureId, 1);

				ViewModel.TitleLabelText = "Tap and hold to move the " + ViewModel.Structure.DisplayName;
				ViewModel.CurrentQuantity = ViewModel.UserQuestMoveRequirement.Complete ? 1 : 0;
				ViewModel.RequireQuantity = 1;
				ViewModel.TaskDone = ViewModel.CurrentQuantity >= ViewModel.RequireQuantity;
			}

			public override void Go()
			{
				// Focuses the structure to move only while the task is unfinished and the user
				// owns a matching structure.
				if (!ViewModel.UserQuestMoveRequirement.Complete)
				{
					UserStructure userStructure = UserModel.GetUserStructure(ViewModel.Structure.StructureId, 1, string.Empty, 0);
					if (userStructure != null)
					{
						ViewModel.Publish(new FocusStructureMessage(this) 
						                  { 
							UserStructureId = userStructure.UserStructureId,
							ShowHintButton = true,
							FocusCamera = true
						});
					}
				}
			}

			public override void Give ()
			{
			}
		}

		/// <summary>
		/// Storage task: a single step that counts as 1 once storage reaches the target, so 40
		/// against a target of 50 shows 0 of 1.
		/// </summary>
		public class StorageTaskElementState : ITaskElementState 
		{
			public StorageTaskElementState (QuestTaskElementViewModel viewModel, UserModel userModel) : base(viewModel, userModel) {}

			public override void Init (QuestTaskElementViewModel.Parameters parameters) 
			{
				ViewModel.QuestStorageRequirement = UserModel.GetQuestStorageRequirement(parameters.QuestStorageRequirementId);

				ViewModel.TitleLabelText = "Expand Storage capacity to "+ ViewModel.QuestStorageRequirement.StorageCount;
				ViewModel.CurrentQuantity = ViewModel.UserModel.UserData.StorageCount < ViewModel.QuestStorageRequirement.StorageCount ? 0 : 1;
				ViewModel.RequireQuantity = 1;
				ViewModel.TaskDone = ViewModel.CurrentQuantity >= ViewModel.RequireQuantity;
			}

			public override void Go()
			{
				// Checks the live storage count rather than CurrentQuantity, so an expansion made
				// since Init is taken into account.
				if (ViewModel.UserModel.UserData.StorageCount < ViewModel.QuestStorageRequirement.StorageCount)
				{
					ViewModel.ShowStoragePanel();
				}
			}

			public override void Give ()
			{
			}
		}

		/// <summary>
		/// Tile group task: counts as done when the user has a record for the required tile group.
		/// </summary>
		public class UnlockTileGroupTaskElementState : ITaskElementState 
		{
			public UnlockTileGroupTaskElementState (QuestTaskElementViewModel viewModel, UserModel userModel) : base(viewModel, userModel) {}

			public override void Init (QuestTaskElementViewModel.Parameters parameters) 
			{
				ViewModel.TitleLabelText = "Unlock land";
				ViewModel.QuestTileGroupRequirement = UserModel.GetQuestTileGroupRequirement(parameters.QuestTileGroupRequirementId);
				ViewModel.UserTileGroup = UserModel.GetUserTileGroup(ViewModel.QuestTileGroupRequirement.TileGroupId);
				ViewModel.CurrentQuantity = ViewModel.UserTileGroup == null ? 0 : 1;
				ViewModel.RequireQuantity = 1;
				ViewModel.TaskDone = ViewModel.CurrentQuantity >= ViewModel.RequireQuantity;
			}

			public override void Go()
			{
				// A missing user tile group means the land is still locked, so a hint message with
				// camera focus is published for that group.
				if (ViewModel.UserTileGroup == null)
				{
					ViewModel.Publish(new TileGroupHintMessage(this) 
					                  { 
						TileGroupId = ViewModel.QuestTileGroupRequirement.TileGroupId,
						ShowHintButton = true,
						FocusCamera = true
					});	
				}
			}

			public override void Give ()
			{
			}
		}

		/// <summary>
		/// Character interaction task. CurrentQuantity is 0 or 1 from the Complete flag while the
		/// target comes from the requirement, so a requirement of 2 can never show as done.
		/// </summary>
		public class ClickImoCharacterTaskElementState : ITaskElementState 
		{
			public ClickImoCharacterTaskElementState (QuestTaskElementViewModel viewModel, UserModel userModel) : base(viewModel, userModel) {}

			public override void Init (QuestTaskElementViewModel.Parameters parameters) 
			{
				ViewModel.UserQuestImoRequirement = UserModel.GetUserQuestImoRequirementByQuestImoRequirementId(parameters.QuestImoRequirementId);
				ViewModel.QuestImoRequirement = UserModel.GetQuestImoRequirement(parameters.QuestImoRequirementId);
				ImoTrigger trigger = UserModel.GetImoTrigger(ViewModel.QuestImoRequirement.ImoTriggerId);
				ViewModel.ImoCharacter = UserModel.GetCharacter(trigger.CharacterId);

				ViewModel.TitleLabelText = ViewModel.ImoCharacter.DisplayName;
				ViewModel.CurrentQuantity = ViewModel.UserQuestImoRequirement.Complete ? 1 : 0;
				ViewModel.RequireQuantity = ViewModel.QuestImoRequirement.Quantity;
				ViewModel.TaskDone = ViewModel.CurrentQuantity >= ViewModel.RequireQuantity;
			}

			/// <summary>
			/// Assumes the user has a character record for this character, since its id is read
			/// straight away to build the focus message.
			/// </summary>
			public override void Go()
			{
				if (ViewModel.CurrentQuantity < ViewModel.QuestImoRequirement.Quantity)
				{
					UserCharacter userCharacter = UserModel.GetUserCharacterByCharacterId(ViewModel.ImoCharacter.CharacterId);

					ViewModel.Publish(new FocusUserCharacterMessage(this) 
					                  { 
						UserCharacterId = userCharacter.UserCharacterId,
						FocusCamera = true,
						ShowHint = true
					});
				}
			}

			public override void Give ()
			{
			}
		}

		/// <summary>
		/// Structure interaction task: progress counts completed interactions for this quest and
		/// structure.
		/// </summary>
		public class ClickImoStructureTaskElementState : ITaskElementState 
		{
			public ClickImoStructureTaskElementState (QuestTaskElementViewModel viewModel, UserModel userModel) : base(viewModel, userModel) {}

			public override void Init (QuestTaskElementViewModel.Parameters parameters) 
			{
				ViewModel.UserQuestImoRequirement = UserModel.GetUserQuestImoRequirementByQuestImoRequirementId(parameters.QuestImoRequirementId);
				ViewModel.QuestImoRequirement = UserModel.GetQuestImoRequirement(parameters.QuestImoRequirementId);
				ImoTrigger trigger = UserModel.GetImoTrigger(ViewModel.QuestImoRequirement.ImoTriggerId);

				ViewModel.Structure = UserModel.GetStructure(trigger.StructureId);
				ViewModel.ImoStructureRating = UserModel.GetStructureRating(trigger.StructureId, 1);

				ViewModel.TitleLabelText = UserModel.GetStructure(trigger.StructureId).DisplayName;
				ViewModel.CurrentQuantity = UserModel.GetQuestImoRequirementCompleteCountForStructure(ViewModel.QuestImoRequirement.QuestId, trigger.StructureId);
				ViewModel.RequireQuantity = ViewModel.QuestImoRequirement.Quantity;
				ViewModel.TaskDone = ViewModel.CurrentQuantity >= ViewModel.RequireQuantity;
			}

			public override void Go()
			{
				// Focuses the user's first matching structure while progress is below the
				// requirement, and assumes such a structure exists.
				if (ViewModel.CurrentQuantity < ViewModel.QuestImoRequirement.Quantity)
				{
					UserStructure userStructure = UserModel.GetUserStructure(ViewModel.Structure.StructureId, 1, string.Empty, 0.0f);
					
					ViewModel.Publish(new FocusStructureMessage(this) 
					                  {
						UserStructureId = userStructure.UserStructureId,
						ShowHintButton = true,
						FocusCamera = true
					});
				}
			}

			public override void Give ()
			{
			}
		}

		/// <summary>
		/// Dynamic serve task: both counts come straight from the parameters and do not change
		/// while the row is shown.
		/// </summary>
		public class ServeGuestTaskElementState : ITaskElementState 
		{
			public ServeGuestTaskElementState (QuestTaskElementViewModel viewModel, UserModel userModel) : base(viewModel, userModel) {}

			public override void Init (QuestTaskElementViewModel.Parameters parameters) 
			{
				UserDynamicQuest userDynamicQuest = UserModel.GetUserDynamicQuest(parameters.UserDynamicQuestId);

				ViewModel.TitleLabelText = UserModel.GetUserDynamicQuestFormattedTitle(parameters.UserDynamicQuestId);
				ViewModel.CurrentQuantity = parameters.CurrentQuantity;
				ViewModel.RequireQuantity = parameters.RequireQuantity;
				ViewModel.TaskDone = ViewModel.CurrentQuantity >= ViewModel.RequireQuantity;

				// The target is found through the user's structure named "Cafe", which must exist
				// for Init to succeed.
				UserStructure cafeUserStructure = UserModel.GetUserStructureByName("Cafe");
				ViewModel.Structure = UserModel.GetStructure(cafeUserStructure.StructureId);
			}

			/// <summary>
			/// Only focuses the cafe, without a hint button, and does nothing when no matching user
			/// structure is found.
			/// </summary>
			public override void Go()
			{
				UserStructure userStructure = UserModel.GetUserStructure(ViewModel.Structure.StructureId, 1, string.Empty, 0.0f);
				if (userStructure != null)
				{
					ViewModel.Publish(new FocusStructureMessage(this) 
					                  {
						UserStructureId = userStructure.UserStructureId,
						FocusCamera = true
					});
				}
			}

			public override void Give ()
			{
			}
		}

		/// <summary>
		/// Dynamic search task: the structure to search is the one that yields the quest's item as
		/// a resource.
		/// </summary>
		public class SearchItemTaskElementState : ITaskElementState 
		{
			public SearchItemTaskElementState (QuestTaskElementViewModel viewModel, UserModel userModel) : base(viewModel, userModel) {}

			public override void Init (QuestTaskElementViewModel.Parameters parameters) 
			{
				ViewModel.Item = UserModel.GetItem(parameters.DynamicQuestItemId);
				UserDynamicQuest userDynamicQuest = UserModel.GetUserDynamicQuest(parameters.UserDynamicQuestId);

				ViewModel.TitleLabelText = UserModel.GetUserDynamicQuestFormattedTitle(parameters.UserDynamicQuestId);
				ViewModel.CurrentQuantity = parameters.CurrentQuantity;
				ViewModel.RequireQuantity = parameters.RequireQuantity;
				ViewModel.TaskDone = ViewModel.CurrentQuantity >= ViewModel.RequireQuantity;

				int structureId = UserModel.GetStructureIdForResourceItem(ViewModel.Item.ItemId);
				ViewModel.Structure = UserModel.GetStructure(structureId);
			}

			public override void Go()
			{
				if (ViewModel.CurrentQuantity < ViewModel.RequireQuantity)
				{
					// Uses a dedicated search lookup and falls back to the build panel when none
					// is returned.
					UserStructure userStructure = UserModel.GetSearchUserStructure(ViewModel.Structure.StructureId);
					if (userStructure != null)
					{
						ViewModel.Publish(new FocusStructureMessage(this) 
						                  { 
							UserStructureId = userStructure.UserStructureId,
							ShowHintButton = true,
							FocusCamera = true
						});
					} else 
					{
						ViewModel.ShowBuildStructurePanelViewModel(ViewModel.Structure.StructureType, ViewModel.Structure.StructureId);
					}
				}
			}

			public override void Give ()
			{
			}
		}

		/// <summary>
		/// Dynamic craft task: it points at the cafe and ignores the item's crafting structure.
		/// </summary>
		public class CraftItemTaskElementState : ITaskElementState 
		{
			public CraftItemTaskElementState (QuestTaskElementViewModel viewModel, UserModel userModel) : base(viewModel, userModel) {}

			public override void Init (QuestTaskElementViewModel.Parameters parameters) 
			{
				ViewModel.Item = UserModel.GetItem(parameters.DynamicQuestItemId);
				UserDynamicQuest userDynamicQuest = UserModel.GetUserDynamicQuest(parameters.UserDynamicQuestId);

				ViewModel.TitleLabelText = UserModel.GetUserDynamicQuestFormattedTitle(parameters.UserDynamicQuestId);
				ViewModel.CurrentQuantity = parameters.CurrentQuantity;
				ViewModel.RequireQuantity = parameters.RequireQuantity;
				ViewModel.TaskDone = ViewModel.CurrentQuantity >= ViewModel.RequireQuantity;

				UserStructure cafeUserStructure = UserModel.GetUserStructureByName("Cafe");
				ViewModel.Structure = UserModel.GetStructure(cafeUserStructure.StructureId);
			}

			public override void Go()
			{
				UserStructure userStructure = UserModel.GetUserStructure(ViewModel.Structure.StructureId, 1, string.Empty, 0.0f);
				if (userStructure != null)
				{
					ViewModel.Publish(new FocusStructureMessage(this) 
					                  { 
						UserStructureId = userStructure.UserStructureId,
						ShowHintButton = true,
						FocusCamera = true
					});
				}
			}

			public override void Give ()
			{
			}
		}

		/// <summary>
		/// Dynamic give task: it shows live owned stock while the done flag follows the quest
		/// progress passed in parameters.
		/// </summary>
		public class GiveItemTaskElementState : ITaskElementState 
		{
			public GiveItemTaskElementState (QuestTaskElementViewModel viewModel, UserModel userModel) : base(viewModel, userModel) {}

			public override void Init (QuestTaskElementViewModel.Parameters parameters) 
			{
				ViewModel.Item = UserModel.GetItem(parameters.DynamicQuestItemId);
				UserDynamicQuest userDynamicQuest = UserModel.GetUserDynamicQuest(parameters.UserDynamicQuestId);

				ViewModel.TitleLabelText = UserModel.GetUserDynamicQuestFormattedTitle(parameters.UserDynamicQuestId);
				ViewModel.UserItem = UserModel.GetUserItem(ViewModel.Item.ItemId) ?? new UserItem { ItemId = ViewModel.Item.ItemId, Quantity = 0 };
				ViewModel.CurrentQuantity = ViewModel.UserItem.Quantity;
				ViewModel.RequireQuantity = parameters.RequireQuantity;
				// TaskDone uses the quest's reported progress, not the inventory count shown
				// beside it, so owning enough does not mark the task done before the items are
				// given.
				ViewModel.TaskDone = parameters.CurrentQuantity >= ViewModel.RequireQuantity;

				ViewModel.HideGoButton = true;
				ViewModel.HideGiveButton = false;
			}

			public override void Go()
			{  
			}

			/// <summary>
			/// Re-reads the inventory; when short, the buy-all alert is built from RequireQuantity,
			/// otherwise the dynamic quest is updated with the full required amount.
			/// </summary>
			public override void Give ()
			{
				UserItem ownedConsumeItem = UserModel.GetUserItem(ViewModel.Item.ItemId);
				if (ownedConsumeItem == null || ownedConsumeItem.Quantity < ViewModel.RequireQuantity)
				{
					ViewModel.DynamicQuestShowBuyAllItemPanelViewModel(ViewModel.Item.ItemId);
				} else 
				{
					ViewModel.UserModel.UpdateUserDynamicQuestByType("give", ownedConsumeItem.ItemId, ViewModel.RequireQuantity);
				}
			}
		}

		/// <summary>
		/// Dynamic satisfy task: it is display only, with the go button hidden and empty actions.
		/// </summary>
		public class SatisfyGuestTaskElementState : ITaskElementState 
		{
			public SatisfyGuestTaskElementState (QuestTaskElementViewModel viewModel, UserModel userModel) : base(viewModel, userModel) {}

			public override void Init (QuestTaskElementViewModel.Parameters parameters) 
			{
				UserDynamicQuest userDynamicQuest = UserModel.GetUserDynamicQuest(parameters.UserDynamicQuestId);

				ViewModel.TitleLabelText = UserModel.GetUserDynamicQuestFormattedTitle(parameters.UserDynamicQuestId);
				ViewModel.CurrentQuantity = parameters.CurrentQuantity;
				ViewModel.RequireQuantity = parameters.RequireQuantity;
				ViewModel.TaskDone = ViewModel.CurrentQuantity >= ViewModel.RequireQuantity;

				ViewModel.HideGoButton = true;
			}

			public override void Go()
			{
			}

			public override void Give ()
			{
			}
		}

		/// <summary>
		/// Task pointing to another app's quest; Init only loads that quest and the character used
		/// for its avatar icon.
		/// </summary>
		public class SelbeTiaQuestTaskElementState : ITaskElementState 
		{
			public SelbeTiaQuestTaskElementState (QuestTaskElementViewModel viewModel, UserModel userModel) : base(viewModel, userModel) {}

			public override void Init (QuestTaskElementViewModel.Parameters parameters) 
			{
				ViewModel.InitialSelbeTiaQuest = UserModel.GetInitialSelbeTiaQuest(parameters.InitialSelbeTiaQuestId);
				ViewModel.Character = UserModel.GetCharacter(ViewModel.InitialSelbeTiaQuest.TaskAvatarIcon);
			}

			public override void Go()
			{
				if (ViewModel.InitialSelbeTiaQuest != null)
				{
					if (ViewModel.InitialSelbeTiaQuest.QuestState == "not_accepted")
					{
						// A quest not yet accepted is accepted first, and the target app is opened
						// in the callback whatever the success value is. An accepted quest opens
						// the target app straight away.
						UserModel.CrossPromoService.AcceptQuest(ViewModel.InitialSelbeTiaQuest.QuestId, success => {
							Debug.Log("AcceptQuest: " + ViewModel.InitialSelbeTiaQuest.QuestId + " => " + success);
							Application.OpenURL(GetTargetAppUrl(ViewModel.InitialSelbeTiaQuest.TargetApps));
						});
					} else 
					{
						Application.OpenURL(GetTargetAppUrl(ViewModel.InitialSelbeTiaQuest.TargetApps));
					}
				}
			}

			public override void Give ()
			{
			}

			/// <summary>
			/// Looks up the app by name in the priority manager and returns its Android path as the
			/// URL to open.
			/// </summary>
			public string GetTargetAppUrl(string appName)
			{
				NewAppsPriority app = AppsPriorityManager.Instance.GetAppsInfoByName(appName);
				return app.AndroidPath;
			}
		}
	}
}
