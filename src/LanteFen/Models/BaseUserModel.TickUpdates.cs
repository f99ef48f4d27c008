/*
 * Per-step timer updates for the user model. Board orders advance either a recharge countdown,
 * which sets the gem rush cost and regenerates the order at zero, or a time-limit countdown. The
 * market hot item is re-rolled when its period runs out, and character timers drive the staying,
 * serving and interaction states. UpdateAllCharactersRemainingTime first relinks staff to guests
 * that share an interaction start time, then updates every character. Most timed updates are
 * guarded by LastUpdateGameTime, so one unit is consumed per game-time advance, and they are done
 * under each object's UpdateLock.
 */
#define EVDAFEN_DEBUG_TRACE

using System;
using System.Linq;
using System.Collections.Generic;
using EvdaFen.Data;
using EvdaFen.IO;
using EvdaFen.Quest;
using Cirrious.MvvmCross.ViewModels;
using LanteFen.Services;
using LanteFen.Models.DB;
using Debug = UnityEngine.Debug;

namespace LanteFen.Models
{
    public abstract partial class BaseUserModel : MvxNotifyPropertyChanged, IQuestService
    {
        /// <summary>
        /// While RemainRechargeGameTime is positive the order is recharging; otherwise a
        /// non-rejectable order whose countdown has started counts TimeLimitRemainGameTime down and
        /// is regenerated at the same index when it reaches zero.
        /// </summary>
        private void UpdateUserBoardOrderStatus(UserBoardOrder userBoardOrder)
        {
            if(userBoardOrder.RemainRechargeGameTime > 0)
            {
                // Skips the step when game time has not moved past the last update, so repeated
                // calls at the same game time consume no recharge.
                if(CurrentGameTime - userBoardOrder.LastUpdateGameTime > 0)
                {                    
                    lock(userBoardOrder.UpdateLock)
                    {
                        userBoardOrder.LastUpdateGameTime = CurrentGameTime;

                        // Rechecked under the lock so that two callers that both passed the outer
                        // check cannot take the counter below zero.
                        if(userBoardOrder.RemainRechargeGameTime > 0)
                        {
                            userBoardOrder.RemainRechargeGameTime--;

                            Models.DB.LevelConfig levelConfig = GetLevelConfig(UserData.UserLevel);
                            // The rush cost scales with the share of the recharge still left and
                            // is rounded up, e.g. OrderBoardRushGem 10, period 60 and 25 remaining
                            // give 10*25/60 = 4.17, which becomes 5; at 0 remaining it is 0.
                            userBoardOrder.RushGem = (int)Math.Ceiling((float)(levelConfig.OrderBoardRushGem * userBoardOrder.RemainRechargeGameTime) / (float)(levelConfig.OrderBoardRechargePeriod));
                            
                            if(userBoardOrder.RemainRechargeGameTime == 0)
                            {
                                GenerateUserBoardOrder(userBoardOrder.Index);
                            }
                        }
                    }
                }
            }
            else //has time limit for finishing
            {        
                // This branch has no LastUpdateGameTime guard, so each call removes one unit of
                // time limit.
                if(userBoardOrder.NonRejectable && userBoardOrder.StartCountdown && userBoardOrder.TimeLimitRemainGameTime >= 0)
                {
                    if(userBoardOrder.TimeLimitRemainGameTime == 0)
                    {
                        GenerateUserBoardOrder(userBoardOrder.Index);
                    }
                    else
                    {
                        lock(userBoardOrder.UpdateLock)
                        {
                            userBoardOrder.TimeLimitRemainGameTime--;
                            userBoardOrder.Save();
                        }
                    }
                }             
            }
        }

        /// <summary>
        /// Re-rolls when no hot item is set (id 0) or when its period has passed, e.g. a last
        /// update at 100 with Period 50 re-rolls at game time 150 or later.
        /// </summary>
        private void UpdateMarketHotItem()
        {
			bool update = false;

			if (UserData.MarketHotItemId == 0) 
			{
				update = true;
			} 
			else 
			{
				MarketHotItem marketHotItem = GetMarketHotItem (_userData.MarketHotItemId);

				if(UserData.MarketHotItemLastUpdateTime + marketHotItem.Period <= CurrentGameTime)
				{
					update = true;
				}
			}

			if (update)
			{
				Random random = new Random ();
				// Sorting by random.Next() shuffles the items unlocked at the user's level, and
				// the first one is taken.
				MarketHotItem newMarketHotItem = MarketHotItemList.Where (x => UserData.UserLevel >= x.UnlockLevel).OrderBy (x => random.Next ()).FirstOrDefault ();

                UserData.MarketHotItemId = newMarketHotItem.MarketHotItemId;
                // Restarts the period from now, so the next roll is measured from this game time.
                UserData.MarketHotItemLastUpdateTime = CurrentGameTime;

                UserData.Save ();
			}
        }

