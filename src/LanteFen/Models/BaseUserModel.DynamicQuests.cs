/*
 * Spawns and removes ImoTriggers, and creates, shows and advances the user's dynamic quests. An
 * ImoTrigger either places a structure or a character at a named ImoSpot when a map cutscene,
 * quest, tile group or tutorial matches its appear or disappear field. A character that already
 * exists is hidden while the trigger's copy is shown, and is shown again on removal. Quest data
 * sits in lazily filled caches. VisibleUserDynamicQuestList is built once from
 * UserDynamicQuestList and must then be kept in step by hand. A new quest is created "enabled" and
 * only becomes visible once CheckUserDynamicQuestBecomeVisible sees its start time reached;
 * UpdateUserDynamicQuestByType then adds progress and finishes quests that qualify.
 */
#define EVDAFEN_DEBUG_TRACE

using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.ViewModels;
using Debug=UnityEngine.Debug;
using EvdaFen.Data;
using EvdaFen.IO;
using EvdaFen.Quest;
using LanteFen.Models.DB;
using Action=System.Action;
using Random=System.Random;

namespace LanteFen.Models
{
// ReSharper disable ConvertToConstant.Local
// ReSharper disable RedundantStringFormatCall
	public abstract partial class BaseUserModel : MvxNotifyPropertyChanged, INotifyPropertyChanged, IQuestService
	{
		#region ImoTrigger

		/// <summary>
		/// QuestIdがクエスト開始後キャラクター会話後に表示解除されるImoTriggerを取得する。
		/// </summary>
		/// <param name="questId">QuestId</param>
		/// <returns></returns>
		public IEnumerable<ImoTrigger> GetImoTriggerByDisappearQuestIdAfterStartDialog(int questId)
		{
			// Returns a lazy Where query over ImoTriggerList, so the filter runs again on each
			// enumeration.
			return ImoTriggerList.Where(x => x.DisappearQuestIdAfterStartDialog == questId);
		}

		public IEnumerable<ImoTrigger> GetImoTriggerByTutorialId(TutorialId disappearTutorialId)
		{
			// DisappearTutorialId is a string compared with the enum member's name, so the stored
			// value must spell that member name exactly.
			return ImoTriggerList.Where(x => x.DisappearTutorialId == disappearTutorialId.ToString());
		}

		/// <summary>
		/// AppearMapCutsceneNameで指定された登場条件がマッチするImoTriggerを表示する。
		/// </summary>
		/// <param name="mapCutsceneName">マップカットシーン名</param>
		public void AddImoTriggerByMapCutsceneName(string mapCutsceneName)
		{
			// The lookup below uses the resolved cutscene's MapCutsceneName rather than the
			// argument.
			var mapCutscene = GetMapCutscene(mapCutsceneName);

// ReSharper disable PossibleMultipleEnumeration
			var imoTriggers = GetImoTriggerByAppearMapCutsceneName(mapCutscene.MapCutsceneName);
			// Set when at least one added trigger has FinishEndMapCutscene; in that case this
			// method does not finish the cutscene itself.
			bool hasEnd = false;
			foreach (var imoTrigger in imoTriggers)
			{
				// Every matching trigger is added whether or not it ends the cutscene; the query
				// is enumerated only once here.
				AddImoTrigger(imoTrigger);

				if (imoTrigger.FinishEndMapCutscene)
				{
					hasEnd = true;
				}
			}
// ReSharper restore PossibleMultipleEnumeration

			if (!hasEnd)
			{
				// With no matching triggers, or none flagged to end it, the cutscene is finished
				// right after the triggers are placed.
				FinishMapCutscene(mapCutsceneName);
			}
		}

		/// <summary>
		/// AppearQuestIdで指定された登場条件がマッチするImoTriggerを表示する。
		/// </summary>
		/// <param name="questId">QuestId</param>
		public void AddImoTriggerByQuestId(int questId)
		{
			// Unlike the map-cutscene variant, this variant never finishes anything; it only
			// places the matching triggers.
			var imoTriggers = GetImoTriggerByAppearQuestId(questId);

			foreach (var imoTrigger in imoTriggers)
			{
				AddImoTrigger(imoTrigger);
			}
		}

