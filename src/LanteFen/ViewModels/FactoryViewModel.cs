/*
 * Drives a factory structure on the map. It tracks whether a crafting slot is running and shows
 * the first three finished factory items that are waiting to be collected. It also routes each
 * click on the structure according to the structure's state. Init computes IsCrafting and the
 * collect slots, then subscribes to collect, force-storage and slot-update notifications.
 * CurrentUserFactoryItem is the shared state: UpdateCurrentCollectItem sets it to the first
 * finished item, and DoCollectItem and OnForceStorageMessage act on that record. When the item
 * can't be earned, the storage panel is opened instead of collecting.
 */
using UnityEngine;
using System.Linq;
using Cirrious.MvvmCross.Plugins.Sound;
using LanteFen.Messages;
using LanteFen.Models;
using LanteFen.Models.DB;
using Cirrious.MvvmCross.ViewModels;
using System.Windows.Input;
using Cirrious.CrossCore;

namespace LanteFen.ViewModels {
	public class FactoryViewModel : UserStructureViewModel {
		/// <summary>
		/// Display items for the first, second and third finished factory items, in the order
		/// GetUserFactoryItemForFactory returns them; null when that position is empty.
		/// </summary>
		private Item _currentCollectItem;
		private Item _currentCollectItem2;
		private Item _currentCollectItem3;
		/// <summary>
		/// True only when more than three finished items are waiting, e.g. 4 items gives true and 3
		/// gives false.
		/// </summary>
		private bool _showMoreItem;
		/// <summary>
		/// Item most recently collected, assigned just before CollectUserFactoryItem is called.
		/// </summary>
		private Item _effectCollectItem;
		private bool _isCrafting;

		public FactoryViewModel() {}

		public Item CurrentCollectItem {
			get { return _currentCollectItem; }
			set { _currentCollectItem = value; RaisePropertyChanged(() => CurrentCollectItem); }
		}

		public Item CurrentCollectItem2 {
			get { return _currentCollectItem2; }
			set { _currentCollectItem2 = value; RaisePropertyChanged(() => CurrentCollectItem2); }
		}

		public Item CurrentCollectItem3 {
			get { return _currentCollectItem3; }
			set { _currentCollectItem3 = value; RaisePropertyChanged(() => CurrentCollectItem3); }
		}

		public bool ShowMoreItem {
			get { return _showMoreItem; }
			set {
				// Equal values return early, so bindings are notified only on a real change.
				if (_showMoreItem == value) {
					return;
				}

				_showMoreItem = value;
				RaisePropertyChanged(() => ShowMoreItem);
			}
		}

		public Item EffectCollectItem {
			get { return _effectCollectItem; }
			set { _effectCollectItem = value; RaisePropertyChanged(() => EffectCollectItem); }
		}

		public bool IsCrafting {
			get { return _isCrafting; }
			set {
				if (_isCrafting == value) {
					return;
				}

				_isCrafting = value;
				RaisePropertyChanged(() => IsCrafting);
			}
		}

		/// <summary>
		/// The first finished item for this structure, or null when none is waiting; collection and
		/// force-storage act on this record.
		/// </summary>
		private UserFactoryItem CurrentUserFactoryItem { get; set; }

		/// <summary>
		/// State is computed once here from the user model, and the notifications subscribed below
		/// keep it current; the slot-update subscription token is handed to AddDisposable.
		/// </summary>
		public override void Init(Parameters parameters) {
			base.Init(parameters);

			UpdateIsCrafting();
			UpdateCurrentCollectItem();

			Subscribe<CollectUserFactoryItemMessage>(OnCollectUserFactoryItemMessage);
			Subscribe<ForceStorageMessage>(OnForceStorageMessage);
			AddDisposable(UserModel.UserFactorySlotUpdated.WeakSubscribe(OnUserFactorySlotUpdated));

		}

		protected override void Dispose(bool disposing) {
			base.Dispose(disposing);
		}

