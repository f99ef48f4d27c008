/*
 * Handles the runtime behaviour of characters in the park: it sends idle staff to search or clear
 * structures, records what guests and staff are doing, and tracks guest desires, interactions and
 * when guests should leave. Staff dispatch picks the nearest idle staff by ground distance, marks
 * that staff Pending and links it to the structure or guest, saving both in one transaction.
 * UpdateUserCharacter is the main state change: it applies the requested action, claims or
 * releases structure spots, and sets serving, search or removal timers. Guest flows move through
 * RequestInteract, Interact and PendingCollect, and GuestShouldLeave decides when a guest with no
 * open desires gets a short staying time. The catalogue lists (guest budgets, interactions, unique
 * guest desires and records, expansion items) are loaded lazily on first access and cached in
 * fields.
 */
using EvdaFen;
using EvdaFen.Data;
using EvdaFen.IO;
using EvdaFen.Quest;
using LanteFen.Models.DB;
using Cirrious.MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;

namespace LanteFen.Models
{
    public abstract partial class BaseUserModel : MvxNotifyPropertyChanged, IQuestService
    {
        /// <summary>
        /// Tries to send one idle staff member to the first structure in SearchStructureList that
        /// has no staff yet. Obstacles get a staff straight away; any other structure type gets one
        /// only if it has at least one resource item. When every listed structure already has a
        /// staff, it only writes diagnostic logs.
        /// </summary>
        public void AssignStaffToSearch()
        {
            // Nothing is dispatched unless HaveIdleStaff reports at least one idle staff.
            bool isIdle = HaveIdleStaff();
            bool isInteracting = HaveInteractingStaff();

            if (isIdle)
            {
                // A StaffUserCharacterId of 0 means no staff is assigned yet; FirstOrDefault
                // returns null when every structure is taken.
                var structure = SearchStructureList.Where(x => x.StaffUserCharacterId == 0).FirstOrDefault();

                if (structure != null && structure.StaffUserCharacterId == 0)
                {
                    var structureData = GetStructure(structure.StructureId);

                    switch (structureData.StructureType)
                    {
                        case "obstacle":
                            StaffRunToward(structure);
                            break;
                        case "resource":
                        default:
                            // Resource and unknown structure types are only worth searching if
                            // they have an item to give, so an empty resource list leaves the
                            // structure unassigned.
                            var resourceItem = GetResourceItemListForStructure(structure.StructureId).FirstOrDefault();
                            if (resourceItem != null)
                            {
                                StaffRunToward(structure);
                            }
                            break;
                    }
                }
                else if (structure == null)
                {
                    // No unassigned structure was found; the log shows whether the list holds more
                    // structures than there are staff, or lists each structure with the staff it
                    // is assigned to.
                    if (SearchStructureList.Count > StaffCount())
                    {
                        Debug.LogError("Unable to find the clicked user structure!!!");
                        Debug.LogError("SearchList Length:" + SearchStructureList.Count);
                    }
                    else if (SearchStructureList.Count > 0)
                    {
                        Debug.LogError("Something else happened!"+SearchStructureList.Count);
                        for(int i = 0; i < SearchStructureList.Count; i++)
                        {
                            var u = SearchStructureList[i];
                            Debug.Log("Structure assigned:"+u.StaffUserCharacterId+":"+u.UserStructureId);
                        }
                    }
                }
                else
                {
                    Debug.LogError("Hmm user structure is aok:Assigned to:"+structure.StaffUserCharacterId);
                }
            }
        }