		/// <summary>
		/// AppearTileGroupIdで指定された登場条件がマッチするImoTriggerを表示する。
		/// </summary>
		/// <param name="tileGroupId">TileGroupId</param>
		public void AddImoTriggerByTileGroupId(int tileGroupId)
		{
			var imoTriggers = GetImoTriggerByAppearTileGroupId(tileGroupId);

			foreach (var imoTrigger in imoTriggers)
			{
				AddImoTrigger(imoTrigger);
			}
		}

		/// <summary>
		/// ImoTriggerの条件に従って、起こるアクションの表示を追加する
		/// </summary>
		/// <param name="imoTrigger"></param>
		public void AddImoTrigger(ImoTrigger imoTrigger)
		{
			// Name lookup uses FirstOrDefault, so an unknown spot name gives null, and both
			// branches below read the start spot's position.
			var startImoSpot = GetImoSpot(imoTrigger.StartImoSpotName);
			var finishImoSpot = GetImoSpot(imoTrigger.FinishImoSpotName);

			// StructureId is checked first, so a trigger with both a structure and a character
			// only places the structure.
			if (imoTrigger.StructureId > 0)
			{
				var structure = GetStructure(imoTrigger.StructureId);
				if (structure.StructureType == "imo_structure")
				{
					// Rotation is turned into quarter turns by dividing by 90 and truncating: 270
					// gives 3 and 135 gives 1.
					UserStructure userStructure = CreateUserStructure(imoTrigger.StructureId, startImoSpot.PositionX, startImoSpot.PositionZ, (int)(imoTrigger.Rotation / 90), false);
					userStructure.ImoTriggerId = imoTrigger.ImoTriggerId;
					// The structure is created and linked to this trigger before it is added to
					// the data structures; RemoveImoTrigger finds it again by that ImoTriggerId.
					userStructure.Create();

					AddUserStructureToDataStructures(userStructure);
				}
				else if (structure.StructureType == "landmark")
				{
					// landmarkは建築する必要がない建物なので、既に存在する場合にBuildingを追加して表示する

// ReSharper disable UseObjectOrCollectionInitializer
					UserStructure userStructure = GetUserStructure(imoTrigger.StructureId, 1, string.Empty, 0.0f);
// ReSharper restore UseObjectOrCollectionInitializer
					userStructure.ImoTriggerId = imoTrigger.ImoTriggerId;
					// Only the ImoTriggerId link is persisted for a landmark; RemoveImoTrigger
					// resets it to 0 rather than removing the structure.
					userStructure.Save();
				}
			}
			else if (imoTrigger.CharacterId > 0)
			{
				var character = GetCharacter(imoTrigger.CharacterId);
				// Looked up by name, so any existing character of the same kind is hidden while
				// the trigger's copy is shown.
				UserCharacter userCharacter = GetUserCharacterByName(character.CharacterName);

				// UserCharacterが存在していたらそれを非表示にして作り直す
				if (userCharacter != null)
				{
					// Holding UpdateLock keeps the flag, action change and Save together for other
					// code that takes the same lock.
					lock (userCharacter.UpdateLock)
					{
						userCharacter.HiddenByImo = true;

						// 仕事中なら仕事を終了する
						if (userCharacter.ActionType != "idle" && userCharacter.ActionType != "leaving")
						{
							// A character working at a structure spot is released from it;
							// otherwise its action is reset directly.
							var employee = GetUserStructureSpotByUserCharacterId(userCharacter.UserCharacterId);
							if (employee != null)
							{
								FreeUserStructureSpot(employee);
							}
							else
							{
								// ゲスト系は滞在時間が満了したらleavingにする
								if (userCharacter.RemainStayingTime == 0 && character.CharacterType == "guest")
								{
									// A guest whose stay has run out (RemainStayingTime 0) is sent
									// "leaving"; every other working character goes back to
									// "idle".
									UpdateUserCharacter(userCharacter.UserCharacterId, "leaving", 0, 0);
								}
								else
								{
									UpdateUserCharacter(userCharacter.UserCharacterId, "idle", 0, 0);
								}

								// Serving time is only cleared in the branch without a structure
								// spot.
								userCharacter.RemainServingTime = 0;
							}
						}

						// Saved even when the character was already idle, so HiddenByImo is always
						// persisted.
						userCharacter.Save();
					}
				}

				// 再作成してImoTriggerに新規作成したUserCharacterを関連付ける
				userCharacter = AddUserCharacter(imoTrigger.CharacterId);

				// 最初の座標はスポットに置く
				userCharacter.PositionX = startImoSpot.PositionX;
				// The character starts on the trigger's start spot, in X and Z only.
				userCharacter.PositionZ = startImoSpot.PositionZ;

				if (imoTrigger.StartImoSpotName == "IS_pier_entrance_spot")
				{
					// Only X is overridden for this spot; Z stays at the spot's value.
					userCharacter.PositionX = 22.5f;    // 足場補正
				}
				// Characters keep the raw rotation value, unlike structures, which receive quarter
				// turns.
				userCharacter.Rotation = imoTrigger.Rotation;

				// MapCutsceneがあった場合はネットワーク切断していたらスキップしてしまうフラグを立てておく。
				userCharacter.DuringMapCutscene = !string.IsNullOrEmpty(imoTrigger.AppearMapCutsceneName);

				// This link is what RemoveImoTrigger uses to find and remove this character.
				userCharacter.ImoTriggerId = imoTrigger.ImoTriggerId;
				userCharacter.Create();

				// The new character is created first and then added to the in-memory list.
				UserCharacterList.Add(userCharacter);
			}
		}

