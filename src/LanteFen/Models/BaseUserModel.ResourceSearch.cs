/*
 * Provides lookups over game tables that are cached on first read, and runs the search, removal
 * and storage-upgrade flows for the user's structures. Each table property loads its list once
 * into a private field, and the lookup methods filter that cached list with LINQ. A search goes
 * from CanSearchUserStructure to SearchUserStructure, which starts a timed "search" process, and
 * then to FinishSearchProcess, which builds the reward package, starts the cooldown and raises
 * UserStructureSearched. Obstacles are removed on a timer through RemoveUserStructure and
 * FinishRemoveProcess; other structures are deleted at once by RemoveUserStructureImpl.
 * Drop-sequence counters kept in UserData advance one step per call and are parked at -1 once
 * their sequence runs out.
 */
#define EVDAFEN_DEBUG_TRACE

using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Generic;

using Cirrious.CrossCore;

using EvdaFen;
using EvdaFen.Data;
using EvdaFen.IO;
using EvdaFen.Quest;

using Cirrious.MvvmCross.ViewModels;
using Cirrious.CrossCore.Platform;

using LanteFen.Services;
using LanteFen.Models.DB;

namespace LanteFen.Models
{
	public abstract partial class BaseUserModel : MvxNotifyPropertyChanged, IQuestService
	{
#region IResourceItemService implementation
		/// <summary>
		/// Uses the first ResourceItem whose ItemId matches. Returns 0 when none matches, while
		/// GetStructureIdForCraftedItem returns -1, so callers must test each method's own
		/// sentinel.
		/// </summary>
		public int GetStructureIdForResourceItem(int itemId)
		{
			List<ResourceItem> resourceItemList = ResourceItemList.Where(resourceItem => resourceItem.ItemId == itemId).ToList();
			if(resourceItemList.Count > 0)
			{
				return resourceItemList.First().StructureId;
			}
			return 0;
		}
#endregion

#region ICraftService implementation
		/// <summary>
		/// Takes the StructureId of the first matching recipe. Returns -1 when the item has no
		/// craft recipe.
		/// </summary>
		public int GetStructureIdForCraftedItem(int itemId)
		{
			List<ItemCraftRecipe> craftRecipeList =  ItemCraftRecipeList.Where(itemCraftRecipe => itemCraftRecipe.ItemId == itemId).ToList();
			if(craftRecipeList.Count > 0)
			{
				return craftRecipeList.First().StructureId;
			}
			return -1;
		}
#endregion

#region IRareItemService implementation
		/// <summary>
		/// Loaded by GetResourceRareItemList on the first read and kept in _resourceRareItemList. A
		/// null result is not cached, so the next read calls the loader again.
		/// </summary>
		[Preload]
		public IEnumerable<ResourceRareItem> ResourceRareItemList
		{
			get
			{
				if(_resourceRareItemList == null)
				{
					_resourceRareItemList = GetResourceRareItemList();
				}
				return _resourceRareItemList;
			}
		}

		/// <summary>
		/// The Where is deferred, so the filter runs again each time the result is enumerated.
		/// </summary>
		public IEnumerable<ResourceRareItem> GetResourceRareItemListForStructure(int structureId)
		{
			return ResourceRareItemList.Where(x => x.StructureId == structureId);
		}

		/// <summary>
		/// True when at least one rare-item entry has this ItemId, whatever its structure.
		/// </summary>
		public bool IsResourceRareItem(int itemId)
		{
			return ResourceRareItemList.FirstOrDefault(x => x.ItemId == itemId) != null;
		}
#endregion

#region ISearchDropSequenceService implementation
		/// <summary>
		/// Cached on first read in the same way as the other preloaded tables.
		/// </summary>
		[Preload]
		public IEnumerable<ResourceDropSequence> ResourceDropSequenceList
		{
			get
			{
				if(_resourceDropSequenceList == null)
				{
					_resourceDropSequenceList = GetResourceDropSequenceList();
				}
				return _resourceDropSequenceList;
			}
		}

		/// <summary>
		/// Returns null when no entry has this id, and GetResourceDropSequenceItem relies on that
		/// null to detect the end of the sequence.
		/// </summary>
		public ResourceDropSequence GetResourceDropSequence(int resourceDropSequenceId)
		{
			return ResourceDropSequenceList.FirstOrDefault(x => x.ResourceDropSequenceId == resourceDropSequenceId);
		}