        /// <summary>
        /// Finds the idle staff member closest to the structure on the X/Z plane and reserves it.
        /// Reserving writes the staff's UserCharacterId into the structure and sets the staff to
        /// Pending, so later searches skip both. It only acts on a structure that has no staff yet;
        /// otherwise it logs an error.
        /// </summary>
        private void StaffRunToward(UserStructure userStructure)
        {
            if (userStructure != null && userStructure.StaffUserCharacterId == 0)
            {
                UserCharacter nearestIdleStaff = null;
                // Starting distance cap: a staff member 10000 or more units away is never chosen.
                float minDist = 10000;
                foreach (var staff in StaffList)
                {
                    var userCharacter = GetUserCharacterByCharacterId(staff.CharacterId);
                    if (userCharacter != null)
                    {
                        // Eligible staff must be Idle, not already tied to a structure, and not
                        // hidden by Imo.
                        if (userCharacter.ActionType == CharacterAction.Idle && 
                            userCharacter.ActionUserStructureId == 0 && 
                            !userCharacter.HiddenByImo)
                        {
                            var userCharPos = new Vector3(userCharacter.PositionX, 0, userCharacter.PositionZ);
                            var structurePos = new Vector3(userStructure.PositionX, 0, userStructure.PositionZ);
                            // Height is ignored, so only ground distance counts; for example,
                            // staff at (3, 4) and a structure at (0, 0) are 5 apart.
                            var diff = userCharPos - structurePos;
                            diff.y = 0;
                            // Strict less-than means that on equal distances the earlier staff in
                            // StaffList is kept.
                            if (diff.magnitude < minDist)
                            {
                                minDist = diff.magnitude;
                                nearestIdleStaff = userCharacter;
                            }
                        }
                    }
                }
                if (nearestIdleStaff != null)
                {
                    userStructure.StaffUserCharacterId = nearestIdleStaff.UserCharacterId;
                    EvdaFenDebugTrace.TaggedTrace("RemoveObstacle", "UserCharacterId {0} going to remove.", userStructure.StaffUserCharacterId);
                    lock (searchLock)
                    {
                    }
                    // Pending takes the staff out of the idle pool before anything is saved, so a
                    // second dispatch cannot pick the same staff.
                    nearestIdleStaff.ActionType = CharacterAction.Pending;
                    // The structure and staff are saved together so the link between them is
                    // written as one unit.
                    TryRunInTransaction(() =>
                    {
                        userStructure.Save();
                        nearestIdleStaff.Save();
                    });
                }
                else
                {
                    Debug.LogError("Unable to find nearest idle staff!!!");
                }
            }
            else
            {
                Debug.LogError("structure already assigned a staff");
            }
        }

        /// <summary>
        /// Takes searchLock so the removal does not happen while other code holding that lock uses
        /// SearchStructureList.
        /// </summary>
        public void RemoveUserStructureFromSearchList(UserStructure userStructure)
        {
            lock (searchLock)
            {
                SearchStructureList.Remove(userStructure);
            }
        }

        /// <summary>
        /// Builds a new in-memory UserCharacter for the given catalogue character, with no guest
        /// interaction (id 0). It is not saved and not added to UserCharacterList here. Subclasses
        /// may override it.
        /// </summary>
        protected virtual UserCharacter AddUserCharacter(int characterId)
        {
            UserCharacter userCharacter;
            userCharacter = new UserCharacter
                            {
                                CharacterId = characterId,
                                GuestInteractionId = 0,
                            };
            return userCharacter;
        }

        /// <summary>
        /// Deletes a character and its pending item order under RemoveLock, then refreshes the
        /// quest requirement linked to its Imo trigger.
        /// </summary>
        public void RemoveUserCharacter(int userCharacterId)
        {
            lock (RemoveLock)
            {
                var userCharacter = GetUserCharacter(userCharacterId);
                if (userCharacter != null)
                {
                    // The trigger id is read before the character is removed, so it is still
                    // available for the quest update afterwards.
                    var itemOrderTriggerId = userCharacter.ImoTriggerId;
                    // A desired item order belongs only to this character, so it is deleted from
                    // storage and from the cached list first.
                    if (userCharacter.DesireItemOrderId > 0)
                    {
                        var item = GetUserItemOrder(userCharacter.DesireItemOrderId);
                        if (item != null)
                        {
                            item.Remove();
                            UserItemOrderList.Remove(item);
                        }
                    }

                    var totalDesireCount = (userCharacter.DesireHouseStructureId <= 0 ? 0 : 1);
                    totalDesireCount += (userCharacter.DesireFacilityStructureId <= 0 ? 0 : 1);
                    totalDesireCount += (userCharacter.DesireItemOrderId <= 0 || userCharacter.DesireItemOrderState != "present" ? 0 : 1);
                    var servedDesireCount =(userCharacter.DesireHouseState == "served" ? 1 : 0);
                    servedDesireCount += (userCharacter.DesireFacilityState == "served" ? 1 : 0);
                    servedDesireCount += (userCharacter.DesireItemOrderState == "served" ? 1 : 0);

                    userCharacter.Remove();
                    UserCharacterList.Remove(userCharacter);

                    if (itemOrderTriggerId > 0)
                    {
                        // Only runs when the character had an Imo trigger (id greater than 0).
                        UpdateUserQuestImoRequirement(itemOrderTriggerId);
                    }
                }
            }
        }