		/// <summary>
		/// DisappearMapCutsceneNameで指定された非表示条件がマッチするImoTriggerを追加済みの場合に表示を解除する。
		/// </summary>
		/// <param name="mapCutsceneName">マップカットシーン名</param>
		public void RemoveImoTriggerByMapCutsceneName(string mapCutsceneName)
		{
			// The resolved cutscene name drives the lookup, as in AddImoTriggerByMapCutsceneName.
			var mapCutscene = GetMapCutscene(mapCutsceneName);

// ReSharper disable PossibleMultipleEnumeration
			var imoTriggers = GetImoTriggerByDisappearMapCutsceneName(mapCutscene.MapCutsceneName);

			foreach (var imoTrigger in imoTriggers)
			{
				// Removal never finishes a map cutscene, unlike the add path.
				RemoveImoTrigger(imoTrigger);
			}
// ReSharper restore PossibleMultipleEnumeration
		}

		/// <summary>
		/// DisappearQuestIdで指定された非表示条件がマッチするImoTriggerを追加済みの場合に表示を解除する。
		/// </summary>
		/// <param name="questId">QuestId</param>
		public void RemoveImoTriggerByQuestId(int questId)
		{
			var imoTriggers = GetImoTriggerByDisappearQuestId(questId);

			foreach (var imoTrigger in imoTriggers)
			{
				RemoveImoTrigger(imoTrigger);
			}
		}

		/// <summary>
		/// DisappearQuestIdAfterStartDialogで指定された非表示条件がマッチするImoTriggerを追加済みの場合に表示を解除する。
		/// </summary>
		/// <param name="questId">QuestId</param>
		public void RemoveImoTriggerAfterQuestStartDialog(int questId)
		{
			// All removals for this quest run inside one TryRunInTransaction call; the other
			// Remove variants do not wrap theirs.
			TryRunInTransaction(() =>
			{
				var imoTriggers = GetImoTriggerByDisappearQuestIdAfterStartDialog(questId);

				foreach (var imoTrigger in imoTriggers)
				{
					RemoveImoTrigger(imoTrigger);
				}
			});
		}

		public void RemoveImoTriggerByTutorialId(TutorialId tutorialId)
		{
			// Matched by enum name, as in GetImoTriggerByTutorialId.
			var imoTriggers = GetImoTriggerByTutorialId(tutorialId);

			foreach (var imoTrigger in imoTriggers)
			{
				RemoveImoTrigger(imoTrigger);
			}
		}

