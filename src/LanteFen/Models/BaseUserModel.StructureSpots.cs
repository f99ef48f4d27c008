using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.ViewModels;
using EvdaFen;
using EvdaFen.Data;
using EvdaFen.IO;
using EvdaFen.Quest;
using LanteFen.Models.DB;
using UnityEngine;

namespace LanteFen.Models
{
	public abstract partial class BaseUserModel : MvxNotifyPropertyChanged, IQuestService
	{
		/// <summary>
		/// Gets the user structure spot.
		/// </summary>
		/// <returns>The user structure spot.</returns>
		public UserStructureSpot GetUserStructureSpot(int userStructureSpotId) {
			return UserStructureSpotList.FirstOrDefault(x => x.UserStructureSpotId == userStructureSpotId);
		}
		
		/// <summary>
		/// Gets the user structure spot.
		/// </summary>
		/// <returns>The user structure spot.</returns>
		public UserStructureSpot GetUserStructureSpot(int userStructureId, int spot) {
			return UserStructureSpotList.FirstOrDefault(x => x.UserStructureId == userStructureId && x.Spot == spot);
		}
		
		/// <summary>
		/// Gets the user structure spot by user character identifier.
		/// </summary>
		/// <returns>The user structure spot by user character identifier.</returns>
		public UserStructureSpot GetUserStructureSpotByUserCharacterId(int userCharacterId) {
			return UserStructureSpotList.FirstOrDefault(x => x.UserCharacterId == userCharacterId);
		}
		
		/// <summary>
		/// Gets the user structure spot list for user structure.
		/// </summary>
		/// <returns>The user structure spot list for user structure.</returns>
		public ObservableCollection<UserStructureSpot> GetUserStructureSpotListForUserStructure(int userStructureId)
		{
			var results = new ObservableCollection<UserStructureSpot>(this.UserStructureSpotList.Where(x => x.UserStructureId == userStructureId));
			
			return results;
		}

        /// <summary>
		/// Add all user structure spot.
		/// </summary>
		public void AddAllUserStructureSpot()
        {
            TryRunInTransaction(() =>
            {
                foreach (var userStructure in UserStructureList)
                {
                    // Structures still being built or locked get no spots yet; the rest are topped
                    // up to the count allowed by their current rating.
                    if (!userStructure.IsConstructing && userStructure.ProcessType != "build" && userStructure.ProcessType != "locked")
                    {
                        AddUserStructureSpotsForUpgradedUserStructure(userStructure);
                    }
                }
            });
        }

        /// <summary>
		/// Check bugged user structure spot.
		/// </summary>
		public void CheckBuggedUserStructureSpot()
        {
            TryRunInTransaction(() =>
            {
                // Spots are removed from storage inside this loop but not from
                // UserStructureSpotList, so the enumeration stays valid.
                foreach (var userStructureSpot in UserStructureSpotList)
                {
                    var userStructure = GetUserStructure(userStructureSpot.UserStructureId);
                    var structure = GetStructure(userStructure.StructureId);

                    if (userStructureSpot.UserCharacterId > 0)
                    {
                        var userCharacter = GetUserCharacter(userStructureSpot.UserCharacterId);

                        // A spot pointing at a missing, idle or leaving character is treated as
                        // stale and cleared so another character can use it.
                        if (userCharacter == null || userCharacter.ActionType == "idle" || userCharacter.ActionType == "leaving")
                        {
                            lock (userStructureSpot.UpdateLock)
                            {
                                userStructureSpot.UserCharacterId = 0;
                                userStructureSpot.Save();
                            }
                        }
                    }

                    // Only these types size their spots from the rating; a spot numbered past the
                    // rating's count is released and deleted. Example: rating count 3 and Spot 4
                    // is out of bounds.
                    if (structure.StructureType == "house" || structure.StructureType == "facility" || structure.StructureType == "factory")
                    {
                        var isOutOfBounds = (userStructureSpot.Spot > GetStructureRating(userStructure.StructureId, userStructure.Rating).StructureSpotCount);
                        if (isOutOfBounds)
                        {
                            FreeUserStructureSpot(userStructureSpot);
                            userStructureSpot.Remove();
                        }
                    }
                }
            });
        }

