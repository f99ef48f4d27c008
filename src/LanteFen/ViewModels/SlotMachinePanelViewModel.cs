/*
 * Runs a three-reel slot machine panel whose reels are named left, center and right. Init
 * subscribes to the user's coin and gem balances, loads the character, and builds each reel's
 * weighted prize pool from the buy-in, multiplier and payout records in UserModel. The view then
 * drives a spin through commands: EnoughCreditToSpin charges the buy-in or opens the shop,
 * GenerateRewardList draws cells, GetSelectedWinPrize reads the prize, and the reward commands
 * credit it once the collect effect finishes. A boat race advances distances kept on user data,
 * using the config that SyncConfigCommand must copy first. Bound views refresh when Updated or
 * UpdatedBackground is toggled or when TriggerSpinUpdate is set.
 */
#define EVDAFEN_DEBUG_TRACE

using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.ViewModels;
using EvdaFen;
using LanteFen.Interactivity;
using LanteFen.Models.DB;
using LanteFen.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using UnityEngine;

namespace LanteFen.ViewModels
{
	public class SlotMachinePanelViewModel : BaseViewModel
	{
		/// <summary>
		/// Holds the config copied by SyncSlotElementAmount; TriggerBoatRace reads it, so the sync
		/// command has to run before any race step.
		/// </summary>
		SlotMachineConfig _config;

		/// <summary>
		/// Per-reel state: Items is the weighted prize pool, RealSpinItems holds the cells drawn
		/// for the latest spin, and StatisticsCount counts the bets logged for this reel.
		/// </summary>
		public class SingleSlot
		{
			public int CellCount;
			public int BuyinAmount;
			public string BuyinType;
			public int PayoutMax;
			public string PayoutMaxType;
			public int PayoutItemMax;
			public int PayoutItemMaxID;
			public SlotMachineBuyin BuyinTable;
			public List<SlotItemData> Items;
			public List<SlotItemData> RealSpinItems;
			public List<SlotMachinePayout> PayoutList;
			public SlotMachineMultiplier Multiplier;
			public int StatisticsCount;
		}

		/// <summary>
		/// InitDatabaseItem creates these three reels, and GetSlot looks them up by name; until
		/// Init runs they are null.
		/// </summary>
		public SingleSlot SlotLeft;
		public SingleSlot SlotCenter;
		public SingleSlot SlotRight;

		#region Spin bool flag for UE gameobject control
		bool _SpinLock;

		/// <summary>
		/// One cell on a reel. WinSize and both animation ids come unchanged from the payout record
		/// that produced the cell.
		/// </summary>
		public class SlotItemData
		{
			public string Icon;
			public string NameLabel;
			public string PayoutType;
			public int PayoutAmount;
			public int PayoutItemID;

			public int WinSize;
			public int FaceAnimation;
			public int BodyAnimation;
		}

		public System.Windows.Input.ICommand _SetSpinLock;
		public ICommand SetSpinLock
		{
			get { return _SetSpinLock ?? (_SetSpinLock = new MvxCommand<bool>(SetSpinLockValue)); }
		}
		void SetSpinLockValue(bool active)
		{
			SpinLockValue = active;
		}

		/// <summary>
		/// Bindings can only read this value; it changes only through the SetSpinLock command.
		/// </summary>
		public bool SpinLockValue
		{
			get { return _SpinLock; }
			private set { _SpinLock = value; }
		}
		#endregion

		#region forced update for binging
		/// <summary>
		/// Reel names in the order the loops visit them; every entry must be a name that GetSlot
		/// accepts.
		/// </summary>
		string[] _type = new string[]{"left", "center", "right"};

		#region
		ICommand _RequestUpdate;
		public ICommand RequestUpdate
		{
			get { return _RequestUpdate ?? (_RequestUpdate = new MvxCommand(ForceUpdate)); }
		}