		/// <summary>
		/// UserData.ResourceDropSequenceCount is a cursor into the sequence, and -1 means the
		/// sequence is used up. Each call moves the cursor forward before the lookup, so a count of
		/// 0 reads entry 1. If count is 3 and entry 4 does not exist, the cursor becomes -1 and
		/// UserData is saved. That call and every later one return null without a lookup.
		/// </summary>
		public Item GetResourceDropSequenceItem()
		{
			if(UserData.ResourceDropSequenceCount != -1)
			{
				UserData.ResourceDropSequenceCount += 1;
				ResourceDropSequence resourceDropSequence = GetResourceDropSequence(UserData.ResourceDropSequenceCount);
				if(resourceDropSequence != null)
				{
					return GetItem(resourceDropSequence.ItemId);
				}
				// Parking the cursor at -1 stops later calls from counting past the end.
				UserData.ResourceDropSequenceCount = -1;
				UserData.Save();
			}
			return null;
		}
#endregion

#region IResourceDropChanceZoneService implementation
		/// <summary>
		/// Configured drop-chance thresholds per structure, cached on first read.
		/// </summary>
		[Preload]
		public IEnumerable<ResourceDropChanceZone> ResourceDropChanceZoneList
		{
			get
			{
				if(_resourceDropChanceZoneList == null)
				{
					_resourceDropChanceZoneList = GetResourceDropChanceZoneList();
				}
				return _resourceDropChanceZoneList;
			}
		}

		/// <summary>
		/// Uses First, so it throws InvalidOperationException when no zone row exists for the
		/// structure. The user-side lookup below returns null instead.
		/// </summary>
		public ResourceDropChanceZone GetResourceDropChanceZone(int structureId)
		{
			return ResourceDropChanceZoneList.First(x => x.StructureId == structureId);
		}

		/// <summary>
		/// Wrapped in an ObservableCollection so that bound views see items added or removed later.
		/// The wrapper is built once and then reused.
		/// </summary>
		[Preload]
		public ObservableCollection<UserResourceDropChanceZone> UserResourceDropChanceZoneList
		{
			get
			{
				if(_userResourceDropChanceZoneList == null)
				{
					_userResourceDropChanceZoneList = new ObservableCollection<UserResourceDropChanceZone>(GetUserResourceDropChanceZoneList());
				}
				return _userResourceDropChanceZoneList;
			}
		}

		public UserResourceDropChanceZone GetUserResourceDropChanceZone(int structureId)
		{
			return UserResourceDropChanceZoneList.FirstOrDefault(x => x.StructureId == structureId);
		}

		/// <summary>
		/// Runs a per-structure zone state machine: "start" and "high" both move to "no", and "no"
		/// moves to "high". Count is raised and saved on every call, and when it passes the
		/// threshold for the current type, or forceChange is set, Count resets to 1 and the type
		/// switches. For example, with type "no" and NoChanceZone 5, the sixth call makes Count 6,
		/// which is greater than 5, so the zone becomes "high" with Count 1. Both the user row and
		/// the config row must exist for structureId.
		/// </summary>
		public void UpdateUserResourceDropChanceZone(int structureId, bool forceChange)
		{
			UserResourceDropChanceZone userResourceDropChanceZone = GetUserResourceDropChanceZone(structureId);
			ResourceDropChanceZone resourceDropChanceZone = GetResourceDropChanceZone(structureId);
			userResourceDropChanceZone.Count += 1;
			userResourceDropChanceZone.Save();
			// This method leaves "start" but never sets it, so "start" can only come from the
			// stored row. A ZoneType other than the three handled values only gets its Count
			// raised.
			if(userResourceDropChanceZone.ZoneType == "start")
			{
				if(userResourceDropChanceZone.Count > resourceDropChanceZone.StartChanceZone || forceChange)
				{
					userResourceDropChanceZone.Count = 1;
					userResourceDropChanceZone.ZoneType = "no";
					userResourceDropChanceZone.Save();
				}
			}
			else if(userResourceDropChanceZone.ZoneType == "high")
			{
				if(userResourceDropChanceZone.Count > resourceDropChanceZone.HighChanceZone || forceChange)
				{
					userResourceDropChanceZone.Count = 1;
					userResourceDropChanceZone.ZoneType = "no";
					userResourceDropChanceZone.Save();
				}
			}
			else if(userResourceDropChanceZone.ZoneType == "no")
			{
				if(userResourceDropChanceZone.Count > resourceDropChanceZone.NoChanceZone || forceChange)
				{
					userResourceDropChanceZone.Count = 1;
					userResourceDropChanceZone.ZoneType = "high";
					userResourceDropChanceZone.Save();
				}
			}
		}
#endregion

#region IStructureSearchableService implementation
		/// <summary>
		/// Convenience overload that drops the reason flags.
		/// </summary>
		public bool CanSearchUserStructure(int userStructureId)
		{
			CannotSearchUserStructureReason reason;
			return CanSearchUserStructure(userStructureId, out reason);
		}