        /// <summary>
        /// Lazily loads the guest budget catalogue on first access and keeps it in _guestBudgetList
        /// for later calls.
        /// </summary>
        [Preload]
        public IEnumerable<GuestBudget> GuestBudgetList
        {
            get
            {
                if (_guestBudgetList == null)
                {
                    _guestBudgetList = GetGuestBudgetList();
                }
                return (_guestBudgetList);
            }
        }

        public GuestBudget GetGuestBudget(int guestBudgetId)
        {
            // First throws if no budget has this id, unlike the FirstOrDefault lookups further
            // down.
            return (GuestBudgetList.First(x => (x.GuestBudgetId == guestBudgetId)));
        }

        public GuestBudget GetGuestBudgetByCharacterId(int characterId)
        {
            // Also throws when the character has no budget entry.
            return (GuestBudgetList.First(x => (x.CharacterId == characterId)));
        }

        /// <summary>
        /// Shifts a character by a relative X/Z offset, saves it, and raises
        /// UserCharacterPositionChanged. The event is raised after the lock is released, so
        /// handlers that read the character do not run inside the lock.
        /// </summary>
        public void MoveUserCharacter(int userCharacterId, float positionChangeX, float positionChangeZ)
        {
            var userCharacter = GetUserCharacter(userCharacterId);
            if (userCharacter != null)
            {
                lock (userCharacter.UpdateLock)
                {
                    userCharacter.PositionX += positionChangeX;
                    userCharacter.PositionZ += positionChangeZ;
                    userCharacter.Save();
                }
                RaiseEvent(UserCharacterPositionChanged, new UserCharacterPositionChangedEventArgs
                {
                    UserCharacterId = userCharacter.UserCharacterId
                });
            }
        }