		bool _updated;
		/// <summary>
		/// The value itself means nothing; ForceUpdate flips it only so that a property change
		/// fires and bound views refresh.
		/// </summary>
		public bool Updated
		{
			get { return _updated; }
			set { _updated = value; RaisePropertyChanged(() => Updated); }
		}

		/// <summary>
		/// Set to the reel name after each draw. The setter does not compare values, so repeating
		/// the same name still raises a change.
		/// </summary>
		string _TriggerSpinUpdate = string.Empty;
		public string TriggerSpinUpdate {
			get { return _TriggerSpinUpdate; }
			set { _TriggerSpinUpdate = value; RaisePropertyChanged(() => TriggerSpinUpdate); }
		}

		bool _updatedbackground;
		public bool UpdatedBackground
		{
			get { return _updatedbackground; }
			set { _updatedbackground = value; RaisePropertyChanged(() => UpdatedBackground);
			}
		}

		ICommand _SyncConfigCommand;
		public ICommand SyncConfigCommand
		{
			get { return _SyncConfigCommand ?? (_SyncConfigCommand = new MvxCommand<SlotMachineConfig>(SyncSlotElementAmount)); }
		}
		/// <summary>
		/// Needs Init to have run, because the reels stay null until InitDatabaseItem creates them.
		/// cellCount goes to every reel, and the race fields go into a fresh SlotMachineConfig kept
		/// by this view model.
		/// </summary>
		void SyncSlotElementAmount(SlotMachineConfig config)
		{
			foreach(string elem in _type)
				GetSlot(elem).CellCount = config.cellCount;

			_config = new SlotMachineConfig ();
			_config.cellCount = config.cellCount;
			_config.RandomDistanceMax = config.RandomDistanceMax;
			_config.RandomDistanceMin = config.RandomDistanceMin;
			_config.SlotLeftMultipliter = config.SlotLeftMultipliter;
			_config.SlotCenterMultipliter = config.SlotCenterMultipliter;
			_config.SlotRightMultipliter = config.SlotRightMultipliter;
			_config.LoseRaceReward = config.LoseRaceReward;
			_config.TotalStep = config.TotalStep;
		}
		#endregion

		#region free spin flag
		/// <summary>
		/// While true, EnoughCreditToSpin charges nothing, GenerateRewardList draws from the left
		/// reel's pool, and statistics record the bet as "free" with amount 0.
		/// </summary>
		private bool _FreeSpin;
		public bool FreeSpin
		{
			get { return _FreeSpin; }
			set { _FreeSpin = value; RaisePropertyChanged(() => FreeSpin); }
		}

		ICommand _FreeSpinCommand;
		public ICommand FreeSpinCommand
		{
			get { return _FreeSpinCommand ?? (_FreeSpinCommand = new MvxCommand<bool>(TriggerFreeSpin)); }
		}
		void TriggerFreeSpin(bool active)
		{
			FreeSpin = active;
		}
		#endregion

		#region capsule collect effect
		private InteractionRequest<CollectEffect<int>> _displayCollectCoinRequest;
		public InteractionRequest<CollectEffect<int>> DisplayCollectCoinRequest
		{
			get { return _displayCollectCoinRequest ?? (_displayCollectCoinRequest = new InteractionRequest<CollectEffect<int>>()); }
		}

		private InteractionRequest<CollectEffect<int>> _displayCollectGemRequest;
		public InteractionRequest<CollectEffect<int>> DisplayCollectGemRequest
		{
			get { return _displayCollectGemRequest ?? (_displayCollectGemRequest = new InteractionRequest<CollectEffect<int>>()); }
		}

		ICommand _GenerateRewardCommand;
		public ICommand GenerateRewardCommand
		{
			get { return _GenerateRewardCommand ?? (_GenerateRewardCommand = new MvxCommand<string>(GenerateRewardList)); }
		}

		public string LastGeneratedSlot {
			get;
			private set;
		}