		/// <summary>
		/// Reason is a flag set and both checks add to it. For example, a structure that is cooling
		/// down and already has ProcessType "search" reports ResourceCoolDown | ProcessTypeNotNone
		/// and returns false. True is returned only when no flag is set.
		/// </summary>
		public bool CanSearchUserStructure(int userStructureId, out CannotSearchUserStructureReason reason)
		{
			UserStructure userStructure = GetUserStructure(userStructureId);
			ISearchable   searchable    = GetStructure(userStructure.StructureId) as ISearchable;
			reason = CannotSearchUserStructureReason.None;
			if(!userStructure.CanSearch)
			{
				reason |= CannotSearchUserStructureReason.ResourceCoolDown;
			}
			// Any active process, such as "search" or "remove", blocks a new search until it is
			// reset to "none".
			if(userStructure.ProcessType != "none")
			{
				reason |= CannotSearchUserStructureReason.ProcessTypeNotNone;
			}
			ResourceItem resourceItem = GetResourceItemListForStructure(userStructure.StructureId).FirstOrDefault();
			EvdaFenDebugTrace.TaggedTrace(GetType().Name, "reason: " +(reason == CannotSearchUserStructureReason.None).ToString());
			return reason == CannotSearchUserStructureReason.None;
		}

		/// <summary>
		/// Does not run the CanSearchUserStructure checks itself, so callers check first.
		/// </summary>
		public void SearchUserStructure(int userStructureId)
		{
			UserStructure userStructure = GetUserStructure(userStructureId);
			ISearchable structure = GetStructure(userStructure.StructureId) as ISearchable;
			StartSearchProcess(userStructure);
		}

		/// <summary>
		/// Sets up a timed process from the current game time. With CurrentGameTime 100 and
		/// SearchPeriod 30, the end time is 130. ProcessType "search" makes CanSearchUserStructure
		/// report ProcessTypeNotNone until FinishSearchProcess sets it back to "none".
		/// </summary>
		private void StartSearchProcess(UserStructure userStructure)
		{
			userStructure.ProcessProgress = 0.0f;
			userStructure.ProcessStartGameTime = CurrentGameTime;
			userStructure.ProcessEndGameTime = CurrentGameTime + StructureConfig.SearchPeriod;
			userStructure.ProcessType  = "search";
			userStructure.Save();
		}

		/// <summary>
		/// All steps run inside TryRunInTransaction. The reward package is built first because
		/// building it can send a rare-item reward. The cooldown starts next, then
		/// UserStructureSearched is raised with the package and XP. The process is then cleared and
		/// saved, and the character assigned to the structure is freed.
		/// </summary>
		private void FinishSearchProcess (UserStructure userStructure)
		{
			TryRunInTransaction(() => {
				ISearchable structure = GetStructure(userStructure.StructureId) as ISearchable;
				SearchItemPackage searchItemPackage = GetSearchItemPackageForStructure(userStructure.StructureId, userStructure.Rating);
				int earnXp = structure.SearchXp;
				if(structure is ISearchable)
				{
					// SearchLock is the same lock RushSearchPeriod takes, so CanSearch and
					// LastSearchGameTime always change together.
					lock(userStructure.SearchLock)
					{
						userStructure.CanSearch = false;
						userStructure.LastSearchGameTime = CurrentGameTime;
					}
				}
				RaiseEvent(UserStructureSearched, new UserStructureSearchedEventArgs() { UserStructureId = userStructure.UserStructureId, SearchItemPackage = searchItemPackage, EarnXp = earnXp });
				userStructure.ProcessType  = "none";
				userStructure.Save();
				// Only the first character whose ActionUserStructureId points at this structure is
				// checked. It is released only while its ActionType is "searching", and the
				// ActionType itself is left unchanged here.
				UserCharacter userCharacter = UserCharacterList.FirstOrDefault(x => x.ActionUserStructureId == userStructure.UserStructureId);
				if(userCharacter != null && userCharacter.ActionType == "searching")
				{
					lock(userCharacter.UpdateLock)
					{
						userCharacter.RemainServingTime = 0;
						userCharacter.ActionUserStructureId = 0;
						userCharacter.Save();
					}
				}
			});
		}

