/*
 * Handles the main menu's dialog chain, in-app purchase callbacks, ad and analytics SDK setup,
 * push payloads, debug cheat commands and the random placement of obstacle structures on the
 * player's land. Obstacle spawning starts from SpawnObstacleByTime or the AutoGenerateObstacle
 * command. Both feed DoAutoGenerateObstacle, which picks candidate structure ids, spreads a
 * per-land quota at random and then tries free points on each land. Placement checks go through
 * CanNotBuildAtPosition and SpawnStructureAtPoint, which both ask GetOccupied and so rely on the
 * lazily found StructureGrid scene object. Purchase and ad rewards credit currency through
 * UserModel and then publish IapMessage so other views can react.
 */
#define EVDAFEN_DEBUG_TRACE

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.ViewModels;
using EvdaFen;
using EvdaFen.Quest;
using EvdaFen.Data;
using EvdaFen.IO;
using EvdaFen.Diagnostics;
using EvdaFen.Services.Adjust;
using EvdaFen.Services.Adcolony;
using EvdaFen.Services.Chartboost;
using EvdaFen.Services.Iap;
using EvdaFen.Services.Tapjoy;
using LanteFen.Messages;
using LanteFen.Models.DB;
using LanteFen.Services;
using UnityEngine;

namespace LanteFen.ViewModels
{
	public partial class UserMainMenuViewModel : BaseViewModel
	{	
		/// <summary>
		/// Advances from a finished dialog group. If the group chains to another one, that one is
		/// shown next. Otherwise the quest tied to the group decides whether the reward panel or
		/// the task panel opens. With no quest, a running StoryIntroCheer tutorial is finished.
		/// </summary>
		private void ShowNextDialogGroup(int dialogGroupId)
		{
			if (IsUIProcessBlocked())
			{
				return;
			}
			
			var quest = UserModel.GetQuestByDialogGroupId(dialogGroupId);
			
			var dialog = UserModel.GetDialogGroup(dialogGroupId);
			if (dialog.NextDialogGroupId > 0)
			{
				// A quest id of 0 is passed when the dialog group belongs to no quest.
				ShowDialog(quest != null ? quest.QuestId : 0, dialog.NextDialogGroupId);
			}
			else if (quest != null)
			{
				var userQuest = UserModel.GetUserQuest(quest.QuestId);
				if (userQuest != null)
				{
					// Quest state is stored as a string, so it is compared against the enum's
					// name.
					if (userQuest.State == QuestState.finished.ToString() && UserModel.InQuestFinishDialogGroup(dialog.DialogGroupId))
					{
						ShowViewModel<QuestRewardPanelViewModel>(new QuestRewardPanelViewModel.Parameters
                        {
                            QuestId = quest.QuestId,
							UpdateUIProcess = true,
                        }, true);
					}
					else if (userQuest.State != QuestState.finished.ToString() && UserModel.InQuestStartDialogGroup(dialog.DialogGroupId))
					{
						// The trigger is removed before the task panel opens, so it runs only once
						// per quest start.
						UserModel.RemoveImoTriggerAfterQuestStartDialog(quest.QuestId);
						ShowViewModel<QuestTaskPanelViewModel>(new QuestTaskPanelViewModel.Parameters
                        {
                            QuestId = quest.QuestId,
							UpdateUIProcess = true,
                        }, true);
					}
				}
			}
			else if (UserModel.IsUserTutorialStarted(TutorialId.StoryIntroCheer))
			{
				UserModel.FinishUserTutorial(TutorialId.StoryIntroCheer);
			}
		}
		
		private void PrepareForIap()
		{
			InvokeOnMainThread(delegate {
				InitIap();
			});
		}
		
		/// <summary>
		/// Runs once the IAP service is ready. It registers the SKU of every configured product so
		/// the store can be queried for them.
		/// </summary>
		private void OnIapInited(object sender, PropertyChangedEventArgs e)
		{
			InvokeOnMainThread(delegate {
				var iapService = (IIapService) sender;
				iapService.RegisterProducts(UserModel.IapProductList.Select(x => x.Sku).ToArray());
			});
		}
		
