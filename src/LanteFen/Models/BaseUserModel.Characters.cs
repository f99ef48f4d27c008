/*
 * Lazily loads and caches the game's catalog lists (achievements, animations, panel animations,
 * characters, assets and character-asset links) on first property access, and offers lookups over
 * them. It also keeps the player's owned characters in one observable collection, and most queries
 * scan that collection and join each entry to its catalog Character by id.
 * CheckIncorrectUserCharacterAction repairs owned characters whose action strings no longer match
 * the structures, seats or orders they point to. The three UnlockUniqueGuestBy methods pick
 * candidate unique guests, and CheckUniqueGuestUnlocked creates the unlock record once the quest,
 * level and pier-rating gates pass. A lock-guarded search list feeds AssignStaffToSearch, and the
 * IQuestService members delegate to the model's quest lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cirrious.MvvmCross.ViewModels;
using System.Collections.ObjectModel;

using LanteFen.Models.DB;
using EvdaFen.Quest;
using EvdaFen.Data;
using EvdaFen.IO;

namespace LanteFen.Models
{
    /// <summary>
    /// Describes a model which represents the core of the game
    /// You can not instantiate it since it is an abstract class
    /// </summary>
    public abstract partial class BaseUserModel : MvxNotifyPropertyChanged, IQuestService
    {
        /// <summary>
        /// List of All Achievements
        /// </summary>
        [Preload]
        public System.Collections.Generic.IEnumerable<Achievement> AchievementList
        {
            // Loaded on first access and cached afterwards; a null field means not loaded yet, so
            // if GetAchievementList returns null the load runs again on the next access.
            get
            {
                if (_achievementList == null)
                    _achievementList = GetAchievementList();
                return _achievementList;
            }
        }

        /// <summary>
        /// List of animation
        /// </summary>
        [Preload]
        public System.Collections.Generic.IEnumerable<Animation> AnimationList
        {
            get
            {
                if (_animationList == null)
                {
                    _animationList = GetAnimationList();
                }
                return _animationList;
            }
        }

        public Animation GetAnimation(int animationId)
        {
            // Linear scan; First throws InvalidOperationException when no animation has this id,
            // so callers must pass a known id.
            return (from x in AnimationList where x.AnimationId == animationId select x).First();
        }

        public int GetAnimationIdByAssetLibraryAnimationId(int assetLibraryAnimationId)
        {
            // Maps an asset-library animation id to this model's AnimationId through the first
            // match; throws when no animation has that asset-library id.
            return (from x in AnimationList where x.AssetLibraryAnimationId == assetLibraryAnimationId select x).First().AnimationId;
        }

        /// <summary>
        /// List of panel animation
        /// </summary>
        [Preload]
        public System.Collections.Generic.IEnumerable<PanelAnimation> PanelAnimationList
        {
            get
            {
                if (_panelAnimationList == null)
                {
                    _panelAnimationList = GetPanelAnimationList();
                }
                return _panelAnimationList;
            }
        }

        public PanelAnimation GetPanelAnimation(int panelAnimationId)
        {
            // Throws when the id is not in the cached panel animation list.
            return (from x in PanelAnimationList where x.PanelAnimationId == panelAnimationId select x).First();
        }

        public PanelAnimation GetPanelIdleAnimationByCharacter(int characterId)
        {
            // Matches the exact, case-sensitive type string "idle" and returns null when the
            // character has no idle panel animation, so callers must check for null.
            return (from x in PanelAnimationList
                    where x.CharacterId == characterId
                    where x.AnimationType == "idle"
                    select x).FirstOrDefault();
        }

        public PanelAnimation GetPanelActionAnimationByCharacter(int characterId)
        {
            // A fresh generator per call supplies the random sort keys below.
            Random r = new Random();
            // Ordering by r.Next() gives each matching animation a random key, and FirstOrDefault
            // takes the one with the smallest key, so a random "action" animation is picked per
            // call; null when the character has none.
            return (from x in PanelAnimationList
                    where x.CharacterId == characterId
                    where x.AnimationType == "action"
                    orderby r.Next()
                    select x).FirstOrDefault();
        }

        /// <summary>
        /// Character Move Event
        /// </summary>
        public EventObject<UserCharacterPositionChangedEventArgs> UserCharacterPositionChanged
        {
            get
            {
                // Created on first access and reused afterwards, so every subscriber and raiser
                // shares one event object.
                return _UserCharacterPositionChanged ?? (_UserCharacterPositionChanged = new EventObject<UserCharacterPositionChangedEventArgs>());
            }
        }

        public object RemoveLock = new object();

        /// <summary>
        /// Character Desire Structure Hint EVent
        /// </summary>
        public EventObject<UserCharacterDesireStructureHintedEventArgs> UserCharacterDesireStructureHinted
        {
            get
            {
                // Created lazily in the same way as the position-changed event, so subscribers
                // attached early receive later raises.
                return _UserCharacterDesireStructureHinted ?? (_UserCharacterDesireStructureHinted = new EventObject<UserCharacterDesireStructureHintedEventArgs>());
            }
        }

        /// <summary>
        /// List of characters
        /// </summary>
        [Preload]
        public System.Collections.Generic.IEnumerable<Character> CharacterList
        {
            get
            {
                if (_characterList == null)
                    _characterList = GetCharacterList();
                return _characterList;
            }
        }

        /// <summary>
        /// List of Specified character
        /// </summary>
        /// <param name="characterId"></param>
        /// <returns></returns>
        public Character GetCharacter(int characterId)
        {
            // First throws for an unknown id; the name-based and type-based searches below call
            // this once per owned character, so an owned character whose id is missing from the
            // catalog makes them throw.
            return (from x in CharacterList where x.CharacterId == characterId select x).First();
        }

        /// <summary>
        /// List of Specified character
        /// </summary>
        /// <param name="characterName"></param>
        /// <returns></returns>
        public Character GetCharacter(string characterName)
        {
            // Exact name match; when none is found the method does not return null.
            Character c = (from x in CharacterList where x.CharacterName == characterName select x).FirstOrDefault();
            if (c != null)
            {
                return c;
            }
            else
            {
                // Falls back to the first catalog character, so an unknown name such as "X" yields
                // that entry instead of null; this throws only when CharacterList is empty.
                return (from x in CharacterList select x).First();
            }
        }

        public IEnumerable<Guest> GuestList
        {
            get
            {
                // Filtered by runtime type, so the casting foreach below cannot fail; a new list
                // is built on every access, and changes to it do not reach CharacterList.
                List<Character> charList = (
                    from x in CharacterList
                    where x is Guest
                    select x
                ).ToList();
                List<Guest> guestList = new List<Guest>();
                foreach (Guest g in charList)
                {
                    guestList.Add(g);
                }
                return guestList;
            }
        }

        public IEnumerable<Staff> StaffList
        {
            get
            {
                // Same pattern as GuestList: a type filter, then a cast into a new list built on
                // each access.
                List<Character> charList = (
                    from x in CharacterList
                    where x is Staff
                    select x
                ).ToList();
                List<Staff> staffList = new List<Staff>();
                foreach (Staff s in charList)
                {
                    staffList.Add(s);
                }
                return staffList;
            }
        }

        public IEnumerable<ImoCharacter> ImoCharacterList
        {
            get
            {
                // Same pattern for ImoCharacter entries; nothing is cached between accesses.
                List<Character> charList = (
                    from x in CharacterList
                    where x is ImoCharacter
                    select x
                ).ToList();
                List<ImoCharacter> imoCharList = new List<ImoCharacter>();
                foreach (ImoCharacter ic in charList)
                {
                    imoCharList.Add(ic);
                }
                return imoCharList;
            }
        }

        public void ClearMapCutsceneCharacters()
        {
            // Snapshot taken with ToArray so that removing entries from UserCharacterList inside
            // the loop does not change the collection being enumerated.
            UserCharacter[] toBeRemovedList = (
                from x in UserCharacterList
                where x.DuringMapCutscene
                select x
            ).ToArray();
            foreach (UserCharacter uc in toBeRemovedList)
            {
                Character character = GetCharacter(uc.CharacterId);
                // Finds the first owned instance with this character's name whose type is not
                // "imo_character" and clears its HiddenByImo flag so it shows again; this can be
                // uc itself when uc is that first match.
                UserCharacter relocateHideCharacter = GetUserCharacterByName(character.CharacterName);
                if (relocateHideCharacter != null)
                {
                    relocateHideCharacter.HiddenByImo = false;
                    relocateHideCharacter.Save();
                }
                // Removed from storage first and then from the in-memory collection, so observers
                // of the collection see the change after the record is gone.
                uc.Remove();
                UserCharacterList.Remove(uc);
            }
        }

        public void CheckIncorrectUserCharacterAction()
        {
            // The whole repair pass runs through TryRunInTransaction, and each character is locked
            // on its own UpdateLock so an update running elsewhere cannot interleave with the
            // reset of its fields.
            TryRunInTransaction(() =>
            {
                foreach (UserCharacter uc in UserCharacterList)
                {
                    lock (uc.UpdateLock)
                    {
                        Character character = GetCharacter(uc.CharacterId);
                        // Staff rule: an "interact" action is kept; "searching" is kept only while
                        // the staff is not hidden and works a structure whose ProcessType is not
                        // "none"; any other action is reset to idle.
                        if (character.CharacterType == "staff")
                        {
                            if (uc.ActionType == "searching")
                            {
                                if (uc.HiddenByImo)
                                {
                                    uc.ActionType = "idle";
                                    uc.ActionUserStructureId = 0;
                                    uc.RemainServingTime = 0;
                                    uc.Save();
                                }
                                else
                                {
                                    // An ActionUserStructureId of zero or less means no structure,
                                    // so the lookup is skipped and the staff member is reset.
                                    UserStructure worker = uc.ActionUserStructureId > 0 ? GetUserStructure(uc.ActionUserStructureId) : null;
                                    if (worker == null || worker.ProcessType == "none")
                                    {
                                        uc.ActionType = "idle";
                                        uc.ActionUserStructureId = 0;
                                        uc.RemainServingTime = 0;
                                        uc.Save();
                                    }
                                }
                            }
                            else if (uc.ActionType != "interact")
                            {
                                uc.ActionType = "idle";
                                uc.ActionUserStructureId = 0;
                                uc.RemainServingTime = 0;
                                uc.Save();
                            }
                        }
                        else if (character.CharacterType == "guest")
                        {
                            // Guests that are idle, leaving, requesting interaction or interacting
                            // are left alone; any other action is checked against its structure,
                            // seat and order.
                            if (uc.ActionType != "idle"
                                && uc.ActionType != "leaving"
                                && uc.ActionType != "request_interact"
                                && uc.ActionType != "interact")
                            {
                                UserStructure worker = uc.ActionUserStructureId > 0 ? GetUserStructure(uc.ActionUserStructureId) : null;
                                UserStructureSpot chair = GetUserStructureSpotByUserCharacterId(uc.UserCharacterId);

                                bool needRelocate = false;

                                // Example: a guest with DesireItemOrderId 5 whose order record no
                                // longer exists and whose structure is of type "factory" gets
                                // relocated; if the structure is not a factory, this check alone
                                // does not relocate the guest.
                                if (uc.DesireItemOrderId > 0)
                                {
                                    UserItemOrder order = GetUserItemOrder(uc.DesireItemOrderId);
                                    if (order == null)
                                    {
                                        if (worker != null)
                                        {
                                            Structure s = GetStructure(worker.StructureId);
                                            if (s.StructureType == "factory")
                                            {
                                                needRelocate = true;
                                            }
                                        }
                                    }
                                }

                                // A guest with no structure to act on or no reserved seat cannot
                                // continue its action, so it is relocated.
                                if (worker == null || chair == null)
                                {
                                    needRelocate = true;
                                }

                                if (needRelocate)
                                {
                                    // Guests with staying time left go back to idle, and the rest
                                    // leave; a "pending_collect" guest keeps its action type but
                                    // still loses its structure id and serving time.
                                    if (uc.RemainStayingTime > 0)
                                    {
                                        if(uc.ActionType != "pending_collect")
                                            uc.ActionType = "idle";
                                    }
                                    else
                                    {
                                        if (uc.ActionType != "pending_collect")
                                            uc.ActionType = "leaving";
                                    }
                                    uc.ActionUserStructureId = 0;
                                    uc.RemainServingTime = 0;
                                    uc.Save();
                                }
                            }
                        }
                    }
                }
            });
        }

        public UserCharacter GetUserCharacter(int userCharacterId)
        {
            // Returns null when no owned character has this id, unlike the catalog lookups, which
            // throw.
            return (from x in UserCharacterList where x.UserCharacterId == userCharacterId select x).FirstOrDefault();
        }

        public UserCharacter GetUserCharacterByCharacterId(int characterId)
        {
            return (from x in UserCharacterList where x.CharacterId == characterId select x).FirstOrDefault();
        }

        public UserCharacter GetUserCharacterByImoTrigger(int imoTriggerId)
        {
            // First owned character created by this imo trigger id, or null.
            return (from x in UserCharacterList where x.ImoTriggerId == imoTriggerId select x).FirstOrDefault();
        }

        /// <summary>
        /// Matching is by catalog name, so every owned entry costs a catalog lookup;
        /// "imo_character" instances are skipped so the regular character is returned.
        /// </summary>
        public UserCharacter GetUserCharacterByName(string characterName)
        {
            foreach (UserCharacter uc in UserCharacterList)
            {
                Character c = GetCharacter(uc.CharacterId);
                if (c.CharacterName == characterName && c.CharacterType != "imo_character")
                    return uc;
            }
            return null;
        }

        /// <summary>
        /// Counterpart of GetUserCharacterByName: true only when an owned instance with this name
        /// is of type "imo_character".
        /// </summary>
        public bool HasImoCharacterByName(string characterName)
        {
            foreach (UserCharacter uc in UserCharacterList)
            {
                Character c = GetCharacter(uc.CharacterId);
                if (c.CharacterName == characterName && c.CharacterType == "imo_character")
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the first owned character, in collection order, whose desire order exists, is
        /// for this item and whose action is exactly "order"; returns null when there is none.
        /// </summary>
        public UserCharacter GetUserCharacterByItemDesire(int itemId)
        {
            foreach (UserCharacter uc in UserCharacterList)
            {
                if (uc.DesireItemOrderId > 0)
                {
                    UserItemOrder io = GetUserItemOrder(uc.DesireItemOrderId);
                    if (io != null && io.ItemId == itemId && uc.ActionType == "order")
                        return uc;
                }
            }
            return null;
        }

        /// <summary>
        /// First owned character whose catalog type string equals characterType, or null.
        /// </summary>
        public UserCharacter GetUserCharacter(string characterType)
        {
            foreach (UserCharacter uc in UserCharacterList)
            {
                Character c = GetCharacter(uc.CharacterId);
                if (c.CharacterType == characterType)
                    return uc;
            }
            return null;
        }

        private readonly Random _Random = new Random();

        public CustomFormat CustomFormat = new CustomFormat();

        public string LastBuildPanelStructureType = "house";

        public string LastStorageItemType = "raw";

        [Preload]
        public ObservableCollection<UserCharacter> UserCharacterList
        {
            get
            {
                // Built once from GetUserCharacterList; afterwards, additions and removals (as in
                // ClearMapCutsceneCharacters) go through this collection, and ObservableCollection
                // raises change notifications for them.
                if (_userCharacterList == null)
                    _userCharacterList = new ObservableCollection<UserCharacter>(GetUserCharacterList());
                return _userCharacterList;
            }
        }

        /// <summary>
        /// List of character assets
        /// </summary>
        protected abstract System.Collections.Generic.IEnumerable<CharacterAsset> GetCharacterAssetList();

        private Random _random = new Random();

        [Preload]
        public System.Collections.Generic.IEnumerable<CharacterAsset> CharacterAssetList
        {
            get
            {
                if (_characterAssetList == null)
                    _characterAssetList = GetCharacterAssetList();
                return _characterAssetList;
            }
        }

        private object dbLock = new object();
        private object gameProgressLock = new object();

        /// <summary>
        /// List of all available assets
        /// </summary>
        [Preload]
        public System.Collections.Generic.IEnumerable<Asset> AssetList
        {
            get
            {
                if (_assetList == null)
                    _assetList = GetAssetList();
                return _assetList;
            }
        }

        public IEnumerable<Asset> GetCharacterAssetList(int characterId)
        {
            HashSet<Asset> assetList = new HashSet<Asset>();
            // Each CharacterAsset row for the character is resolved to its Asset; rows that point
            // to the same asset id get the same cached Asset object, so the HashSet keeps it once.
            foreach (CharacterAsset characterAsset in (from ca in CharacterAssetList where ca.CharacterId == characterId select ca))
            {
                // Throws when a row refers to an asset id that is missing from AssetList.
                assetList.Add((from x in AssetList where x.AssetId == characterAsset.AssetId select x).First());
            }
            return assetList;
        }

        private List<SessionConfig> CacheSessionConfig = new List<SessionConfig>();

        public bool UseSessionEV = true;

        public bool IsOwnedCharacter(int characterId)
        {
            // True when at least one owned instance uses this catalog character.
            return (from x in UserCharacterList where x.CharacterId == characterId select x).Any();
        }

        public bool HasUniqueGuest()
        {
            foreach (UserCharacter uc in UserCharacterList)
            {
                Character c = GetCharacter(uc.CharacterId);
                // Trigger instances (IsUniqueGuestTrigger) do not count as the unique guest being
                // present.
                if (c.CharacterType == "guest" && ((Guest)c).IsUnique && !uc.IsUniqueGuestTrigger)
                {
                    return true;
                }
            }
            return false;
        }

        public void UnlockUniqueGuestByQuestId(int questId)
        {
            // Only unique guests whose quest requirement is this quest and that have no unlock
            // record yet get the full check, which still applies the level and pier-rating gates.
            foreach (Guest guest in from x in GuestList where x.IsUnique select x)
            {
                GuestQuestRequirement guestQuestRequirement = GetGuestQuestRequirementByCharacterId(guest.CharacterId);
                if (guestQuestRequirement != null && guestQuestRequirement.QuestId == questId)
                {
                    if (GetUserUnlockedUniqueGuestRecordByCharacterId(guest.CharacterId) == null)
                    {
                        CheckUniqueGuestUnlocked(guest);
                    }
                }
            }
        }

        public void UnlockUniqueGuestByLevel()
        {
            foreach (Guest guest in from x in GuestList where x.IsUnique select x)
            {
                // Level-eligible unique guests with no unlock record go through the full check, so
                // a pending quest requirement can still block them.
                if (guest.UnlockLevel <= UserData.UserLevel)
                {
                    if (GetUserUnlockedUniqueGuestRecordByCharacterId(guest.CharacterId) == null)
                    {
                        CheckUniqueGuestUnlocked(guest);
                    }
                }
            }
        }

        public IEnumerable<Guest> GetLevelUnlockedUniqueGuest()
        {
            // Exact level match: only guests that become available at the current level are
            // returned. The query is lazy, so UserData.UserLevel is read when the result is
            // enumerated.
            return from x in GuestList
                   where x.IsUnique && x.UnlockLevel == UserData.UserLevel
                   select x;
        }

        public void UnlockUniqueGuestByPierRating()
        {
            foreach (Guest guest in from x in GuestList where x.IsUnique select x)
            {
                // Needs the tier to equal the current pier rating, not just to be lower;
                // GetPierRating is called again for every unique guest.
                if (guest.Tier == GetPierRating())
                {
                    if (GetUserUnlockedUniqueGuestRecordByCharacterId(guest.CharacterId) == null)
                    {
                        CheckUniqueGuestUnlocked(guest);
                    }
                }
            }
        }

        /// <summary>
        /// Gates, in order: a required quest must be in the rewarded state, the unlock level must
        /// not exceed the user level, and the tier must not exceed the pier rating. The method does
        /// not check for an existing record, so the callers above check for one before calling it.
        /// </summary>
        public void CheckUniqueGuestUnlocked(Guest guest)
        {
            GuestQuestRequirement guestQuestRequirement = GetGuestQuestRequirementByCharacterId(guest.CharacterId);
            if (guestQuestRequirement != null)
            {
                UserQuest userQuest = GetUserQuest(guestQuestRequirement.QuestId);
                // Quest state is stored as a string, so it is compared with the enum name of
                // QuestState.rewarded; a missing user quest also blocks the unlock.
                if (userQuest == null || userQuest.State != QuestState.rewarded.ToString())
                {
                    return;
                }
            }

            if (guest.UnlockLevel > UserData.UserLevel)
            {
                return;
            }

            if (guest.Tier > GetPierRating())
            {
                return;
            }

            // Unlock unique guest
            UserUnlockedUniqueGuestRecord userUnlockedUniqueGuestRecord = new UserUnlockedUniqueGuestRecord
            {
                CharacterId = guest.CharacterId
            };

            // Persisted with Create and then added to the in-memory list, so the existing-record
            // checks above find it on later calls.
            userUnlockedUniqueGuestRecord.Create();
            UserUnlockedUniqueGuestRecordList.Add(userUnlockedUniqueGuestRecord);
        }

        /// <summary>
        /// Counts owned guests, leaving out unique-guest trigger instances.
        /// </summary>
        public int GetTotalGuestCount()
        {
            int guestCount = 0;
            foreach (UserCharacter guest in UserCharacterList)
            {
                Character c = GetCharacter(guest.CharacterId);
                if (c.CharacterType == "guest" && !guest.IsUniqueGuestTrigger)
                {
                    guestCount += 1;
                }
            }
            return guestCount;
        }

        /// <summary>
        /// Same count as GetTotalGuestCount, restricted to an exact action type string such as
        /// "idle" or "leaving".
        /// </summary>
        public int GetGuestCount(string actionType)
        {
            int guestCount = 0;
            foreach (UserCharacter guest in UserCharacterList)
            {
                Character c = GetCharacter(guest.CharacterId);
                if (c.CharacterType == "guest" && !guest.IsUniqueGuestTrigger && guest.ActionType == actionType)
                {
                    guestCount += 1;
                }
            }
            return guestCount;
        }

        public object searchLock = new object();

        public ObservableCollection<UserStructure> SearchStructureList
        {
            get
            {
                // Created empty on first access; entries are added only through
                // AddStructureToSearchList.
                if (_searchStructureList == null)
                    _searchStructureList = new ObservableCollection<UserStructure> ();
                return _searchStructureList;
            }
        }

        public void AddStructureToSearchList(int userStructureId)
        {
            // searchLock serialises additions, and a structure already in the list (matched by id)
            // is ignored, so each structure appears at most once.
            lock (searchLock)
            {
                try
                {
                    if ((from x in SearchStructureList where x.UserStructureId == userStructureId select x).FirstOrDefault() == null)
                    {
                        UserStructure us = GetUserStructure(userStructureId);
                        SearchStructureList.Add(us);
                        // Staff assignment runs after every new structure is added while the lock
                        // is still held.
                        AssignStaffToSearch();
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from the lookup or assignment is logged and swallowed, so the
                    // caller carries on and the structure may remain in the list.
                    UnityEngine.Debug.LogError("Faking the problem!!!!");
                    UnityEngine.Debug.LogException(ex);
                }
            }
        }

        public bool HaveInteractingStaff()
        {
            // Catalog staff with no owned instance are skipped; the result is true when at least
            // one owned staff member's action is "interact".
            int friendCount = 0;
            foreach (Staff staff in StaffList)
            {
                UserCharacter uc = GetUserCharacterByCharacterId(staff.CharacterId);
                if (uc != null)
                {
                    if (uc.ActionType == "interact")
                    {
                        ++friendCount;
                    }
                }
            }
            if (friendCount > 0)
            {
                return true;
            }
            else
            { 
                return false;
            }
        }

        public int StaffCount()
        {
            return StaffList.Count();
        }

        public int InteractingStaffCount()
        {
            // Same scan as HaveInteractingStaff, returning the number instead of a flag.
            int friendCount = 0;
            foreach (Staff staff in StaffList)
            {
                UserCharacter uc = GetUserCharacterByCharacterId(staff.CharacterId);
                if (uc != null)
                {
                    if (uc.ActionType == "interact")
                    {
                        ++friendCount;
                    }
                }
            }
            return friendCount;
        }
        
        public int GetInteractingCharacterLowestCompletionTime()
        {
            UnityEngine.Debug.Log("Focusing on interacting guest!!!");
            // Zero stands for no match, so callers get 0 when no guest is interacting.
            int lowestUserCharacterId = 0;
            float lowestTime = 0f;
            bool find = false;

            // Considers interacting guests whose progress is still below 1 and keeps the earliest
            // InteractEndGameTime. Example: end times 12.5 and 9 return the id of the guest ending
            // at 9; on a tie the first one found stays, because the comparison is strict.
            foreach (UserCharacter uc in UserCharacterList)
            {
                if (uc.ActionType == "interact")
                {
                    Character character = GetCharacter(uc.CharacterId);
                    if (character is Guest)
                    {
                        if (uc.ProcessProgress < 1f)
                        {
                            if (!find)
                            {
                                lowestTime = uc.InteractEndGameTime;
                                lowestUserCharacterId = uc.UserCharacterId;
                                find = true;
                            }
                            else
                            {
                                if (uc.InteractEndGameTime < lowestTime)
                                {
                                    lowestTime = uc.InteractEndGameTime;
                                    lowestUserCharacterId = uc.UserCharacterId;
                                }
                            }
                        }
                    }
                }
            }

            return lowestUserCharacterId;
        }

        public bool HaveIdleStaff()
        {
            int staffCount = 0;
            foreach (Staff staff in StaffList)
            {
                UserCharacter uc = GetUserCharacterByCharacterId(staff.CharacterId);
                if (uc != null)
                {
                    // A staff member counts as idle only with action "idle", no assigned structure
                    // and not hidden by an imo.
                    if (uc.ActionType == "idle" && uc.ActionUserStructureId == 0 && !uc.HiddenByImo)
                    {
                        ++staffCount;
                    }
                }
            }
            if (staffCount > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public int IdleStaffCount()
        {
            // Uses the same idle test as HaveIdleStaff, but counts the matches instead of stopping
            // at the first one.
            int staffCount = 0;
            foreach (Staff staff in StaffList)
            {
                UserCharacter uc = GetUserCharacterByCharacterId(staff.CharacterId);
                if (uc != null)
                {
                    if (uc.ActionType == "idle" && uc.ActionUserStructureId == 0 && !uc.HiddenByImo)
                    {
                        ++staffCount;
                    }
                }
            }
            return staffCount;
        }

        #region IQuestService

        IEnumerable<IQuest> IQuestService.GetQuests()
        {
            // Copied into a list so callers get a snapshot of the quest list as it was at the
            // call.
            return QuestList.Cast<IQuest>().ToList();
        }

        IQuest IQuestService.GetQuest(int questId)
        {
            return GetQuest(questId);
        }

        IQuest IQuestService.GetQuestByTitle(string questTitle)
        {
            // First throws when no quest has this exact title.
            return QuestList.First(x => x.QuestTitle == questTitle);
        }

        IUserQuest IQuestService.GetUserQuest(int questId)
        {
            return GetUserQuest(questId);
        }

        IUserQuest IQuestService.GetUserQuestByTitle(string questTitle)
        {
            // Resolves the title through the interface method above, so an unknown title throws; a
            // known quest the user has not started yields null.
            int questId = ((IQuestService)this).GetQuestByTitle(questTitle).QuestId;
            return UserQuestList.FirstOrDefault(x => x.QuestId == questId);
        }

        IUserQuest IQuestService.AddUserQuest(int questId)
        {
            return AddUserQuest(questId);
        }

        bool IQuestService.IsReadyToStart(int questId)
        {
            // A quest is ready when its unlock level is at or below the user's current level; no
            // other condition is checked here.
            return GetQuest(questId).UnlockLevel <= UserData.UserLevel;
        }

        #endregion
    }
}
