using System.Linq;
using LanteFen.Models;
using LanteFen.Models.DB;
using LanteFen.ViewModels;
using Tests.Start;
using UnityEngine;
using Xunit;

namespace Tests.Views
{
	/// <summary>
	/// The resort at play from the host's start, the tutorial skipped: guests served and paying, the
	/// market's sale, the order boat's pay-out and the University's build.
	/// </summary>
	[Collection("DataFolder")]
	public class ResortTests
	{
		// Runs the menu with the tutorial skipped and the cheat build's buttons shown; frames need
		// not take real time.
		static void Play(System.Action<UserMainMenuViewModel, UserModel> body, int timeoutMilliseconds = 180000)
		{
			using (var scene = new GameScene())
				scene.RunToMainMenu(menu =>
				{
					menu.ViewModel.IsCheatEnabled = true;
					menu.ViewModel.SkipTutorialCommand.Execute(null);
					Engine.Paced = false;
					body(menu.ViewModel, menu.ViewModel.UserModel);
				}, timeoutMilliseconds);
		}

		// Builds the structure of that name from the build panel's list of its type and rushes it.
		internal static UserStructureViewModel Build(UserMainMenuViewModel vm, string type, string name)
		{
			Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<UserStructureListView>() != null, 100));
			UserStructureListViewModel structures = Object.FindObjectOfType<UserStructureListView>().ViewModel;
			vm.OpenBuildCommand.Execute(null);
			Engine.RunFrames(2);
			BuildStructurePanelViewModel build = Object.FindObjectOfType<BuildStructurePanelView>().ViewModel;
			build.ShowStructureListCommand.Execute(type);
			build.StructureList.First(x => x.Structure.StructureName == name).PlaceStructureCommand.Execute(false);
			UserStructureViewModel built = structures.List.Single(x => x.UserStructure != null && x.UserStructure.IsConstructing);
			Engine.RunFrames(2);
			TouchTests.Click(Object.FindObjectOfType<StructureEditView>().OkButton);
			Engine.RunFrames(2);
			built.RushCommand.Execute(null);
			Engine.RunFrames(5);
			return built;
		}

		[Fact]
		public void AGuestTheBoatBringsIsServedItsOrderInItsHouseAndAFacilityAndTips()
		{
			Play((vm, user) =>
			{
				vm.LevelMaxCommand.Execute(null);
				vm.AddAllItemCommand.Execute(null);
				// A house for the guests and an Ice Cream Parlor beside the Cafe, so that each order is
				// made where it can be ordered, finished with a tap once rushed.
				Build(vm, "house", "Beach Hut").StructureClickCommand.Execute(null);
				Build(vm, "factory", "Ice Cream Parlor").StructureClickCommand.Execute(null);
				// The Jacuzzi takes guests while its event runs; a tap on it opens the panel that starts
				// it, once a guest waits with its order.
				UserStructure jacuzzi = user.UserStructureList.Single(x => x.StructureId == 5);
				FingerGestures.Tap(TouchTests.ScreenPointOf(jacuzzi));
				TouchTests.Lift();
				FacilityEventElementView events = Object.FindObjectOfType<FacilityEventElementView>();

				// The boat's guests order an item at one of the factories by the level's chance (three
				// in five at the top level, where a boat brings four; should none of them, the next
				// boat's guests may) and wait there, their stay held, until the order button serves it
				// from storage; the one asking for a chat orders nothing and is left waiting. The cheat
				// build's guests stay too short for all three.
				Assert.True(Engine.RunUntil(() => user.UserCharacterList.Any(c => c.GuestInteractionId > 0), 100000));
				Assert.Equal("none", user.UserCharacterList.First(c => c.GuestInteractionId > 0).DesireItemOrderState);
				UserCharacter guest = null;
				Assert.True(Engine.RunUntil(() => (guest = user.UserCharacterList.FirstOrDefault(c => c.ActionType == "order" && c.GuestInteractionId == 0)) != null, 300000));
				TouchTests.Click(events.ActiveButton);
				Assert.Equal("event", jacuzzi.ProcessType);
				TouchTests.Click(Object.FindObjectsOfType(typeof(GuestView)).Cast<GuestView>().Single(x => x.ViewModel.UserCharacter == guest).ItemOrderButton);
				Assert.True(Engine.RunUntil(() => guest.ActionType == "serving", 100000));
				Harness house = Object.FindObjectsOfType(typeof(Harness)).Cast<Harness>().Single(h => h.UserStructureId == guest.ActionUserStructureId);
				GameObject body = house.Spots.Single(s => s != null && NGUITools.FindInParents<GuestView>(s).ViewModel.UserCharacter == guest);
				// Served, it gives its spot up for the next guest while it is still in the resort.
				Assert.True(Engine.RunUntil(() => !house.Spots.Contains(body), 100000));
				Assert.True(body != null);

				// Served in the house, the facility and its order, it tips as it leaves.
				Assert.True(Engine.RunUntil(() => guest.ActionType == "leaving", 100000));
				Assert.Equal(new[] { "served", "served", "served" }, new[] { guest.DesireHouseState, guest.DesireFacilityState, guest.DesireItemOrderState });
				int coins = user.UserData.UserCoin;
				Assert.True(Engine.RunUntil(() => user.UserData.UserCoin > coins, 100000));
			}, 420000);
		}

		[Fact]
		public void AGuestSentToTheMarketBuysFromAListedSlotWhoseCoinsAreCollected()
		{
			Play((vm, user) =>
			{
				vm.LevelMaxCommand.Execute(null);
				vm.AddCoinCommand.Execute(null);
				vm.AddAllItemCommand.Execute(null);
				Engine.RunFrames(5);
				UserStructureViewModel market = Build(vm, "market", "Market");
				// A first tap selects the market, the next opens it.
				market.StructureClickCommand.Execute(null);
				Engine.RunFrames(5);
				market.StructureClickCommand.Execute(null);
				Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<UserMarketSlotView>() != null, 100));
				Engine.RunFrames(5);
				UserMarketSlotView slot = Object.FindObjectsOfType(typeof(UserMarketSlotView)).Cast<UserMarketSlotView>().First(s => s.ViewModel.UserMarketSlot.Status == "empty");
				UICamera.Notify(slot.SellItemButton.gameObject, "OnClick", null);
				Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<MarketSellItemElementView>() != null, 100));
				Engine.RunFrames(5);
				UICamera.Notify(Object.FindObjectOfType<MarketSellItemElementView>().ItemButton.gameObject, "OnClick", null);
				UICamera.Notify(Object.FindObjectOfType<MarketSellItemPanelView>().SellItemButton.gameObject, "OnClick", null);
				UserMarketSlot listed = user.UserMarketSlotList.Single(s => s.Status == "occupied");

				// One guest in every twenty is sent to the market.
				for (int i = 0; i < 60 && user.UserCharacterList.All(c => c.MarketVisited || user.GetCharacter(c.CharacterId).CharacterType != "guest"); i++)
					vm.CheatSpawnGuestCommand.Execute(null);
				Assert.True(Engine.RunUntil(() => listed.Status == "collectable", 100000));
				int coins = user.UserData.UserCoin, earned = listed.CollectCoin;
				Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<UserMarketSlotView>() != null, 100));
				Engine.RunFrames(5);
				slot = Object.FindObjectsOfType(typeof(UserMarketSlotView)).Cast<UserMarketSlotView>().Single(s => s.ViewModel.UserMarketSlot.UserMarketSlotId == listed.UserMarketSlotId);
				UICamera.Notify(slot.CollectButton.gameObject, "OnClick", null);
				Assert.True(Engine.RunUntil(() => user.UserData.UserCoin == coins + earned, 300));
			});
		}

		[Fact]
		public void AnOrderBoatLoadedAndRushedPaysItsCoinsAndXpWhenItsRewardCartIsTappedAndANewOneComes()
		{
			Play((vm, user) =>
			{
				for (int i = 0; i < 10; i++)
					vm.AddAllItemCommand.Execute(null);
				vm.OpenOrderBoatPanelCommand.Execute(null);
				Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<OrderBoatPanelView>() != null, 100));
				Engine.RunFrames(5);
				OrderBoatPanelView panel = Object.FindObjectOfType<OrderBoatPanelView>();
				UserFetcher boat = panel.ViewModel.UserFetcher;
				OrderBoatSlotView[] carts = Object.FindObjectsOfType(typeof(OrderBoatSlotView)).Cast<OrderBoatSlotView>().ToArray();
				foreach (OrderBoatSlotView cart in carts)
					UICamera.Notify(cart.LoadButton.gameObject, "OnClick", null);
				Assert.Equal("sent", boat.State);

				UICamera.Notify(panel.RushButton.gameObject, "OnClick", null);
				Assert.True(Engine.RunUntil(() => boat.State == "reward", 1000));
				int coins = user.UserData.UserCoin, xp = user.UserData.UserXp, rewardCoin = boat.RewardCoin;
				Assert.True(rewardCoin > 0);
				FetcherItemObject reward = carts.Single(c => c.ViewModel.FetcherItemObject.SlotState == "reward").ViewModel.FetcherItemObject;
				int held = user.GetUserItem(reward.RewardItemId).Quantity;
				UICamera.Notify(carts.Single(c => c.ViewModel.FetcherItemObject == reward).FunctionButton.gameObject, "OnClick", null);
				Assert.True(Engine.RunUntil(() => boat.State == "idle", 100));
				// The cart's item is paid once.
				Assert.Equal(held + reward.RewardItemQuantity, user.GetUserItem(reward.RewardItemId).Quantity);
				Assert.Equal(coins + rewardCoin, user.UserData.UserCoin);
				Assert.True(user.UserData.UserXp > xp || user.UserData.UserLevel > 1);
				// The boat turns and a new one comes with new carts to load.
				Assert.True(Engine.RunUntil(() => panel.ViewModel.Collection.All(c => c.FetcherItemObject.SlotState == "idle"), 1000));
			});
		}

		[Fact]
		public void TheUniversityBuildsAtItsLevel()
		{
			Play((vm, user) =>
			{
				vm.LevelMaxCommand.Execute(null);
				vm.AddCoinCommand.Execute(null);
				Engine.RunFrames(5);
				UserStructureViewModel university = Build(vm, "factory", "University");
				Assert.True(Engine.RunUntil(() => !university.UserStructure.IsConstructing && university.UserStructure.UserStructureId > 0, 100));
				Assert.Equal(121, university.UserStructure.StructureId);

				// Its panel, opened by a second tap and closed, gives the XP display back.
				university.StructureClickCommand.Execute(null);
				Engine.RunFrames(5);
				university.StructureClickCommand.Execute(null);
				Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<UniversityPanelView>() != null, 100));
				Assert.False(user.UserData.ShowXPDisplay);
				TouchTests.Click(Object.FindObjectOfType<UniversityPanelView>().CloseButton);
				Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<UniversityPanelView>() == null, 100));
				Assert.True(user.UserData.ShowXPDisplay);
			});
		}
	}
}