		/// <summary>
		/// Credits a completed purchase. An unknown SKU is logged and answered with a failure
		/// IapMessage, and no record or currency is added. Known products are recorded, logged to
		/// statistics on the main thread, and credited as coins or gems by Type. Any other Type
		/// gets a record and a commit but no currency.
		/// </summary>
		private void OnPurchaseSucceeded(object sender, IapSucceededEventArgs e)
		{
			var sku = e.Sku;
			var orderId = e.OrderId;
			
			var product = UserModel.IapProductList.FirstOrDefault(x => x.Sku == sku);
			if (product == null)
			{
				Mvx.TaggedError(sender.GetType().Name, "Unrecognized product sku: " + sku);
				Mvx.Resolve<IMvxMessenger>().Publish(new IapMessage(this, false, sku));
				return;
			}
			
			UserModel.AddUserIapRecord(product);
			InvokeOnMainThread(delegate {
				IStatisticsService.LogIapPackage(product.PurchaseCost, orderId, sku);
				IStatisticsService.LogIapActionSequence(product.Type, product.Amount, "purchase", 0, orderId);
				Mvx.Resolve<IStatisticsService>().LogIAP(sku, IapState.IapSuccess, IapType.IapNormal, null, orderId);
			});
			
			switch (product.Type)
			{
				case "coin":
					UserModel.UpdateUserIncomeRecord("coin", "iap", product.Amount);
					UserModel.EarnCoin(product.Amount, "Purchase", e.OrderId);
					break;
				
				case "gem":
					UserModel.UpdateUserIncomeRecord("gem", "iap", product.Amount);
					UserModel.EarnGem(product.Amount, "Purchase", e.OrderId);
					break;
			}
			
			// The commit comes after the currency credit, so the record and the new balance are
			// persisted together before the success message goes out.
			UserModel.CommitDatabase();
			
			Mvx.Resolve<IMvxMessenger>().Publish(new IapMessage(sender, true, sku));
		}
		
		/// <summary>
		/// Outside the main menu the failure is published at once. On the main menu it only sets
		/// _iapFailed and a countdown of 10, and a repeated failure does nothing while the flag is
		/// still set.
		/// </summary>
		private void OnPurchaseFailed(object sender, EventArgs e)
		{
			InvokeOnMainThread(delegate {
				Mvx.Resolve<IStatisticsService>().LogIAP(string.Empty, IapState.IapFail, IapType.IapNormal, null, string.Empty);
			});
			
			if (!(GetCurrentViewModel() is UserMainMenuViewModel))
			{
				Mvx.Resolve<IMvxMessenger>().Publish(new IapMessage(sender, false, null));
			}
			else
			{
				if (!_iapFailed)
				{
					_iapFailed = true;
					_uiProcessCountDown = 10;
				}
			}
		}
		
		/// <summary>
		/// The CameraTapMessage is published before the tutorial checks, so the camera reacts even
		/// when the storage panel stays closed.
		/// </summary>
		private void OnPayForStorageMessage(PayForStorageMessage message)
		{
			Publish(new CameraTapMessage(this));
			
			if (!UserModel.IsTutorialEnded())
			{
				return;
			}
			
			if (UserModel.IsUserTutorialStarted(TutorialId.StartCraftTutorial) || 
				UserModel.IsUserTutorialStarted(TutorialId.FactoryCrafting))
			{
				return ;
			}
			
			if ( UserModel.IsUserTutorialStarted(TutorialId.StartEventTutorial))
			{
				return;
			}
			
			ShowViewModel<StoragePanelViewModel>(new StoragePanelViewModel.Parameters
            {
                InitShowUpgrade = true,
				UpdateUIProcess = true,
            }, true);
		}
		