		/// <summary>
		/// Adds the user structure spots for user structure.
		/// </summary>
		private void AddUserStructureSpotsForUserStructure(UserStructure userStructure)
		{
			var count = GetAllowedUserStructureSpotCount(userStructure);
            for (int i = 1; i <= count; i++)
            {
                AddUserStructureSpot(userStructure.UserStructureId, i);
            }
		}
		
		private int GetAllowedUserStructureSpotCount(UserStructure userStructure) {
			var structure = GetStructure(userStructure.StructureId);
            var structureRating = GetStructureRating(userStructure.StructureId, userStructure.Rating);
            // Resources, obstacles and structures with no rating row always get 2 spots.
            var count =
				structure.StructureType != "resource"
                    && structure.StructureType != "obstacle"
                    && structureRating != null
                    	? structureRating.StructureSpotCount
                    	: 2;
			return count;
		}
		
		private int GetUserStructureSpotCount(UserStructure userStructure, bool onlyEmpty = false) {
			return GetUserStructureSpotListForUserStructure(userStructure.UserStructureId).Where(x => !onlyEmpty || x.UserCharacterId == 0).Count();
		}
		
		/// <summary>
		/// Adds the user structure spots for upgraded user structure.
		/// </summary>
		private void AddUserStructureSpotsForUpgradedUserStructure(UserStructure userStructure)
        {
			var allowedCount = GetAllowedUserStructureSpotCount(userStructure);
            var userStructureSpotList = GetUserStructureSpotListForUserStructure(userStructure.UserStructureId);
			var currentCount = userStructureSpotList.Count;
			
            // Spots are numbered from 1, so only numbers above the current count are added. This
            // assumes the existing spots are exactly 1..currentCount; a gap leaves the highest
            // numbers uncreated.
            for (int i = currentCount + 1; i <= allowedCount; i++)
            {
				AddUserStructureSpot(userStructure.UserStructureId, i);
            }
		}
		
		/// <summary>
		/// Adds the user structure spot.
		/// </summary>
		/// <returns>The user structure spot.</returns>
		/// <param name="userStructureId">User structure identifier.</param>
		/// <param name="spot">Spot.</param>
		private UserStructureSpot AddUserStructureSpot(int userStructureId, int spot)
		{
			// An existing spot with this number is left as is and null is returned, so repeated
			// calls add no duplicates.
			var userStructureSpot = GetUserStructureSpot(userStructureId, spot);
			if (userStructureSpot == null)
			{
				userStructureSpot = new UserStructureSpot() {
					UserStructureId = userStructureId,
					Spot = spot,
					LastServeGameTime = 0,
					CanServe = true,
				};
				
				userStructureSpot.Create();
				UserStructureSpotList.Add(userStructureSpot);
				return userStructureSpot;
			}
			
			return null;
		}
		
		/// <summary>
		/// Removes the user structure spots by user structure.
		/// </summary>
		private void RemoveUserStructureSpotsByUserStructure(UserStructure userStructure)
		{
			// ToList snapshots the spots, because UserStructureSpotList is changed while
			// iterating.
			foreach (var userStructureSpot in GetUserStructureSpotListForUserStructure(userStructure.UserStructureId).ToList())
			{
				userStructureSpot.Remove();
				UserStructureSpotList.Remove(userStructureSpot);
			}
		}
		
		public void FreeAllUserStructureSpot(UserStructure userStructure)
		{
			TryRunInTransaction(() => {
			  	var structureRating = GetStructureRating(userStructure.StructureId, userStructure.Rating);
			    // Only spots 1..StructureSpotCount of the current rating are freed; with no rating
			    // row the allowed spot count is used instead.
			    var spotCount = structureRating != null ? structureRating.StructureSpotCount : GetAllowedUserStructureSpotCount(userStructure);
			    for (var i = 1; i <= spotCount; i++) {
			    	var userStructureSpot = GetUserStructureSpot(userStructure.UserStructureId, i);
			    	if (userStructureSpot != null) {
			            FreeUserStructureSpot(userStructureSpot);
			        }
			   	}
			});
		}
		