        /// <summary>
        /// Applies a requested action to a character inside a transaction and under the character's
        /// UpdateLock. It then runs what that action needs: claiming a structure spot and setting a
        /// timer, releasing a spot, or opening an interaction wait window. The character is saved
        /// once at the end, whichever branch ran.
        /// </summary>
        public void UpdateUserCharacter(int userCharacterId, string actionType, int actionUserStructureId, int spot)
        {
            TryRunInTransaction(() =>
            {
                var userCharacter = GetUserCharacter(userCharacterId);
                if (userCharacter != null)
                {
                    lock (userCharacter.UpdateLock)
                    {
                        // Unique trigger guests never take Leaving: it is turned into Idle, and
                        // any other action passes through unchanged.
                        if (userCharacter.IsUniqueGuestTrigger)
                        {
                            userCharacter.ActionUserStructureId = actionUserStructureId;
                            userCharacter.ActionType = actionType == CharacterAction.Leaving ? CharacterAction.Idle : actionType;
                        }
                        else if (userCharacter.HiddenByImo)
                        {
                            userCharacter.ActionUserStructureId = 0;
                            userCharacter.ActionType = actionType == CharacterAction.Leaving
                                                       ? CharacterAction.Leaving
                                                       : CharacterAction.Idle;
                        }
                        else
                        {
                            userCharacter.ActionUserStructureId = actionUserStructureId;
                            userCharacter.ActionType = actionType;
                        }

                        // These actions use ActionUserStructureId, so the structure is looked up
                        // from it.
                        if (userCharacter.ActionType == CharacterAction.Serving ||
                            userCharacter.ActionType == CharacterAction.Searching ||
                            userCharacter.ActionType == CharacterAction.Removing ||
                            userCharacter.ActionType == CharacterAction.Order
                            ||userCharacter.ActionType == CharacterAction.Market)
                        {
                            var userStructure = GetUserStructure(userCharacter.ActionUserStructureId);
                            // A spot greater than 0 means the character has reached a numbered
                            // spot at the structure. The spot is claimed only if it is free
                            // (UserCharacterId 0); if it is missing or taken, no timer is set.
                            if (spot > 0)
                            {
                                var userStructureSpot = GetUserStructureSpot(userStructure.UserStructureId, spot);
                                if (userStructureSpot != null && userStructureSpot.UserCharacterId == 0)
                                {
                                    lock (userStructureSpot.UpdateLock)
                                    {
                                        userStructureSpot.UserCharacterId = userCharacter.UserCharacterId;
                                        userStructureSpot.Save();
                                    }
                                    RaiseEvent(UserStructureSpotUpdated,
                                               new UserStructureSpotUpdatedEventArgs
                                               {
                                                   UserStructureId = userStructureSpot.UserStructureId,
                                                   UserStructureSpotId = userStructureSpot.UserStructureSpotId
                                               });

                                    // For a Market action with a spot, only the spot claim above
                                    // happens here.
                                    if (userCharacter.ActionType == CharacterAction.Searching)
                                    {
                                        // If the structure can still be searched, the search
                                        // starts and the duration comes from the resource's own
                                        // period, or from the config default for other structure
                                        // types.
                                        if (CanSearchUserStructure(userCharacter.ActionUserStructureId))
                                        {
                                            SearchUserStructure(userCharacter.ActionUserStructureId);
                                            var structure = GetStructure(userStructure.StructureId);
                                            if (structure.StructureType == Structure.Resource)
                                            {
                                                userCharacter.RemainServingTime = (structure as Resource).ResourcesSearchPeriod;
                                            }
                                            else
                                            {
                                                userCharacter.RemainServingTime = StructureConfig.SearchPeriod;
                                            }
                                        }
                                        else
                                        {
                                            // The search is refused, so the timer and the
                                            // structure link are cleared and the character is no
                                            // longer attached to the structure.
                                            userCharacter.RemainServingTime = 0;
                                            userCharacter.ActionUserStructureId = 0;
                                        }
                                    }
                                    else if (userCharacter.ActionType == CharacterAction.Removing)
                                    {

                                        // The duration is read from the Obstacle before
                                        // RemoveUserStructure runs, so the structure data is read
                                        // before the structure is removed.
                                        if (CanRemoveUserStructure(userStructure.UserStructureId))
                                        {
                                            var structure = GetStructure(userStructure.StructureId);
                                            userCharacter.RemainServingTime = (structure as Obstacle).RemovePeriod;
                                            RemoveUserStructure(userStructure.UserStructureId);
                                        }
                                        else
                                        {
                                            userCharacter.RemainServingTime = 0;
                                            userCharacter.ActionUserStructureId = 0;
                                        }
                                    }
                                    else if (userCharacter.ActionType == CharacterAction.Serving)
                                    {
                                        // While the guest-house desire tutorial is running,
                                        // serving takes a fixed 5 instead of the rating's
                                        // ServePeriod.
                                        if (IsUserTutorialStarted(TutorialId.GuestHouseDesire))
                                        {
                                            userCharacter.RemainServingTime = 5;
                                        }
                                        else
                                        {
                                            var structureRating = GetStructureRating(userStructure.StructureId, userStructure.Rating);
                                            userCharacter.RemainServingTime = structureRating.ServePeriod;
                                            var structure = GetStructure(userStructure.StructureId);
                                            if (structure is Decoration)
                                            {
                                                // Visiting a Decoration is recorded on the guest.
                                                userCharacter.DecorationVisited = true;
                                            }
                                        }
                                    }
                                }
                            }else if(userCharacter.ActionType == CharacterAction.Market){
                                userCharacter.ActionUserStructureId = 0;
                                userCharacter.ActionType = CharacterAction.Idle;
                                userCharacter.MarketVisited = true;
                                BuyItemFromUserMarketSlot();
                            }
                        }
                        else if (userCharacter.ActionType == CharacterAction.Idle
                                 || userCharacter.ActionType == CharacterAction.Leaving)
                        {
                            // Idle or Leaving frees whatever spot the character held, if any.
                            var userStructureSpot = GetUserStructureSpotByUserCharacterId(userCharacter.UserCharacterId);
                            if (userStructureSpot != null)
                            {
                                lock (userStructureSpot.UpdateLock)
                                {
                                    userStructureSpot.UserCharacterId = 0;

                                    var userStructure = GetUserStructure(userStructureSpot.UserStructureId);
                                    var structure = GetStructure(userStructure.StructureId);
                                    // A Factory spot records the release time and is marked unable
                                    // to serve, which starts its cooldown from CurrentGameTime.
                                    if(structure.StructureType == Structure.Factory){
                                        userStructureSpot.LastServeGameTime = CurrentGameTime;
                                        userStructureSpot.CanServe = false;
                                    }

                                    userStructureSpot.Save();
                                }
                                RaiseEvent(UserStructureSpotUpdated,
                                            new UserStructureSpotUpdatedEventArgs
                                            {
                                                UserStructureId = userStructureSpot.UserStructureId,
                                                UserStructureSpotId =userStructureSpot.UserStructureSpotId
                                            });
                            }
                        }
                        else if (userCharacter.ActionType == CharacterAction.RequestInteract)
                        {
                            // A RequestInteract action opens the guest's wait window: it ends at
                            // the current game time plus the interaction's WaitPeriod.
                            userCharacter.InteractStartGameTime = CurrentGameTime;
                            userCharacter.InteractEndGameTime = CurrentGameTime +
                                                                GetGuestInteraction(userCharacter.GuestInteractionId).WaitPeriod;
                        }

                        userCharacter.Save();
                    }
                }
            });
        }