		private void GenerateRewardList(string slotStr)
		{
			// During a free spin the cells come from the left pool but are stored on the requested
			// reel, so a free spin on "right" shows left-reel prizes.
			SingleSlot slot = FreeSpin == false ? GetSlot(slotStr) : GetSlot("left");
			slot.Items.Shuffle();
			GetSlot(slotStr).RealSpinItems.Clear();
			// The clamp is written back to CellCount so that GetRange never runs past the pool.
			// For example, CellCount 20 with 12 items becomes 12 and stays 12 for later spins.
			slot.CellCount = Mathf.Clamp(slot.CellCount, 0, slot.Items.Count());

			// After the shuffle, the first CellCount entries become the visible cells;
			// GetSelectedWinPrize treats the last of them as the prize.
			GetSlot(slotStr).RealSpinItems.AddRange(slot.Items.GetRange(0, slot.CellCount));
			LastGeneratedSlot = slotStr;

			TriggerSpinUpdate = slotStr;
		}

		ICommand _SendRewardCoinPrize;
		public ICommand SendRewardCoinPrize
		{
			get { return _SendRewardCoinPrize ?? (_SendRewardCoinPrize = new MvxCommand<int>(SendRewardCoinEffect)); }
		}
		private void SendRewardCoinEffect(int amount)
		{
			// Raising the request changes no balance; the coins are credited only when the view
			// invokes OnAfterEffect after the collect animation.
			this.RaiseRequest(DisplayCollectCoinRequest, new CollectEffect<int> { Value = amount, OnAfterEffect = EarnCoin});
		}

		ICommand _SendRewardGemPrize;
		public ICommand SendRewardGemPrize
		{
			get { return _SendRewardGemPrize ?? (_SendRewardGemPrize = new MvxCommand<int>(SendRewardGemEffect)); }
		}
		private void SendRewardGemEffect(int amount)
		{
			this.RaiseRequest(DisplayCollectGemRequest, new CollectEffect<int> { Value = amount, OnAfterEffect = EarnGem });
		}

		ICommand _SendRewardItemPrize;
		public ICommand SendRewardItemPrize
		{
			get { return _SendRewardItemPrize ?? (_SendRewardItemPrize = new MvxCommand<int[]>(SendRewardItemEffect)); }
		}
		private void SendRewardItemEffect(int[] ItemID_Qty)
		{
			// Expects exactly [itemId, quantity]. Any other length logs a warning and grants
			// nothing.
			if(ItemID_Qty.Length == 2)
			{
				int itemId = ItemID_Qty [0];
				int qty = ItemID_Qty [1];
				// The grant is posted to the main thread, with the id and quantity read out of the
				// array before posting.
				InvokeOnMainThread(() => {
					UserModel.EarnItem(itemId, qty);
				});			
			}
			else
				EvdaFenDebugTrace.TaggedWarning("SlotMachine", "SendRewardItemEffect(int[2]) expect 2 digit such as ItemID and Amount");
		}

		/// <summary>
		/// The income record is written before the balance is credited, and gems follow the same
		/// order.
		/// </summary>
		private void EarnCoin(int amount)
		{
			UserModel.UpdateUserIncomeRecord("coin", "slot_machine", amount);
			UserModel.EarnCoin(amount, "SlotMachine", string.Empty);
		}

		private void EarnGem(int amount)
		{
			UserModel.UpdateUserIncomeRecord("gem", "slot_machine", amount);
			UserModel.EarnGem(amount, "SlotMachine", string.Empty);
		}
		#endregion

		#region coin/gem binding

		int _userCoin;
		public int UserCoin
		{
			get { return _userCoin; }
			set
			{
				// Equal values return without a notification; otherwise the notification carries
				// both the old and the new value.
				if (_userCoin == value) return;
				var oldValue = _userCoin;
				_userCoin = value;
				RaisePropertyChanged(() => UserCoin, oldValue, value);
			}
		}

		int _userGem;
		public int UserGem
		{
			get { return _userGem; }
			set
			{
				if (_userGem == value) return;
				var oldValue = _userGem;
				_userGem = value;
				RaisePropertyChanged(() => UserGem, oldValue, value);
			}
		}
		#endregion