		public void FreeUserStructureSpot(UserStructureSpot userStructureSpot)
		{
			var userStructure = GetUserStructure(userStructureSpot.UserStructureId);
			var structure = GetStructure(userStructure.StructureId);
			
			// Update resource harvest record.
			if (structure.StructureType == "resource" || structure.StructureType == "obstacle") {
				// Freeing a spot on a resource or obstacle also resets its harvest progress to 1
				// with no process.
				userStructure.ProcessProgress = 1;
				userStructure.ProcessType = "none";
				userStructure.Save();
			}
			
			// Set the user character to idle otherwise guest will run to the spot.
			var userCharacter = GetUserCharacter(userStructureSpot.UserCharacterId);
			if (userCharacter != null) {
				var character = GetCharacter(userCharacter.CharacterId);
				// A guest with no stay time left is sent away instead of back to idle.
				if (userCharacter.RemainStayingTime == 0 && character.CharacterType == "guest") {
					UpdateUserCharacter(userCharacter.UserCharacterId, "leaving", 0, 0);
				} else {
					UpdateUserCharacter(userCharacter.UserCharacterId, "idle", 0, 0);
				}
				// Serving time is cleared under the character's update lock so a concurrent update
				// does not overwrite it.
				lock (userCharacter.UpdateLock) {
					userCharacter.RemainServingTime = 0;
					userCharacter.Save();
				}
			}
		}
		
		[Preload]
		public IEnumerable<StructureMaxCount> StructureMaxCountList
		{
			get
			{
				if(_structureMaxCountList == null)
				{
					_structureMaxCountList = GetStructureMaxCountList();
				}
				return _structureMaxCountList;
			}
		}

		/// <summary>
		/// Gets the user structure max count.
		/// </summary>
		/// <returns>The user structure max count.</returns>
		public StructureMaxCount GetStructureMaxCount(int structureId)
		{
			// Returns null only when the structure has no max-count rows at all; if rows exist but
			// every one needs a higher user level, the query below also returns null.
			if (StructureMaxCountList.Count(x => x.StructureId == structureId) > 0)
			{
				// LINQ OrderByDescending called twice re-sorts instead of chaining, so the final
				// order is by UserLevel descending alone; Count only survives as the tie-break
				// that the stable sort keeps among rows of equal UserLevel. Example: rows (level
				// 1, count 3) and (level 5, count 2) at user level 6 yield the level 5 row.
				return StructureMaxCountList
					.Where(x => x.StructureId == structureId && x.UserLevel <= UserData.UserLevel)
					.OrderByDescending(x => x.Count)
					.OrderByDescending(x => x.UserLevel)
					.FirstOrDefault();
			}
			else
			{
				return null;
			}
		}
		
		public IEnumerable<StructureMaxCount> GetStructureMaxCountByLevel()
		{
			// Keeps rows for exactly the current user level, excluding the first row listed for
			// each structure, so a structure whose first row sits at this level is not reported.
			return StructureMaxCountList.Where(x => x.UserLevel == UserData.UserLevel && x != StructureMaxCountList.FirstOrDefault(y => x.StructureId == y.StructureId));
		}
		
		[Preload]
		public IEnumerable<StructureBuildCost> StructureBuildCostList
		{
			get
			{
				if(_structureBuildCostList == null)
				{
					_structureBuildCostList = GetStructureBuildCostList();
				}
				return _structureBuildCostList;
			}
		}
		
		/// <summary>
		/// Gets the user structure build cost.
		/// </summary>
		/// <returns>The user structure build cost.</returns>
		/// <param name="structureId">Structure identifier.</param>
		public StructureBuildCost GetStructureBuildCost(int structureId)
		{
			// The cost row is picked by the ordinal of the next copy to build, clamped to the
			// current max count. Example: 3 built and max 3 gives buildCount 4, clamped to 3, so
			// the cost of the third copy is returned again.
			var buildCount = GetUserStructureCount(structureId) + 1;

			var structureMaxCount = GetStructureMaxCount(structureId);
			// With no max-count row the limit is taken as 1, so only the row with Count 1 can
			// match.
			var maxCount = structureMaxCount == null ? 1 : structureMaxCount.Count;
			
			if(buildCount > maxCount){
				buildCount = maxCount;
			}
			
			return (from x in StructureBuildCostList where x.StructureId == structureId && x.Count == buildCount select x).FirstOrDefault();
		}
		
		[Preload]
		public ObservableCollection<UserNewStructureRecord> UserNewStructureRecordList
		{
			get
			{
				if(_userNewStructureRecordList == null)
				{
					_userNewStructureRecordList = new ObservableCollection<UserNewStructureRecord>(GetUserNewStructureRecordList());
				}
				return _userNewStructureRecordList;
			}
		}
		