		/// <summary>
		/// Matching uses the trimmed structure name; only "Ice Cream Parlor" publishes the
		/// BuildFactory2 tutorial dialog when built.
		/// </summary>
		protected override void DoStructureClickWhenBuild() {
			base.DoStructureClickWhenBuild();

			Structure s = UserModel.GetStructure(IUserStructure.StructureId);
			string name = s.StructureName.Trim();

			switch (name) {
				case "Ice Cream Parlor":
					Debug.Log("Ice cream parlor built");
					var a = new TutorialDialogMessage(this);
					a.TutorialDialogName = "BuildFactory2";
					Publish(a);
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// No sound plays when there is no user structure, when the rating is 1 or lower, or when
		/// the trimmed name matches no case and sfxName stays empty; several names share one sound.
		/// </summary>
		private void PlayFactorySound() {
			if (IUserStructure == null || IUserStructure.Rating <= 1) {
				return;
			}

			Structure s = UserModel.GetStructure(IUserStructure.StructureId);

			string sfxName = string.Empty;
			string name = s.StructureName.Trim();

			switch (name) {
				case "Cafe":
					sfxName = "OpenCafe";
					break;
				case "Ukelima's Hut":
					sfxName = "OpenUkelimasHut";
					break;
				case "Workshop":
					sfxName = "OpenWorkshop";
					break;
				case "Ice Cream Parlor":
					sfxName = "ClickLobby";
					break;
				case "Lobby":
					sfxName = "ClickLobby";
					break;
				case "Juice Station":
					sfxName = "ClickJuiceStation";
					break;
				case "Gift Shop":
					sfxName = "OpenGiftShop";
					break;
				case "Kitchen":
					sfxName = "ClickSizzle";
					break;
				case "Florist":
					sfxName = "ClickLobby";
					break;
				case "Hot Dog Stand":
					sfxName = "ClickSizzle";
					break;
				case "Hospital":
					sfxName = "ClickHospital";
					break;
				case "Cave":
					sfxName = "ClickCaving";
					break;
				case "Jewellery Studio":
					sfxName = "ClickJewelleryStudio";
					break;
				case "Private Dining":
					sfxName = "ClickChapelKiss";
					break;
				case "Dressmaker":
					sfxName = "ClickDressmaker";
					break;
				case "Waterfall":
					sfxName = "ClickWaterfall";
					break;
				case "Spa":
					sfxName = "ClickSpa";
					break;
				case "Candy Shop":
					sfxName = "ClickCandyShop";
					break;
				case "Bar Dance Floor":
					sfxName = "ClickBarDanceFloor";
					break;
				case "Shipwreck":
					sfxName = "ClickHospital";
					break;
			}
			if (!string.IsNullOrEmpty(sfxName)) {
				Mvx.Resolve<IMvxSound>().Play(sfxName);
			}
		}

		public void OnUserFactorySlotUpdated(object sender, UserFactorySlotUpdatedEventArgs e) {
			// Slot updates arrive for every factory, so only those carrying this structure's id
			// are handled.
			if (Structure.StructureId != e.StructureId) {
				return;
			}

			UpdateIsCrafting();
		}

		public void OnUserFactoryItemUpdated(object sender, UserFactoryItemUpdatedEventArgs e) {
			// Refreshes the collect slots only for events about this user structure.
			if (UserStructure != null && e.UserStructureId == UserStructure.UserStructureId) {
				UpdateCurrentCollectItem();
			}
		}

		private void UpdateIsCrafting() {
			if (UserStructure != null) {
				// The assignment runs through InvokeOnMainThread, which raises the IsCrafting
				// change from there.
				InvokeOnMainThread(() => IsCrafting = UserModel.HasCraftingUserFactorySlot(UserStructure.UserStructureId));
			}
		}

		/// <summary>
		/// Each slot re-queries the list, e.g. with 2 items ShowMoreItem is false, slots 1 and 2
		/// are set and slot 3 is null; with no user structure the count is 0 and every slot is
		/// cleared.
		/// </summary>
		private void UpdateCurrentCollectItem() {
			int itemCount = UserStructure != null ? UserModel.GetUserFactoryItemForFactory(UserStructure.UserStructureId).Count() : 0;

			ShowMoreItem = itemCount > 3;

			if (itemCount > 0) {
				CurrentUserFactoryItem = UserModel.GetUserFactoryItemForFactory(UserStructure.UserStructureId).First();
				CurrentCollectItem = UserModel.GetItem(CurrentUserFactoryItem.ItemId);

				InvokeOnMainThread(() => {
					// While the FactoryCrafting tutorial is running, a waiting item advances it to
					// the FactoryCrafting5 dialog.
					if (UserModel.IsUserTutorialStarted(TutorialId.FactoryCrafting)) {
						var m = new TutorialDialogMessage(this);
						m.TutorialDialogName = "FactoryCrafting5";
						Publish(m);
					}
				});

				if (itemCount > 1) {
					// ElementAtOrDefault yields null if the list has fewer entries than the
					// earlier count, and the slot is then cleared.
					var u = UserModel.GetUserFactoryItemForFactory(UserStructure.UserStructureId).ElementAtOrDefault(1);
					CurrentCollectItem2 = u == null ? null : UserModel.GetItem(u.ItemId);
				} else {
					CurrentCollectItem2 = null;
				}

				if (itemCount > 2) {
					var u = UserModel.GetUserFactoryItemForFactory(UserStructure.UserStructureId).ElementAtOrDefault(2);
					CurrentCollectItem3 = u == null ? null : UserModel.GetItem(u.ItemId);
				} else {
					CurrentCollectItem3 = null;
				}
			} else {
				CurrentUserFactoryItem = null;
				CurrentCollectItem = null;
				CurrentCollectItem2 = null;
				CurrentCollectItem3 = null;
			}
		}

		protected override void DoStructureClickWhenEvent() {
			base.DoStructureClickWhenEvent();
			PlayFactorySound();
		}

		protected override void DoStructureClickWhenSearch() {
			base.DoStructureClickWhenSearch();
			PlayFactorySound();
		}

		protected override void DoStructureClickWhenLocked() {
			// Locked clicks are ignored until the tutorial has ended; after that, panels are
			// closed and the structure description is shown as an alert.
			if (!UserModel.IsTutorialEnded()) {
				return;
			}

			Publish(new ClosePanelMessage(this));
			ShowViewModel<AlertViewModel>(new AlertViewModel.Parameters { Message = Structure.StructureDescription, ButtonTexts = "OK", UpdateUIProcess = true }, true);
			PlayFactorySound();
		}

		protected override void DoStructureClickWhenNone() {
			// Finished items take priority: the slots are refreshed first, so the click collects
			// the current first item, and nothing else happens.
			int itemCount = UserStructure != null ? UserModel.GetUserFactoryItemForFactory(UserStructure.UserStructureId).Count() : 0;

			if (itemCount > 0) {
				UpdateCurrentCollectItem();
				DoCollectItem();
				return;
			}

			if (!UserModel.IsTutorialEnded()) {
				return;
			}

			PlayFactorySound();

			QuestRequirement qr = UserModel.GetQuestRequirementByStructureId(Structure.StructureId);
			// An unfinished quest requirement blocks the structure with an alert naming the quest,
			// unless a UI panel is already open.
			if (qr != null && !UserModel.IsQuestRequirementFinished(Structure.StructureId)) {
				Debug.Log("Seems like there's a quest requirement");
				if (UserModel.UserData.IsUIPanelOpened) {
					return;
				}
				Quest q = UserModel.GetQuest(qr.QuestId);
				ShowViewModel<AlertViewModel>(new AlertViewModel.Parameters { Message = "Locked by quest " + q.QuestTitle, ButtonTexts = "OK", UpdateUIProcess = true }, true);
				return;
			}

			if (Structure.StructureId == 121)  {
				ShowViewModel<UniversityPanelViewModel>(false);
			} else if (StructureRating.Rating == 1) {
				if (UserModel.UserData.IsUIPanelOpened) {
					return;
				}
				ShowViewModel<FactoryUpgradePanelViewModel>(new FactoryUpgradePanelViewModel.Parameters {
					UserStructureId = UserStructure.UserStructureId,
					UpdateUIProcess = true
				}, true);
			} else if (UserModel.GetItemCraftRecipeListForStructure(Structure.StructureId).ToList().Count > 0) {
				// While the factory tutorial can trigger, the camera is rotated and the
				// start-craft tutorial unlocked instead of opening a panel.
				if (UserModel.CanTriggerFactoryTutorial()) {
					GameObject.FindGameObjectWithTag("CameraPivot").GetComponent<CameraController>().RotateAmount = 45.0f;
					UserModel.CheckUserTutorialUnlocked(TutorialId.StartCraftTutorial);

					// tutorial require two ice, reclaim the materials that player have used during the tutorial
					foreach (var mat in UserModel.GetItemCraftMaterialListForRecipe(UserModel.GetItem("Ice").ItemId)) {
						var ui = UserModel.GetUserItem(mat.MaterialItemId);
						// Tops each material of the Ice recipe up to the recipe quantity, e.g. a
						// need of 2 with 1 owned earns 1; a missing user item earns the full
						// quantity, and owning enough earns nothing.
						var reclaimQuantity = null != ui ? (mat.Quantity - ui.Quantity) : mat.Quantity;
						if (reclaimQuantity > 0) {
							UserModel.EarnItem(mat.MaterialItemId, reclaimQuantity, false);
						}
					}
					return;
				}

				// The crafting panel is offered only once the user level reaches the unlock level
				// of rating 2.
				var sr = UserModel.GetStructureRating(Structure.StructureId, 2);
				if (UserModel.UserData.UserLevel >= sr.UnlockLevel) {
					var showHintMessage = false;

					// A hint panel needs the FactoryCrafting tutorial to be started or finished,
					// and no hint item above the user's level.
					if (UserModel.IsUserTutorialStarted(TutorialId.FactoryCrafting) || UserModel.IsUserTutorialFinished(TutorialId.FactoryCrafting)) {
						showHintMessage = true;
						if (HintItemId > 0) {
							var item = UserModel.GetItem(HintItemId);
							if (item != null && item.UnlockLevel > UserModel.UserData.UserLevel) {
								showHintMessage = false;
							}
						}
					}

					var hintItemId = HintItemId;
					// HintItemId is consumed here even when no panel opens, so the next click
					// starts without a hint.
					HintItemId = 0;

					if (showHintMessage) {
						if (UserModel.UserData.IsUIPanelOpened) {
							return;
						}

						var tdm = new TutorialDialogMessage(this);
						tdm.ClosePanel = true;
						Publish(tdm);

						ShowViewModel<FactoryPanelViewModel>(new FactoryPanelViewModel.Parameters {
							UserStructureId = UserStructure.UserStructureId,
							HintItemId = hintItemId,
							UpdateUIProcess = true
						}, true);
					}
				} 
			}
		}

		private void OnForceStorageMessage(ForceStorageMessage message) {
			// Only the item currently shown is affected. ForceStorage collects it with the force
			// flag set; otherwise it is discarded, unless the close button was clicked, in which
			// case it stays waiting.
			if (CurrentUserFactoryItem != null && message.UserFactoryItemId == CurrentUserFactoryItem.UserFactoryItemId) {

				if (UserModel.IsUserTutorialStarted(TutorialId.FactoryCrafting)) {
					var m = new TutorialDialogMessage(this);
					m.ClosePanel = true;
					Publish(m);
				}

				if (message.ForceStorage) {
					EffectCollectItem = UserModel.GetItem(CurrentUserFactoryItem.ItemId);
					UserModel.CollectUserFactoryItem(CurrentUserFactoryItem.UserFactoryItemId, true);
				} else if (!message.CloseButtonClicked) {
					UserModel.DiscardUserFactoryItem(CurrentUserFactoryItem.UserFactoryItemId);
				}
			}
		}

		private void OnCollectUserFactoryItemMessage(CollectUserFactoryItemMessage message) {
			// Collect requests for other structures are ignored; matching ones go through the same
			// command as a tap.
			if (Structure.StructureId == message.StructureId) {
				CollectItemCommand.Execute(null);
			}
		}

		public ICommand CollectItemCommand {
			// The command is created on first access and reused afterwards.
			get { return _collectItemCommand ?? (_collectItemCommand = new MvxCommand(DoCollectItem)); }
		}
		private ICommand _collectItemCommand;
		public void DoCollectItem() {
			// The hint button is hidden even when no item is waiting.
			ShowHintButton = false;

			if (CurrentUserFactoryItem != null) {
				if (UserModel.IsUserTutorialStarted(TutorialId.FactoryCrafting)) {
					var m = new TutorialDialogMessage(this);
					m.ClosePanel = true;
					Publish(m);
				}

				// The crafted counter rises by 1 per collection, whatever the quantity.
				if (UserModel.CanEarnItem(CurrentUserFactoryItem.ItemId, CurrentUserFactoryItem.Quantity)) {
					IStatisticsService.IncrementCounter("crafted_item_count", 1);
					EffectCollectItem = UserModel.GetItem(CurrentUserFactoryItem.ItemId);
					UserModel.CollectUserFactoryItem(CurrentUserFactoryItem.UserFactoryItemId, false);
				} else {
					// When the item can't be earned, the info view is closed and a camera tap is
					// published, then the storage panel opens with its upgrade view, unless
					// another UI panel is open.
					RaiseRequest(CloseInfoViewRequest);

					Publish(new CameraTapMessage(this));

					if (UserModel.UserData.IsUIPanelOpened) {
						return;
					}

					ShowViewModel<StoragePanelViewModel>(new StoragePanelViewModel.Parameters { InitShowUpgrade = true, UpdateUIProcess = true }, true);
				}
			}
		}
	}
}