		/// <summary>
		/// Builds parallel lists in which index i of itemIdList goes with index i of quantityList.
		/// A pending rare reward comes first, then the structure's first resource item. Either part
		/// can be missing, so the package may be empty.
		/// </summary>
		protected virtual SearchItemPackage GetSearchItemPackageForStructure(int structureId, int rating)
		{
			List<int> itemIdList = new List<int>();
			List<int> quantityList = new List<int>();
			UserRareItemReward userRareItemReward = GetFirstAvailableUserRareItemReward();
			if(userRareItemReward != null)
			{
				// The outer test only limits the check to rewards at or below the user's level,
				// after the tutorial; the inner test then compares XP at equal level.
				if(userRareItemReward.Level <= UserData.UserLevel &&IsTutorialEnded())
				{
					Item item = GetItem(userRareItemReward.ItemId);
					// With reward Level 5 and Xp 200, a level 5 user with 150 XP gets nothing yet.
					// At 200 XP, or at level 6 with any XP, the reward is sent.
					if(UserData.UserLevel > userRareItemReward.Level || (UserData.UserLevel == userRareItemReward.Level && UserData.UserXp >= userRareItemReward.Xp))
					{
						// The item is added to the package only when the send succeeds. A failed
						// send is traced as a warning and the rest of the package is still built.
						bool isSuccess = SendUserRareItemReward(userRareItemReward.UserRareItemRewardId);
						if(isSuccess)
						{
							itemIdList.Add(userRareItemReward.ItemId);
							quantityList.Add(userRareItemReward.Quantity);
						}
						else
						{
							EvdaFenDebugTrace.TaggedWarning(GetType().Name, "GuestViewModel : cannot get rare Item, CheckUserRareItemReward = {0}", userRareItemReward.UserRareItemRewardId);
						}
					}
				}
			}
			ResourceItem resourceItem = GetResourceItemListForStructure(structureId).FirstOrDefault();
			if(resourceItem != null)
			{
				itemIdList.Add(resourceItem.ItemId);
				quantityList.Add(resourceItem.Quantity);
			}
			return new SearchItemPackage() { ItemIdList = itemIdList, QuantityList = quantityList };
		}

		/// <summary>
		/// Skips the search cooldown by spending the structure's SearchRushGem. When the gems
		/// cannot be spent, nothing changes and no event is raised. The structure must be a
		/// Resource, or the cast throws InvalidCastException.
		/// </summary>
		public void RushSearchPeriod(int userStructureId)
		{
			TryRunInTransaction(() => {
				UserStructure userStructure = GetUserStructure(userStructureId);
				Structure structure = GetStructure(userStructure.StructureId);
				StructureRating structureRating = GetStructureRating(userStructure.StructureId, userStructure.Rating);
				Resource resource = (Resource)structure;

				if(CanSpendGem(resource.SearchRushGem))
				{
					// Statistics calls are posted to the main thread, while the spending below
					// continues inside the transaction.
					InvokeOnMainThread(() => {
						IStatisticsService.LogGemUse(StatisticsService.GemAction.rushSearch, resource.SearchRushGem, structure.StructureName, 1, string.Empty, string.Empty);
						IStatisticsService.LogIapActionSequence("gem", 0, "rush_search_" + structureRating.StructureSpriteName, resource.SearchRushGem, string.Empty);
					});
					SpendGem(resource.SearchRushGem, "RushSearch");
					RaiseEvent(UserStructureResourceDeducted, new UserStructureResourceDeductedEventArgs() { UserStructureId = userStructure.UserStructureId, DeductValue = resource.SearchRushGem, DeductType = "gem" });
					lock (userStructure.SearchLock)
					{
						userStructure.CanSearch = true;
						// Moves the last search back by a full period so the cooldown counts as
						// already over. With CurrentGameTime 500 and ResourcesSearchPeriod 120,
						// LastSearchGameTime becomes 380.
						userStructure.LastSearchGameTime = CurrentGameTime - resource.ResourcesSearchPeriod;
						userStructure.RemainTimeToSearch = 0;
						userStructure.Save();
					}
				}
			});
		}
#endregion

#region IObstacleService implementation
		/// <summary>
		/// Items used for obstacle expansion, cached on first read.
		/// </summary>
		[Preload]
		public IEnumerable<ObstacleExpansionItem> ObstacleExpansionItemList
		{
			get
			{
				if(_obstacleExpansionItemList == null)
				{
					_obstacleExpansionItemList = GetObstacleExpansionItemList();
				}
				return _obstacleExpansionItemList;
			}
		}