		/// <summary>
		/// Gets the user new structure record.
		/// </summary>
		/// <returns>The user new structure record.</returns>
		/// <param name="structureId">Structure identifier.</param>
		public UserNewStructureRecord GetUserNewStructureRecord(int structureId)
		{
			return (from x in UserNewStructureRecordList where x.StructureId == structureId select x).FirstOrDefault();
		}
		
		/// <summary>
		/// Gets the user new structure count of particular type.
		/// </summary>
		/// <returns>The user new structure count by type.</returns>
		public int GetUserNewStructureCountByType(string structureType, bool countLockedStructure = false)
		{
			// GetStructure is called per record, so every recorded structure id must exist.
			// Quest-locked structures count only when countLockedStructure is true.
			return (from userNewStructureRecord in UserNewStructureRecordList
						where GetStructure(userNewStructureRecord.StructureId).StructureType == structureType
							&& !GetStructure(userNewStructureRecord.StructureId).NotAllowBuild
							&& (!countLockedStructure ? !IsStructureLockedByQuest(userNewStructureRecord.StructureId) : true)
						select userNewStructureRecord
					).ToList().Count;
		}
		
		/// <summary>
		/// Returns true if structure is still locked by quest.
		/// </summary>
		public bool IsStructureLockedByQuest(int structureId)
		{
			// A structure with no quest requirement is never locked here; with one, it stays
			// locked until that quest reaches the rewarded state.
			var questRequirement = GetQuestRequirementByStructureId(structureId);
			if (questRequirement != null)
			{
				var finalQuest = GetUserQuest(questRequirement.QuestId);
				// if final quest is not done, still lock
				if (finalQuest == null || finalQuest.State != QuestState.rewarded.ToString())
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Gets the remaining buildable structure count of particular type.
		/// </summary>
		public int GetRemainingBuildableStructureCountByType(string structureType, bool countLockedStructure = false)
		{
			var structureList =
				StructureList.Where(x => x.StructureType == structureType && IsStructureUnlocked(x.StructureId) && !GetStructure(x.StructureId).NotAllowBuild).ToList();
			
			int maxCount = 0;
			int alreadyBuiltCount = 0;

			for (int i = 0; i < structureList.Count; i++) {
				// GetStructureMaxCount can return null for a structure with no row reachable at
				// the current level; such a structure adds nothing to the limit.
				var structureMaxCount = GetStructureMaxCount(structureList[i].StructureId);
				maxCount += structureMaxCount == null ? 0 : structureMaxCount.Count;
				alreadyBuiltCount += GetUserStructureCount(structureList[i].StructureId);
			}

			// Can go negative when more copies exist than the summed current limits allow.
			return maxCount - alreadyBuiltCount;
		}
		
		public void AddUserNewStructureRecordByQuestRequirement(int questId) {
			foreach(var questRequirement in GetQuestRequirementByQuestId(questId).ToList())
			{
				var structure = GetStructure(questRequirement.StructureId);
				// Only rating 1's unlock level is checked, since that is the level a new build
				// starts at.
				var structureRating = GetStructureRating(structure.StructureId, 1);
				if (!structure.NotAllowBuild &&
					structureRating.UnlockLevel <= UserData.UserLevel && 
					IsQuestRequirementFinished(structure.StructureId)) {
					AddUserNewStructureRecord(structure.StructureId);    					
				}				
			}		
		}

		public void AddUserNewStructureRecordByLevel() {
			foreach(var structure in GetLevelUnlockedStructure().ToList())
			{
                if (!structure.NotAllowBuild &&  IsQuestRequirementFinished(structure.StructureId))
				{
					AddUserNewStructureRecord(structure.StructureId);
				}
			}
		}
		
		/// <summary>
		/// Adds the user new structure record.
		/// </summary>
		public void AddUserNewStructureRecord(int structureId)
		{
			// No duplicate check is made, so calling this twice for one structure stores two
			// records.
			var userNewStructureRecord =
				new UserNewStructureRecord() {
				StructureId = structureId
			};
			userNewStructureRecord.Create();
			UserNewStructureRecordList.Add(userNewStructureRecord);
		}
		
		/// <summary>
		/// Removes the user new structure record.
		/// </summary>
		public void RemoveUserNewStructureRecord(int structureId)
		{
			var userNewStructureRecord = GetUserNewStructureRecord(structureId);
			if (userNewStructureRecord != null)
			{
				UserNewStructureRecordList.Remove(userNewStructureRecord);
				userNewStructureRecord.Remove();
				// The event fires only when a record was actually removed.
				this.RaiseEvent(UserNewStructureRecordRemoved, new UserNewStructureRecordRemovedEventArgs() { StructureId = structureId });
			}
		}
		
		[Preload]
		public ObservableCollection<LockedUserStructure> LockedUserStructureList
		{
			get
			{
				if(_lockedUserStructureList == null)
				{
                    // Locked structures whose tile group the user already holds are left out, so
                    // only those still covered by locked tiles are loaded.
                    _lockedUserStructureList = new ObservableCollection<LockedUserStructure>(GetLockedUserStructureList().Where(x => GetUserTileGroup(GetTileGroupId(x)) == null));
					foreach(var item in _lockedUserStructureList)
					{
						// ProcessType is forced to "locked" on each loaded item, which
						// AddAllUserStructureSpot checks to skip spot creation.
						item.ProcessType = "locked";
					}
				}
				return _lockedUserStructureList;
			}
		}
		
		/// <summary>
		/// Gets the locked user structure.
		/// </summary>
		/// <returns>The locked user structure.</returns>
		/// <param name="lockedUserStructureId">Locked user structure identifier.</param>
		public LockedUserStructure GetLockedUserStructure(int lockedUserStructureId)
		{
			return (from x in LockedUserStructureList where x.LockedUserStructureId == lockedUserStructureId select x).FirstOrDefault();
		}
		
		/// <summary>
		/// Gets the locked user structure by structure ID and rating, or, if there's no such locked structure and we cannot lock the wanted ID(because we have already locked it), give the lowest rating locked structure.
		/// </summary>
		/// <returns>The locked user structure.</returns>
		/// <param name="structureId">Structure id and</param>
		/// <param name="rating">rating that wants to lock.</param>
		public LockedUserStructure GetLockedUserStructure(int structureId, int rating)
		{
			// Takes the lowest rating at or above the wanted rating, so an exact match wins when
			// it exists.
			return (from x in LockedUserStructureList where x.StructureId == structureId && x.Rating >= rating select x).OrderBy(x => x.Rating).FirstOrDefault();
		}

		public IEnumerable<LockedUserStructure> GetLockedUserStructureListOfType(string structureType) {
			return (from x in LockedUserStructureList where GetStructure(x.StructureId).StructureType == structureType select x);
		}
		
		/// <summary>
		/// Gets the pier rating.
		/// </summary>
		public int GetPierRating()
		{
			// Throws if no Pier is in StructureList; the user structure lookup assumes the pier
			// exists.
			var pier = StructureList.First(x => x is Pier);
			var userStructure = GetUserStructure(pier.StructureId, 1, string.Empty, 0f);
            var rating = GetStructureRating(userStructure.StructureId, userStructure.Rating).Rating;
			
            return rating;
		}
		
		/// <summary>
		/// Adds the user structure to position.
		/// </summary>
		/// <param name="structureId">Structure identifier.</param>
		/// <param name="positionX">Position x.</param>
		/// <param name="positionZ">Position z.</param>
        public void AddUserStructureToPosition(int structureId, float positionX, float positionZ)
        {
            var structure = GetStructure(structureId);
            var sizex = structure.StructureSizeX;
            var sizez = structure.StructureSizeZ;

            // Picks one of 0, 90, 180 or 270 degrees at random.
            int rotation = UnityEngine.Random.Range(0, 4) * 90;

            UserStructure userStructure = CreateUserStructure(structureId, positionX, positionZ, rotation, false);
            userStructure.Create();
            // Spots are added after the structure is stored and indexed, because spot creation
            // reads its rating.
            AddUserStructureToDataStructures(userStructure);
            AddUserStructureSpotsForUserStructure(userStructure);
        }
		
		public UserStructure GetUnlockedObstacle(int structureId)
        {
			var results = UserStructureList.Where(
				userStructure => GetStructure(userStructure.StructureId).StructureType == "obstacle").ToList();
			if (structureId > 0)
            {
				// Despite the name, any obstacle in UserStructureList matches; with structureId 0
				// or less the first obstacle is returned.
				return results.FirstOrDefault(x => x.StructureId == structureId);
			}
			return results.FirstOrDefault();
        }

		/// <summary>
		/// Resets the staff user character of the user structure.
		/// </summary>
		/// <param name="userStructureId">User structure identifier.</param>
		public void ResetStaffUserStructureId(int userStructureId)
		{
			var userStructure = GetUserStructure(userStructureId);
			userStructure.StaffUserCharacterId = 0;
			userStructure.Save();
		}
		
		public UserStructureBoost CreateUserStructureBoost(int structureId, int boostRating, string boostType)
		{
			var userStructureBoost = new UserStructureBoost() {
				BoostRating = boostRating,
				StructureId = structureId,
				BoostType = boostType,
			};
			userStructureBoost.Create();
			UserStructureBoostList.Add(userStructureBoost);
			return userStructureBoost;
		}
		
		public void UpdateUserStructureBoost(UserStructureBoost userStructureBoost)
		{
			userStructureBoost.Save();
		}
		
		public void AddUserStructureBoost(UserStructureBoost userStructureBoost) {
		}
		
		public EventObject<UserTileGroupUnlockedEventArgs> UserTileGroupUnlocked
		{
			get
			{
				return _UserTileGroupUnlocked ?? (_UserTileGroupUnlocked = new EventObject<UserTileGroupUnlockedEventArgs>());
			}
		}
		
		[Preload]
		public IEnumerable<UserTile> UserTileList
		{
			get
			{
				if(_userTileList == null)
				{
					var results = GetUserTileList();
					_userTileList = new List<UserTile>(results);
				}
				return _userTileList;
			}
		}
		
		/// <summary>
		/// Gets the user tile.
		/// </summary>
		/// <returns>The user tile.</returns>
		/// <param name="userTileId">User tile identifier.</param>
		public UserTile GetUserTile(int userTileId)
		{
			return (from x in UserTileList where x.UserTileId == userTileId select x).FirstOrDefault();
		}
		
		public UserTile GetUserTileByRowColumn(int mapId, int row, int column)
		{
			return (from x in UserTileList where x.MapId == mapId && x.Row == row && x.Column == column select x).FirstOrDefault();
		}
		
		[Preload]
		public Dictionary<int, IList<UserTile>> TileGroupIdToUserTileDictionary
		{
			get
			{
				if(_tileGroupIdToUserTileDictionary == null)
				{
					_tileGroupIdToUserTileDictionary = new Dictionary<int, IList<UserTile>>();
					foreach(var x in UserTileList)
					{
						IList<UserTile> list;
						// Groups tiles once by TileGroupId; later changes to UserTileList are not
						// reflected unless the cache is rebuilt.
						if(!_tileGroupIdToUserTileDictionary.TryGetValue(x.TileGroupId, out list))
						{
							_tileGroupIdToUserTileDictionary[x.TileGroupId] = list = new List<UserTile>();
						}
						list.Add(x);
					}
				}
				return _tileGroupIdToUserTileDictionary;
			}
		}
		
		/// <summary>
		/// Gets the user tile list by tile group ID.
		/// </summary>
		/// <returns>The user tile list by tile group ID.</returns>
		/// <param name="tileGroupId">Tile group identifier.</param>
		public IEnumerable<UserTile> GetUserTileListByTileGroupId(int tileGroupId)
		{
			IList<UserTile> obj;
			if(TileGroupIdToUserTileDictionary.TryGetValue(tileGroupId, out obj))
			{
				return obj;
			}
			else
			{
				// An unknown group gives an empty list instead of null.
				return new List<UserTile>();
			}
		}
		
		[Preload]
		public IEnumerable<TileType> TileTypeList
		{
			get
			{
				if(_tileTypeList == null)
				{
					_tileTypeList = GetTileTypeList();
				}
				return _tileTypeList;
			}
		}

		public TileType GetTileType(int tileTypeId) {
			// First throws when the id is unknown, so IsTileTypeUnlocked does too.
			return TileTypeList.First(x => x.TileTypeId == tileTypeId);
		}
		
		public bool IsTileTypeUnlocked(int tileTypeId)
		{
			var tileType = GetTileType(tileTypeId);
			// Unlocked once the user level reaches UnlockLevel, inclusive.
			if (UserData.UserLevel < tileType.UnlockLevel)
				return false;
			return true;
		}
	}
}
