/*
 * Keeps the user's placed structures in several parallel collections and answers lookup and
 * counting queries over them. UserStructureList is loaded lazily from GetUserStructureList, and
 * the same step builds a dictionary keyed by UserStructureId. VisibleUserStructureList is built
 * lazily from that list plus chosen locked structures. The add, remove and replace helpers update
 * the dictionary, UserStructureList, IUserStructureList and the visible list in one call. The
 * queries filter UserStructureList by StructureId, Rating, ProcessType strings such as "locked",
 * "build" and "upgrade", or by the structure type returned by GetStructure.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Cirrious.MvvmCross.ViewModels;
using System.Collections.ObjectModel;
using LanteFen.Models.DB;

namespace LanteFen.Models
{
	public abstract partial class BaseUserModel : MvxNotifyPropertyChanged, INotifyPropertyChanged, EvdaFen.Quest.IQuestService
	{
		/// <summary>
		/// Built once and then cached. It holds every unlocked user structure, then locked
		/// obstacles only from the tile groups that GetVisibleLockedTileGroupList returns for
		/// AdjacentTileGroupList, then every locked structure that is not an obstacle. Locked
		/// obstacles in other tile groups are left out.
		/// </summary>
		[Preload]
		public ObservableCollection<IUserStructure> VisibleUserStructureList {
			get {
				if (_visibleUserStructureList == null) {
					List<IUserStructure> l = new List<IUserStructure>();
					l.AddRange(UserStructureList.Cast<IUserStructure>());

					var list = GetVisibleLockedTileGroupList (AdjacentTileGroupList).ToList();
					foreach (var tileGroup in list) {
                        var wl = GetLockedUserStructuresByTileGroupId (tileGroup.TileGroupId)
						.Where (x => GetStructure (x.StructureId).StructureType == "obstacle")
						.Cast<IUserStructure> ()
							.ToList ();
						l.AddRange (wl);
					}

                    // Locked structures that are not obstacles are added whatever tile group they
                    // are in.
                    var ll = LockedUserStructureList.Where (x => GetStructure (x.StructureId).StructureType != "obstacle").Cast<IUserStructure> ().ToList ();
					l.AddRange (ll);

					_visibleUserStructureList = new ObservableCollection<IUserStructure> (l);
				}
				return _visibleUserStructureList;
			}
		}

		private IDictionary<int, UserStructure> UserStructureDictionary { get; set; }
		/// <summary>
		/// The first read loads the list and fills UserStructureDictionary. If two structures share
		/// a UserStructureId, ToDictionary throws ArgumentException.
		/// </summary>
		[Preload]
		public ObservableCollection<UserStructure> UserStructureList {
			get {
				if (_userStructureList == null) {
					_userStructureList = new ObservableCollection<UserStructure> (GetUserStructureList ());
					UserStructureDictionary = _userStructureList.ToDictionary (x => x.UserStructureId);
				}
				return _userStructureList;
			}
		}

		/// <summary>
		/// UserStructureList must already have been read, so that UserStructureDictionary exists. A
		/// duplicate id makes the dictionary Add throw before any list is changed.
		/// </summary>
		private void AddUserStructureToDataStructures(UserStructure userStructure){
			UserStructureDictionary.Add (userStructure.UserStructureId, userStructure);
			UserStructureList.Add (userStructure);
			IUserStructureList.Add (userStructure);
			VisibleUserStructureList.Add(userStructure);
		}

		/// <summary>
		/// Removing an item that is absent from a collection returns false and does not throw, so
		/// the call tolerates partial membership.
		/// </summary>
		private void RemoveUserStructureFromDataStructures(UserStructure userStructure){
			UserStructureDictionary.Remove (userStructure.UserStructureId);
			UserStructureList.Remove (userStructure);
			IUserStructureList.Remove (userStructure);
			VisibleUserStructureList.Remove(userStructure);
		}

		/// <summary>
		/// Swaps a newly unlocked structure in for its locked entry. In IUserStructureList and the
		/// visible list it takes the locked entry's index, so the existing order is kept. A
		/// duplicate id throws at the first step, before any list changes. The catch block rethrows
		/// the same exception unchanged.
		/// </summary>
		private void ReplaceUserStructureFromDataStructures(LockedUserStructure lockedUserStructure, UserStructure userStructure){
			try {
				UserStructureDictionary.Add (userStructure.UserStructureId, userStructure);
				UserStructureList.Add (userStructure);
				LockedUserStructureList.Remove (lockedUserStructure);
				var index = IUserStructureList.IndexOf (lockedUserStructure);
				// If the locked structure is not in IUserStructureList, IndexOf gives -1 and the
				// unlocked structure is appended instead.
				if (index == -1) {
					IUserStructureList.Add (userStructure);
				} else {
					IUserStructureList [index] = userStructure;
				}
				// The same keep-position-or-append rule is applied to the visible list.
				var vIndex = VisibleUserStructureList.IndexOf (lockedUserStructure);
				if (vIndex == -1) {
					VisibleUserStructureList.Add (userStructure);
				} else {
					VisibleUserStructureList [vIndex] = userStructure; 
				}

			} catch (Exception) {
				throw;
			}
		}

		/// <summary>
		/// Uses the dictionary when it is built and holds the key. Otherwise it scans
		/// UserStructureList, which also loads the list if needed, and returns null when nothing
		/// matches.
		/// </summary>
		public UserStructure GetUserStructure(int userStructureId){
			if (UserStructureDictionary == null || !UserStructureDictionary.ContainsKey(userStructureId))
				return UserStructureList.FirstOrDefault(x => x.UserStructureId == userStructureId);
			return UserStructureDictionary[userStructureId];
		}

		/// <summary>
		/// Returns the lowest-rated structure whose rating is at least the requested one. For
		/// example, with ratings 1, 3 and 4 and a request for 2, it returns the rating 3 structure.
		/// When processType is given, it first tries matches with that process and
		/// RemainTimeToSearch no more than time, then falls back to the plain rule.
		/// </summary>
		public UserStructure GetUserStructure(int structureId, int rating, string processType = "", float time = 0)
		{
			if (String.IsNullOrEmpty (processType)) {
				return UserStructureList.Where (x => x.StructureId == structureId && x.Rating >= rating && x.ProcessType != "locked").OrderBy (x => x.Rating).FirstOrDefault ();
			} else {
                UserStructure userStructureW = null;
				userStructureW = UserStructureList.Where (x => x.StructureId == structureId && x.Rating >= rating && x.ProcessType == processType && x.RemainTimeToSearch <= time).OrderBy (x => x.Rating).FirstOrDefault ();
				if (userStructureW != null) {
					return userStructureW;
				}
				return UserStructureList.Where (x => x.StructureId == structureId && x.Rating >= rating && x.ProcessType != "locked").OrderBy (x => x.Rating).FirstOrDefault (); 

			}
		}

		/// <summary>
		/// A structure counts as available only when its process is "none" or "event".
		/// </summary>
		public bool HasAvailableUserStructure(int structureId){
			return UserStructureList.Count (x => x.StructureId == structureId && (x.ProcessType == "none" || x.ProcessType == "event")) > 0;
		}

		public UserStructure GetUserStructureByImoTriggerId(int imoTriggerId){
			return UserStructureList.FirstOrDefault (x => x.ImoTriggerId == imoTriggerId);
		}

		public UserStructure GetBuildingUserStructure(int structureId){
			return UserStructureList.Where (x => x.StructureId == structureId && x.ProcessType == "build").FirstOrDefault ();
		}

		/// <summary>
		/// Prefers an exact-rating structure that is upgrading. Otherwise it takes the highest
		/// rating at or below the request, whatever its process. For example, with ratings 1, 2 and
		/// 5 and a request for 3, it returns the rating 2 structure.
		/// </summary>
		public UserStructure GetUpgradingUserStructure(int structureId, int rating){
			var upgradingUserStructure = UserStructureList.Where(x => x.StructureId == structureId && x.Rating == rating && x.ProcessType == "upgrade").FirstOrDefault();
			if (upgradingUserStructure == null) {
				upgradingUserStructure = UserStructureList.Where(x => x.StructureId == structureId && x.Rating <= rating).OrderByDescending(x => x.Rating).FirstOrDefault();
			}
			return upgradingUserStructure;
		}

		/// <summary>
		/// Prefers a searchable structure that is not under construction, then any structure with
		/// the id, else null.
		/// </summary>
		public UserStructure GetSearchUserStructure(int structureId){
			var searchUserStructure = UserStructureList.Where(x => x.StructureId == structureId && x.CanSearch && x.IsConstructing == false).FirstOrDefault();
			if (searchUserStructure == null) {
				searchUserStructure = UserStructureList.Where(x => x.StructureId == structureId).FirstOrDefault();
			}
			return searchUserStructure;
		}

		public UserStructure GetUserStructureOfType(string structureType){
			return GetUserStructureListOfType(structureType).FirstOrDefault();
		}

		/// <summary>
		/// The query is deferred: it runs again, with a GetStructure call per item, each time it is
		/// enumerated.
		/// </summary>
		public IEnumerable<UserStructure> GetUserStructureListOfType(string structureType){
			return UserStructureList.Where(x => GetStructure(x.StructureId).StructureType == structureType);
		}

		public bool IsOwnedStructure(int structureId, int rating){
			return UserStructureList.Any (x => x.StructureId == structureId && x.Rating >= rating);
		}

		/// <summary>
		/// Leaves out locked structures and those under construction.
		/// </summary>
		public int GetUserStructureCount(int structureId){
			return UserStructureList.Where (x => x.StructureId == structureId).Where (x => x.ProcessType != "locked").Where (x => !x.IsConstructing).Count ();
		}

		/// <summary>
		/// Like GetUserStructureCount, but it also leaves out structures in the "build" process.
		/// </summary>
		public int GetUserStructureCountForBoost (int structureId)
		{
			return UserStructureList
				.Where (x => x.StructureId == structureId)
				.Where (x => x.ProcessType != "locked")
				.Where (x => x.ProcessType != "build")
				.Where (x => !x.IsConstructing)
				.Count ();
		}

		/// <summary>
		/// Applies the same exclusions as the boost count and also requires the rating to be at
		/// least the given one.
		/// </summary>
		public int GetRequireUserStructureCount(int structureId, int rating){
			return UserStructureList
				.Where (x => x.StructureId == structureId)
				.Where (x => x.Rating >= rating)
				.Where (x => x.ProcessType != "build")
				.Where (x => x.ProcessType != "locked")
				.Where (x => !x.IsConstructing)
				.Count ();
		}

		/// <summary>
		/// Uses the same exclusions as GetUserStructureCount, but matches on structure type instead
		/// of id.
		/// </summary>
		public int GetUserStructureCountByType(string structureType){
			return UserStructureList
				.Where(userStructure => GetStructure(userStructure.StructureId).StructureType == structureType)
				.Where(x => x.ProcessType != "locked")
				.Where(x => !x.IsConstructing)
				.ToList().Count;
		}

		/// <summary>
		/// This and the following kind lists filter StructureList by runtime type and build a new
		/// list on every read.
		/// </summary>
		public IEnumerable<House> HouseList {
			get {
				var structures = StructureList.Where(x => x is House);
				var list = new List<House> ();
				foreach (var house in structures) {
					list.Add ((House)house);
				}
				return list;
			}
		}

		public IEnumerable<Facility> FacilityList {
			get {
				var structures = StructureList.Where(x => x is Facility);
				var list = new List<Facility> ();
				foreach (Facility facility in structures) {
					list.Add (facility);
				}
				return list;
			}
		}

		public IEnumerable<Factory> FactoryList {
			get {
				var structures = StructureList.Where(x => x is Factory);
				var list = new List<Factory> ();
				foreach (Factory factory in structures) {
					list.Add (factory);
				}
				return list;
			}
		}

		public IEnumerable<Decoration> DecorationList {
			get {
				var structures = StructureList.Where(x => x is Decoration);
				var list = new List<Decoration> ();
				foreach (Decoration decoration in structures) {
					list.Add (decoration);
				}
				return list;
			}
		}

		public IEnumerable<Obstacle> ObstacleList {
			get {
				var structures = StructureList.Where(x => x is Obstacle);
				var list = new List<Obstacle> ();
				foreach (Obstacle obstacle in structures) {
					list.Add (obstacle);
				}
				return list;
			}
		}

		/// <summary>
		/// Returns true when some decoration has a rating 1 entry with more than zero spots and the
		/// user owns at least one structure of it.
		/// </summary>
		public bool HasServableDecoration(){
			foreach (var decoration in DecorationList) {
				if (GetStructureRating (decoration.StructureId, 1).StructureSpotCount > 0 &&
				    HasUserStructure (decoration.StructureId)) {
					return true;
				}
			}
			return false;
		}

		public bool HasUserStructure(int structureId){
			return UserStructureList.FirstOrDefault(x => x.StructureId == structureId) != null;
		}

		/// <summary>
		/// First throws InvalidOperationException when no structure has that name. The method
		/// returns null when the user owns none of that structure.
		/// </summary>
		public UserStructure GetUserStructureByName(string name){
			var structure = StructureList.First(x => x.StructureName == name);
			return UserStructureList.Where(userStructure => userStructure.StructureId == structure.StructureId).FirstOrDefault();
		}

		/// <summary>
		/// Shuffles the candidates by ordering on random keys. It looks for rating 2 factories with
		/// spots counted with the true argument, then retries with false, and returns null if both
		/// searches are empty.
		/// </summary>
		public UserStructure GetRandomFactoryForOrder(){
			var ownedFactories = UserStructureList.Where(userStructure => userStructure.Rating == 2 && 
			                                             GetStructure(userStructure.StructureId).StructureType == "factory" &&
			                                             this.GetUserStructureSpotCount(userStructure, true) > 0).OrderBy(x => _random.Next()).ToList();
			if (ownedFactories.Count() > 0) {
				return ownedFactories.ElementAt (0);
			} else {
				ownedFactories = UserStructureList.Where(userStructure => userStructure.Rating == 2 && 
				                                         GetStructure(userStructure.StructureId).StructureType == "factory" &&
				                                         this.GetUserStructureSpotCount(userStructure, false) > 0).OrderBy(x => _random.Next()).ToList();
				return ownedFactories.Count() > 0 ? ownedFactories.ElementAt (0) : null;
			}
		}

		/// <summary>
		/// Lists each StructureId only once, at its first place in the random order, so the order
		/// of the result changes between calls.
		/// </summary>
		public List<int> GetExistingUniqueStructureTypeIds(bool empty = true){
			var uniqueStructureIds = new List<int>();
			var ownedFactories = UserStructureList.Where(userStructure => userStructure.Rating == 2 && 
				GetStructure(userStructure.StructureId).StructureType == "factory" &&
				this.GetUserStructureSpotCount(userStructure, empty) > 0).OrderBy(x => _random.Next()).ToList();
			foreach (var userStructure in ownedFactories) {
				if (!uniqueStructureIds.Contains(userStructure.StructureId)) {
					uniqueStructureIds.Add(userStructure.StructureId);
				}
			}
			return uniqueStructureIds;
		}
	}
}