        /// <summary>
        /// Sets an absolute position and rotation and saves it. Unlike MoveUserCharacter, this
        /// raises no position-changed event.
        /// </summary>
        public void UpdateUserCharacterPosition(int userCharacterId, float positionX, float positionZ, float rotation)
        {
            var userCharacter = GetUserCharacter(userCharacterId);
            if (userCharacter != null)
            {
                lock (userCharacter.UpdateLock)
                {
                    userCharacter.PositionX = positionX;
                    userCharacter.PositionZ = positionZ;
                    userCharacter.Rotation = rotation;
                    userCharacter.Save();
                }
            }
        }

        /// <summary>
        /// Uses up one of the guest's factory attempts; characters with no attempts left are
        /// ignored. For example, 2 becomes 1 with no other change, while 1 becomes 0: the item
        /// order desire is marked Rejected and, if nothing else is open, the guest is given a
        /// staying time of 1.
        /// </summary>
        public void UpdateGuestFactoryAttempt(int userCharacterId)
        {
            var userCharacter = GetUserCharacter(userCharacterId);
            if (userCharacter != null && userCharacter.DesireFactoryRemainAttempt > 0)
            {
                userCharacter.DesireFactoryRemainAttempt -= 1;
                if (userCharacter.DesireFactoryRemainAttempt == 0)
                {
                    userCharacter.DesireItemOrderState = GuestDesireState.Rejected;
                    // Rejected is not Present, so the item order no longer keeps the guest in
                    // GuestShouldLeave.
                    if (GuestShouldLeave(userCharacter.UserCharacterId))
                    {
                        userCharacter.RemainStayingTime = 1;
                    }
                }
                userCharacter.Save();
            }
        }



        /// <summary>
        /// Lazily loads the guest interaction catalogue on first access and caches it.
        /// </summary>
        [Preload]
        public IEnumerable<GuestInteraction> GuestInteractionList
        {
            get
            {
                if (_guestInteractionList == null)
                {
                    _guestInteractionList = GetGuestInteractionList();
                }

                return (_guestInteractionList);
            }
        }

        public GuestInteraction GetGuestInteraction(int guestInteractionId)
        {
            // Returns null when no interaction has this id; callers that read WaitPeriod or
            // InteractPeriod from the result need a valid id.
            return GuestInteractionList.FirstOrDefault(x => x.GuestInteractionId == guestInteractionId);
        }

        /// <summary>
        /// Picks a random interaction among those unlocked at or below the user's level, by
        /// ordering them on random keys and taking the first. Returns 0 when none are unlocked,
        /// which is the same value used for "no interaction".
        /// </summary>
        public int GetRandomGuestInteractionId()
        {
            var guestInteraction =
                GuestInteractionList.Where(x => x.UnlockLevel <= UserData.UserLevel).OrderBy(x => _random.Next()).FirstOrDefault();
            return (guestInteraction == null ? 0 : guestInteraction.GuestInteractionId);
        }