		/// <summary>
		/// Order matters: InitDatabaseItem reads the user level and multipliers through UserModel
		/// and ends by forcing both view refreshes.
		/// </summary>
		public void Init(Parameters parameters)
		{
			if (parameters.UpdateUIProcess)
				SubscribeClosePanelMessage();

			InitCoinGemBinding();
			InitCharacter();
			InitDatabaseItem();
		}

		protected override bool DoClose()
		{
			// SendExitStatistics runs before the base close and reads all three reels'
			// StatisticsCount.
			UpdateUIPanelOpened(false);
			SendExitStatistics();
			return base.DoClose();
		}

		/// <summary>
		/// Each subscription is added as a disposable so it is released along with the view model.
		/// The direct calls that follow seed the current balances, because the handlers fire only
		/// on later changes.
		/// </summary>
		private void InitCoinGemBinding()
		{
			var userData = UserModel.UserData;
			AddDisposable(userData.WeakSubscribe(() => userData.UserCoin, UpdateUserCoin));
			AddDisposable(userData.WeakSubscribe(() => userData.UserGem, UpdateUserGem));
			UpdateUserCoin();
			UpdateUserGem();
		}

		private void UpdateUserCoin(object sender, PropertyChangedEventArgs e)
		{
			UpdateUserCoin();
		}

		private void UpdateUserCoin()
		{
			var userData = UserModel.UserData;
			UserCoin = userData.UserCoin;
		}

		private void UpdateUserGem(object sender, PropertyChangedEventArgs e)
		{
			UpdateUserGem();
		}

		private void UpdateUserGem()
		{
			var userData = UserModel.UserData;
			UserGem = userData.UserGem;
		}

		ICommand _ClearSentPrize;
		public ICommand ClearSentPrize
		{
			get { return _ClearSentPrize ?? (_ClearSentPrize = new MvxCommand(ClearAllSentPrize)); }
		}

		/// <summary>
		/// Once this runs, GetSelectedWinPrize returns null for every reel until the next draw.
		/// </summary>
		private void ClearAllSentPrize()
		{
			foreach(string elem in _type)
				GetSlot(elem).RealSpinItems.Clear();
		}

		/// <summary>
		/// Returns the last drawn cell of the named reel, or null with an error log when that reel
		/// holds no drawn cells.
		/// </summary>
		public SlotMachinePanelViewModel.SlotItemData GetSelectedWinPrize(string slotStr)
		{
			if(GetSlot(slotStr).RealSpinItems.Count <= 0)
			{
				EvdaFenDebugTrace.TaggedError("SlotMachine", "GetWinPrize({0}) no record found.", slotStr);
				return null;
			}

			return GetSlot(slotStr).RealSpinItems.Last();
		}

		/// <summary>
		/// For each reel, the steps run in dependency order: the multiplier record must exist
		/// before the buy-in is scaled, and the buy-in and payout list must exist before the pool
		/// is built.
		/// </summary>
		private void InitDatabaseItem()
		{
			SlotLeft = new SingleSlot();
			SlotCenter = new SingleSlot();
			SlotRight = new SingleSlot();

			foreach(string elem in _type)
			{
				GetSlot(elem).Items = new List<SlotItemData>();
				GetSlot(elem).RealSpinItems = new List<SlotMachinePanelViewModel.SlotItemData>();

				GetSlot(elem).StatisticsCount = 0;
				GetSlot(elem).Multiplier = UserModel.GetSlotMachineMultiplierRandomRecord(elem);

				CacheSelectedBuyinData(GetSlot(elem), elem);
				GetSlot(elem).PayoutList = UserModel.GetSlotMachinePayoutList(elem);

				GenerateRealSpinItemFromPayoutResult((GetSlot(elem)));
			}

			ForceBackgroundUpdate();
			ForceUpdate();
		}

