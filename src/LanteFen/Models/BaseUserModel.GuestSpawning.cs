/*
 * Caches level, general and in-app product config, plus the user's purchase, income and storage
 * records, in fields that are filled on first read. It also drives the timed arrival of boats and
 * guests at the resort. Income and storage records are added to under each record's UpdateLock,
 * then later sent to the statistics service and reset to zero. SpawnGuestProcess compares the
 * current game time with the boat and guest timestamps saved in UserData: a boat fires once per
 * vehicle SpawnPeriod, and guests follow once the guest timer, offset by the boat's TweenInPeriod,
 * also runs out. Each guest is drawn by tier weights or from the unlocked unique guests, given
 * house, facility or item-order desires, persisted and appended to UserCharacterList, while
 * InitSpawnGuestProcess seeds both timestamps and CheatSpawnGuest creates one guest outside the
 * timers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using EvdaFen.Data;
using EvdaFen.IO;
using EvdaFen.Services;
using LanteFen.Services;
using LanteFen.Models.DB;
using Cirrious.MvvmCross.ViewModels;
using System.Collections;
using LanteFen.Models;
using EvdaFen.Quest;
using Cirrious.MvvmCross.Plugins.Sound;

namespace LanteFen.Models
{
	public abstract partial class BaseUserModel : MvxNotifyPropertyChanged, IQuestService
	{
		/// <summary>
		/// Filled on first read and then kept as a materialized List, so GetLevelConfig and the
		/// spawning code scan a stored list on every later call.
		/// </summary>
		[Preload]
		public IEnumerable<LevelConfig> LevelConfigList {
			get {
				if (_levelConfigList == null) {
					_levelConfigList = GetLevelConfigList();
					List<LevelConfig> levelConfigList = GetLevelConfigList().ToList();
					_levelConfigList = levelConfigList;
				}
				return _levelConfigList;
			}
		}

		/// <summary>
		/// Returns the first config whose UserLevel matches, or null when no row has that level.
		/// </summary>
		public LevelConfig GetLevelConfig(int userLevel)
		{
			return LevelConfigList.FirstOrDefault(x => x.UserLevel == userLevel);
		}

		/// <summary>
		/// Loaded through GetGeneralConfig and held in _userConfig; if the loader returns null, the
		/// next read fetches again.
		/// </summary>
		[Preload]
		public GeneralConfig GeneralConfig {
			get {
				if(_userConfig == null) {
					_userConfig = GetGeneralConfig();
				}
				return _userConfig;
			}
		}

		[Preload]
		public IEnumerable<IapProduct> IapProductList {
			get {
				if (_iapProductList == null) {
					_iapProductList = GetIapProductList();
				}
				return _iapProductList;
			}
		}

		/// <summary>
		/// Both overloads scan the cached product list and return the first match, by id or by Sku,
		/// or null.
		/// </summary>
		public IapProduct GetIapProduct(int iapProductId)
		{
			return this.IapProductList.FirstOrDefault(x => x.IapProductId == iapProductId);
		}

		public IapProduct GetIapProduct(string sku)
		{
			return this.IapProductList.FirstOrDefault(x => x.Sku == sku);
		}

		/// <summary>
		/// The fetched records are copied into a new List so AddUserIapRecord can append to the
		/// cache.
		/// </summary>
		[Preload]
		public List<UserIapRecord> UserIapRecordList {
			get {
				if (_userIapRecordList == null) {
					var result = GetUserIapRecordList();
					_userIapRecordList = new List<UserIapRecord>(result);
				}
				return _userIapRecordList;
			}
		}

		public UserIapRecord GetUserIapRecord(int userIapRecordId)
		{
			return this.UserIapRecordList.FirstOrDefault(x => x.UserIapRecordId == userIapRecordId);
		}

		/// <summary>
		/// Copies type, amount and cost from the product and stamps the local time. It persists the
		/// record with Create before appending it, so the cache only holds created records.
		/// </summary>
		public UserIapRecord AddUserIapRecord(IapProduct iapProduct)
		{
			UserIapRecord newUserIapRecord = new UserIapRecord {
				Type = iapProduct.Type,
				Amount = iapProduct.Amount,
				PurchaseCost = iapProduct.PurchaseCost,
				PurchaseTime = DateTime.Now,
			};
			newUserIapRecord.Create();
			UserIapRecordList.Add(newUserIapRecord);
			return newUserIapRecord;
		}

		[Preload]
		public List<UserIncomeRecord> UserIncomeRecordList {
			get {
				if (_userIncomeRecordList == null) {
					var result = GetUserIncomeRecordList();
					_userIncomeRecordList = new List<UserIncomeRecord>(result);
				}
				return _userIncomeRecordList;
			}
		}

		/// <summary>
		/// Income records are keyed by the pair of type and action type; UpdateUserIncomeRecord
		/// reuses this lookup and creates a record only when the pair is missing.
		/// </summary>
		public UserIncomeRecord GetUserIncomeRecord(string type, string actionType)
		{
			return this.UserIncomeRecordList.FirstOrDefault(x => x.Type == type && x.ActionType == actionType);
		}

		/// <summary>
		/// Logs each record's accumulated amount on the main thread, then zeroes and saves it under
		/// its lock. Records stay in the list with Amount 0 to collect the next period's income.
		/// </summary>
		public void SubmitAndResetUserIncomeRecordList()
		{
			foreach (UserIncomeRecord userIncomeRecord in UserIncomeRecordList) {
				// Make sure whole Statistics code is in Main thread
				InvokeOnMainThread(() => {
					IStatisticsService.LogIncomeAction(userIncomeRecord.Type, userIncomeRecord.ActionType, userIncomeRecord.Amount);
				});

				lock (userIncomeRecord.UpdateLock) {
					userIncomeRecord.Amount = 0;
					userIncomeRecord.Save();
				}
			}
		}

		/// <summary>
		/// Update Or Create 
		/// </summary>
		public UserIncomeRecord UpdateUserIncomeRecord(string type, string actionType, int amount)
		{
			// Zero or negative amounts are ignored and return null, so no empty record is created.
			if (amount <= 0)
				return null;

			UserIncomeRecord userIncomeRecord = GetUserIncomeRecord(type, actionType);
			// The first income for a pair creates and caches a record before adding to it: 50 for
			// a new pair leaves Amount 50, and a second call with 30 makes it 80.
			if (userIncomeRecord == null) {
				userIncomeRecord = new UserIncomeRecord {
					Type = type,
					ActionType = actionType,
				};
				userIncomeRecord.Create();
				UserIncomeRecordList.Add(userIncomeRecord);
			}

			// Shares UpdateLock with the reset in SubmitAndResetUserIncomeRecordList, so an
			// increment and a reset on the same record do not interleave.
			lock (userIncomeRecord.UpdateLock) {
				userIncomeRecord.Amount += amount;
				userIncomeRecord.Save();
			}
			return userIncomeRecord;
		}

		[Preload]
		public List<UserStorageRecord> UserStorageRecordList {
			get {
				if (_userStorageRecordList == null) {
					var result = GetUserStorageRecordList();
					_userStorageRecordList = new List<UserStorageRecord>(result);
				}
				return _userStorageRecordList;
			}
		}

		/// <summary>
		/// Storage records are keyed by type alone; returns the first match or null.
		/// </summary>
		public UserStorageRecord GetUserStorageRecord(string type)
		{
			return this.UserStorageRecordList.FirstOrDefault(x => x.Type == type);
		}

		/// <summary>
		/// Follows the same pattern as income records: log Count on the main thread, then set it to
		/// 0 and save under the record's lock.
		/// </summary>
		public void SubmitAndResetUserStorageRecordList()
		{
			foreach (UserStorageRecord userStorageRecord in UserStorageRecordList) {
				// Make sure whole Statistics code is in Main thread
				InvokeOnMainThread(() => {
					IStatisticsService.LogStorageFull(userStorageRecord.Type, userStorageRecord.Count);
				});

				lock (userStorageRecord.UpdateLock) {
					userStorageRecord.Count = 0;
					userStorageRecord.Save();
				}
			}
		}

		/// <summary>
		/// Runs the boat timer first, then the guest timer. Passing any tutorialId forces both to
		/// fire on this call, whatever time has elapsed.
		/// </summary>
		public void SpawnGuestProcess(TutorialId tutorialId = TutorialId.None)
		{
			Vehicle vehicle = GetVehicle("Boat", GetPierRating());
			var realSpawnElapsed = (long)(CurrentGameTime - UserData.BoatLastSpawnGameTime);
			// Time left until the next arrival, with TweenInPeriod as phase. With SpawnPeriod 60
			// and TweenInPeriod 10: elapsed 25 gives (60-15)%60 = 45; elapsed 5 gives (60-(-5))%60
			// = 5; elapsed 70 gives 60%60 = 0.
			UserData.RemainTimeToBoatArrive = (vehicle.SpawnPeriod - (realSpawnElapsed - vehicle.TweenInPeriod) % vehicle.SpawnPeriod) % vehicle.SpawnPeriod;

			bool spawnVehicle = (tutorialId == TutorialId.None) ? realSpawnElapsed >= vehicle.SpawnPeriod : true;

			if (spawnVehicle) {
				if (tutorialId != TutorialId.None) {
					Debug.Log("SpawnBoat");
				}

				// Sets the guest timer so guests follow TweenInPeriod after the boat. With
				// SpawnPeriod 60 and TweenInPeriod 10 at time 100, it becomes 50, so guests are
				// due at 110; during the arrival tutorials it becomes 44, so they are due at 104.
				if (IsUserTutorialStarted(TutorialId.GuestArrival) || IsUserTutorialStarted(TutorialId.GuestArrival2)) {
					UserData.GuestLastSpawnGameTime = CurrentGameTime + vehicle.TweenInPeriod - vehicle.SpawnPeriod - 6;
				} else {
					UserData.GuestLastSpawnGameTime = CurrentGameTime + vehicle.TweenInPeriod - vehicle.SpawnPeriod;
				}
				// Restarting the boat timer makes realSpawnElapsed 0 on the next call, so the next
				// boat waits a full SpawnPeriod.
				UserData.BoatLastSpawnGameTime = CurrentGameTime;
				UserData.BoatBeginPlayTime = 0;
				UserData.Save();

				// Count Current Guest + Above Spawning Guest >= capacity
				if (GetTotalGuestCount() >= GetResortCapacity() && IsTutorialEnded()) {
					// Prevent unbalance when user level down. Since there are more guest than included in capacity.
					// May have some error where no boat coming due to last guest session has not update.
					// Therefore, DO NOT RAISE EVENT HilightGuestActionEventArgs.Event.LeavingResort
					UserData.BoatNotComing = true;
				} else {
					// The stored BoatNotComing flag is what the guest step checks, possibly on a
					// later call. A boat that does come is announced with a sound and a
					// VehicleSpawned event whose Tier is the current pier rating.
					UserData.BoatNotComing = false;
					IMvxSound.Play("BoatArrived");
					RaiseEvent(VehicleSpawned, new VehicleSpawnedEventArgs { VehicleName = "Boat", BeginPlayTime = 0, Tier = GetPierRating() });
				}
			} 

			// Read after the boat branch may have moved the guest timer. Right after a boat spawn
			// it shows SpawnPeriod - TweenInPeriod elapsed, so guests fire TweenInPeriod later.
			var realSpawnGuestElapsed = (long)(CurrentGameTime - UserData.GuestLastSpawnGameTime);
			bool spawnGuest = (tutorialId == TutorialId.None) ? realSpawnGuestElapsed >= vehicle.SpawnPeriod : true;
			if (spawnGuest) {
				if (tutorialId != TutorialId.None) {
					Debug.Log("SpawnGuest");
				}

				// The guest timer restarts before the BoatNotComing and tutorial checks, so a
				// skipped spawn still waits a full period.
				UserData.GuestLastSpawnGameTime = CurrentGameTime;
				UserData.Save();

				if (!UserData.BoatNotComing) {
					TryRunInTransaction(() => {
						// During StoryIntroYouArrival no guests are created, although both
						// timestamps have already been saved.
						if (IsUserTutorialStarted(TutorialId.StoryIntroYouArrival))
							return;
						
						float randNextRate,
							   randPosXOffset = 22,
							   randPosZOffset = 3;
						LevelConfig config = GetLevelConfig(UserData.UserLevel);
						// Uses config.ResortCapacity directly. With capacity 20, 17 guests present
						// and GuestPerBoat 5, guestLimit is min(3, 5) = 3; a zero or negative
						// result means the loop below does not run.
						int guestLeft = config.ResortCapacity - GetTotalGuestCount();
						int guestLimit = Math.Min(guestLeft, config.GuestPerBoat);
						
						randNextRate = (float)_random.NextDouble();
						// A unique guest is tried only outside tutorials, when none is present,
						// when the draw is within UniqueGuestChance and when at least one unlocked
						// record exists. The Count check keeps the First() pick below from running
						// on an empty list.
						bool spawnUniqueGuest = (!HasUniqueGuest()) && randNextRate <= config.UniqueGuestChance && tutorialId == TutorialId.None 
												&& UserUnlockedUniqueGuestRecordList.Count > 0;
						
						// special tutorial purpose
						if (tutorialId == TutorialId.GuestArrival){
							// Tutorials fix the group size at 2 or 1, whatever capacity remains.
							guestLimit = 2;
						} else if (tutorialId == TutorialId.GuestArrival2) {
							guestLimit = 1;
						}

						// Guests are spread over two units of X: with guestLimit 4 the spacing is
						// 0.5, giving 22, 22.5, 23 and 23.5. With guestLimit 0 the float division
						// gives infinity, but the loop never runs.
						float xOffset = 2.0f / guestLimit;
						int guestCnt = 0;
						
						for (int i = 1; i <= guestLimit; i++) {
							// After the tutorial the loop stops once the live count reaches
							// GetResortCapacity, which on low-memory devices is half of the
							// config.ResortCapacity used for guestLimit.
							if (IsTutorialEnded() && GetTotalGuestCount() >= GetResortCapacity()) {
								break;
							}
							
							Guest newGuest = null;
							if (spawnUniqueGuest) {
								// Cleared at once so only one unique guest is tried per boat.
								spawnUniqueGuest = false;

								// Pick in random an unseen unique guest for encount
								UserUnlockedUniqueGuestRecord foundOne = 
									UserUnlockedUniqueGuestRecordList
									.OrderBy(x => _random.Next()) // Random pick
									.First();

								// Check if there is any unique guest trigger on level
								if(UserCharacterList.FirstOrDefault(x => x.CharacterId == foundOne.CharacterId && x.IsUniqueGuestTrigger) != null) {
									// A unique character already present as a trigger is skipped.
									// newGuest stays null, so the normal picking path below
									// supplies the guest.
									newGuest = null; // Do not provide any character and continue random pick
								} else {
									newGuest = GetCharacter(foundOne.CharacterId) as Guest;
								}
							} 

							if (newGuest == null) {
								// During GuestHouseDesire the first two guests are fixed
								// characters instead of random picks.
								if (IsUserTutorialStarted(TutorialId.GuestHouseDesire) && i == 1) {
									newGuest = GuestList.First(x => x.CharacterId == 101);
								} else if (IsUserTutorialStarted(TutorialId.GuestHouseDesire) && i == 2) {
									newGuest = GuestList.First(x => x.CharacterId == 104);
								} else {
									int rating = GetPierRating();
									// Tier weights are normalized over the tiers the pier rating
									// allows. Rating 3 with portions 0.5, 0.3 and 0.2 gives
									// percTier 1.0 and shares 0.5, 0.3 and 0.2; shares for higher
									// tiers are computed but never reached.
									float percTier = config.Tier1GuestPortion;
									percTier += (rating >= 2) ? config.Tier2GuestPortion : 0;
									percTier += (rating >= 3) ? config.Tier3GuestPortion : 0;
									percTier += (rating >= 4) ? config.Tier4GuestPortion : 0;
									percTier += (rating >= 5) ? config.Tier5GuestPortion : 0;

									float[] propOtherTier = new float[5];
									propOtherTier[0] = config.Tier1GuestPortion / percTier;
									propOtherTier[1] = config.Tier2GuestPortion / percTier;
									propOtherTier[2] = config.Tier3GuestPortion / percTier;
									propOtherTier[3] = config.Tier4GuestPortion / percTier;
									propOtherTier[4] = config.Tier5GuestPortion / percTier;

									// guestTier stays 0 only when the rating is below 1, so the
									// loop breaks at once and the pick then looks for tier-0
									// guests.
									int guestTier = 0;
									float nextProp = 0;
									// Each step draws a new number and compares it with the
									// running total of shares: tier 1 if ≤0.5, else tier 2 if a
									// fresh draw is ≤0.8, and so on. At the highest allowed tier
									// the total reaches 1.0, which NextDouble never exceeds, so
									// that tier always matches.
									for (int j = 1; j <= 5; j++) {
										if(j > rating)
											break;

										randNextRate = (float)_random.NextDouble();
										if (randNextRate <= (propOtherTier[j-1] + nextProp)) {
											guestTier = j;
											break;
										} else {
											nextProp += propOtherTier[j-1];
											continue;
										}
									}

									// Pick in random a normal guest for encount
									newGuest = GuestList
													.Where(x => x.IsUnique == false && x.Tier == guestTier)
													.OrderBy(x => _random.Next()) // Random pick
													.First();
								}
							}

							StructureRating houseStructureRating = null;
							StructureRating facilityStructureRating = null;
							UserItemOrder newUserItemOrder = null;
							int guestInteractionId = 0;
							bool forceInteraction = false;

							// Interactions go only to non-unique guests after the tutorial. The
							// countdown is reset to GuestInteractionRechargePeriod only when a
							// positive interaction id was returned.
							if (IsTutorialEnded() && !newGuest.IsUnique) {
								if (UserData.GuestInteractionCountdown == 0 || forceInteraction) {
									guestInteractionId = GetRandomGuestInteractionId();
									if (guestInteractionId > 0) {
										UserData.GuestInteractionCountdown = config.GuestInteractionRechargePeriod;
										UserData.Save();
									}
								} 
							}

							// Determine new guest wanted items
							if (IsUserTutorialStarted(TutorialId.GuestHouseDesire) && i == 2) {
								// Tutorial guests get an order for a fixed, named item.
								newUserItemOrder = GenerateUserItemOrder(0, GetItem("Coconut").ItemId);
							} else if (tutorialId == TutorialId.GuestArrival2) {
								newUserItemOrder = GenerateUserItemOrder(0, GetItem("Ice").ItemId);
							} else if (newGuest.IsUnique) {
								UniqueGuestDesire desireFromAVG = GetUniqueGuestDesireByCharacterId(newGuest.CharacterId);
								if (desireFromAVG != null) {
									// A unique guest's desired item is ordered only once its
									// UnlockLevel is at or below the user's level. The house and
									// facility desires come from the same desire record either
									// way, and a guest without a record gets none.
									if (GetItem(desireFromAVG.DesireItemId).UnlockLevel > UserData.UserLevel) {
										newUserItemOrder = null;
									} else {
										newUserItemOrder = GenerateUserItemOrder(0, desireFromAVG.DesireItemId);
									}
									houseStructureRating = GetStructureRating(desireFromAVG.DesireHouseStructureId, desireFromAVG.DesireHouseRating);
									facilityStructureRating = GetStructureRating(desireFromAVG.DesireFacilityStructureId, desireFromAVG.DesireFacilityRating);
								}
							} else {
								houseStructureRating = GetDesireStructureRating(newGuest.Tier, "house");
								facilityStructureRating = GetDesireStructureRating(newGuest.Tier, "facility");

								// Guests with an interaction get no order. Others get a
								// budget-based order at GuestItemOrderChance, or always when
								// neither a house nor a facility desire was found, so each such
								// guest wants something.
								if (guestInteractionId == 0 && (_random.NextDouble() <= config.GuestItemOrderChance || (houseStructureRating == null && facilityStructureRating == null))) {
									GuestBudget budget = GetGuestBudgetByCharacterId(newGuest.CharacterId);
									newUserItemOrder = GenerateUserItemOrder(budget.BudgetOrderCoin, 0);
								}
							}

							bool marketVisited = true, 
								 decorationVisited = true;
							// Every VISIT_MARKET_INTERVAL-th guest without an interaction starts
							// with MarketVisited false; all other guests start with it true.
							if (guestInteractionId == 0) {
								UserData.MarketDesireCountdown += 1;
								if (UserData.MarketDesireCountdown >= VISIT_MARKET_INTERVAL) {
									UserData.MarketDesireCountdown = 0;
									UserData.Save();
									marketVisited = false;
								}

								// DecorationVisited starts false only when a servable decoration
								// exists.
								decorationVisited = !HasServableDecoration();
							}
							// Staying time is the guest's base StayingTime plus a random 0 to
							// VISIT_MARKET_INTERVAL-1.
							UserCharacter user = new UserCharacter {
								CharacterId = newGuest.CharacterId,
								PositionX = xOffset * guestCnt + randPosXOffset,
								PositionZ = randPosZOffset,

								ActionType = "idle",
								RemainStayingTime = newGuest.StayingTime + _random.Next(0, VISIT_MARKET_INTERVAL),
								RemainServingTime = 0,
								LastUpdateGameTime = 0,

								DesireFactoryRemainAttempt = 3,

								Rotation = 0,
								MarketVisited = marketVisited,
								DecorationVisited = decorationVisited,

								GuestInteractionId = guestInteractionId
							};

							guestCnt++;
							// Tutorial guests get exactly one scripted desire: the first house at
							// rating 1, or the item order created above.
							if(IsUserTutorialStarted(TutorialId.GuestHouseDesire) && i == 1) {
								user.DesireHouseStructureId = HouseList.First().StructureId;
								user.DesireHouseRating = 1;
								user.DesireHouseState = "present";
							} else if(IsUserTutorialStarted(TutorialId.GuestHouseDesire) && i == 2) {
								user.DesireFactoryStructureId = GetItem(newUserItemOrder.ItemId).ItemOrderStructureId;
								user.DesireItemOrderId = newUserItemOrder.UserItemOrderId;
								user.DesireItemOrderState = "present";
							} else if(tutorialId == TutorialId.GuestArrival2) {
								user.DesireFactoryStructureId = GetItem(newUserItemOrder.ItemId).ItemOrderStructureId;
								user.DesireItemOrderId = newUserItemOrder.UserItemOrderId;
								user.DesireItemOrderState = "present";
							} else {
								// Desired ratings are always 1; a missing desire is stored as id 0
								// with state "none".
								user.DesireHouseStructureId = houseStructureRating != null ? houseStructureRating.StructureId : 0;
								user.DesireHouseRating = 1;
								user.DesireHouseState = houseStructureRating != null ? "present" : "none";

								user.DesireFacilityStructureId = facilityStructureRating != null ? facilityStructureRating.StructureId : 0;
								user.DesireFacilityRating = 1;
								user.DesireFacilityState = facilityStructureRating != null ? "present" : "none";


								user.DesireFactoryStructureId = newUserItemOrder == null ? 0 : GetItem(newUserItemOrder.ItemId).ItemOrderStructureId;
								user.DesireItemOrderState = newUserItemOrder == null ? "none" : "present";
								user.DesireItemOrderId = newUserItemOrder == null ? 0 : newUserItemOrder.UserItemOrderId;
							}

							// Create runs before the order link below, so the order stores this
							// character's UserCharacterId.
							user.Create();
							UserCharacterList.Add(user);
							
							// update ItemOrder
							if (newUserItemOrder != null) {
								newUserItemOrder.UserCharacterId = user.UserCharacterId;
								newUserItemOrder.Save();
							}

							// Update User Unique Guest Record
							if (newGuest.IsUnique) {
								// A unique guest's appearance marks its guest book entry as
								// revealed.
								UserUnlockedUniqueGuestRecord uniqueGuest = GetUserUnlockedUniqueGuestRecordByCharacterId(user.CharacterId);
								if (uniqueGuest != null) {
									uniqueGuest.GuestBookRevealed = true;
									uniqueGuest.Save();
								} 
							}

							// Update session cache
							UpdateSessionConfig();
						}
					});
				} else {
					// Reached when the boat step set BoatNotComing; the guest timer has still been
					// restarted.
					Debug.Log("Seems like boat is not coming!!!!!!!!!!!!!!!");
				}
			}
		}
		/// <summary>
		/// Seeds both timers so the boat is due SpawnPeriod - TweenInPeriod from now and guests
		/// SpawnPeriod from now, the same gap SpawnGuestProcess keeps. Always returns false.
		/// </summary>
		public bool InitSpawnGuestProcess(Vehicle vehicle, float currentGameTime){
			UserData.GuestLastSpawnGameTime = currentGameTime;
			UserData.BoatLastSpawnGameTime = UserData.GuestLastSpawnGameTime - vehicle.TweenInPeriod;
			UserData.Save();
			return false;
		}

		/// <summary>
		/// Creates a single guest with no timer, capacity or tutorial checks and without a
		/// transaction.
		/// </summary>
		public void CheatSpawnGuest(){
			// The final X is 25 minus a random 0 to 2, so it lies in (23, 25].
			double newGuestPosX = 25;
			double newGuestPosZ = 3;

			LevelConfig config = GetLevelConfig(UserData.UserLevel);
			float randNextRate = (float)_random.NextDouble();
			
			bool spawnUniqueGuest = false;
			
			Guest newGuest = null;
			if (spawnUniqueGuest) {
				spawnUniqueGuest = false;
				
				// Pick in random an unseen unique guest for encount
				UserUnlockedUniqueGuestRecord foundOne = 
					UserUnlockedUniqueGuestRecordList
					.OrderBy(x => _random.Next()) // Random pick
						.First();
				newGuest = GetCharacter(foundOne.CharacterId) as Guest;
			} else {
				// Same tier weighting as in SpawnGuestProcess.
				int rating = GetPierRating();
				float percTier = config.Tier1GuestPortion;
				percTier += (rating >= 2) ? config.Tier2GuestPortion : 0;
				percTier += (rating >= 3) ? config.Tier3GuestPortion : 0;
				percTier += (rating >= 4) ? config.Tier4GuestPortion : 0;
				percTier += (rating >= 5) ? config.Tier5GuestPortion : 0;
				
				float[] propOtherTier = new float[5];
				propOtherTier[0] = config.Tier1GuestPortion / percTier;
				propOtherTier[1] = config.Tier2GuestPortion / percTier;
				propOtherTier[2] = config.Tier3GuestPortion / percTier;
				propOtherTier[3] = config.Tier4GuestPortion / percTier;
				propOtherTier[4] = config.Tier5GuestPortion / percTier;
				
				int guestTier = 0;
				float nextProp = 0;
				for (int j = 1; j <= 5; j++) {
					if(j > rating)
						break;
					
					randNextRate = (float)_random.NextDouble();
					if (randNextRate <= (propOtherTier[j-1] + nextProp)) {
						guestTier = j;
						break;
					} else {
						nextProp += propOtherTier[j-1];
						continue;
					}
				}
				
				// Pick in random a normal guest for encount
				newGuest = GuestList
								.Where(x => x.IsUnique == false && x.Tier == guestTier)
								.OrderBy(x => _random.Next()) // Random pick
								.First();
			}
			
			StructureRating houseStructureRating = null;
			StructureRating facilityStructureRating = null;
			UserItemOrder newUserItemOrder = null;
			int guestInteractionId = 0;
			
			// Unlike the timed spawn, this interaction check does not wait for the tutorial to
			// end.
			if (!newGuest.IsUnique) {
				if (UserData.GuestInteractionCountdown == 0) {
					guestInteractionId = GetRandomGuestInteractionId();
					if (guestInteractionId > 0) {
						UserData.GuestInteractionCountdown = config.GuestInteractionRechargePeriod;
						UserData.Save();
					}
				} 
			}

			if (newGuest.IsUnique) {
				UniqueGuestDesire desireFromAVG = GetUniqueGuestDesireByCharacterId(newGuest.CharacterId);
				if (GetItem(desireFromAVG.DesireItemId).UnlockLevel > UserData.UserLevel) {
					newUserItemOrder = null;
				} else {
					newUserItemOrder = GenerateUserItemOrder(0, desireFromAVG.DesireItemId);
				}
				houseStructureRating = GetStructureRating(desireFromAVG.DesireHouseStructureId, desireFromAVG.DesireHouseRating);
				facilityStructureRating = GetStructureRating(desireFromAVG.DesireFacilityStructureId, desireFromAVG.DesireFacilityRating);
			} else {
				houseStructureRating = GetDesireStructureRating(newGuest.Tier, "house");
				facilityStructureRating = GetDesireStructureRating(newGuest.Tier, "facility");
				
				if (guestInteractionId == 0) {
					// Same order rule as the timed spawn: the order is made at
					// GuestItemOrderChance, or always when no house or facility desire was found.
					if (_random.NextDouble() <= config.GuestItemOrderChance || (houseStructureRating == null && facilityStructureRating == null)) {
						GuestBudget budget = GetGuestBudgetByCharacterId(newGuest.CharacterId);
						newUserItemOrder = GenerateUserItemOrder(budget.BudgetOrderCoin, 0);
					}
				} else {
					newUserItemOrder = null;
				}
			}
			
			bool marketVisited = true, 
				decorationVisited = true;
			if (guestInteractionId == 0) {
				UserData.MarketDesireCountdown += 1;
				if (UserData.MarketDesireCountdown >= VISIT_MARKET_INTERVAL) {
					UserData.MarketDesireCountdown = 0;
					UserData.Save();
					marketVisited = false;
				}
				
				decorationVisited = !HasServableDecoration();
			}

			// Staying time here is a flat 30 rather than the guest's StayingTime.
			UserCharacter user = new UserCharacter {
				CharacterId = newGuest.CharacterId,
				PositionX = (float)(newGuestPosX - (_random.NextDouble() * 2)),
				PositionZ = (float)newGuestPosZ,
				
				ActionType = "idle",
				RemainStayingTime = 30,

				RemainServingTime = 0,
				LastUpdateGameTime = 0,
				
				DesireFactoryRemainAttempt = 3,
				
				Rotation = 0,
				MarketVisited = marketVisited,
				DecorationVisited = decorationVisited,
				
				GuestInteractionId = guestInteractionId
			};
			
			user.DesireHouseStructureId = houseStructureRating != null ? houseStructureRating.StructureId : 0;
			user.DesireHouseRating = 1;
			user.DesireHouseState = houseStructureRating != null ? "present" : "none";
			
			user.DesireFacilityStructureId = facilityStructureRating != null ? facilityStructureRating.StructureId : 0;
			user.DesireFacilityRating = 1;
			user.DesireFacilityState = facilityStructureRating != null ? "present" : "none";
			
			user.DesireFactoryStructureId = newUserItemOrder == null ? 0 : GetItem(newUserItemOrder.ItemId).ItemOrderStructureId;
			user.DesireItemOrderId = newUserItemOrder == null ? 0 : newUserItemOrder.UserItemOrderId;
			user.DesireItemOrderState = newUserItemOrder == null ? "none" : "present";
			
			user.Create();
			UserCharacterList.Add(user);
			
			// update ItemOrder
			if (newUserItemOrder != null) {
				newUserItemOrder.UserCharacterId = user.UserCharacterId;
				newUserItemOrder.Save();
			}
			
			// Update User Unique Guest Record
			if (newGuest.IsUnique) {
				UserUnlockedUniqueGuestRecord uniqueGuest = GetUserUnlockedUniqueGuestRecordByCharacterId(user.CharacterId);
				if (uniqueGuest != null) {
					uniqueGuest.GuestBookRevealed = true;
					uniqueGuest.Save();
				} 
			}
		}

		/// <summary>
		/// Devices reporting 512 MB of memory or less get half the configured capacity, using
		/// integer division, so 15 becomes 7.
		/// </summary>
		public int GetResortCapacity()
		{
			if (SystemInfo.systemMemorySize > 512) {
				return GetLevelConfig(UserData.UserLevel).ResortCapacity;
			} else {
				return GetLevelConfig(UserData.UserLevel).ResortCapacity / 2;
			}
		}

		/// <summary>
		/// Both setters store the distance and save UserData at once.
		/// </summary>
		public void SetSlotSelfBoatDistance(float distance)
		{
			UserData.SlotSelfBoatDistance = distance;
			UserData.Save();
		}

		public void SetSlotEnemyBoatDistance(float distance)
		{
			UserData.SlotEnemyBoatDistance = distance;
			UserData.Save();
		}
	}
}