		/// <summary>
		/// Caches a Chartboost interstitial, sends an Adjust event tagged with a Base64 MD5 hash of
		/// the device identifier under the key "openudid", and subscribes the AdColony availability
		/// and reward handlers.
		/// </summary>
		private void InitSDK()
		{
			
			var chartboostService = Mvx.Resolve<IChartboostService>();
			chartboostService.CacheInterstitial("None");
			
			var adjustService = Mvx.Resolve<IAdjustService>();
			var pair = new Dictionary<string, string>(2);
			var md5Sha = new System.Security.Cryptography.MD5CryptoServiceProvider();
			var encryptMd5Id = System.Convert.ToBase64String(md5Sha.ComputeHash(System.Text.Encoding.ASCII.GetBytes(EvdaFen.SystemInfo.DeviceUniqueIdentifier)));
			pair.Add("openudid", encryptMd5Id);
			adjustService.TrackEvent(EvdaFenApplicationDetails.CurrentDetails.AdjustInfo.OpenudidUniqueToken, pair);
			
			var adColonyService = Mvx.Resolve<IAdColonyService>();
			adColonyService.AdAvailabilityChanged += OnAdAvailabilityChanged;
			adColonyService.V4VCResult += OnV4VCResult;
		}
		
		/// <summary>
		/// Ignores its arguments and re-checks the first configured zone. The ads button shows only
		/// when a V4VC video is ready, the user is level 5 or higher, the user has never paid, and
		/// the main menu is visible.
		/// </summary>
		private void OnAdAvailabilityChanged(bool available, string zone_id)
		{
			var adColonyService = Mvx.Resolve<IAdColonyService>();
			if (adColonyService != null)
			{
				var zone = EvdaFenApplicationDetails.CurrentDetails.AdColonyInfo.ZoneIds[0];
				ShowAdsButton = adColonyService.IsV4VCAvailable(zone) && UserModel.UserData.UserLevel >= 5 && !EvdaFen.CustomerService.CustomerService.Instance.HasUserPay() && ShowUserMainMenu;
			}
		}
		
		/// <summary>
		/// Failed views give nothing; a successful view credits the reported gem amount and logs
		/// it.
		/// </summary>
		private void OnV4VCResult(bool success, string name, int amount)
		{
			if (success)
			{
				UserModel.UpdateUserIncomeRecord("gem", "watch_video", amount);
				UserModel.EarnGem(amount, "MainV4VC", string.Empty);
				InvokeOnMainThread(delegate {
					IStatisticsService.LogAdColonyButton(StatisticsService.AdColonyButtonAction.finishVideoReward, _adsEarnGem);
				});
			}
		}
		
		private void OnPushNotificationsRegisterSucceeded(string token)
        {
        }

        private void OnPushNotificationsRegisterFailed(string error)
        {
        }
		
		/// <summary>
		/// Keeps the payload's "title" entry for later display and starts the UI countdown at 10 so
		/// the main menu picks it up.
		/// </summary>
		private void OnPushNotificationsReceived(string payload)
        {
			if (!string.IsNullOrEmpty(payload))
			{
				var dict = MiniJSON.jsonDecode(payload) as System.Collections.Hashtable;
				_pushNotificationMessage = dict["title"].ToString();
				
				_uiProcessCountDown = 10;
			}
        }
		
        /// <summary>
        /// Debug command that zeroes both currencies and saves the user data straight away.
        /// </summary>
        public ICommand ClearCurrencyCommand
        {
            get
            {
                return _clearCurrencyCommand
                    ?? (_clearCurrencyCommand = new MvxCommand(DoClearCurrency));
            }
        }
        private void DoClearCurrency()
        {
            UserModel.UserData.UserGem = 0;
            UserModel.UserData.UserCoin = 0;
            UserModel.UserData.Save();
        }
		
        public ICommand AddAllItemCommand
        {
            get
            {
                return _addAllItemCommand
                    ?? (_addAllItemCommand = new MvxCommand(DoAddAllItem));
            }
        }
        /// <summary>
        /// Grants one of every item in ItemList.
        /// </summary>
        private void DoAddAllItem()
        {
			foreach (var item in UserModel.ItemList)
			{
				UserModel.EarnItem(item.ItemId, 1, false);
			}
        }
		
        public ICommand LevelMaxCommand
        {
            get
            {
                return _levelMaxCommand
                    ?? (_levelMaxCommand = new MvxCommand(DoLevelMax));
            }
        }
        /// <summary>
        /// Walks LevelConfigList and sums RequireXp for entries above the user's current level,
        /// calling EarnXp with the running total on every pass.
        /// </summary>
        private void DoLevelMax()
        {
			int requireXp = 0;
			foreach (var levelConfig in UserModel.LevelConfigList)
			{
				if (levelConfig.UserLevel > UserModel.UserData.UserLevel)
				{
					requireXp += levelConfig.RequireXp;
				}
				UserModel.EarnXp(requireXp);
			}
        }