		/// <summary>
		/// The amount is scaled by the multiplier and rounded; for example, a table amount of 100
		/// with BuyinMultiplier 1.25 gives 125.
		/// </summary>
		private void CacheSelectedBuyinData(SingleSlot slot, string spinType)
		{
			slot.BuyinTable = UserModel.GetSlotBuyinByLevel(spinType, UserModel.UserData.UserLevel);
			slot.BuyinType = slot.BuyinTable.BuyinType;
			slot.BuyinAmount = UnityEngine.Mathf.RoundToInt(slot.BuyinTable.BuyinAmount * slot.Multiplier.BuyinMultiplier);
		}

		/// <summary>
		/// Calling this debits the buy-in when the balance is enough, so it is a charge, not just a
		/// check. A buy-in type other than coin or gem always falls through to the shop with both
		/// shortfalls at 0.
		/// </summary>
		public bool EnoughCreditToSpin(string slotStr)
		{
			if(FreeSpin == true)
				return true;

			string type = string.Empty;
			int amount = 0;
			type = GetSlot(slotStr).BuyinType;
			amount = GetSlot(slotStr).BuyinAmount;

			if(type == "coin" && UserModel.CanSpendCoin(amount))
			{
				UserModel.SpendCoin(amount, "SlotMachineSpin");
				EvdaFenDebugTrace.TaggedTrace("SlotMachine", "Bet coin x {0}", amount);
				ForceUpdate();
				return true;
			}
			else if(type == "gem" && UserModel.CanSpendGem(amount))
			{
				UserModel.SpendGem(amount, "SlotMachineSpin");
				EvdaFenDebugTrace.TaggedTrace("SlotMachine", "Bet gem x {0}", amount);
				ForceUpdate();
				return true;
			}

			// When funds run short the shop opens on the buy-in's currency, asking for its shortfall.
			var parameters = new IapProductPanelViewModel.Parameters
			{
				CoinAmount = type == "coin" ? amount - UserModel.UserData.UserCoin : 0,
				GemAmount = type == "gem" ? amount - UserModel.UserData.UserGem : 0,
				SelectedProductType = type,
				UpdateUIProcess = false
			};
			// For example, a 500-coin buy-in with a balance of 320 opens the shop asking for 180,
			// and returning false refuses the spin.
			ShowViewModel<IapProductPanelViewModel>(parameters, false);
			return false;
		}