        /// <summary>
        /// Reserves the idle staff member nearest to the guest, using the same eligibility rules
        /// and distance cap as StaffRunToward. It returns true as soon as a staff member is found,
        /// even if the guest has left RequestInteract and no link was made. It returns false only
        /// when no staff is eligible.
        /// </summary>
        public bool AssignGuestInteraction(int userCharacterId)
        {
            var guest = GetUserCharacter(userCharacterId);
            UserCharacter nearestIdleStaff = null;
            float minDist = 10000;
            foreach (var staff in StaffList)
            {
                var userCharacter = GetUserCharacterByCharacterId(staff.CharacterId);
                if (userCharacter != null)
                {
                    if (userCharacter.ActionType == CharacterAction.Idle &&
                        userCharacter.ActionUserStructureId == 0 && !userCharacter.HiddenByImo)
                    {
                        var userCharPos = new Vector3(userCharacter.PositionX, 0, userCharacter.PositionZ);
                        var guestCharacterPos = new Vector3(guest.PositionX, 0, guest.PositionZ);
                        var diff = userCharPos - guestCharacterPos;
                        diff.y = 0;
                        if (diff.magnitude < minDist)
                        {
                            minDist = diff.magnitude;
                            nearestIdleStaff = userCharacter;
                        }
                    }
                }
            }
            if (nearestIdleStaff != null)
            {
                lock (guest.UpdateLock)
                {
                    // The guest's state is checked again under its lock before the staff is linked
                    // and set to Pending.
                    if (guest.ActionType == CharacterAction.RequestInteract)
                    {
                        guest.StaffUserCharacterId = nearestIdleStaff.UserCharacterId;
                        nearestIdleStaff.ActionType = CharacterAction.Pending;
                        TryRunInTransaction(() =>
                        {
                            guest.Save();
                            nearestIdleStaff.Save();
                        });
                    }
                }
                return (true);
            }

            Debug.LogError("Failed to assign guest interaction!!!");
            return (false);
        }

        /// <summary>
        /// Starts an interaction between a staff member and a guest who is in RequestInteract. Both
        /// switch to Interact and get the same end time (now plus InteractPeriod). The staff also
        /// takes the guest's GuestInteractionId so both carry the interaction.
        /// </summary>
        public void StartGuestInteraction(int staffId, int guestId)
        {
            TryRunInTransaction(() =>
            {
                var staff = GetUserCharacter(staffId);
                var guest = GetUserCharacter(guestId);

                if (staff != null && guest != null)
                {
                    if (guest.ActionType == CharacterAction.RequestInteract)
                    {
                        lock (guest.UpdateLock)
                        {
                            guest.InteractStartGameTime = CurrentGameTime;
                            guest.InteractEndGameTime = CurrentGameTime + GetGuestInteraction(guest.GuestInteractionId).InteractPeriod;
                            guest.ActionType = CharacterAction.Interact;
                            guest.Save();
                        }

                        lock (staff.UpdateLock)
                        {
                            staff.InteractStartGameTime = CurrentGameTime;
                            staff.InteractEndGameTime = CurrentGameTime + GetGuestInteraction(guest.GuestInteractionId).InteractPeriod;
                            staff.ActionType = CharacterAction.Interact;
                            staff.GuestInteractionId = guest.GuestInteractionId;
                            staff.Save();
                        }
                    }
                    else
                    {
                        Debug.LogError("Problem Starting Interaction:"+guest.ActionType);
                    }
                }
            });

            // Commits outside the transaction so the interaction start is written to the database
            // straight away.
            CommitDatabase();
        }

        /// <summary>
        /// Ends an interaction early while it is still in progress (ProcessProgress below 1). The
        /// guest moves to PendingCollect, and the linked staff returns to Idle with its end time
        /// set to now.
        /// </summary>
        public void RushGuestInteraction(int guestId)
        {
            var guest = GetUserCharacter(guestId);
            var guestInteraction = GetGuestInteraction(guest.GuestInteractionId);

            if (guest.ActionType == CharacterAction.Interact && guest.ProcessProgress < 1)
            {
                lock (guest.UpdateLock)
                {
                    guest.InteractEndGameTime = CurrentGameTime;
                    guest.ActionType = CharacterAction.PendingCollect;
                    guest.Save();
                }

                if (guest.StaffUserCharacterId > 0)
                {
                    var staff = GetUserCharacter(guest.StaffUserCharacterId);
                    if (staff.ActionType == CharacterAction.Interact && staff.ProcessProgress < 1)
                    {
                        lock (staff.UpdateLock)
                        {
                            staff.InteractEndGameTime = CurrentGameTime;
                            staff.ActionType = CharacterAction.Idle;
                            staff.Save();
                        }
                    }
                    // Recomputes the staff's remaining time even when the staff was not in an
                    // unfinished interaction.
                    UpdateUserCharacterRemainTime(staff);
                }
                else
                {
                    Debug.LogError("cannot find the staff?!?!");
                }
            }
        }