		/// <summary>
		/// Searches the scene for StructureGrid once and caches it in _grid. Every occupancy check
		/// below goes through this property.
		/// </summary>
		public StructureGrid StructureGrid
		{
			get
			{
				return _grid ?? (_grid = UnityEngine.Object.FindObjectOfType<StructureGrid>());
			}
		}

		public ICommand ClearAllObstacle
		{
			get
			{
				return _ClearAllObstacle ?? (_ClearAllObstacle = new MvxCommand(DoClearAllObstacle));
			}
		}

		public void DoClearAllObstacle()
		{
			// ToList takes a snapshot before removing, so the removals do not change the sequence
			// being iterated.
			var userObstacle = UserModel.GetUserStructureListOfType("obstacle").ToList();
			foreach (var u in userObstacle)
			{
				UserModel.RemoveUserStructure(u.UserStructureId);
			}
		}

		/// <summary>
		/// Converts time since the last sign-out into a spawn budget of one obstacle per full 15
		/// minutes. For example, 47 minutes gives floor(47 / 15) = 3, and 14 minutes spawns
		/// nothing. Spawning is limited to 3 per land and 75 in total.
		/// </summary>
		private void SpawnObstacleByTime()
		{
			const float spawnIntervalMinutes = 15f;
			const int maxObstacle = 75;
			const int capPerLand = 3;

			var elapsed = new TimeSpan(DateTime.Now.Ticks - UserModel.UserData.SignOutTime.Ticks);
			var elapsedMinutes = (float)elapsed.TotalMinutes;
			// Infinite values are clamped to the float range so the comparison and the floor below
			// stay finite.
			if (float.IsPositiveInfinity(elapsedMinutes))
			{
				elapsedMinutes = float.MaxValue;
			}
			else if (float.IsNegativeInfinity(elapsedMinutes))
			{
				elapsedMinutes = float.MinValue;
			}
			var shouldSpawn = elapsedMinutes >= spawnIntervalMinutes;

			EvdaFenDebugTrace.TaggedTrace("AutoGenerate", "{3}Sign out time at {0}\nCurrent time at {1}\nFrom last sign out time to now {2} minutes",
				UserModel.UserData.SignOutTime.ToShortTimeString(),
				DateTime.Now.ToShortTimeString(),
				elapsedMinutes.ToString("N2"),
				shouldSpawn ? "<color=#FF3300><size=30>Spawn Obstacle.\n</size></color>" : "<color=#000088><size=30>No Obstacle spawn.\n</size></color>");

			if (shouldSpawn)
			{
				var revenue = Mathf.FloorToInt(elapsedMinutes / spawnIntervalMinutes);
				DoAutoGenerateObstacle(revenue, capPerLand, maxObstacle);
			}
		}

		public  ICommand AutoGenerateObstacle
		{
			get
			{
				return _AutoGenerateObstacle ?? (_AutoGenerateObstacle = new MvxCommand(DoAutoGenerateObstacle));
			}
		}