		/// <summary>
		/// True when any expansion entry has this ItemId.
		/// </summary>
		public bool IsObstacleExpansionItem(int itemId)
		{
			return ObstacleExpansionItemList.FirstOrDefault(x => x.ItemId == itemId) != null;
		}
#endregion

#region ISearchDropSequenceService implementation
		/// <summary>
		/// Obstacle drop sequence table, loaded once and then served from
		/// _obstacleDropSequenceList.
		/// </summary>
		[Preload]
		public IEnumerable<ObstacleDropSequence> ObstacleDropSequenceList
		{
			get
			{
				if(_obstacleDropSequenceList == null)
				{
					_obstacleDropSequenceList = GetObstacleDropSequenceList();
				}
				return _obstacleDropSequenceList;
			}
		}

		/// <summary>
		/// Returns null for an unknown id, which marks the end of the obstacle sequence.
		/// </summary>
		public ObstacleDropSequence GetObstacleDropSequence(int obstacleDropSequenceId)
		{
			return ObstacleDropSequenceList.FirstOrDefault(x => x.ObstacleDropSequenceId == obstacleDropSequenceId);
		}

		/// <summary>
		/// Same cursor scheme as the resource drop sequence, using
		/// UserData.ObstacleDropSequenceCount. The cursor is moved forward before the lookup, and
		/// at the end it is set to -1 and saved so that every later call returns null.
		/// </summary>
		public Item GetObstacleDropSequenceItem()
		{
			if(UserData.ObstacleDropSequenceCount != -1)
			{
				UserData.ObstacleDropSequenceCount += 1;
				ObstacleDropSequence obstacleDropSequence = GetObstacleDropSequence(UserData.ObstacleDropSequenceCount);
				if(obstacleDropSequence != null)
				{
					return GetItem(obstacleDropSequence.ItemId);
				}
				UserData.ObstacleDropSequenceCount = -1;
				UserData.Save();
			}
			return null;
		}
#endregion

#region IOstacleDropChanceZoneService implementation
		/// <summary>
		/// Obstacle drop-chance configuration, cached on first read.
		/// </summary>
		[Preload]
		public IEnumerable<ObstacleDropChanceZone> ObstacleDropChanceZoneList
		{
			get
			{
				if(_obstacleDropChanceZoneList == null)
				{
					_obstacleDropChanceZoneList = GetObstacleDropChanceZoneList();
				}
				return _obstacleDropChanceZoneList;
			}
		}

		/// <summary>
		/// A single configuration row covers all obstacles. First throws when the table is empty.
		/// </summary>
		public ObstacleDropChanceZone GetObstacleDropChanceZone()
		{
			return ObstacleDropChanceZoneList.First();
		}

		/// <summary>
		/// User-side obstacle zone state, wrapped once in an ObservableCollection for binding.
		/// </summary>
		[Preload]
		public ObservableCollection<UserObstacleDropChanceZone> UserObstacleDropChanceZoneList
		{
			get
			{
				if(_userObstacleDropChanceZoneList == null)
				{
					_userObstacleDropChanceZoneList = new ObservableCollection<UserObstacleDropChanceZone>(GetUserObstacleDropChanceZoneList());
				}
				return _userObstacleDropChanceZoneList;
			}
		}

		/// <summary>
		/// Returns the single user row, or null when none has been loaded.
		/// </summary>
		public UserObstacleDropChanceZone GetUserObstacleDropChanceZone()
		{
			return UserObstacleDropChanceZoneList.FirstOrDefault();
		}