		/// <summary>
		/// Each eligible payout adds RoundToInt(PayoutChance) copies to the pool, so a chance of
		/// 2.6 adds 3 entries and 0.4 adds none. PayoutMax keeps the largest amount among payouts
		/// of the multiplier's MaxWinPrize type, and PayoutItemMax keeps the largest amount for its
		/// SpecialItemId.
		/// </summary>
		private void GenerateRealSpinItemFromPayoutResult(SingleSlot slot)
		{
			slot.PayoutMaxType = slot.Multiplier.MaxWinPrize;
			int coinMax = 0;
			slot.PayoutItemMaxID = slot.Multiplier.SpecialItemId;
			int itemMax = 0;
			for(int i = 0; i < slot.PayoutList.Count(); ++i)
			{
				SlotMachinePayout payout = slot.PayoutList.ElementAt(i);

				if(payout.PayoutChance <= 0f)
					continue;

				int repeat = Mathf.RoundToInt(payout.PayoutChance);
				// True here means the payout is still locked, because the user's level is below
				// UnlockLevel, so it is skipped.
				bool unlock = UserModel.UserData.UserLevel < slot.PayoutList[i].UnlockLevel;
				if(unlock) continue;

				if(slot.PayoutList[i].PayoutType == "coin")
				{
					// Coin prizes scale from the buy-in. A gem buy-in is converted at 1000 per gem
					// from the raw table amount, without the buy-in multiplier: 3 gems with
					// CoinMultiplier 1.5 gives 4500 coins.
					int buyinAmount = (slot.BuyinType == "gem") ? Mathf.RoundToInt(slot.BuyinTable.BuyinAmount * 1000) : slot.BuyinAmount;

					int amount = Mathf.FloorToInt(buyinAmount * payout.CoinMultiplier);
					if(slot.PayoutMaxType == slot.PayoutList[i].PayoutType && coinMax < amount)
					{
						coinMax = amount;
					}
					for(int r = 0; r < repeat; ++r)
						slot.Items.Add(CreateItemsData("coin", "x" + amount, slot.PayoutList[i].PayoutType, amount, payout));
				}
				else if(slot.PayoutList[i].PayoutType == "gem")
				{
					// Gem and item prizes scale PayoutCount by PayoutMultiplier instead, rounding
					// down; for example, 5 × 1.5 gives 7.
					int amount = Mathf.FloorToInt(slot.PayoutList[i].PayoutCount * slot.Multiplier.PayoutMultiplier);
					if(slot.PayoutMaxType == slot.PayoutList[i].PayoutType && coinMax < amount)
					{
						coinMax = amount;
					}
					for(int r = 0; r < repeat; ++r)
						slot.Items.Add(CreateItemsData("gem", "x" + amount, slot.PayoutList[i].PayoutType, amount, payout));
				}
				else if(slot.PayoutList[i].PayoutType == "item")
				{
					int amount = Mathf.FloorToInt(slot.PayoutList[i].PayoutCount * slot.Multiplier.PayoutMultiplier);
					if(slot.PayoutMaxType == slot.PayoutList[i].PayoutType && coinMax < amount)
					{
						coinMax = amount;
					}
					// Item cells use the item's sprite name as their icon, fetched once for every
					// copy added.
					for(int r = 0; r < repeat; ++r)
						slot.Items.Add(CreateItemsData(UserModel.GetItem(payout.PayoutItemId).ItemSpriteName, "x" + amount, slot.PayoutList[i].PayoutType, amount, payout));

					// Only payouts whose item id matches the multiplier's SpecialItemId count
					// toward PayoutItemMax.
					if(slot.PayoutItemMaxID == slot.PayoutList[i].PayoutItemId && itemMax < amount)
					{
						itemMax = amount;
					}
				}
				else
					EvdaFenDebugTrace.TaggedError("SlotMachine", "Payout type unidentified.");
			}

			slot.PayoutMax = coinMax;
			slot.PayoutItemMax = itemMax;
		}
		#endregion

		#region
		ICommand _BoatRaceCommand;
		public ICommand BoatRaceCommand
		{
			get { return _BoatRaceCommand ?? (_BoatRaceCommand = new MvxCommand<string>(TriggerBoatRace)); }
		}

		/// <summary>
		/// 0 means no winner yet, 1 means the player won and 2 means the enemy won.
		/// </summary>
		int _BoatRaceWinner = 0;
		public void TriggerBoatRace(string slotStr)
		{
			// Each step adds a random distance divided by TotalStep, and the player's draw is also
			// scaled by the reel's multiplier (1 for an unknown name). With range 1–3, TotalStep
			// 20 and multiplier 2, draws of 2 and 2.5 move the enemy 0.1 and the player 0.25.
			float enemyDistance = RandomRange(_config.RandomDistanceMin, _config.RandomDistanceMax) / _config.TotalStep;
			float multipliter = (slotStr == "left") ? _config.SlotLeftMultipliter :
								(slotStr == "center") ? _config.SlotCenterMultipliter : 
								(slotStr == "right") ? _config.SlotRightMultipliter : 1f;
			float distance = (multipliter * RandomRange(_config.RandomDistanceMin, _config.RandomDistanceMax)) / _config.TotalStep;

			// Distances are fractions of the course, clamped to 0..1 and kept on user data so they
			// persist between spins.
			UserModel.UserData.SlotEnemyBoatDistance = Mathf.Clamp(UserModel.UserData.SlotEnemyBoatDistance + enemyDistance, 0f, 1f);
			UserModel.UserData.SlotSelfBoatDistance = Mathf.Clamp(UserModel.UserData.SlotSelfBoatDistance + distance, 0f, 1f);

			_BoatRaceWinner = 0;
			if(UserModel.UserData.SlotEnemyBoatDistance >= 1f || UserModel.UserData.SlotSelfBoatDistance >= 1f)
			{
				// When both boats reach 1 in the same step, the larger step of this call wins, and
				// a tie goes to the enemy.
				if(UserModel.UserData.SlotEnemyBoatDistance >= 1f && UserModel.UserData.SlotSelfBoatDistance >= 1f)
				{
					if(distance > enemyDistance)
						_BoatRaceWinner = 1;
					else
						_BoatRaceWinner = 2;
				}
				else if(UserModel.UserData.SlotSelfBoatDistance >= 1f)
					_BoatRaceWinner = 1;
				else
					_BoatRaceWinner = 2;
			}
		}