		/// <summary>
		/// ImoTriggerの条件に従って、起こるアクションを非表示にして削除する
		/// </summary>
		/// <param name="imoTrigger"></param>
		public void RemoveImoTrigger(ImoTrigger imoTrigger)
		{
			// Same precedence as AddImoTrigger: structure first, then character.
			if (imoTrigger.StructureId > 0)
			{
				var structure = GetStructure(imoTrigger.StructureId);

				// Looked up by trigger id before the structure type is known, so both branches
				// share the result.
				UserStructure userStructure = GetUserStructureByImoTriggerId(imoTrigger.ImoTriggerId);

				if (structure.StructureType == "imo_structure")
				{
					// UserStructureはリムーブする必要がある
					if (userStructure != null && userStructure.ImoTriggerId == imoTrigger.ImoTriggerId)
					{
						// An imo_structure exists only because of its trigger, so it is removed
						// outright.
						RemoveUserStructure(userStructure.UserStructureId);
					}
				}
				else if (structure.StructureType == "landmark")
				{
					// landmarkは建築する必要がない建物なので、Buildingを表示解除して非表示にする
					if (userStructure != null)
					{
						// A landmark stays in place; resetting ImoTriggerId to 0 unlinks it from
						// the trigger.
						userStructure.ImoTriggerId = 0;
						userStructure.Save();
					}
				}
			}
			else if (imoTrigger.CharacterId > 0)
			{
				UserCharacter userCharacter = GetUserCharacterByImoTrigger(imoTrigger.ImoTriggerId);
				if (userCharacter != null)
				{
					// Removes the character that AddImoTrigger created for this trigger, if it
					// still exists.
					RemoveUserCharacter(userCharacter.UserCharacterId);
				}

				// リムーブ前と同じキャラが他にImoTriggerに登録されていないか。
				var character = GetCharacter(imoTrigger.CharacterId);
				// After removal, any remaining same-name character is the one hidden when the
				// trigger was added.
				userCharacter = GetUserCharacterByName(character.CharacterName);

				// UserCharacterが存在していたらそれを再表示する
				if (userCharacter != null && !HasImoCharacterByName(character.CharacterName))
				{
					lock (userCharacter.UpdateLock)
					{
						userCharacter.HiddenByImo = false;

						// It is only shown again when HasImoCharacterByName finds no other trigger
						// character with that name, so overlapping triggers keep it hidden.
						userCharacter.Save();
					}
				}
			}
		}

		#endregion    // ImoTrigger

		/// <summary>
		/// ゲーム内アクションの追加済みのデータマネージャからゲーム内アクション情報を取得する
		/// </summary>
		/// <returns></returns>
		[Preload]
		public IEnumerable<ImoSpot> ImoSpotList
		{
			get
			{
				// Loaded on first access and kept afterwards; nothing here refreshes the cache.
				if (_imoSpotList == null)
				{
					_imoSpotList = GetImoSpotList();
				}
				return _imoSpotList;
			}
		}

		/// <summary>
		/// ImoSpotIdからImoSpotを返す。
		/// </summary>
		/// <param name="imoSpotId"></param>
		/// <returns></returns>
		public ImoSpot GetImoSpot(int imoSpotId)
		{
			// First throws when no spot has this id, while the name overload below returns null.
			return ImoSpotList.First(x => x.ImoSpotId == imoSpotId);
		}

		/// <summary>
		/// ImoSpotNameからImoSpotを返す。
		/// </summary>
		/// <param name="imoSpotName"></param>
		/// <returns></returns>
		public ImoSpot GetImoSpot(string imoSpotName)
		{
			return ImoSpotList.FirstOrDefault(x => x.ImoSpotName == imoSpotName);
		}

		#region クエスト内容

		public EventObject<UserDynamicQuestAddedEventArgs> UserDynamicQuestAdded
		{
			// Each event object is created on first access, and that same instance is returned
			// from then on.
			get { return _UserDynamicQuestAdded ?? (_UserDynamicQuestAdded = new EventObject<UserDynamicQuestAddedEventArgs>()); }
		}

		public EventObject<UserDynamicQuestFinishedEventArgs> UserDynamicQuestFinished
		{
			get { return _UserDynamicQuestFinished ?? (_UserDynamicQuestFinished = new EventObject<UserDynamicQuestFinishedEventArgs>()); }
		}

		public EventObject<UserDynamicQuestRewardedEventArgs> UserDynamicQuestRewarded
		{
			get { return _UserDynamicQuestRewarded ?? (_UserDynamicQuestRewarded = new EventObject<UserDynamicQuestRewardedEventArgs>()); }
		}