		/// <summary>
		/// Same start/high/no state machine as the resource version, but it runs on the single
		/// obstacle zone row and config row. Both rows must exist.
		/// </summary>
		public void UpdateUserObstacleDropChanceZone(int tier, bool forceChange)
		{
			UserObstacleDropChanceZone userObstacleDropChanceZone = GetUserObstacleDropChanceZone();
			ObstacleDropChanceZone obstacleDropChanceZone = GetObstacleDropChanceZone();
			userObstacleDropChanceZone.Count += 1;
			userObstacleDropChanceZone.Save();
			if(userObstacleDropChanceZone.ZoneType == "start")
			{
				if(userObstacleDropChanceZone.Count > obstacleDropChanceZone.StartChanceZone || forceChange)
				{
					userObstacleDropChanceZone.Count = 1;
					userObstacleDropChanceZone.ZoneType = "no";
					userObstacleDropChanceZone.Save();
				}
			}
			else if(userObstacleDropChanceZone.ZoneType == "high")
			{
				if(userObstacleDropChanceZone.Count > obstacleDropChanceZone.HighChanceZone || forceChange)
				{
					userObstacleDropChanceZone.Count = 1;
					userObstacleDropChanceZone.ZoneType = "no";
					userObstacleDropChanceZone.Save();
				}
			}
			else if(userObstacleDropChanceZone.ZoneType == "no")
			{
				if(userObstacleDropChanceZone.Count > obstacleDropChanceZone.NoChanceZone || forceChange)
				{
					userObstacleDropChanceZone.Count = 1;
					userObstacleDropChanceZone.ZoneType = "high";
					userObstacleDropChanceZone.Save();
				}
			}
		}
#endregion



#region IStructureRemovableService implementation
		/// <summary>
		/// Convenience overload that drops the removal reason.
		/// </summary>
		public bool CanRemoveUserStructure(int userStructureId)
		{
			CannotRemoveStructureReason reason;
			return CanRemoveUserStructure(userStructureId, out reason);
		}

		/// <summary>
		/// A type that cannot be removed fails at once with NotValidType, so the coin check is
		/// skipped for it.
		/// </summary>
		public bool CanRemoveUserStructure(int userStructureId, out CannotRemoveStructureReason reason)
		{
			UserStructure userStructure = GetUserStructure(userStructureId);
			Structure     structure     = GetStructure(userStructure.StructureId);
			reason = CannotRemoveStructureReason.None;
			if(!(structure is IRemovable) || structure.NotAllowRemove)
			{
				reason |= CannotRemoveStructureReason.NotValidType;
				return false;
			}
			TileGroup tileGroup = GetTileGroup(userStructure.PositionX, userStructure.PositionZ);
			// Removal cost grows with the structure's footprint. For example, RemoveCoinPerUnit 10
			// on a 2 by 3 structure requires 60 coins.
			int requireCoin = tileGroup.RemoveCoinPerUnit * structure.StructureSizeX * structure.StructureSizeZ;
			if( !CanSpendCoin(requireCoin) )
			{
				reason |= CannotRemoveStructureReason.NotEnoughCoin;
			}
			return reason == CannotRemoveStructureReason.None;
		}

		/// <summary>
		/// Obstacles are not deleted here: inside a transaction they get a timed "remove" process
		/// lasting the obstacle's RemovePeriod, and then CommitDatabase runs. Every other structure
		/// type is deleted at once.
		/// </summary>
		public void RemoveUserStructure(int userStructureId)
		{
			UserStructure userStructure = GetUserStructure(userStructureId);
			Structure structure = GetStructure(userStructure.StructureId);
			StructureRating structureRating = GetStructureRating(userStructure.StructureId, userStructure.Rating);
			if(structure.StructureType == "obstacle")
			{
				TryRunInTransaction(() => {
					TileGroup tileGroup = GetTileGroup(userStructure.PositionX, userStructure.PositionZ);
					userStructure.ProcessProgress = 0.0f;
					userStructure.ProcessStartGameTime = CurrentGameTime;
					userStructure.ProcessEndGameTime = CurrentGameTime + (structure as Obstacle).RemovePeriod;
					userStructure.ProcessType  = "remove";
					userStructure.Save();
				});
				CommitDatabase();
			}
			else
			{
				RemoveUserStructureImpl(userStructure);
			}
		}

		/// <summary>
		/// Order matters: the structure's spots go first, then the stored row and the in-memory
		/// entries, and only then are quests updated. Passing update as false deletes the structure
		/// without raising UserStructureRemoved.
		/// </summary>
		public void RemoveUserStructureImpl(UserStructure userStructure, bool update = true)
		{
			RemoveUserStructureSpotsByUserStructure(userStructure);
			userStructure.Remove();
			RemoveUserStructureFromDataStructures(userStructure);
			// Only a positive ImoTriggerId is linked to a quest requirement that needs updating.
			if(userStructure.ImoTriggerId > 0)
			{
				UpdateUserQuestImoRequirement(userStructure.ImoTriggerId);
			}
			CheckUserQuestFinishedByRemoveStructureId(userStructure.StructureId);
			if(update)
			{
				RaiseEvent(UserStructureRemoved, new UserStructureRemovedEventArgs() { UserStructureId = userStructure.UserStructureId });
			}
		}