		/// <summary>
		/// The parameterless overload used by the command uses a budget of 20, a per-land cap of 3
		/// and a maximum of 20, and it logs any exception instead of throwing.
		/// </summary>
		private void DoAutoGenerateObstacle()
		{
			try
			{
				DoAutoGenerateObstacle(20, 3, 20);
			}
			catch (Exception e)
			{
				Debug.LogError("Exception autogenerating obstacle");
				Debug.LogException(e);
			}
		}
		#region AutoGenerateObstacleSubMethod
		/// <summary>
		/// revenue and max both bound the total obstacle count, existing obstacles included, and
		/// cap bounds how many a land may hold.
		/// </summary>
		private  void DoAutoGenerateObstacle(int	   revenue	, int	   cap		, int	   max		)
		{
			var type = "obstacle";
			//找出要產生障礙物的候選集合
			List<int> randomList = new List<int>();
			var list = new List<KeyValuePair<int, int>>(); 
			// A candidate must resolve to a structure whose type is "obstacle" and whose
			// AllowSpawn is set. An id of 0 is reported and skipped.
			foreach (var obstacle in UserModel.ObstacleList)
			{
				if (obstacle.StructureId == 0)
				{
					EvdaFenDebugTrace.TaggedError(GetType().Name, "Obstacle balancing error, structure cannot found. id please check.");
					continue;
				}
				else
				{
					var structure = UserModel.GetStructure(obstacle.StructureId);
					if (structure != null && structure.StructureType.Equals(type) && structure.AllowSpawn)
					{
						randomList.Add(obstacle.StructureId);

						var sizes = new KeyValuePair<int, int>(structure.StructureSizeX, structure.StructureSizeZ);
						// A footprint is stored once, whichever way round it is: 2x3 and 3x2 count
						// as the same size.
						if (!list.Exists((x) => x.Equals(sizes) || x.Key == sizes.Value && x.Value == sizes.Key))
						{
							list.Add(sizes);
						}
					}
				}
			}
			if (randomList.Count == 0)
			{
				Debug.LogError("No obstacles to generate!!!");
				return;
			}

			//隨機挑選要產生哪些障礙物
			var intExtList = new List<intExt>();
			var selectionCount = max;
			// Exactly max ids are drawn, with repeats allowed. A draw is consumed at index
			// spawnCount, so the list length is what keeps later indexing in range.
			while (selectionCount-- > 0)
			{
				intExtList.Add(new intExt()
				{
					value = randomList.GetRandom()
				});
			}

			intExtList = intExtList.OrderBy(x => Guid.NewGuid()).ToList(); //交換id順序

			//找到場上目前所有障礙物，轉成UserStructure List
			var originUserStructureList = UserModel.GetUserStructureListOfType(type);
			
			List<LandSpace> landSpaceList = new List<LandSpace>();

			//將土地產生順序打亂，分散產生機率
			var userTileGroupList = UserModel.UserTileGroupList.OrderBy(x => Guid.NewGuid()).ToList();

			foreach (var land in userTileGroupList)
			{
				// Each land records its free unit-sized points (sizes 1x1) and the ids of
				// obstacles already inside it. Its cap starts at the LandSpace default and counts
				// the new obstacles allotted to it.
				landSpaceList.Add(new LandSpace()
					{
						userTileGroup = land,
						spaces = SearchSpaceInTileGroup(land.TileGroupId, 1, 1),
						existedId = originUserStructureList.Where(x => IsStructureInTileGroup(land.TileGroupId, x.UserStructureId)).ToList().ConvertAll(x => x.UserStructureId),
					});
			}
			landSpaceList = landSpaceList.OrderBy(x => Guid.NewGuid()).ToList();
			//隨機設定各地建築物上限
			var existLandCount = originUserStructureList.Count();

			// The quota handed out is never more than max.
			var cupRevenue = Mathf.Min(revenue, max);

			var overCount = 0;
			// Each pass gives one quota slot to a random land. A land that is already full gives
			// the slot back, and four misses in a row end the loop. existLandCount starts at the
			// current obstacle count and stops the hand-out once it goes past max.
			while (cupRevenue-- > 0 && existLandCount <= max && overCount <= 3) {
				var random = UnityEngine.Random.Range(0, landSpaceList.Count());
				// A land is full when its allotted cap plus its existing obstacles reaches cap.
				// For example, with cap 3 and 2 existing, one slot fills it.
				if (landSpaceList[random].cap >= (cap - landSpaceList[random].existedId.Count))
				{
					overCount++;
					cupRevenue++;
				}
				else
				{
					landSpaceList[random].cap++;
					existLandCount++;
					overCount = 0;//每次加成功後error count要歸0
				}
			}

			//依照cap產生建築物，一次產生一個
			var spawnCount = originUserStructureList.Count();
			var mGenerateAll = false;

			var landSpaceListCount = landSpaceList.Count();
			// Lands are visited from the last index down. mGenerateAll, once set, ends the outer
			// loop as well.
			while (landSpaceListCount-- > 0) {
				if (mGenerateAll)
				{
					break;
				}

				var randomSpaceList = landSpaceList[landSpaceListCount].spaces.OrderBy(x => Guid.NewGuid()).ToList();

				var maxCount = 0;
				var randomSpaceListCount = randomSpaceList.Count();
				while (randomSpaceListCount-- > 0 && maxCount <= 3) {
					// spawnCount counts existing obstacles too. With revenue 3 and 2 already on
					// the field, at most one more is placed.
					mGenerateAll = spawnCount >= max || spawnCount >= revenue;
					// A land stops taking obstacles once its existedId list, which holds old and
					// newly placed ids, reaches its allotted cap.
					var isLandFill = landSpaceList[landSpaceListCount].existedId.Count >= landSpaceList[landSpaceListCount].cap;

					if (mGenerateAll || isLandFill)
					{
						break;
					}


					// The guard above keeps spawnCount below max, the length of intExtList, so
					// this index is always valid.
					var structure = UserModel.GetStructure(intExtList[spawnCount].value);

					// The free points were found for a 1x1 footprint, so each one is checked again
					// against the real size of the chosen structure.
					var notAssignOnThisPosition = CanNotBuildAtPosition(landSpaceList[landSpaceListCount].userTileGroup.TileGroupId,
						randomSpaceList[randomSpaceListCount].value[0], randomSpaceList[randomSpaceListCount].value[1], structure.StructureSizeX, structure.StructureSizeZ);
					if (notAssignOnThisPosition)
					{
						continue;
					}

					if (SpawnStructureAtPoint(intExtList[spawnCount].value, randomSpaceList[randomSpaceListCount].value[0], randomSpaceList[randomSpaceListCount].value[1]))
					{
						// The placed id is added to existedId so the isLandFill test sees the new
						// obstacle on the next pass.
						landSpaceList[landSpaceListCount].spaces.RemoveAt(randomSpaceListCount);
						landSpaceList[landSpaceListCount].existedId.Add(intExtList[spawnCount].value);

						EvdaFenDebugTrace.TaggedTrace("AutoGenerate", "Going to construct {0} on Position:{1}x{2}", structure.StructureName, randomSpaceList[randomSpaceListCount].value[0], randomSpaceList[randomSpaceListCount].value[1]);

						spawnCount++;
						maxCount = 0;
					}
					else
					{
						// A failed spawn moves on to the next point of this same land; maxCount
						// ends the retries after four failures in a row.
						maxCount++;//defend when land cannot spawn.
					}
				}
			}
		}
		#endregion
		#region private method
		/// <summary>
		/// Treats a structure as inside the land when its position lies within the land's start and
		/// start plus size on both axes, with both ends included.
		/// </summary>
		private bool IsStructureInTileGroup(int tileGroupId, int userStructureId)
		{
			//這個function可以查出某一建築物是否在指定土地範圍內
			int[] positions = UserModel.GetTileGroupPosition(tileGroupId);
			var structure   = UserModel.GetUserStructure(userStructureId);
			return (
				structure.PositionX >= positions[0] &&
				structure.PositionZ >= positions[1] &&
				structure.PositionX <= positions[0] + UserModel.TileGroupSizeX &&
				structure.PositionZ <= positions[1] + UserModel.TileGroupSizeZ
			);
		}