		public EventObject<InitialSelbeTiaQuestFinishedEventArgs> InitialSelbeTiaQuestFinished
		{
			get { return _InitialSelbeTiaQuestFinished ?? (_InitialSelbeTiaQuestFinished = new EventObject<InitialSelbeTiaQuestFinishedEventArgs>()); }
		}

		public EventObject<InitialSelbeTiaQuestRewardedEventArgs> InitialSelbeTiaQuestRewarded
		{
			get { return _InitialSelbeTiaQuestRewarded ?? (_InitialSelbeTiaQuestRewarded = new EventObject<InitialSelbeTiaQuestRewardedEventArgs>()); }
		}

		public EventObject<NewDynamicQuestReadEventArgs> NewDynamicQuestRead
		{
			get { return _NewDynamicQuestRead ?? (_NewDynamicQuestRead = new EventObject<NewDynamicQuestReadEventArgs>()); }
		}

	#region Cache

		/// <summary>
		/// ゲーム内アクションの追加済みのデータマネージャからゲーム内アクション情報を取得する
		/// </summary>
		/// <returns></returns>
		[Preload]
		public IEnumerable<DynamicQuest> DynamicQuestList
		{
			get
			{
				if (_dynamicQuestList == null)
				{
					// Cached on first access like the other lists in this region.
					_dynamicQuestList = GetDynamicQuestList();
				}
				return _dynamicQuestList;
			}
		}

		/// <summary>
		/// ゲーム内アクションの追加済みのデータマネージャからゲーム内アクション情報を取得する
		/// </summary>
		/// <returns></returns>
		[Preload]
		public IEnumerable<DynamicQuestTemplate> DynamicQuestTemplateList
		{
			get
			{
				if (_dynamicQuestTemplateList == null)
				{
					_dynamicQuestTemplateList = GetDynamicQuestTemplateList();
				}
				return _dynamicQuestTemplateList;
			}
		}

		[Preload]
		public ObservableCollection<UserDynamicQuest> UserDynamicQuestList
		{
			get
			{
				if (_userDynamicQuestList == null)
				{
					var userDynamicQuestList = GetUserDynamicQuestList();
					// Wrapping the loaded list in an ObservableCollection lets bound views see
					// later Add and Remove calls.
					_userDynamicQuestList = new ObservableCollection<UserDynamicQuest>(userDynamicQuestList);
				}
				return _userDynamicQuestList;
			}
		}

		[Preload]
		public ObservableCollection<UserDynamicQuest> VisibleUserDynamicQuestList
		{
			get
			{
				if (_visibleUserDynamicQuestList == null)
				{
					// The visible list leaves out quests still "enabled" (not yet started) and
					// rewarded ones. It is a snapshot taken on first access, and later changes
					// come only from explicit Add and Remove calls.
					_visibleUserDynamicQuestList = new ObservableCollection<UserDynamicQuest>(UserDynamicQuestList.Where(x => x.State != "enabled" && x.State != QuestState.rewarded.ToString()));
				}
				return _visibleUserDynamicQuestList;
			}
		}

	#endregion	// Cache

		public DynamicQuest GetDynamicQuest(string questType, int userLevel)
		{
			// Takes the entry with the highest UserLevel not above userLevel: with entries at
			// levels 1, 5 and 10 and userLevel 7, the level-5 entry is returned. First throws when
			// none qualifies.
			return DynamicQuestList
					.Where(x => x.QuestType == questType)
					.OrderByDescending(x => x.UserLevel)
					.Where(x => x.UserLevel <= userLevel)
					.First();
		}

		public DynamicQuestTemplate GetDynamicQuestTemplate(int dynamicQuestTemplateId)
		{
			return DynamicQuestTemplateList
				.First(x => x.DynamicQuestTemplateId == dynamicQuestTemplateId);
		}

		public DynamicQuestTemplate GetDynamicQuestTemplate(string questType, int userLevel)
		{
			var array = DynamicQuestTemplateList.Where(x => x.QuestType == questType).ToArray();
			// Picks a template of this quest type at random, each with equal chance; with none,
			// Next(0) gives 0 and ElementAt throws.
			return array.ElementAt(_random.Next(array.Count()));
		}

