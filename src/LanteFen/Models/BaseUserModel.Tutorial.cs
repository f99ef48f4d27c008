/*
 * Manages a player's progress through dynamic quests, tutorials, tutorial dialogs, cross-promo
 * quests and per-session effort settings. Dynamic quests go from started to finished, and are
 * deleted when rewarded. Tutorials go from locked to started to finished, and a locked tutorial is
 * unlocked only when its prerequisite quest and prerequisite tutorial have reached the required
 * states. Each state change is written with Create, Save or Remove and then announced through
 * RaiseEvent. Collections are loaded on first access and cached in backing fields, and
 * UserTutorialDictionary is built alongside UserTutorialList and has to be kept in step with it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Cirrious.MvvmCross.ViewModels;
using EvdaFen.Data;
using EvdaFen.IO;
using UnityEngine;
using EvdaFen.Quest;
using LanteFen.Models.DB;
using EvdaFen.SelbeTia;

namespace LanteFen.Models {
	public abstract partial class BaseUserModel : MvxNotifyPropertyChanged, IQuestService {
		
		/// <summary>
		/// Only a started quest is changed: its NewQuest flag is cleared and saved, and
		/// NewDynamicQuestRead is raised. A finished quest is left as it is and raises nothing.
		/// </summary>
		public void ReadUserDynamicQuest(int userDynamicQuestId)
		{
			var userDynamicQuest = GetUserDynamicQuest(userDynamicQuestId);
			if (userDynamicQuest.State == QuestState.started.ToString())
			{
				userDynamicQuest.NewQuest = false;
				userDynamicQuest.Save();
				this.RaiseEvent(NewDynamicQuestRead, new NewDynamicQuestReadEventArgs {
					UserDynamicQuestId = userDynamicQuestId
				});
			}
		}

		/// <summary>
		/// Only the visible list is searched. States are compared as QuestState names stored as
		/// strings.
		/// </summary>
		public bool HasFinishedUserDynamicQuest()
		{
			return VisibleUserDynamicQuestList.Any(x => x.State == QuestState.finished.ToString());
		}

		public bool IsUserDynamicQuestFinished(int userDynamicQuestId)
		{
			var userDynamicQuest = GetUserDynamicQuest(userDynamicQuestId);
			return userDynamicQuest.State == QuestState.finished.ToString();
		}

		public void RaiseUserDynamicQuestFinished(int userDynamicQuestId)
		{
			this.RaiseEvent(UserDynamicQuestFinished, new UserDynamicQuestFinishedEventArgs {
				UserDynamicQuestId = userDynamicQuestId
			});
		}

		/// <summary>
		/// Compares the quantity the user has collected with the target quantity in the quest
		/// definition for the quest's type and stored UserLevel. For example, a target of 10 gives
		/// true at 10 and false at 9. A quest that is not started always gives false.
		/// </summary>
		public bool CanFinishUserDynamicQuest(int userDynamicQuestId)
		{
			var userDynamicQuest = GetUserDynamicQuest(userDynamicQuestId);
			if (userDynamicQuest.State == QuestState.started.ToString())
			{
				var dynamicQuest = GetDynamicQuest(userDynamicQuest.QuestType, userDynamicQuest.UserLevel);
				return userDynamicQuest.Quantity >= dynamicQuest.Quantity;
			}
			return false;
		}

		/// <summary>
		/// ReadUserDynamicQuest has to run before the state changes, because it only acts on
		/// started quests. Called after the change, it would not clear NewQuest or raise its event.
		/// </summary>
		public void FinishUserDynamicQuest(int userDynamicQuestId)
		{
			var userDynamicQuest = GetUserDynamicQuest(userDynamicQuestId);
			if (userDynamicQuest.State == QuestState.started.ToString())
			{
				ReadUserDynamicQuest(userDynamicQuestId);
				userDynamicQuest.State = QuestState.finished.ToString();
				userDynamicQuest.Save();

				RaiseUserDynamicQuestFinished(userDynamicQuestId);
			}
		}

		/// <summary>
		/// Only finished quests are rewarded. The record is deleted and removed from both in-memory
		/// lists before UserDynamicQuestRewarded is raised, so handlers no longer find it there.
		/// </summary>
		public void RewardUserDynamicQuest(int userDynamicQuestId)
		{
			var userDynamicQuest = GetUserDynamicQuest(userDynamicQuestId);
			if (userDynamicQuest.State == QuestState.finished.ToString())
			{
				userDynamicQuest.Remove();
				VisibleUserDynamicQuestList.Remove(userDynamicQuest);
				UserDynamicQuestList.Remove(userDynamicQuest);
				this.RaiseEvent(UserDynamicQuestRewarded, new UserDynamicQuestRewardedEventArgs {
					UserDynamicQuestId = userDynamicQuestId
				});
			}
		}
		
		/// <summary>
		/// Deletes every user quest whose unlock level is above the user's current level. For each
		/// quest that stays, it re-runs all eight requirement-adding methods.
		/// </summary>
		public void CheckIncorrectUserQuests()
		{
			// The loop goes over a copy because entries are removed from UserQuestList inside it.
			// Removing from the collection being enumerated would make foreach throw.
			foreach(var userQuest in new List<UserQuest>(UserQuestList))
			{
				if (GetQuest(userQuest.QuestId).UnlockLevel > UserData.UserLevel)
				{
					// remove
					userQuest.Remove();
					VisibleUserQuestList.Remove(userQuest);
					UserQuestList.Remove(userQuest);
				}
				else
				{
					// recheck the requirements of the quest
					AddUserQuestStructureRequirementByQuestId(userQuest.QuestId);
					AddUserQuestItemRequirementByQuestId(userQuest.QuestId);
					AddUserQuestMoveRequirementByQuestId(userQuest.QuestId);
					AddUserQuestRemoveRequirementByQuestId(userQuest.QuestId);
					AddUserQuestImoRequirementByQuestId(userQuest.QuestId);
					AddUserQuestEventRequirementByQuestId(userQuest.QuestId);
					AddUserQuestCurrencyRequirementByQuestId(userQuest.QuestId);
					AddUserQuestReadRequirementByQuestId(userQuest.QuestId);
				}
			}
		}
		
		/// <summary>
		/// Deletes every dynamic quest with no condition. The loop goes over a copy for the same
		/// reason as in CheckIncorrectUserQuests.
		/// </summary>
		public void CheckRemoveUserDynamicQuest()
		{
			foreach(var userDynamicQuest in new List<UserDynamicQuest>(UserDynamicQuestList))
			{
				// remove
				userDynamicQuest.Remove();
				VisibleUserDynamicQuestList.Remove(userDynamicQuest);
				UserDynamicQuestList.Remove(userDynamicQuest);
			}
		}
		
		
		#region UserTutorial
		
		public EventObject<UserTutorialStateChangedEventArgs> UserTutorialStateChanged
		{
			get
			{
				// The event object is created on first access and reused after that.
				return _userTutorialStateChanged ?? (_userTutorialStateChanged = new EventObject <UserTutorialStateChangedEventArgs>());
			}
		}
		
		[Preload]
		public IEnumerable <TutorialPrerequisite> TutorialPrerequisiteList
		{
			get
			{
				// Loaded once and then served from the cache.
				if (_tutorialPrerequisiteList == null)
				{
					_tutorialPrerequisiteList = GetTutorialPrerequisiteList();
				}
				return _tutorialPrerequisiteList;
			}
		}
		public TutorialPrerequisite GetTutorialPrerequisiteByTutorialId(TutorialId tutorialId)
		{
			TutorialPrerequisite tutorialPrerequisite = null;
			
			// Matches by the enum name as a string and returns the first match, or null when the
			// tutorial has no prerequisite row.
			tutorialPrerequisite = TutorialPrerequisiteList.FirstOrDefault(x => x.TutorialId == tutorialId.ToString());
			
			return tutorialPrerequisite;
		}
		
		public void UnlockUserTutorialByTutorialId(TutorialId tutorialId)
		{
			// Finds every tutorial that names this one as its required tutorial and rechecks each
			// of them for unlocking. Enum.Parse throws for a stored name that is not in
			// TutorialId.
			var list = TutorialPrerequisiteList.Where(x => x.RequiredTutorialId == tutorialId.ToString());
			foreach (var item in list)
			{
				CheckUserTutorialUnlocked(ParseEnum <TutorialId>(item.TutorialId));
			}
		}
		
		
		
		/// <summary>
		/// If no record exists yet, a locked one is created first. A locked tutorial is unlocked
		/// unless its prerequisite quest is missing or not rewarded, or its required tutorial is
		/// missing or not finished. A tutorial with no prerequisite row unlocks at once. Started
		/// and finished tutorials are left alone.
		/// </summary>
		public void CheckUserTutorialUnlocked(TutorialId tutorialId)
		{
			var userTutorial = GetUserTutorial(tutorialId);
			if (userTutorial == null)
			{
				userTutorial = new UserTutorial
				{
					TutorialId = tutorialId.ToString(),
					State = "locked"
				};
				userTutorial.Create();
				UserTutorialList.Add(userTutorial);
				// Reading UserTutorialList on the previous line builds the dictionary if it was
				// not loaded yet, so it is not null here. The key is new because the lookup
				// returned null.
				UserTutorialDictionary.Add(tutorialId.ToString(), userTutorial);
			}
			
			if (userTutorial.State == "locked")
			{
				var unlock = true;
				
				var tutorialPrerequisite = GetTutorialPrerequisiteByTutorialId(tutorialId);
				if (tutorialPrerequisite != null)
				{
					// A QuestId of zero or less means the tutorial has no quest condition.
					if (tutorialPrerequisite.QuestId > 0)
					{
						var userQuest = GetUserQuest(tutorialPrerequisite.QuestId);
						if (userQuest == null || userQuest.State != QuestState.rewarded.ToString())
						{
							unlock = false;
						}
					}
					
					// When the quest condition has already blocked the unlock, the
					// required-tutorial check is skipped.
					if (unlock && !string.IsNullOrEmpty(tutorialPrerequisite.RequiredTutorialId))
					{
						var userRequiredTutorial = GetUserTutorial(ParseEnum <TutorialId>(tutorialPrerequisite.RequiredTutorialId));
						if (userRequiredTutorial == null || userRequiredTutorial.State != "finished")
						{
							unlock = false;
						}
					}
				}
				if (unlock)
				{
					userTutorial.State = "started";
					userTutorial.Save();
					
					this.RaiseEvent(UserTutorialStateChanged, new UserTutorialStateChangedEventArgs {
						TutorialId = ParseEnum <TutorialId>(userTutorial.TutorialId),
						State = userTutorial.State
					});
					
					// For these two tutorials the spawn times are moved back by almost a full
					// period. For example, with CurrentGameTime 1000, SpawnPeriod 300 and
					// TweenInPeriod 20, the boat time becomes 701 and the guest time becomes 721.
					if (userTutorial.TutorialId == TutorialId.StoryIntroYouArrival.ToString() ||
					    userTutorial.TutorialId == TutorialId.GuestArrival.ToString())
					{
						var boatVehicle = GetVehicle("Boat", GetPierRating());
						// reset last spawn time
						UserData.BoatLastSpawnGameTime =
							CurrentGameTime - boatVehicle.SpawnPeriod + 1;
						UserData.GuestLastSpawnGameTime =
							CurrentGameTime - boatVehicle.SpawnPeriod + boatVehicle.TweenInPeriod + 1;
					}
				}
			}
		}
		
		
		
		
		
		public static T ParseEnum <T>(string value)
		{
			// The parse ignores case. Enum.Parse throws ArgumentException for an unknown name or
			// for a T that is not an enum.
			return (T) Enum.Parse(typeof(T), value, true);
		}
		
		/// <summary>
		/// Index keyed by the TutorialId string. It stays null until UserTutorialList is first
		/// read.
		/// </summary>
		private IDictionary <string, UserTutorial> UserTutorialDictionary { get; set; }
		
		[Preload]
		public ObservableCollection <UserTutorial> UserTutorialList
		{
			get
			{
				if (_userTutorialList == null)
				{
					_userTutorialList = new ObservableCollection <UserTutorial>(GetUserTutorialList());
					// The dictionary is built together with the list. ToDictionary throws if two
					// loaded rows share a TutorialId.
					UserTutorialDictionary = _userTutorialList.ToDictionary(x => x.TutorialId);
				}
				return _userTutorialList;
			}
		}
		
		public UserTutorial GetUserTutorial(TutorialId tutorialId)
		{
			// The scan through UserTutorialList loads both the list and the dictionary, so later
			// calls use the dictionary lookup. Returns null when no record exists.
			if (UserTutorialDictionary == null)
			{
				return UserTutorialList.FirstOrDefault(x => x.TutorialId == tutorialId.ToString());
			}
			UserTutorial userTutorial;
			return UserTutorialDictionary.TryGetValue(tutorialId.ToString(), out userTutorial) ? userTutorial : null;
		}
		
		public bool IsUserTutorialStarted(TutorialId tutorialId)
		{
			var userTutorial = GetUserTutorial(tutorialId);
			return userTutorial != null && userTutorial.State == "started";
		}
		
		public bool IsUserTutorialFinished(TutorialId tutorialId)
		{
			var userTutorial = GetUserTutorial(tutorialId);
			return userTutorial != null && userTutorial.State == "finished";
		}
		
		public bool IsTutorialEnded()
		{
			// The tutorial counts as ended once BuildRecource is finished. SkipBeginTutorial
			// raises a finished event for this same id.
			return IsUserTutorialFinished(TutorialId.BuildRecource);
		}

		/// <summary>
		/// Creates a locked record for each TutorialId value that has none, all inside one
		/// transaction. Values that already have records are left unchanged.
		/// </summary>
		public void AddAllTutorial()
		{
			TryRunInTransaction(() =>
			{
				// add all tutorials from enum
				foreach (var item in (TutorialId[]) Enum.GetValues(typeof(TutorialId)))
				{
					if (GetUserTutorial(item) == null)
					{
						var userTutorial = new UserTutorial
						{
							TutorialId = item.ToString(),
							State = "locked"
						};
						userTutorial.Create();
						UserTutorialList.Add(userTutorial);
						UserTutorialDictionary.Add(item.ToString(), userTutorial);
					}
				}
			});
		}
		/// <summary>
		/// Finishes every record whose id is not a TutorialId name, and every tutorial whose enum
		/// value is at or below StoryIntroEnd. This depends on the numeric order of TutorialId.
		/// </summary>
		public void SkipStoryIntro()
		{
			foreach (var item in this.UserTutorialList)
			{
				// Enum.IsDefined with a string is case-sensitive, while ParseEnum is not. Unknown
				// names are finished and skipped here, so ParseEnum never sees them.
				if (!Enum.IsDefined(typeof(TutorialId), item.TutorialId))			
				{
					item.State = "finished";
					item.Save();
					continue;
				}
				var tutorialId = ParseEnum <TutorialId>(item.TutorialId);
				// skip all story intro tutorials
				if((int)tutorialId <= (int)TutorialId.StoryIntroEnd)
				{
					item.State = "finished";
					item.Save();
				}
				
				// This character update is inside the loop, so it runs once for each tutorial
				// record, and not at all when the list is empty.
				var userCharacter = GetUserCharacterByName("You");
				userCharacter.HiddenByImo = false;
				userCharacter.Save();
			}
		}
		
		
		/// <summary>
		/// Works like SkipStoryIntro but uses the Tutorial1FactoryEnd threshold and runs inside a
		/// transaction. Afterwards it moves the spawn times back, raises BuildRecource as finished
		/// and commits.
		/// </summary>
		public void SkipBeginTutorial()
		{
			TryRunInTransaction(() =>
			{
				foreach(var item in this.UserTutorialList)
				{
					if (!Enum.IsDefined(typeof(TutorialId), item.TutorialId))			
					{
						item.State = "finished";
						item.Save();
						continue;
					}
					var tutorialId = ParseEnum<TutorialId>(item.TutorialId);
					// skip all beginning tutorials
					if((int)tutorialId <= (int)TutorialId.Tutorial1FactoryEnd)
					{
						item.State = "finished";
						item.Save();
					}	
				}
			});
				
			// With CurrentGameTime 1000, SpawnPeriod 300 and TweenInPeriod 20, the boat time
			// becomes 705 and the guest time becomes 725. The margin is 5 here, where
			// CheckUserTutorialUnlocked uses 1.
			var boatVehicle = GetVehicle("Boat", GetPierRating());
				
			// reset last spawn time
			UserData.BoatLastSpawnGameTime =
				CurrentGameTime - boatVehicle.SpawnPeriod + 5;
			UserData.GuestLastSpawnGameTime =
				CurrentGameTime - boatVehicle.SpawnPeriod + boatVehicle.TweenInPeriod + 5 ;
				
			this.RaiseEvent(UserTutorialStateChanged, new UserTutorialStateChangedEventArgs {
				TutorialId = TutorialId.BuildRecource,
				State = "finished"
			});
				
			CommitDatabase();
		}

		/// <summary>
		/// Puts both crafting tutorials back to locked, so CheckUserTutorialUnlocked can start them
		/// again. No state event is raised.
		/// </summary>
		public void ResetCraftTutorial()
		{
			TryRunInTransaction(() => {
				var userTutoriaList = GetUserTutorial(TutorialId.StartCraftTutorial);
				userTutoriaList.State = "locked";
				userTutoriaList.Save();

				userTutoriaList = GetUserTutorial(TutorialId.FactoryCrafting);
				userTutoriaList.State = "locked";
				userTutoriaList.Save();
			});
			CommitDatabase();
		}

		/// <summary>
		/// The finished event is raised inside the transaction, before CommitDatabase runs.
		/// </summary>
		public void SkipEventTutorial()
		{
			TryRunInTransaction(() => {
				var userTutoriaList = GetUserTutorial(TutorialId.StartEventTutorial);
				userTutoriaList.State = "finished";
				userTutoriaList.Save();

				this.RaiseEvent(UserTutorialStateChanged, new UserTutorialStateChangedEventArgs {
					TutorialId = TutorialId.StartEventTutorial,
					State = "finished"
				});
			});
			CommitDatabase();
		}

		/// <summary>
		/// Relocks the event tutorial without raising an event.
		/// </summary>
		public void ResetEventTutorial()
		{
			TryRunInTransaction(() => {
				var userTutoriaList = GetUserTutorial(TutorialId.StartEventTutorial);
				userTutoriaList.State = "locked";
				userTutoriaList.Save();
			});
			CommitDatabase();
		}

		/// <summary>
		/// Both crafting records are finished, but only one event is raised, for FactoryCrafting.
		/// </summary>
		public void SkipCraftTutorial()
		{
			TryRunInTransaction(() => {
				var userTutoriaList = GetUserTutorial(TutorialId.StartCraftTutorial);
				userTutoriaList.State = "finished";
				userTutoriaList.Save();

				userTutoriaList = GetUserTutorial(TutorialId.FactoryCrafting);
				userTutoriaList.State = "finished";
				userTutoriaList.Save();

				this.RaiseEvent(UserTutorialStateChanged, new UserTutorialStateChangedEventArgs {
					TutorialId = TutorialId.FactoryCrafting,
					State = "finished"
				});
			});
			CommitDatabase();
		}
		
		/// <summary>
		/// The tutorial has to be saved as finished before UnlockUserTutorialByTutorialId runs,
		/// because dependent tutorials unlock only when their required tutorial is finished. Unlike
		/// the skip and reset methods, this one does not call CommitDatabase.
		/// </summary>
		public void FinishUserTutorial(TutorialId tutorialId)
		{
			TryRunInTransaction(() =>
			{
				var userTutorial = GetUserTutorial(tutorialId);
				userTutorial.State = "finished";
				userTutorial.Save();
				
				RemoveImoTriggerByTutorialId(tutorialId);
				
				if (tutorialId == TutorialId.BuildRecource)
				{
					// Moves the spawn times back with the same +5 margin used by
					// SkipBeginTutorial.
					var boatVehicle = GetVehicle("Boat", GetPierRating());
					
					// reset last spawn time
					UserData.BoatLastSpawnGameTime =
						CurrentGameTime - boatVehicle.SpawnPeriod + 5;
					UserData.GuestLastSpawnGameTime =
						CurrentGameTime - boatVehicle.SpawnPeriod + boatVehicle.TweenInPeriod + 5;
				}
				
				this.RaiseEvent(UserTutorialStateChanged, new UserTutorialStateChangedEventArgs {
					TutorialId = ParseEnum <TutorialId>(userTutorial.TutorialId),
					State = userTutorial.State
				});
				
				UnlockUserTutorialByTutorialId(tutorialId);
			});
		}
		#endregion
		
		#region TutorialDialog
		
		[Preload]
		public IEnumerable <TutorialDialog> TutorialDialogList
		{
			get
			{
				// Loaded once and cached.
				if (_tutorialDialogList == null)
				{
					_tutorialDialogList = GetTutorialDialogList();
				}
				return _tutorialDialogList;
			}
		}
		
		public TutorialDialog GetTutorialDialog(string tutorialDialogName)
		{
			// Uses First, so a name with no match throws InvalidOperationException instead of
			// returning null.
			return TutorialDialogList.First(x => x.TutorialDialogName == tutorialDialogName);
		}          
		
		#endregion
		
		#region SelbeTia Quest
		
		public List <ClientQuestData> InitialSelbeTiaQuestList
		{
			get
			{
				// The result is cached either way. When cross-promo is disabled, an empty list is
				// cached and is not fetched again later.
				if (_initialSelbeTiaQuestList == null)
				{
					// fetch quest data
					if (FeatureSwitch.CurrentSettings.EnableCrossPromo)
					{
						_initialSelbeTiaQuestList = CrossPromoService.GetInitialQuestList();
					}
					else
					{
						_initialSelbeTiaQuestList = new List <ClientQuestData>();
					}
				}
				return _initialSelbeTiaQuestList;
			}
		}
		
		public ClientQuestData GetInitialSelbeTiaQuest(int questId)
		{
			// Returns null when no quest has this id.
			return InitialSelbeTiaQuestList.FirstOrDefault(x => x.QuestId == questId);
		}
		
		public List <ClientQuestData> TargetSelbeTiaQuestList
		{
			get
			{
				// Cached like InitialSelbeTiaQuestList. The callbacks in the finish methods
				// replace this field with a fresh list.
				if (_targetSelbeTiaQuestList == null)
				{
					// fetch quest data
					if (FeatureSwitch.CurrentSettings.EnableCrossPromo)
					{
						_targetSelbeTiaQuestList = CrossPromoService.GetAcceptedQuestList(true);
					}
					else
					{
						_targetSelbeTiaQuestList = new List <ClientQuestData>();
					}
				}
				return _targetSelbeTiaQuestList;
			}
		}
		
		public ClientQuestData GetTargetSelbeTiaQuest(int questId)
		{
			// Returns null when no quest has this id.
			return TargetSelbeTiaQuestList.FirstOrDefault(x => x.QuestId == questId);
		}
		
		public CrossPromoService CrossPromoService
		{
			get
			{
				if (_crossPromoService == null)
				{
					// Resolved once from the MvvmCross container and then kept.
					_crossPromoService = Cirrious.CrossCore.Mvx.Resolve <CrossPromoService>();
				}
				return _crossPromoService;
			}
		}
		
		public void RaiseInitialSelbeTiaQuestFinished(int initialSelbeTiaQuestId)
		{
			// Does nothing while cross-promo is disabled.
			if (!FeatureSwitch.CurrentSettings.EnableCrossPromo)
			{
				return;
			}
			
			this.RaiseEvent(InitialSelbeTiaQuestFinished, new InitialSelbeTiaQuestFinishedEventArgs {
				InitialSelbeTiaQuestId = initialSelbeTiaQuestId
			});
		}
		
		public void RewardInitialSelbeTiaQuest(int initialSelbeTiaQuestId)
		{
			if (!FeatureSwitch.CurrentSettings.EnableCrossPromo)
			{
				return;
			}
			
			var initialSelbeTiaQuest = GetInitialSelbeTiaQuest(initialSelbeTiaQuestId);
			// Only a completed quest is rewarded. The rewarded event is raised straight away,
			// without waiting for the server callback that refreshes the cached list.
			if (initialSelbeTiaQuest.QuestState == "completed")
			{
				CrossPromoService.RewardQuest(initialSelbeTiaQuest.QuestId, success =>
				{
					// fetch quest list which will be changed by server after reward
					_initialSelbeTiaQuestList = CrossPromoService.GetInitialQuestList();
				});                                                                
				
				this.RaiseEvent(InitialSelbeTiaQuestRewarded, new InitialSelbeTiaQuestRewardedEventArgs {
					InitialSelbeTiaQuestId = initialSelbeTiaQuestId
				});
			}
		}
		
		public void CheckTargetSelbeTiaQuestFinishedByQuestId(int questId)
		{
			if (!FeatureSwitch.CurrentSettings.EnableCrossPromo)
			{
				return;
			}
			
			// Matches on TargetClientQuestId, the local quest id. FinishQuest is sent with the
			// cross-promo QuestId, and FinishEvent is sent with the local id.
			var quest = TargetSelbeTiaQuestList.FirstOrDefault(x => x.TargetClientQuestId == questId);
			
			// Only accepted quests are finished, so a quest the server has already moved out of
			// that state is not sent again.
			if (quest != null && quest.QuestState == "accepted")
			{
				CrossPromoService.FinishQuest(quest.QuestId, success =>
				{
					// fetch quest list which will be changed by server after finish
					_targetSelbeTiaQuestList = CrossPromoService.GetAcceptedQuestList(true);
				});
				
				CrossPromoService.FinishEvent(CrossPromoService.CrossPromoEventState.EVENT_FINISH_TARGET_QUEST, quest.TargetClientQuestId, success => {});
			}
		}
		
		/// <summary>
		/// Finishes every accepted target quest whose local quest is finished or rewarded.
		/// </summary>
		public void CheckAllTargetSelbeTiaQuestFinished()
		{
			if (!FeatureSwitch.CurrentSettings.EnableCrossPromo)
			{
				return;
			}
			
			// The loop keeps the list it started with, so a callback that replaces the field does
			// not disturb the enumeration.
			foreach(var quest in TargetSelbeTiaQuestList)
			{
				if (quest != null && quest.QuestState == "accepted")
				{
					var userQuest = GetUserQuest(quest.TargetClientQuestId);
					if (userQuest!= null)
					{
						if (userQuest.State == QuestState.finished.ToString() || userQuest.State == QuestState.rewarded.ToString())
						{
							CrossPromoService.FinishQuest(quest.QuestId, success =>
							{
								// fetch quest list which will be changed by server after finish
								_targetSelbeTiaQuestList = CrossPromoService.GetAcceptedQuestList(true);
							});
							
							CrossPromoService.FinishEvent(CrossPromoService.CrossPromoEventState.EVENT_FINISH_TARGET_QUEST, quest.TargetClientQuestId, success => {});
						}
					}
				}
			}
		}
		
		#endregion
		
		#region SessionConfig
		/// <summary>
		/// Reads the whole SessionConfig table on first access and caches it.
		/// </summary>
		[Preload]
		public IEnumerable <SessionConfig> SessionConfigList
		{
			get
			{
				if (_sessionConfig == null)
				{
					_sessionConfig = Connection.Table <SessionConfig>().ToList();
				}
				return _sessionConfig;
			}
		}
		
		public int GetOrderBoatRawItemBaseEffortValue(int sessionId)
		{
			// Returns 0 when no config has this session id. The other effort getters follow the
			// same rule.
			var sessionConfig = SessionConfigList.FirstOrDefault(x => x.SessionConfigId == sessionId);
			return sessionConfig != null ? sessionConfig.BoatRawItemBaseEffortValue : 0;
		}
		
		public int GetOrderBoatCraftItemBaseEffortValue(int sessionId)
		{
			var sessionConfig = SessionConfigList.FirstOrDefault(x => x.SessionConfigId == sessionId);
			return sessionConfig != null ? sessionConfig.BoatCraftItemBaseEffortValue : 0;
		}
		
		public int GetGuestItemMaxEffortValue(int sessionId)
		{
			var sessionConfig = SessionConfigList.FirstOrDefault(x => x.SessionConfigId == sessionId);
			return sessionConfig != null ? sessionConfig.GuestItemMaxEffortValue : 0;
		}          
		
		public int GetGuestItemMinEffortValue(int sessionId)
		{
			
			// Same lookup as the other getters. A missing session gives a minimum of 0.
			var sessionConfig = SessionConfigList.FirstOrDefault(x => x.SessionConfigId == sessionId);
			return sessionConfig != null ? sessionConfig.GuestItemMinEffortValue : 0;
		}       
		
		public int GetMarketItemMaxEffortValue(int sessionId)
		{
			var sessionConfig = SessionConfigList.FirstOrDefault(x => x.SessionConfigId == sessionId);
			// Returns 0 when no config has this session id.
			return sessionConfig != null ? sessionConfig.MarketItemMaxEffortValue : 0;
		}          
		
		public int GetMarketItemMinEffortValue(int sessionId)
		{
			var sessionConfig = SessionConfigList.FirstOrDefault(x => x.SessionConfigId == sessionId);
			return sessionConfig != null ? sessionConfig.MarketItemMinEffortValue : 0;
		}
		#endregion
	}
}