		/// <summary>
		/// Lists every grid point in the land where a sizeX by sizeZ footprint, centred half a size
		/// in, is free. For a 1x1 search on a 10x10 land starting at (20,20), the centres run from
		/// 20.5 to 29.5, which gives at most 100 points.
		/// </summary>
		private List<floatExt> SearchSpaceInTileGroup(int tileGroupId, int sizeX, int sizeZ)
		{
			//這個function可以查出在該落該土地地塊中，還剩下多少空間可以放置。
			var ret = new List<floatExt>();

			int[] positions = UserModel.GetTileGroupPosition(tileGroupId);

			var sqrtX = sizeX / 2.0f;
			var sqrtZ = sizeZ / 2.0f;

			int tileGroupStartX = positions[0];
			int tileGroupStartZ = positions[1];
			
			int tileGroupEndX = UserModel.TileGroupSizeX + tileGroupStartX - Mathf.FloorToInt(sqrtX);
			int tileGroupEndZ = UserModel.TileGroupSizeZ + tileGroupStartZ - Mathf.FloorToInt(sqrtZ);

			for (int x = tileGroupStartX; x < tileGroupEndX; x++)
			{
				for (int z = tileGroupStartZ; z < tileGroupEndZ; z++)
				{
					if (!GetOccupied(x+sqrtX,z+sqrtZ, sizeX,sizeZ))
					{
						ret.Add(new floatExt(){value = new float[]{x+sqrtX,z+sqrtZ}});
						EvdaFenDebugTrace.TaggedTrace("AutoGenerateDetail", "land(" + x + "," + z + ")");
					}
				}
			}
			
			EvdaFenDebugTrace.TaggedTrace("AutoGenerate", "Space on the tile [{0}] allocated =[{1}]", tileGroupId, ret.Count());
			return ret;
		}