		public UserDynamicQuest GetUserDynamicQuest(int userDynamicQuestId)
		{
			// Returns null for an unknown id.
			return UserDynamicQuestList.FirstOrDefault(x => x.UserDynamicQuestId == userDynamicQuestId);
		}

		/// <summary>
		/// ユーザ動的クエストのクエストタイトルを取得する
		/// </summary>
		/// <param name="userDynamicQuestId">ユーザ動的クエストID</param>
		/// <returns>ユーザ動的クエストのクエストタイトル</returns>
		public string GetUserDynamicQuestFormattedTitle(int userDynamicQuestId)
		{
			var userDynamicQuest = GetUserDynamicQuest(userDynamicQuestId);

			var dynamicQuestTemplate = GetDynamicQuestTemplate(userDynamicQuest.DynamicQuestTemplateId);

			string clearTitle = dynamicQuestTemplate.QuestTitle;
			// The {item} placeholder is filled with the item's plural name only when an item is
			// set; otherwise the template title is returned unchanged.
			if (userDynamicQuest.ItemId > 0)
			{
				var item = GetItem(userDynamicQuest.ItemId);
				clearTitle = clearTitle.Replace("{item}", item.PluralName);
			}

			return clearTitle;
		}

		public void AddUserDynamicQuests()
		{
		}

		public bool AddUserDynamicQuest()
		{
			return true;
		}

		/// <summary>
		/// ユーザ動的クエストを削除する
		/// </summary>
		/// <param name="userDynamicQuestId">ユーザ動的クエストID</param>
		public void RemoveUserDynamicQuest(int userDynamicQuestId)
		{
			Mvx.TaggedTrace("UserDynamicQuest", "Remove Dynamic Quest=" + userDynamicQuestId);
			var userDynamicQuest = GetUserDynamicQuest(userDynamicQuestId);
			if (userDynamicQuest != null)
			{
				// The record is removed first, then the quest is taken out of both collections.
				userDynamicQuest.Remove();
				VisibleUserDynamicQuestList.Remove(userDynamicQuest);
				UserDynamicQuestList.Remove(userDynamicQuest);
			}
		}

		/// <summary>
		/// ユーザ動的クエストを作成する
		/// </summary>
		/// <param name="questTypes">クエストタイプ</param>
		/// <param name="userLevel">ユーザレベル</param>
		/// <returns>ユーザ動的クエスト</returns>
		private UserDynamicQuest CreateUserDynamicQuest(List<string> questTypes, int userLevel)
		{
			// Picks a quest type at random and drops it from the caller's list when no item fits
			// it, then tries again. The method returns null once every type has been dropped.
			int itemId;
			string questType;
			bool found;
			do
			{
				if (!questTypes.Any())
				{
					return null;
				}

				var index = _random.Next(questTypes.Count());
				questType = questTypes.ElementAt(index);
				found = GetItemForDynamicQuestType(questType, userLevel, out itemId);
				if (!found)
				{
					questTypes.Remove(questType);
				}
			} while (!found);

			var dynamicQuest = GetDynamicQuest(questType, userLevel);

			var dynamicQuestTemplate = GetDynamicQuestTemplate(questType, userLevel);
			// NextDouble is in [0,1), so a TimeLimitedChance of 0.25 makes about one quest in four
			// time-limited; 0 never does and 1 always does.
			var timeLimited = _random.NextDouble() < dynamicQuest.TimeLimitedChance;
			var questPeriod = dynamicQuest.QuestPeriod;
			// The quest starts 10 game-time units from now. With current time 100 and period 50,
			// it starts at 110 and ends at 160.
			var currentGameTime = CurrentGameTime + 10f;

			var userDynamicQuest = new UserDynamicQuest
			{
				DynamicQuestTemplateId = dynamicQuestTemplate.DynamicQuestTemplateId,
				QuestType = questType,
				UserLevel = userLevel,
				ItemId = itemId,
				Quantity = 0,
				State = "enabled",
				NewQuest = true,
				TimeLimited = timeLimited,
				QuestStartGameTime = currentGameTime,
				QuestEndGameTime = currentGameTime + questPeriod,
			};

			// Returned unsaved and not in any list; the "enabled" state keeps it out of the
			// visible list until its start time is reached.
			return userDynamicQuest;
		}