        /// <summary>
        /// Clears the interaction from a character: staff link, action and interaction id go back
        /// to 0 or Idle. If nothing else is open, the staying time drops to 1.
        /// </summary>
        public void FinishGuestInteraction(int userCharacterId)
        {
            var guest = GetUserCharacter(userCharacterId);
            lock (guest.UpdateLock)
            {
                guest.StaffUserCharacterId = 0;
                guest.ActionType = CharacterAction.Idle;
                guest.GuestInteractionId = 0;

                if (GuestShouldLeave(guest.UserCharacterId))
                {
                    guest.RemainStayingTime = 1;
                }

                guest.Save();
            }

            // When the character is staff, it is now free, so another search dispatch is tried.
            if (GetCharacter(guest.CharacterId) is Staff)
            {
                AssignStaffToSearch();
            }
        }

        /// <summary>
        /// Detaches a staff member from an obstacle it was removing by clearing the timer and the
        /// structure link. ActionType stays Removing.
        /// </summary>
        public void StaffRemovedObstacle(int userCharacterId)
        {
            var userCharacter = GetUserCharacter(userCharacterId);
            if (userCharacter.ActionType == CharacterAction.Removing &&
                userCharacter.ActionUserStructureId > 0)
            {
                userCharacter.RemainServingTime = 0;
                userCharacter.ActionUserStructureId = 0;
                userCharacter.Save();
            }
        }

        /// <summary>
        /// Finishes a guest's stay at a structure: a House or Facility desire is marked Served,
        /// along with the matching flag on the guest's unique record if it has one. Other structure
        /// types leave the desire states unchanged. In every case the leave check runs and the
        /// structure link is cleared.
        /// </summary>
        public void CollectStructurePayGuestBudget(int userCharacterId)
        {
            var userCharacter = GetUserCharacter(userCharacterId);
            if (userCharacter.ActionType == CharacterAction.Serving &&
                userCharacter.ActionUserStructureId > 0)
            {
                var userStructure = GetUserStructure(userCharacter.ActionUserStructureId);
                var structure = GetStructure(userStructure.StructureId);
                var structureRating = GetStructureRating(userStructure.StructureId, userStructure.Rating);
                // GetGuestBudgetByCharacterId uses First, so a character with no budget throws
                // here, before the transaction changes anything.
                var guestBudget = GetGuestBudgetByCharacterId(userCharacter.CharacterId);
                int budgetIncomeCoin = 0;
                int budgetIncomeExp = 0;

                var userUnlockUniqueRecord = GetUserUnlockedUniqueGuestRecordByCharacterId(userCharacter.CharacterId);

                TryRunInTransaction(() =>
                {
                    lock (userCharacter.UpdateLock)
                    {
                        switch (structure.StructureType)
                        {
                            case Structure.House:
                                userCharacter.DesireHouseState = GuestDesireState.Served;
                                if (userUnlockUniqueRecord != null)
                                {
                                    userUnlockUniqueRecord.DesireHouseServed = true;
                                    userUnlockUniqueRecord.Save();
                                }
                                break;
                            case Structure.Facility:
                                userCharacter.DesireFacilityState = GuestDesireState.Served;
                                if (userUnlockUniqueRecord != null)
                                {
                                    userUnlockUniqueRecord.DesireFacilityServed = true;
                                    userUnlockUniqueRecord.Save();
                                }
                                break;
                        }

                        if (GuestShouldLeave(userCharacter.UserCharacterId))
                        {
                            userCharacter.RemainStayingTime = 1;
                        }

                        userCharacter.ActionUserStructureId = 0;
                        userCharacter.Save();
                    }
                });
            }
        }