		/// <summary>
		/// Checks occupancy again at the exact point before adding, then places the structure
		/// nudged by 0.1 on both axes. It returns whether anything was added.
		/// </summary>
		private bool SpawnStructureAtPoint(int structureId,float x,float z)
		{
			var structure = UserModel.GetStructure(structureId);
			const float offset = 0.1f;
			if (!GetOccupied(x, z, structure.StructureSizeX, structure.StructureSizeZ))
			{
				UserModel.AddUserStructureToPosition(structureId, x + offset, z + offset);
				EvdaFenDebugTrace.TaggedTrace("AutoGenerate", "SpawnStructureAtPoint on ("+ x + "," + z + ")");
				return true;
			}
			else
			{
				EvdaFenDebugTrace.TaggedWarning("AutoGenerate", "SpawnStructureAtPoint fail. ("+ x + "," + z + ")");
				
				return false;
			}
		}

		/// <summary>
		/// Returns true, meaning the point is rejected, for tile group 3, for a centre outside the
		/// land's inner bounds, or when any unit cell of the footprint is occupied. For a 2x2
		/// structure on a land starting at (20,20) with size 10, the centre must lie in (21,31] on
		/// both axes.
		/// </summary>
		private bool CanNotBuildAtPosition(int tileGroupId, float centerX, float centerZ, int sizeX, int sizeZ)
		{
			int[] positions = UserModel.GetTileGroupPosition(tileGroupId);

			var sqrtX = sizeX / 2.0f;
			var sqrtZ = sizeZ / 2.0f;
			float landStartX = positions[0] + sqrtX;
			float landStartZ = positions[1] + sqrtZ;
			float landEndX = UserModel.TileGroupSizeX + landStartX - sqrtX;
			float landEndZ = UserModel.TileGroupSizeZ + landStartZ - sqrtZ;
			
			if (tileGroupId == 3)
			{
				return true;
			}
			if (centerX > landStartX && centerX <= landEndX && centerZ > landStartZ && centerZ <= landEndZ)
			{
				int length = sizeX;
				int height = sizeZ;
				var hasAssigned = false;
				// Tests every unit cell from the centre outward by sizeX by sizeZ; one occupied
				// cell is enough to reject the point.
				for (int i = 0; i < length; i++)
				{
					for (int j = 0; j < height; j++)
					{
						if (GetOccupied(centerX + i, centerZ + j,1,1))
						{
							hasAssigned = true;
						}
					}
				}
				return hasAssigned;
			}
            	
			return true;//picked the wrong group
		}

		/// <summary>
		/// Reports a spot as blocked when it intersects something on the StructureGrid or when
		/// MatchTileTypes finds no match for TileType.Occupied over the area. The 0.1 offset is the
		/// same nudge SpawnStructureAtPoint adds.
		/// </summary>
		private bool GetOccupied(float centerX, float centerZ, float scaleX, float scaleZ)
		{
			const float offset = 0.1f;

			var pos = new Vector3(centerX + offset, 0, centerZ + offset);
			var size = new Vector3(scaleX, 0, scaleZ);
			if (StructureGrid.CalculateIntersect(pos, size))
			{
				return true;
			}

			if (!StructureGrid.MatchTileTypes(pos, size, TileType.Occupied))
			{
				return true;
			}

			return false;
		}
		
		#endregion
	}
}