		/// <summary>
		/// Closes a removal process by setting ProcessType back to "none" and marking the structure
		/// as removed. For an obstacle, the record is kept here and UserStructureRemoved is raised
		/// with a reward package. Any other type goes through RemoveUserStructureImpl, which raises
		/// the event without a package.
		/// </summary>
		public void FinishRemoveProcess (int userStructureId)
		{
			UserStructure userStructure = GetUserStructure(userStructureId);
			Structure structure = GetStructure(userStructure.StructureId);
			userStructure.ProcessType  = "none";
			userStructure.Save();
			userStructure.IsObstacleRemoved = true;
			if(structure.StructureType == "obstacle")
			{
				SearchItemPackage searchItemPackage = GetRewardItemPackageForObstacle(userStructure.StructureId);
				RaiseEvent(UserStructureRemoved, new UserStructureRemovedEventArgs() { UserStructureId = userStructure.UserStructureId, SearchItemPackage = searchItemPackage});
			}
			else
			{
				RemoveUserStructureImpl(userStructure);
			}
		}

		/// <summary>
		/// Uses the same rare-reward rules as GetSearchItemPackageForStructure but adds no resource
		/// item. An obstacle package holds at most the one rare reward and may be empty.
		/// </summary>
		protected virtual SearchItemPackage GetRewardItemPackageForObstacle(int structureId)
		{
			List<int> itemIdList = new List<int>();
			List<int> quantityList = new List<int>();
			UserRareItemReward userRareItemReward = GetFirstAvailableUserRareItemReward();
			if(userRareItemReward != null)
			{
				if(userRareItemReward.Level <= UserData.UserLevel &&IsTutorialEnded())
				{
					Item item = GetItem(userRareItemReward.ItemId);
					if(UserData.UserLevel > userRareItemReward.Level || (UserData.UserLevel == userRareItemReward.Level && UserData.UserXp >= userRareItemReward.Xp))
					{
						bool isSuccess = SendUserRareItemReward(userRareItemReward.UserRareItemRewardId);
						if(isSuccess)
						{
							itemIdList.Add(userRareItemReward.ItemId);
							quantityList.Add(userRareItemReward.Quantity);
						}
						else
						{
							EvdaFenDebugTrace.TaggedWarning(GetType().Name, "GuestViewModel : cannot get rare Item, CheckUserRareItemReward = {0}", userRareItemReward.UserRareItemRewardId);
						}
					}
				}
			}
			return new SearchItemPackage() { ItemIdList = itemIdList, QuantityList = quantityList };
		}
#endregion

#region IStorageCapacityService implementation
		/// <summary>
		/// Storage tiers, cached on first read.
		/// </summary>
		[Preload]
		public IEnumerable<StorageCapacityRating> StorageCapacityRatingList
		{
			get
			{
				if(_storageCapacityRatingList == null)
				{
					_storageCapacityRatingList = GetStorageCapacityRatingList();
				}
				return _storageCapacityRatingList;
			}
		}

		/// <summary>
		/// First throws when no tier has this rating.
		/// </summary>
		public StorageCapacityRating GetStorageCapacityRating(int rating)
		{
			return StorageCapacityRatingList.First(x => x.Rating == rating);
		}

		/// <summary>
		/// Picks the smallest capacity strictly greater than the current StorageCount. With
		/// capacities 50, 100 and 150 and StorageCount 100 the result is 150; at 150 it is null,
		/// which means the top tier is reached.
		/// </summary>
		public StorageCapacityRating GetNextStorageCapacityRating()
		{
			IOrderedEnumerable<StorageCapacityRating> storageCapacityRatingOrdering = StorageCapacityRatingList.Where(x => x.Capacity > UserData.StorageCount).OrderBy(x => x.Capacity);
			return storageCapacityRatingOrdering.FirstOrDefault();
		}

		public bool CanAddStorageCapacity()
		{
			CannotAddStorageCapacityReason reason;
			return CanAddStorageCapacity(out reason);
		}