        private void UpdateGuestInteractionCountDown()
        {
            if (UserData.GuestInteractionCountdown > 0)
            {
                UserData.GuestInteractionCountdown--;
            }
        }

        /// <summary>
        /// Works in three passes: find staff in "interact", pair each with a guest and repair or
        /// finish the pair, then run the per-character timer update on everyone.
        /// </summary>
        public void UpdateAllCharactersRemainingTime()
        {
            List<UserCharacter> staffWithPendingInteraction = new List<UserCharacter>();

            //collect all the staff that are doing interaction
            foreach(UserCharacter uc in UserCharacterList)
            {
                Character c = GetCharacter(uc.CharacterId);

                //staff is currently doing job
                if(c is Staff && uc.ActionType == "interact")
                {
                    staffWithPendingInteraction.Add(uc);
                }
            }

            List<int> processedIdList = new List<int>();
            
            foreach(UserCharacter staff in staffWithPendingInteraction)
            {                
                // A guest is paired with a staff member by an identical InteractStartGameTime; if
                // several characters match, the first one in the list is used.
                UserCharacter guest = UserCharacterList.Where(x => x.InteractStartGameTime == staff.InteractStartGameTime && x.UserCharacterId != staff.UserCharacterId).FirstOrDefault();

                if(guest != null)
                {
                    //relink staff and guest
                    if(guest.StaffUserCharacterId != staff.UserCharacterId)
                    {
                        UnityEngine.Debug.LogError("Fixing:" + guest.UserCharacterId + ":" + staff.UserCharacterId);
                        // Repairs the link from the guest side by pointing the guest at this staff
                        // member, and skips the progress check for this step.
                        guest.StaffUserCharacterId = staff.UserCharacterId;
                        processedIdList.Add(guest.UserCharacterId);
                        guest.Save();
                    }
                    else
                    {
                        // Progress is elapsed time divided by duration, capped at 1, e.g. start
                        // 100, end 160 and now 130 give 0.5, while now 200 gives 1.
                        float interactProgress1 = (float)Math.Min((CurrentGameTime - guest.InteractStartGameTime) / (guest.InteractEndGameTime - guest.InteractStartGameTime), 1.0f);
                        float interactProgress2 = (float)Math.Min((CurrentGameTime - staff.InteractStartGameTime) / (staff.InteractEndGameTime - staff.InteractStartGameTime), 1.0f);

                        // The interaction finishes only when both guest and staff have reached
                        // full progress.
                        if(interactProgress2 == interactProgress1 && interactProgress2 == 1.0f)
                        {
                            FinishGuestInteraction(staff.UserCharacterId);

                            // "pending_collect" makes UpdateUserCharacterRemainTime leave this
                            // guest untouched.
                            guest.ActionType = "pending_collect";
                            guest.Save();
                        }
                    }
                }
                else
                {
                    //staff is neither interacting with guest nor main character
                    //reset staff status
                    UnityEngine.Debug.LogError("Can't find the bastard!!!");
                    // Staff in "interact" with no partner sharing its start time are reset to
                    // idle.
                    staff.ActionType = "idle";
                    staff.Save();
                }
            }
            
            //update guest time
            foreach(UserCharacter uc in new List<UserCharacter>(UserCharacterList))
            {
                UpdateUserCharacterRemainTime(uc);
            }
        }

            
        /// <summary>
        /// A character that requests interaction while linked to staff returns without any other
        /// timer update; an unlinked one finishes when its own progress reaches 1 and then
        /// continues to the general update. "pending_collect" characters are skipped. Others,
        /// unless ordering or hidden by an imo, lose one unit of staying and serving time per
        /// game-time advance.
        /// </summary>
        private void UpdateUserCharacterRemainTime(UserCharacter userCharacter)
        {
            if (userCharacter.ActionType == "request_interact")
            {
                // If the current staff or guest is requesting for interaction, check whether the other one is also has started interaction
                // If yes, start calculating the remain time for interaction until reaching interact end game time.
                if (userCharacter.StaffUserCharacterId != 0)
                {
                    // Only logged when negative; no state changes in this branch.
                    float processtime = userCharacter.InteractEndGameTime - CurrentGameTime;

                    if (processtime < 0)
                    {
                        Debug.LogError(processtime);
                    }

                    return;
                }
                else
                {
                    float processtime = userCharacter.InteractEndGameTime - CurrentGameTime;

                    userCharacter.ProcessProgress = (float)Math.Min((CurrentGameTime - userCharacter.InteractStartGameTime) / (userCharacter.InteractEndGameTime - userCharacter.InteractStartGameTime), 1.0f);
                    if (userCharacter.ProcessProgress == 1.0f)
                    {
                        FinishGuestInteraction(userCharacter.UserCharacterId);
                    }
                }
            }
            else if(userCharacter.ActionType == "pending_collect")
            {
                //we dont do anything for worker being pending for collection
                return;
            }

            if (userCharacter.ActionType != "order" && !userCharacter.HiddenByImo && CurrentGameTime - userCharacter.LastUpdateGameTime > 0)
            {
                lock (userCharacter.UpdateLock)
                {
                    userCharacter.LastUpdateGameTime = CurrentGameTime;

                    // Characters flagged IsUniqueGuestTrigger keep their staying time unchanged.
                    if (userCharacter.RemainStayingTime > 0 && !userCharacter.IsUniqueGuestTrigger)
                    {
                        userCharacter.RemainStayingTime--;

                        // Hints guest desire structure
                        Models.DB.Character gb = GetCharacter(userCharacter.CharacterId);
                        if (gb.CharacterType == "guest")
                        {                            
                            // Hints fire when the remaining staying time hits two thirds and one
                            // third of the guest's StayingTime, e.g. StayingTime 90 gives hints at
                            // 60 and 30.
                            if (userCharacter.RemainStayingTime == (gb as Guest).StayingTime / 3 * 2 || userCharacter.RemainStayingTime == (gb as Guest).StayingTime / 3)
                            {
                                // Hints guest desired house structure
                                if (!IsOwnedStructure(userCharacter.DesireHouseStructureId, userCharacter.DesireHouseRating) && userCharacter.DesireHouseStructureId > 0)
                                {
                                    this.RaiseEvent(UserCharacterDesireStructureHinted, new UserCharacterDesireStructureHintedEventArgs { UserCharacterId = userCharacter.UserCharacterId, DesireHintStructureType = "house" });
                                }
                                // Hints guest desired facility structure
                                else if (!IsOwnedStructure(userCharacter.DesireFacilityStructureId, userCharacter.DesireFacilityRating) && userCharacter.DesireFacilityStructureId > 0)
                                {
                                    this.RaiseEvent(UserCharacterDesireStructureHinted, new UserCharacterDesireStructureHintedEventArgs { UserCharacterId = userCharacter.UserCharacterId, DesireHintStructureType = "facility" });
                                }
                            }
                        }

                        // A guest becomes "leaving" only if idle at the step where staying time
                        // reaches 0; a later step no longer enters this block because the time is
                        // no longer above 0.
                        if (userCharacter.RemainStayingTime == 0 && userCharacter.ActionType == "idle" && gb.CharacterType == "guest")
                        {
                            userCharacter.ActionType = "leaving";
                            userCharacter.Save();
                        }
                    }

                    if (userCharacter.ActionType == "serving")
                    {
                        if (userCharacter.RemainServingTime > 0)
                        {
                            userCharacter.RemainServingTime--;
                        }
                        // When serving ends at a structure, a house or facility collects the
                        // guest's payment, a decoration returns the character to idle, and other
                        // structure types change nothing here.
                        if (userCharacter.RemainServingTime == 0 && userCharacter.ActionUserStructureId > 0)
                        {
                            UserStructure us = GetUserStructure(userCharacter.ActionUserStructureId);
                            Structure s = GetStructure(us.StructureId);
                            if ((s.StructureType == "house") || (s.StructureType == "facility"))
                            {
                                CollectStructurePayGuestBudget(userCharacter.UserCharacterId);
                            }
                            if (s.StructureType == "decoration")
                            {
                                UpdateUserCharacter(userCharacter.UserCharacterId, "idle", 0, 0);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Hands out session configs in round-robin order, filling the cache from SessionConfigList
        /// on first use, e.g. with three configs the index goes 0, 1, 2 and then wraps to 0.
        /// </summary>
        public void UpdateSessionConfig()
        {
            if (CacheSessionConfig.Count == 0)
            {
                CacheSessionConfig = SessionConfigList.ToList<SessionConfig>();
            }

            currentSessionConfig = CacheSessionConfig[SessionConfigIndex];

            SessionConfigIndex ++;

            if (SessionConfigIndex >= SessionConfigList.Count())
            {
                SessionConfigIndex = 0;
            }
        }

        /// <summary>
        /// Gets the session config of Guest Item EV minimum amount.
        /// </summary>
        /// <returns>The EV minimum.</returns>
        public int GetGuestItemMinEV()
        {
            // The first read loads a config lazily, which also advances the rotation index.
            if (currentSessionConfig == null)
            {
                UpdateSessionConfig();
            }

            return currentSessionConfig.GuestItemMinEffortValue;
        }

        /// <summary>
        /// Gets the session config of Guest Item EV maximum amount.
        /// </summary>
        /// <returns>The EV max.</returns>
        public int GetGuestItemMaxEV()
        {
            if (currentSessionConfig == null)
            {
                UpdateSessionConfig();
            }

            return currentSessionConfig.GuestItemMaxEffortValue;
        }

        /// <summary>
        /// Resets the index of the session.
        /// </summary>
        public void ResetSessionIndex()
        {
            // Loads the first config at once, leaving the index on the next position.
            SessionConfigIndex = 0;
            UpdateSessionConfig();
        }
    }
}