		/// <summary>
		/// Reads the result of the last TriggerBoatRace. The stored distances are snapped to a
		/// finished race, winner at 1 and loser at 0, and nothing changes when there is no winner.
		/// </summary>
		public int GetBoatRaceWinner()
		{
			if(_BoatRaceWinner == 1) //Player
			{
				UserModel.UserData.SlotEnemyBoatDistance = 0f;
				UserModel.UserData.SlotSelfBoatDistance = 1f;
			}
			else if(_BoatRaceWinner == 2) //Enemy
			{
				UserModel.UserData.SlotEnemyBoatDistance = 1f;
				UserModel.UserData.SlotSelfBoatDistance = 0f;
			}

			return _BoatRaceWinner;
		}

		public float GetSlotEnemyBoatDistance
		{
			get{ return UserModel.UserData.SlotEnemyBoatDistance; }
		}

		public float GetSlotPlayerBoatDistance
		{
			get { return UserModel.UserData.SlotSelfBoatDistance; }
		}

		ICommand _ClearBoatRaceCommand;
		public ICommand ClearBoatRaceCommand
		{
			get { return _ClearBoatRaceCommand ?? (_ClearBoatRaceCommand = new MvxCommand(ClearBoatRaceDistance)); }
		}
		/// <summary>
		/// Resets the race for the next round by clearing both distances and the winner.
		/// </summary>
		private void ClearBoatRaceDistance()
		{
			_BoatRaceWinner = 0;
			UserModel.UserData.SlotEnemyBoatDistance = 0f;
			UserModel.UserData.SlotSelfBoatDistance = 0f;	
		}
		#endregion

		#region

		ICommand _SingleBetStatistics;
		public ICommand SingleBetStatistics
		{
			get { return _SingleBetStatistics ?? (_SingleBetStatistics = new MvxCommand<string>(SendSingleBetStatistics)); }
		}

		/// <summary>
		/// Needs a draw on this reel first, because the prize fields come from GetSelectedWinPrize.
		/// Each failed check appends a line to log_stat, and any entry blocks the whole record.
		/// </summary>
		public void SendSingleBetStatistics(string slotStr)
		{
			string log_stat = string.Empty;

			string betType = (FreeSpin == false) ? GetSlot(slotStr).BuyinType : "free";
			int betAmount = (FreeSpin == false) ? GetSlot(slotStr).BuyinAmount : 0;

			string resultType = GetSelectedWinPrize(slotStr).PayoutType;
			int resultAmount = GetSelectedWinPrize(slotStr).PayoutAmount;

			if(slotStr == "left" || slotStr == "center" || slotStr == "right")
				slotStr = slotStr.Trim().ToLower();
			else
				log_stat += "slotStr[" + slotStr + "] undefined.\n";

			if(betType == "coin" || betType == "gem" || betType == "free")
				betType = betType.Trim().ToLower();
			else
				log_stat += "betType[" + betType + "] undefined.\n";

			if(betAmount < 0)
				log_stat += "betAmount can not be " + betAmount.ToString() + "\n";

			if(resultType == "coin" || resultType == "gem" || resultType == "item")
				resultType = resultType.Trim().ToLower();
			else
				log_stat += "resultType[" + resultType + "] undefined.\n";

			if(resultAmount < 0)
				log_stat += "resultAmount can not be " + resultAmount.ToString() + "\n";

			if(!string.IsNullOrEmpty(log_stat))
			{
				EvdaFen.EvdaFenDebugTrace.TaggedWarning("slotMachine", "Statistics format error. please check:\n{0}", log_stat);
				return;
			}

			// Only valid records are counted; these counts are what the exit record reports.
			GetSlot(slotStr).StatisticsCount++;
			InvokeOnMainThread(() => {
				// A free bet logs no currency use, but it still produces a slot machine record.
				if(betType == "coin")
					IStatisticsService.LogCoinUse(StatisticsService.CoinAction.spinSlots, betAmount);
				else if(betType == "gem")
					IStatisticsService.LogGemUse(StatisticsService.GemAction.spinSlots, betAmount);
				
				IStatisticsService.LogSlotMachineRecord(slotStr, betType, betAmount, resultType, resultAmount);
			});
		}