		/// <summary>
		/// At the top tier only MaxRating is reported. Otherwise the level, coin and item flags add
		/// up. The item loop stops at the first item that cannot be spent, because one flag is
		/// enough.
		/// </summary>
		public bool CanAddStorageCapacity(out CannotAddStorageCapacityReason reason)
		{
			reason = CannotAddStorageCapacityReason.None;
			StorageCapacityRating nextStorageCapacityRating = GetNextStorageCapacityRating();

			if(nextStorageCapacityRating == null)
			{
				reason |= CannotAddStorageCapacityReason.MaxRating;
			}
			else
			{
				if(UserData.UserLevel < nextStorageCapacityRating.UnlockLevel)
				{
					reason |= CannotAddStorageCapacityReason.NotEnoughLevel;
				}
				if(!CanSpendCoin(nextStorageCapacityRating.RequireCoin))
				{
					reason |= CannotAddStorageCapacityReason.NotEnoughCoin;
				}
				foreach(var storageItemRequirement in GetStorageItemRequirementList(nextStorageCapacityRating.Rating))
				{
					if(!CanSpendItem(storageItemRequirement.ItemId, storageItemRequirement.Quantity))
					{
						reason |= CannotAddStorageCapacityReason.ItemRequirement;
						break;
					}
				}
			}
			return reason == CannotAddStorageCapacityReason.None;
		}

		/// <summary>
		/// Does not check CanAddStorageCapacity again, so callers check first; at the top tier the
		/// next rating is null. The upgrade counter is raised before the transaction runs.
		/// </summary>
		public void AddStorageCapacity(int skipGem)
		{
            IStatisticsService.IncrementCounter ("storage_upgrade", 1);

			TryRunInTransaction(() => {
				StorageCapacityRating nextStorageCapacityRating = GetNextStorageCapacityRating();
				InvokeOnMainThread(() => {
					IStatisticsService.LogCoinUse(LanteFen.Services.StatisticsService.CoinAction.upgradeStorage, nextStorageCapacityRating.RequireCoin, "upgrade storage", nextStorageCapacityRating.Rating, string.Empty, string.Empty);
					IStatisticsService.LogIapActionSequence("coin", 0, "upgrade_storage_rating_" + nextStorageCapacityRating.Rating.ToString(), nextStorageCapacityRating.RequireCoin, string.Empty);
				});
				SpendCoin(nextStorageCapacityRating.RequireCoin, "StorageUpgrade");
				// The items required are those listed for the target tier's rating, not the
				// current one.
				foreach(StorageItemRequirement storageItemRequirement in GetStorageItemRequirementList(nextStorageCapacityRating.Rating))
				{
					SpendItem(storageItemRequirement.ItemId, storageItemRequirement.Quantity);
				}
				// Setting StorageCount to the new capacity makes GetNextStorageCapacityRating
				// return the following tier next time.
				UserData.StorageCount = nextStorageCapacityRating.Capacity;
				UserData.Save();
				CheckUserQuestFinishedByUpgradeStorage();
				IMvxSound.Play("ItemPurchased");
				IMvxSound.Play("InventoryOpen");
			});
			CommitDatabase();
		}

		/// <summary>
		/// Item requirements for every tier, cached on first read.
		/// </summary>
		[Preload]
		public IEnumerable<StorageItemRequirement> StorageItemRequirementList
		{
			get
			{
				if(_storageItemRequirementList == null)
				{
					_storageItemRequirementList = GetStorageItemRequirementList();
				}
				return _storageItemRequirementList;
			}
		}

		/// <summary>
		/// First throws when the id is unknown.
		/// </summary>
		public StorageItemRequirement GetStorageItemRequirement(int storageItemRequirementId)
		{
			return StorageItemRequirementList.First(x => x.StorageItemRequirementId == storageItemRequirementId);
		}

		/// <summary>
		/// A deferred filter, so it reads the cached list again on each enumeration.
		/// </summary>
		public IEnumerable<StorageItemRequirement> GetStorageItemRequirementList(int rating)
		{
			return StorageItemRequirementList.Where(x => x.Rating == rating);
		}
#endregion

#region IUserStructureSpotService implementation
		/// <summary>
		/// Stored structure spots, wrapped once in an ObservableCollection so that views are
		/// notified of changes.
		/// </summary>
		[Preload]
		public ObservableCollection<UserStructureSpot> UserStructureSpotList
		{
			get
			{
				if(_userStructureSpotList == null)
				{
					_userStructureSpotList = new ObservableCollection<UserStructureSpot>(GetUserStructureSpotList());
				}
				return _userStructureSpotList;
			}
		}
#endregion
	}
}