		/// <summary>
		/// give型クエストに必要なアイテムの値段を取得する。
		/// </summary>
		/// <param name="userDynamicQuestId"></param>
		/// <returns></returns>
		public int GetGiveQuestRewardCoin(int userDynamicQuestId)
		{
			var userDynamicQuest = GetUserDynamicQuest(userDynamicQuestId);

			// Only give quests have a coin reward; a missing quest or any other type yields 0.
			if (userDynamicQuest != null && userDynamicQuest.QuestType == "give")
			{
				var dynamicQuest = GetDynamicQuest(userDynamicQuest.QuestType, userDynamicQuest.UserLevel);
				var item = GetItem(userDynamicQuest.ItemId);

				// Uses the definition's Quantity, not the user's progress, and truncates the
				// result: multiplier 1.5, quantity 3 and sell price 20 give 90.
				return (int)(dynamicQuest.GiveQuestRewardCoinMultiplier * dynamicQuest.Quantity * item.SellCoin);
			}

			return 0;
		}

		/// <summary>
		/// ユーザ動的クエストの表示を更新する
		/// </summary>
		/// <param name="userDynamicQuestId">ユーザ動的クエストID</param>
		public void CheckUserDynamicQuestBecomeVisible(int userDynamicQuestId)
		{
			var userDynamicQuest = GetUserDynamicQuest(userDynamicQuestId);

			// 開始時刻になっていたら有効クエストに入れる
			if (userDynamicQuest.State == "enabled" && userDynamicQuest.QuestStartGameTime <= CurrentGameTime)
			{
				Mvx.TaggedTrace("UserDynamicQuest", "Start Dynamic Quest={0},{1}<={2}", userDynamicQuestId, userDynamicQuest.QuestStartGameTime, CurrentGameTime);

				// Only "enabled" quests pass, so repeated calls never add the same quest to the
				// visible list twice.
				userDynamicQuest.State = QuestState.started.ToString();
				userDynamicQuest.Save();

				VisibleUserDynamicQuestList.Add(userDynamicQuest);

				// The event is raised after the state is saved and the quest is added to the
				// visible list.
				this.RaiseEvent(UserDynamicQuestAdded, new UserDynamicQuestAddedEventArgs
				{
					UserDynamicQuestId = userDynamicQuest.UserDynamicQuestId,
				});
			}
		}

		/// <summary>
		/// 指定したクエストタイプのアイテムIDを取得する
		/// </summary>
		/// <param name="questType">クエストタイプ</param>
		/// <param name="userLevel">ユーザーレベル</param>
		/// <param name="itemId">アイテムID</param>
		/// <returns>真：アイテムが取得できた</returns>
		private bool GetItemForDynamicQuestType(string questType, int userLevel, out int itemId)
		{
			// Stays 0 for quest types that need no item.
			itemId = 0;

			// Search quests draw from unlocked resource items, minus items already used by
			// existing search quests, so two search quests never share an item.
			if( questType == "search" )
			{
				// 探索
				var item = ResourceItemList.Select(x => GetItem(x.ItemId))
				.Where(x => x.UnlockLevel <= userLevel)
				.Except(UserDynamicQuestList.Where(x => x.QuestType == questType).Select(x => GetItem(x.ItemId)))
				.ToArray();

				if (item.Any())
				{
					itemId = item[_random.Next(item.Length)].ItemId;
					return true;
				}

				return false;
			}
			else if(questType == "craft" )
			{
				// 製造
				var itemList = new List<Item>();

				// Candidates come from unlocked recipes whose structure is a Factory.
				foreach (var itemCraftRecipe in ItemCraftRecipeList.Where(x => x.UnlockLevel <= userLevel))
				{
					var recipe = itemCraftRecipe;
					var factory = GetStructure(recipe.StructureId) as Factory;
					if (factory == null) continue;

					// The factory's rating-2 unlock level must also be reached.
					var structureRating = GetStructureRating(factory.StructureId, 2);
					if(structureRating.UnlockLevel > userLevel)
					{
						continue;	// 設置できない工場
					}

					// Only these two factory names can supply craft quests.
					if(factory.StructureName != "Workshop" && factory.StructureName != "Ukelima's Hut")
					{
						continue;	// 対象外
					}

					// 対象タイプの工場しかない
					if (!UserStructureList.Where(x => recipe.StructureId == x.StructureId).Any(x => x.Rating > 1))
					{
						// The user must already own this factory upgraded above rating 1.
						continue;	// 作れない工場
					}

					// Several recipes can add the same item; Except below returns distinct
					// elements, so duplicates collapse.
					itemList.Add(GetItem(recipe.ItemId));
				}

				var item = itemList
				.Except(UserDynamicQuestList.Where(x => x.QuestType == questType).Select(x => GetItem(x.ItemId)))
				.ToArray();

				if (item.Any())
				{
					itemId = item[_random.Next(item.Length)].ItemId;
					return true;
				}

				return false;
			}
			else if(questType == "give" )
			{
				// 贈与
				var itemArray = ItemList.Where(
					x => x.UnlockLevel <= UserData.UserLevel
					&& (x.ItemType == "raw" || x.ItemType == "crafted")
					&& !IsResourceRareItem(x.ItemId));

				var item = itemArray
				.Except(UserDynamicQuestList.Where(x => x.QuestType == questType).Select(x => GetItem(x.ItemId)))
				.ToArray();

				if (item.Any())
				{
					itemId = item[_random.Next(item.Length)].ItemId;
					return true;
				}

				return false;
			}

			// Any other quest type counts as found, with item id 0.
			return true;
		}

