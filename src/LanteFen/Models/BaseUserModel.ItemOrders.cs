/*
 * Handles rushing and collecting factory slots, and repairs slot and factory-item records that
 * disagree with the current game time or structures. It also runs the guest item-order lifecycle:
 * generating an order, completing it, dropping it and clearing orders that no longer fit their
 * guest. To generate an order it picks a random factory, chooses an item id by a forced id, by the
 * session EV path or by level-config chance bands, then hands that id to RaiseUserItemOrder to
 * create and announce the order. UserItemOrderList and UserFactoryItemList are loaded lazily and
 * back the lookups here. Most changes run inside TryRunInTransaction, with field writes and Save
 * under each entity's UpdateLock.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Cirrious.MvvmCross.ViewModels;

using EvdaFen.Data;
using EvdaFen.IO;
using EvdaFen.Quest;

using LanteFen.Models.DB;
using LanteFen.Services;
using System.Collections.ObjectModel;
using UnityEngine;

namespace LanteFen.Models
{
	public abstract partial class BaseUserModel : MvxNotifyPropertyChanged, IQuestService
	{
		/// <summary>
		/// Gem use is logged only when the slot holds an item. The gems are then spent, and the end
		/// time is set to now so that the progress update sees the craft as due.
		/// </summary>
		public void RushUserFactorySlot(int userFactorySlotId, int currentRushGem)
		{
			this.TryRunInTransaction(() =>
				{
					UserFactorySlot userFactorySlot = GetUserFactorySlot(userFactorySlotId);
					StructureRating factoryRating = GetStructureRating(userFactorySlot.StructureId, 1);
					if(userFactorySlot.ItemId > 0)
					{
						Item item = GetItem(userFactorySlot.ItemId);
						// Statistics calls are marshalled to the main thread; item, factoryRating
						// and userFactorySlot are captured by the closure.
						InvokeOnMainThread(() =>
											{
												IStatisticsService.LogGemUse(StatisticsService.GemAction.rush, currentRushGem, string.Empty, 0, item.ItemSpriteName, string.Empty);
												IStatisticsService.LogIapActionSequence("gem", 0, factoryRating.StructureSpriteName + "_rush_slot_" + userFactorySlot.Slot.ToString(), currentRushGem, string.Empty);
											});
					}
					SpendGem(currentRushGem, "RushFactorySlot");

					// The end time is written and saved under the slot's lock so this change does
					// not interleave with other updates of the same slot.
					lock(userFactorySlot.UpdateLock)
					{
						userFactorySlot.EndGameTime = CurrentGameTime;
						userFactorySlot.Save();
					}

					// This runs after the save, so the progress is worked out from the new
					// EndGameTime, which equals CurrentGameTime.
					UpdateUserFactorySlotCraftProgress(userFactorySlot);
				});
		}

		/// <summary>
		/// The slot is cleared and announced as empty first; the recipe output and XP are granted
		/// after that. An unknown id does nothing.
		/// </summary>
		public void CollectUserFactorySlot(int userFactorySlotId)
		{
			this.TryRunInTransaction(() =>
				{
					UserFactorySlot userFactorySlot = GetUserFactorySlot(userFactorySlotId);
					if(userFactorySlot != null)
					{
						lock(userFactorySlot.UpdateLock)
						{
							// The recipe must be read before ItemId is zeroed on the next lines,
							// because the lookup is keyed by the slot's item.
							ItemCraftRecipe itemCraftRecipe = GetItemCraftRecipe(userFactorySlot.ItemId);
							userFactorySlot.ProcessProgress = 0;
							userFactorySlot.ItemId = 0;
							userFactorySlot.Status = "empty";
							userFactorySlot.Save();
							// The event carries the already-cleared values, so listeners see
							// ItemId 0 and status "empty".
							this.RaiseEvent(UserFactorySlotUpdated, new UserFactorySlotUpdatedEventArgs
								{
									StructureId = userFactorySlot.StructureId, 
									Slot = userFactorySlot.Slot, 
									ItemId = userFactorySlot.ItemId, 
									Status = userFactorySlot.Status 
								});
							// The recipe decides the reward: a recipe with Quantity 3 adds 3 of
							// recipe.ItemId to this slot's structure.
							EarnUserFactoryItem(userFactorySlot.UserStructureId, itemCraftRecipe.ItemId, itemCraftRecipe.Quantity);
							UpdateUserIncomeRecord("xp", "craft", itemCraftRecipe.EarnXp);
						}
					}
				});
		}

		/// <summary>
		/// Runs three repair passes in order. CurrentGameTime is set first so the later calls, such
		/// as StartNextWaitingUserFactorySlot, read the same time.
		/// </summary>
		public void CheckIncorrectUserFactoryData(float currentGameTime)
		{
			CurrentGameTime = currentGameTime;

			foreach(var userFactorySlot in UserFactorySlotList)
			{
				// A started slot whose start lies in the future is restarted from now. With
				// currentGameTime 50 and CraftPeriod 30, the start becomes 50 and the end 80.
				if(userFactorySlot.Status == "started" && userFactorySlot.StartGameTime > currentGameTime)
				{
					ItemCraftRecipe itemCraftRecipe = GetItemCraftRecipe(userFactorySlot.ItemId);
					lock(userFactorySlot.UpdateLock)
					{
						userFactorySlot.StartGameTime = currentGameTime;
						userFactorySlot.EndGameTime = currentGameTime + itemCraftRecipe.CraftPeriod;
						userFactorySlot.Save();
					}
				}
			}

			foreach(UserStructure userStructure in UserStructureList)
			{
				// Applies to a structure that has any waiting slot while its slot 1 is not
				// actively crafting. Its queue is restarted, and the recovery is logged on the
				// main thread.
				if(UserFactorySlotList.Count(x => x.Status == "waiting" && x.UserStructureId == userStructure.UserStructureId) > 0)
				{
					UserFactorySlot firstUserFactorySlot = GetUserFactorySlot(userStructure.UserStructureId, 1);
					if(firstUserFactorySlot.Status != "started" || firstUserFactorySlot.ItemId == 0)
					{
						StartNextWaitingUserFactorySlot(userStructure.UserStructureId, currentGameTime);
						InvokeOnMainThread(() =>
						                        {
                            						IStatisticsService.LogBuggedStateFound("first factory slot recover from bugged state");
						                        });
					}
				}
			}

			// Collects each affected structure id once, so each structure gets a single
			// UserFactoryItemUpdated event, raised only after every item has been saved.
			List<int> raisedEventId = new List<int>();
			foreach(UserFactoryItem userFactoryItem in UserFactoryItemList)
			{
				ItemCraftRecipe itemCraftRecipe = GetItemCraftRecipe(userFactoryItem.ItemId);
				UserStructure factoryUserStructure = GetUserStructure(itemCraftRecipe.StructureId, 2, string.Empty, 0.0f);
				// Only unassigned items (UserStructureId 0) are attached, and only when a matching
				// factory user structure exists; other items are left as they are.
				if(userFactoryItem.UserStructureId == 0 && factoryUserStructure != null)
				{
					userFactoryItem.UserStructureId = factoryUserStructure.UserStructureId;
					userFactoryItem.Save();

					if(!raisedEventId.Contains(userFactoryItem.UserStructureId))
					{
						raisedEventId.Add(userFactoryItem.UserStructureId);
					}
				}
			}

			foreach(var id in raisedEventId)
			{
				this.RaiseEvent(UserFactoryItemUpdated, new UserFactoryItemUpdatedEventArgs
					{
						UserStructureId = id
					});
			}
		}
		/// <summary>
		/// Built from GetUserItemOrderList on first access. RaiseUserItemOrder later adds orders to
		/// this same collection, so observers see them.
		/// </summary>
		[Preload]
		public ObservableCollection<UserItemOrder> UserItemOrderList
		{
			get
			{
				if(_userItemOrderList == null)
				{
					_userItemOrderList = new ObservableCollection<UserItemOrder>(GetUserItemOrderList());
				}
				return _userItemOrderList;
			}
		}

		public UserItemOrder GetUserItemOrder(int userItemOrderId)
		{
			// Returns null when no order has this id.
			return UserItemOrderList.FirstOrDefault(x => x.UserItemOrderId == userItemOrderId);
		}

		/// <summary>
		/// For every order, each character whose DesireItemOrderId points at it has its desire
		/// cleared when the order belongs to someone else, has no item, or its item is not servable
		/// or has no order structure.
		/// </summary>
		public void CheckIncorrectUserItemOrder()
		{
			TryRunInTransaction(() =>
				{
					foreach (var userItemOrder in UserItemOrderList) 
					{
						foreach (var userCharacter in UserCharacterList) 
						{
							if (userCharacter.DesireItemOrderId == userItemOrder.UserItemOrderId)
							{
								// The ItemId == 0 test comes before the GetItem calls, so
								// short-circuiting skips the lookup for an empty order.
								if (userItemOrder.UserCharacterId != userCharacter.UserCharacterId ||
									userItemOrder.ItemId == 0 ||
								    !GetItem(userItemOrder.ItemId).Servable ||
									GetItem(userItemOrder.ItemId).ItemOrderStructureId == 0)
								{
									lock(userCharacter.UpdateLock)
									{
										userCharacter.DesireItemOrderId = 0;
										userCharacter.DesireItemOrderState = "none";
										userCharacter.DesireFactoryStructureId = 0;

										if (GuestShouldLeave(userCharacter.UserCharacterId)) 
										{
											// A guest who should leave gets RemainStayingTime 1
											// before the save.
											userCharacter.RemainStayingTime = 1;
										}

										userCharacter.Save();
									}
								}
							}
						}
					}
				});
		}

		public void ReadUserItemOrder(int userItemOrderId)
		{
			// Only re-saves the order record; nothing else is changed here.
			UserItemOrder userItemOrder = GetUserItemOrder(userItemOrderId);
			userItemOrder.Save();
		}

		public bool CanCompleteUserItemOrder(int userItemOrderId)
		{
			UserItemOrder userItemOrder = GetUserItemOrder(userItemOrderId);
			// Checks only, without spending: false for an unknown id, otherwise whether Quantity
			// of the item can be spent.
			return userItemOrder != null && CanSpendItem(userItemOrder.ItemId, userItemOrder.Quantity);
		}

		/// <summary>
		/// Marks the guest as served and flags any unique-guest record. It sets the guest to
		/// leaving or idle, raises the completion event and advances "serve" dynamic quests by 1.
		/// The database is committed after the transaction returns.
		/// </summary>
		public void CompleteUserItemOrder(int userItemOrderId, bool skipWithGem)
		{
			TryRunInTransaction(() =>
				{
					UserItemOrder userItemOrder = GetUserItemOrder(userItemOrderId);
					UserCharacter userCharacter = GetUserCharacter(userItemOrder.UserCharacterId);
					userCharacter.DesireItemOrderState = "served";
					UserUnlockedUniqueGuestRecord record = GetUserUnlockedUniqueGuestRecordByCharacterId(userCharacter.CharacterId);
					if(record != null)
					{
						record.DesireItemServed = true;
						record.Save();
					}


					// Tracing the branch: when GuestShouldLeave is true, RemainStayingTime becomes
					// 1, and the check below then picks "idle". Only a RemainStayingTime of
					// exactly 0 reaches "leaving".
					if (GuestShouldLeave(userCharacter.UserCharacterId))
					{
						userCharacter.RemainStayingTime = 1;
					}

					if(userCharacter.RemainStayingTime == 0)
					{
						UpdateUserCharacter(userCharacter.UserCharacterId, "leaving", 0, 0);
					}
					else
					{
						UpdateUserCharacter(userCharacter.UserCharacterId, "idle", 0, 0);
					}

					this.RaiseEvent(UserItemOrderCompleted, new UserItemOrderCompletedEventArgs
						{
							UserItemOrderId = userItemOrderId
						});

					// Adds 1 to dynamic quests of type "serve".
					UpdateUserDynamicQuestByType("serve", 0, 1);
				});
			this.CommitDatabase();
		}

		/// <summary>
		/// Follows the same steps as completion, but the state is "rejected" and is saved under the
		/// character lock. It grants no quest progress and does not touch unique-guest records.
		/// </summary>
		public void DropUserItemOrder(int userItemOrderId)
		{
			TryRunInTransaction(() =>
				{
					UserItemOrder userItemOrder = GetUserItemOrder(userItemOrderId);
					UserCharacter userCharacter = GetUserCharacter(userItemOrder.UserCharacterId);
					lock(userCharacter.UpdateLock)
					{
						userCharacter.DesireItemOrderState = "rejected";
						userCharacter.Save();
					}

					if (GuestShouldLeave(userCharacter.UserCharacterId))
					{
						userCharacter.RemainStayingTime = 1;
					}

					if(userCharacter.RemainStayingTime == 0)
					{
						UpdateUserCharacter(userCharacter.UserCharacterId, "leaving", 0, 0);
					}
					else
					{
						UpdateUserCharacter(userCharacter.UserCharacterId, "idle", 0, 0);
					}

					this.RaiseEvent(UserItemOrderDropped, new UserItemOrderDroppedEventArgs
						{
							UserItemOrderId = userItemOrderId
						});
				});
			this.CommitDatabase();
		}

		/// <summary>
		/// Returns null when no factory is available or when no item id is chosen. A forcedItemId
		/// above 0 is used as it is; otherwise the session EV path or the level-config chance bands
		/// choose the item.
		/// </summary>
		public UserItemOrder GenerateUserItemOrder(int budget, int forcedItemId)
		{
			var extractedFactory = GetRandomExistedFactoryForOrder();
			if(extractedFactory == null)
			{
				return null;
			}

			int currentLevel = UserData.UserLevel;
			int itemId = 0;

			if (forcedItemId > 0) {
				itemId = forcedItemId;
			} else if (UseSessionEV) {
				bool gestResult = false;
				int retries = 0;
				// Each pass asks for an item within [minEV, maxEV] from the unlocked structure
				// ids. On 0 the session index is reset and the pass retried. With
				// DynamicQuestDelayPeriod 3, the fourth failure makes retries 4 > 3, which logs an
				// error and falls back to id 101.
				while(!gestResult) {
					itemId = 101;
					List<int> ServingStructureIds = GetExistingUniqueStructureTypeIds (true);
					ServingStructureIds.Clear ();

					if (ServingStructureIds.Count == 0) {
						ServingStructureIds = GetExistingUniqueStructureTypeIds (false);
					}
					// The list that is actually searched is the one returned by
					// GetUnlockedStructureIDs(true).
					ServingStructureIds = GetUnlockedStructureIDs (true);
					int minEV = GetGuestItemMinEV();
					int maxEV = GetGuestItemMaxEV();

					itemId = GetRandomItemFromStorageGivenEV (minEV, maxEV, ServingStructureIds);


					if(itemId == 0) {
						ResetSessionIndex();
						retries++;

						if (retries > DynamicQuestDelayPeriod) {
							Debug.LogError("Fucked like hell!!!!");
							itemId = 101;
							break;
						}
						continue;
					}

					if (retries > 1) {
						Debug.Log("Bad but Aok!!!:" + retries);
					}

					gestResult = true;
					break;
				}

			} else {
				LevelConfig levelConfig = GetLevelConfig(UserData.UserLevel);
				// Chances become whole-percent widths: a chance of 0.25 gives 25, and 0.201 rounds
				// up to 21.
				int storageRandomItemChanceRange = Mathf.CeilToInt(levelConfig.StorageRandomItemChance * 100);
				int storageCraftItemChanceRange = Mathf.CeilToInt(levelConfig.StorageCraftItemChance * 100);
				int storageCraftItemChanceRangeLower = Mathf.CeilToInt(levelConfig.StorageCraftItemChance * 100);
				int storageIngredientsItemChanceRange = Mathf.CeilToInt(levelConfig.StorageIngredientsItemChance * 100);
				bool rawSelected = false;
				bool craftSelected = false;
				bool ingredientsSelected = false;

				int storageExistRawItemId = GetStorageExistRawItem(currentLevel, extractedFactory.StructureId);
				int storageExistCraftItemId = GetStorageExistCraftItem(currentLevel, extractedFactory.StructureId);
				int storageableItemId = GetCraftableItem(currentLevel, extractedFactory.StructureId);
				int randomItemId = GetRandomAnyItemId(currentLevel, extractedFactory.StructureId);
				
				// The counter caps the loop at DynamicQuestDelayPeriod passes, even when every
				// lookup fails.
				int counter = DynamicQuestDelayPeriod;
				Item data = null;
				
				while(data == null && counter > 0) {//this make sure extreme situation that score zero forever
					// The integer Range gives 0..99. The bands are consecutive half-open ranges
					// (lower, upper]. With widths 20, 20 and 30, the raw band is 1..20, craft is
					// 21..40 and ingredients is 41..70. A roll of 0 or 71..99 falls in no band.
					int randValue = UnityEngine.Random.Range(0, 100);
					int lowerBound = 0;
					int upperBound = 0;
					lowerBound = upperBound;
					upperBound += storageCraftItemChanceRange; 
					// Each band's flag stops the same band from being chosen again on later
					// passes; a band also needs its candidate id to be above 0.
					if( lowerBound < randValue && randValue <= upperBound && rawSelected == false && storageExistRawItemId > 0) {
						itemId = storageExistRawItemId;
						rawSelected = true;
					}
					lowerBound = upperBound;
					upperBound += storageCraftItemChanceRangeLower;
					if( lowerBound < randValue && randValue <= upperBound && craftSelected == false && storageExistCraftItemId > 0) {
						itemId = storageExistCraftItemId;
						craftSelected = true;
					}
					lowerBound = upperBound;
					upperBound += storageIngredientsItemChanceRange; 
					if( lowerBound < randValue && randValue <= upperBound && ingredientsSelected == false && storageableItemId > 0) {
						itemId = storageableItemId;
						ingredientsSelected = true;
					}
					// When no band picked an item, randomItemId is used instead, and the loop
					// ends on the first pass if the chosen id is above 0.
					if (itemId == 0) {
						itemId = randomItemId;
					}
					if (itemId > 0) {
						// If GetItem returns null, data stays null, and the loop runs again until
						// the counter reaches 0.
						data = GetItem(itemId);
					}
					counter--;
				}
			}
			
			return RaiseUserItemOrder(itemId);
		}
		
		/// <summary>
		/// Picks uniformly among items of the given type unlocked at or below maxLevel. When there
		/// are none, it logs and returns 101.
		/// </summary>
		public int GetRandomItemUpToLevel(int maxLevel, string itemType)
		{
			List<Item> validList = null;
			validList = ItemList.Where(x => x.UnlockLevel <= maxLevel && x.ItemType == itemType).ToList();
			if(validList.Count() > 0)
				return validList.ElementAt(_random.Next(validList.Count())).ItemId;
			Debug.Log("Fucked!!!!!! Random item guest interaction");
			return 101;
		}

		/// <summary>
		/// Gathers servable, level-unlocked items within the EV range for every serving structure;
		/// crafted items are left out until the FactoryCrafting tutorial is finished. Items the
		/// user holds are preferred. With candidates {5,7,9} and held items {7,12}, the result is
		/// 7. Returns 0 when there are no candidates.
		/// </summary>
		private int GetRandomItemFromStorageGivenEV(int minEV, int maxEV, List<int> ServingStructures) {
			List<Item> validList = new List<Item>();
			List<Item> list = new List<Item>();

			bool afterTutorial = IsUserTutorialFinished(TutorialId.FactoryCrafting);

			for (int i = 0; i < ServingStructures.Count; i++) {
				list.Clear ();
				if (afterTutorial) {
					// ToList runs the query at once, while i still holds the current index, so
					// each pass reads the right ServingStructures[i].
					list = ItemList.Where(x => x.ItemOrderStructureId == ServingStructures[i] && 
					                      x.UnlockLevel <= UserData.UserLevel &&
					                      x.EffortValue >= minEV && 
					                      x.EffortValue <= maxEV &&
					                      x.Servable == true).ToList();
				} else {
					list = ItemList.Where (x => x.ItemOrderStructureId == ServingStructures [i] && 
						x.UnlockLevel <= UserData.UserLevel &&
						x.EffortValue >= minEV && 
						x.EffortValue <= maxEV &&
						x.Servable == true && x.ItemType != "crafted").ToList ();
				}

				validList.AddRange (list);
			}

			List<int> itemIdList = new List<int>();
			for (int i = 0; i < validList.Count; i++) {
				itemIdList.Add (validList [i].ItemId);
			}

			List<UserItem> validUserItem = UserItemList.Where (x => x.Quantity > 0).ToList ();

			List<int> itemIds = new List<int>();
			for (int i = 0; i < validUserItem.Count; i++) {
				itemIds.Add (validUserItem [i].ItemId);
			}

			if (itemIdList.Count == 0) {
				return 0;
			}
			
			// Intersect returns distinct ids in the order of the held items.
			List<int> intersectResult = itemIds.Intersect (itemIdList).ToList ();

			if (intersectResult.Count == 0) {
				if (validList.Count == 0) {
					return 0;
				}
				// validList and itemIdList have the same length and order, so the index is valid
				// for both.
				int randomIndex = _random.Next(validList.Count);
				int itemId = itemIdList[randomIndex];
				return itemId;
			} else {
				int randomIndex = _random.Next (intersectResult.Count);
				int itemId = intersectResult [randomIndex];
				return itemId;
			}
		}

		/// <summary>
		/// Returns 0 once StartCraftTutorial is finished. Otherwise it takes the first held crafted
		/// item, in UserItemList order, that matches the structure, is servable and not
		/// quest-locked, and whose structure is owned.
		/// </summary>
		private int GetStorageExistCraftItem(int currentLevel, int itemOrderStructureId)
		{
			if(IsUserTutorialFinished(TutorialId.StartCraftTutorial))
				return 0;

			List<UserItem> existList = UserItemList.Where(x => x.Quantity > 0).ToList();
			
			List<Item> validList = new List<Item>(); 
			for (int i = 0; i < existList.Count(); i++) {				
				Item data = GetItem(existList[i].ItemId);
				if(data.Servable == true && data.ItemOrderStructureId == itemOrderStructureId && IsItemQuestLocked(data.ItemId) == false && data.ItemType == "crafted" && HasUserStructure(data.ItemOrderStructureId)) {
					validList.Add(data);
					// Because of the break, validList holds at most one item, so the random pick
					// below returns that item.
					break;
				}
			}
			
			if(validList.Count() > 0)
				return validList.ElementAt(_random.Next(validList.Count())).ItemId;
			return 0;
		}

		private int GetStorageExistRawItem(int currentLevel, int itemOrderStructureId)
		{
			// Ordering by a random key shuffles the held items, so the first matching raw item is
			// chosen at random.
			List<UserItem> existList = UserItemList.Where(x => x.Quantity > 0).OrderBy(x => _random.Next()).ToList();;
			
			List<Item> validList = new List<Item>(); 
			for (int i = 0; i < existList.Count(); i++) {				
				Item data = GetItem(existList[i].ItemId);
				if(data.Servable == true && data.ItemOrderStructureId == itemOrderStructureId && IsItemQuestLocked(data.ItemId) == false && data.ItemType == "raw") {
					validList.Add(data);
					break;
				}
			}
			
			if(validList.Count() > 0)
				return validList.ElementAt(_random.Next(validList.Count())).ItemId;
			return 0;
		}

		/// <summary>
		/// Returns 0 once StartCraftTutorial is finished. Otherwise it picks a random crafted,
		/// servable, unlocked item for the structure that is not quest-locked, has its materials on
		/// hand and whose structure is owned.
		/// </summary>
		private int GetCraftableItem(int currentLevel, int itemOrderStructureId)
		{
			IEnumerable<Item> validList = null;
			if(IsUserTutorialFinished(TutorialId.StartCraftTutorial))
				return 0;

			validList = ItemList.Where(x => x.UnlockLevel <= currentLevel && x.Servable == true && x.ItemOrderStructureId == itemOrderStructureId && x.ItemType =="crafted" && 
				IsItemQuestLocked(x.ItemId) == false && HasCraftMaterial(x.ItemId) && HasUserStructure(x.ItemOrderStructureId));
			
			// validList is a deferred query, so Count and ElementAt each run the predicates again
			// over ItemList.
			if(validList != null && validList.Count() > 0)
				return validList.ElementAt(_random.Next(validList.Count())).ItemId; 
			
			return 0;
		}

		private int GetRandomAnyItemId(int currentLevel, int itemOrderStructureId) 
		{
			// Before StartCraftTutorial is finished only raw items qualify; after it, both raw and
			// crafted items do.
			bool afterTutorial = IsUserTutorialFinished(TutorialId.StartCraftTutorial);
			IEnumerable<Item> validList = ItemList.Where (x => x.UnlockLevel <= currentLevel && x.Servable == true && x.ItemOrderStructureId == itemOrderStructureId && (
				afterTutorial == false ? x.ItemType == "raw" : x.ItemType == "raw" || x.ItemType =="crafted") && 
													   IsItemQuestLocked (x.ItemId) == false).ToList();

			if(validList != null && validList.Count() > 0)
				return validList.ElementAt(_random.Next(validList.Count())).ItemId; 

			return 0;
		}

		/// <summary>
		/// Returns null for id 0. Otherwise it copies the item's order rewards, fixes Quantity at
		/// 1, creates the record, adds it to the cached list and raises UserItemOrderAdded.
		/// </summary>
		private UserItemOrder RaiseUserItemOrder(int itemId)
		{
			if(itemId == 0)
			{
				return null;
			}
			
			UserItemOrder userItemOrder = new UserItemOrder();
			Item data = GetItem(itemId);
			userItemOrder.ItemId = itemId;
			userItemOrder.EarnCoin = data.ItemOrderCoin;
			userItemOrder.EarnGem = data.ItemOrderGem;
			userItemOrder.EarnXp = data.ItemOrderXp;
			userItemOrder.Quantity = 1;
			userItemOrder.Create();
			UserItemOrderList.Add(userItemOrder);
			this.RaiseEvent(UserItemOrderAdded, new UserItemOrderAddedEventArgs
				{
					UserItemOrderId = userItemOrder.UserItemOrderId
				});

			return userItemOrder;
		}

		private Structure GetRandomExistedFactoryForOrder()
		{
			// Returns null when no factory is picked; otherwise returns the Structure record for
			// the picked factory's id.
			var extractedFactory = GetRandomFactoryForOrder();
			if(extractedFactory == null)
			{
				return null;
			}
			return GetStructure(extractedFactory.StructureId);
		}

		/// <summary>
		/// Only crafted items can be locked. An item is locked when any direct material comes from
		/// a resource structure or crafting structure (id &gt; 0) whose quest requirement is
		/// unfinished. Materials of materials are not checked.
		/// </summary>
		private bool IsItemQuestLocked(int itemId)
		{
			Item item = GetItem(itemId);
			if(item.ItemType == "crafted")
			{
				int structureId = GetStructureIdForCraftedItem(itemId);

				foreach(var itemCraftMaterial in GetItemCraftMaterialListForRecipe(itemId))
				{
					structureId = GetStructureIdForResourceItem(itemCraftMaterial.MaterialItemId);
					if(structureId > 0 && !IsQuestRequirementFinished(structureId)) 
					{
						return true;
					}

					structureId = GetStructureIdForCraftedItem(itemCraftMaterial.MaterialItemId);
					if(structureId > 0 && !IsQuestRequirementFinished(structureId))
					{
						return true;
					}
				}
			}
			return false;
		}
		
		/// <summary>
		/// Adds up the shortfall per material. A recipe needing 3 A and 2 B, with 1 A held and no B
		/// entry, gives 2 + 2 = 4.
		/// </summary>
		private int GetMissingIngredientCount(int itemId)
		{
			IEnumerable<ItemCraftMaterial> itemCraftMaterials = GetItemCraftMaterialListForRecipe(itemId);
			int missingCount = 0;

			foreach (var itemCraftMaterial in itemCraftMaterials)
			{
				UserItem userItemCraftMaterial = GetUserItem(itemCraftMaterial.MaterialItemId);

				if(userItemCraftMaterial == null) 
				{
					missingCount = missingCount + itemCraftMaterial.Quantity; 
				} 
				else 
				{
					missingCount = missingCount + (userItemCraftMaterial.Quantity >= itemCraftMaterial.Quantity ? 0 : 
						itemCraftMaterial.Quantity - userItemCraftMaterial.Quantity);
				}
			}
			return missingCount;
		}
		/// <summary>
		/// Built from GetUserFactoryItemList on first access and then reused.
		/// </summary>
		[Preload]
		public ObservableCollection<UserFactoryItem> UserFactoryItemList
		{
			get
			{
				if(_userFactoryItemList == null)
				{
					IEnumerable<UserFactoryItem> userFactoryItems = GetUserFactoryItemList();
					_userFactoryItemList = new ObservableCollection<UserFactoryItem>(userFactoryItems);
				}
				return _userFactoryItemList;
			}
		}

		public UserFactoryItem GetUserFactoryItem(int userFactoryItemId)
		{
			return UserFactoryItemList.FirstOrDefault(x => x.UserFactoryItemId == userFactoryItemId);
		}

		public UserFactoryItem GetUserFactoryItemByItemId(int itemId)
		{
			// Returns the first entry with this item id, even when several structures hold the
			// same item.
			return UserFactoryItemList.FirstOrDefault(x => x.ItemId == itemId);
		}

		public IEnumerable<UserFactoryItem> GetUserFactoryItemForFactory(int userStructureId)
		{
			// Deferred: the filter runs on each enumeration, against the list's contents at that
			// time.
			return UserFactoryItemList.Where(x => x.UserStructureId == userStructureId);
		}
	}
}