		ICommand _UploadSectionStatistics;
		public ICommand UploadSectionStatistics
		{
			get { return _UploadSectionStatistics ?? (_UploadSectionStatistics = new MvxCommand(SendExitStatistics)); }
		}

		/// <summary>
		/// Sends the final boat distances and the per-reel bet counts, so the reels must already
		/// exist.
		/// </summary>
		public void SendExitStatistics()
		{
			InvokeOnMainThread(() => {
				IStatisticsService.LogSlotMachineExitRecord(UserModel.UserData.SlotSelfBoatDistance, UserModel.UserData.SlotEnemyBoatDistance, 
				                                            SlotLeft.StatisticsCount, SlotCenter.StatisticsCount, SlotRight.StatisticsCount);
			});
		}

		#endregion

		#region botton panel control
		public Character Character { get; set; }

		public PanelAnimation PanelAnimation { get; set; }

		/// <summary>
		/// The idle animation is looked up by the id of the character named "You".
		/// </summary>
		private void InitCharacter()
		{
			Character = UserModel.GetCharacter("You");
			PanelAnimation = UserModel.GetPanelIdleAnimationByCharacter(Character.CharacterId);
		}
		#endregion

		private SlotItemData CreateItemsData(string icon, string text, string type, int amount, SlotMachinePayout payout)
		{
			var data = new SlotItemData();
			data.Icon = icon;
			data.NameLabel = text;
			data.PayoutType = type;
			data.PayoutAmount = amount;
			data.PayoutItemID = payout.PayoutItemId;

			data.WinSize = payout.WinSize;
			data.FaceAnimation = payout.FaceAnimation;
			data.BodyAnimation = payout.BodyAnimation;
			return data;
		}

		/// <summary>
		/// Names are trimmed and lowercased, so " Center " returns SlotCenter; an unknown name logs
		/// an error and returns null.
		/// </summary>
		public SingleSlot GetSlot(string slot)
		{
			slot = slot.Trim().ToLower();
			if(slot == "left") return SlotLeft;
			if(slot == "center") return SlotCenter;
			if(slot == "right") return SlotRight;

			EvdaFenDebugTrace.TaggedError("SlotMachine", "GetSlot({0}) underfined.", slot);
			return null;
		}

		public Item GetItem(int id)
		{
			return UserModel.GetItem(id);
		}

		/// <summary>
		/// Unity's float overload can return either bound.
		/// </summary>
		private float RandomRange(float min, float max)
		{
			return UnityEngine.Random.Range(min, max);
		}

		/// <summary>
		/// Flipping the flag on every call guarantees a change notification, even when nothing else
		/// changed.
		/// </summary>
		private void ForceUpdate()
		{
			Updated = !Updated;
		}

		private void ForceBackgroundUpdate()
		{
			UpdatedBackground = !UpdatedBackground;
		}

		public class Parameters : BaseViewModelParameters {}
	}
}