		/// <summary>
		/// ユーザ動的クエスト内容を更新する
		/// </summary>
		/// <param name="questType">クエストタイプ</param>
		/// <param name="itemId">アイテムID</param>
		/// <param name="quantity">数量</param>
		public void UpdateUserDynamicQuestByType(string questType, int itemId, int quantity)
		{
			// Progress is ignored until the tutorial has ended.
			if (!IsTutorialEnded()) return;

			// Spending items and updating quest progress run together in one TryRunInTransaction
			// call.
			TryRunInTransaction(() =>
			{
				// Give クエストの時は
				if (questType == "give")
				{
					// アイテムを消費可能かチェック
					if(!CanSpendItem(itemId, quantity))
					{
						// For give quests, lacking the items stops the whole update: no item is
						// spent and no progress is added.
						return;
					}

					// アイテム消費
					SpendItem(itemId, quantity);
				}

				// アイテム取得（合成を含む）、建築でクエスト内容を更新
				var userDynamicQuestArray = UserDynamicQuestList.Where(x => x.QuestType == questType && x.ItemId == itemId).ToArray();
				// Matches on type and item only, not on state. ToArray gives a fixed snapshot, so
				// finishing a quest inside the loop leaves the iteration unaffected.
				foreach (var userDynamicQuest in userDynamicQuestArray)
				{
					// The same quantity counts towards every matching quest, so two quests for one
					// item both advance.
					userDynamicQuest.Quantity += quantity;
					userDynamicQuest.Save();

					// クリア条件を満たしていたら通知してクエストを削除する
					if (CanFinishUserDynamicQuest(userDynamicQuest.UserDynamicQuestId))
					{
						// Checked after every increment, so a single large update can finish a
						// quest at once.
						FinishUserDynamicQuest(userDynamicQuest.UserDynamicQuestId);
					}
				}
			});
		}

		/// <summary>
		/// クエストタイトル表示中のユーザ動的クエストがあるかどうかを取得する
		/// </summary>
		/// <returns>真：クエストタイトル表示中のユーザ動的クエストある</returns>
		public bool HasVisibleUserDynamicQuest()
		{
			var visibleUserDynamicQuestList = VisibleUserDynamicQuestList;
			// True when any started quest that is not yet rewarded remains.
			return visibleUserDynamicQuestList.Any();
		}

		/// <summary>
		/// 新クエストがあるかどうかを取得する
		/// </summary>
		/// <returns>真：新クエストある</returns>
		public bool HasNewUserDynamicQuest()
		{
			var visibleUserDynamicQuestList = VisibleUserDynamicQuestList;
			// True when any visible quest still carries the NewQuest flag set at creation.
			return visibleUserDynamicQuestList.Any(x => x.NewQuest);
		}

		#endregion	// クエスト内容
	}
}