        /// <summary>
        /// Marks the House or Facility desire as Served without checking the character's current
        /// action, and does not touch the unique guest record. Other structure types change no
        /// desire but still run the leave check.
        /// </summary>
        public void ForceUpdateGuestStructureDesire(int userCharacterId, int structureId)
        {
            var userCharacter = GetUserCharacter(userCharacterId);
            if (userCharacter != null)
            {
                if (GetStructure(structureId) is House)
                {
                    userCharacter.DesireHouseState = GuestDesireState.Served;
                }
                else if (GetStructure(structureId) is Facility)
                {
                    userCharacter.DesireFacilityState = GuestDesireState.Served;
                }

                if (GuestShouldLeave(userCharacter.UserCharacterId))
                {
                    userCharacter.RemainStayingTime = 1;
                }

                userCharacter.Save();
            }
        }

        /// <summary>
        /// A guest may leave only when all its open needs are settled: a House or Facility desire
        /// that is set (id greater than 0) must be Served, and an item order must not still be
        /// Present. No interaction may be assigned either. For example, a guest with a served house
        /// desire, no facility desire and a Rejected order returns true.
        /// </summary>
        private bool GuestShouldLeave(int userCharacterId)
        {
            var userCharacter = GetUserCharacter(userCharacterId);
            if (userCharacter.DesireHouseStructureId > 0 && userCharacter.DesireHouseState != GuestDesireState.Served)
            {
                return (false);
            }

            if (userCharacter.DesireFacilityStructureId > 0 && userCharacter.DesireFacilityState != GuestDesireState.Served)
            {
                return (false);
            }

            if (userCharacter.DesireItemOrderId > 0 && userCharacter.DesireItemOrderState == GuestDesireState.Present)
            {
                return (false);
            }

            if (userCharacter.GuestInteractionId > 0)
            {
                return (false);
            }

            return (true);
        }

        /// <summary>
        /// Lazily wraps the unique guest desire catalogue in an ObservableCollection so that
        /// changes notify bound views.
        /// </summary>
        [Preload]
        public ObservableCollection<UniqueGuestDesire> UniqueGuestDesireList
        {
            get
            {
                if (_uniqueGuestDesireList == null)
                {
                    _uniqueGuestDesireList = new ObservableCollection<UniqueGuestDesire>(GetUniqueGuestDesireList());
                }

                return (_uniqueGuestDesireList);
            }
        }

        public UniqueGuestDesire GetUniqueGuestDesire(int uniqueGuestDesireId)
        {
            // Throws when the id is not found, while the lookup by character id returns null.
            return (UniqueGuestDesireList.First(x => x.UniqueGuestDesireId == uniqueGuestDesireId));
        }

        public UniqueGuestDesire GetUniqueGuestDesireByCharacterId(int characterId)
        {
            return (UniqueGuestDesireList.FirstOrDefault(x => x.CharacterId == characterId));
        }

        /// <summary>
        /// Lazily loads the user's unlocked unique guest records into a cached
        /// ObservableCollection.
        /// </summary>
        [Preload]
        public ObservableCollection<UserUnlockedUniqueGuestRecord> UserUnlockedUniqueGuestRecordList
        {
            get
            {
                if (_userUnlockedUniqueGuestRecordList == null)
                {
                    _userUnlockedUniqueGuestRecordList = new ObservableCollection<UserUnlockedUniqueGuestRecord>(GetUserUnlockedUniqueGuestRecordList());
                }

                return (_userUnlockedUniqueGuestRecordList);
            }
        }

        public UserUnlockedUniqueGuestRecord GetUserUnlockedUniqueGuestRecord(int userUnlockedUniqueGuestRecordId)
        {
            return (UserUnlockedUniqueGuestRecordList.FirstOrDefault(x => x.UserUnlockedUniqueGuestRecordId == userUnlockedUniqueGuestRecordId));
        }

        public UserUnlockedUniqueGuestRecord GetUserUnlockedUniqueGuestRecordByCharacterId(int characterId)
        {
            // Returns null for characters that are not unlocked unique guests;
            // CollectStructurePayGuestBudget relies on this to skip the record update.
            return (UserUnlockedUniqueGuestRecordList.FirstOrDefault(x => x.CharacterId == characterId));
        }

        /// <summary>
        /// Lazily loads the guest expansion item catalogue into a cached ObservableCollection.
        /// </summary>
        [Preload]
        public ObservableCollection<GuestExpansionItem> GuestExpansionItemList
        {
            get
            {
                if (_guestExpansionItemList == null)
                {
                    _guestExpansionItemList = new ObservableCollection<GuestExpansionItem>(GetGuestExpansionItemList());
                }
                return (_guestExpansionItemList);
            }
        }
    }
}
