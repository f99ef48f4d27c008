using System.Linq;
using LanteFen.Models;
using LanteFen.ViewModels;
using Tests.Start;
using UnityEngine;
using Xunit;

namespace Tests.Views
{
	/// <summary>
	/// The casino's slot machine from the host's start: a spin takes the buy-in and pays its prize
	/// when the reel stops; a spin short of its buy-in opens the shop.
	/// </summary>
	[Collection("DataFolder")]
	public class SlotMachineTests
	{
		// Runs the menu with the tutorial skipped at level 3, where the casino opens, and hands on the
		// slot machine of a casino built, rushed and tapped.
		static void PlayAtTheSlotMachine(System.Action<UserMainMenuViewModel, UserModel, SlotMachinePanelView> body)
		{
			using (var scene = new GameScene())
				scene.RunToMainMenu(menu =>
				{
					UserMainMenuViewModel vm = menu.ViewModel;
					UserModel user = vm.UserModel;
					vm.IsCheatEnabled = true;
					vm.SkipTutorialCommand.Execute(null);
					for (int i = 0; i < 4 && user.UserData.UserLevel < 3; i++)
					{
						vm.AddXpCommand.Execute(null);
						Engine.RunFrames(5);
					}
					vm.AddCoinCommand.Execute(null);

					UserStructureViewModel casino = ResortTests.Build(vm, "facility", "Casino");
					casino.StructureClickCommand.Execute(null);
					Engine.RunFrames(5);
					casino.StructureClickCommand.Execute(null);
					Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<SlotMachinePanelView>() != null, 30));
					Engine.RunFrames(10);
					body(vm, user, Object.FindObjectOfType<SlotMachinePanelView>());
				});
		}

		[Fact]
		public void ASpinTakesTheBuyInAndPaysThePrizeWhenTheReelStops()
		{
			PlayAtTheSlotMachine((vm, user, panel) =>
			{
				SlotMachinePanelViewModel slot = panel.ViewModel;

				int coins = user.UserData.UserCoin;
				UICamera.Notify(panel.SlotLeft.Button.gameObject, "OnClick", null);
				SlotMachinePanelViewModel.SlotItemData prize = slot.GetSelectedWinPrize("left");
				int items = user.GetUserItem(prize.PayoutItemID) == null ? 0 : user.GetUserItem(prize.PayoutItemID).Quantity;
				Assert.True(slot.SpinLockValue);
				Assert.Equal(coins - slot.SlotLeft.BuyinAmount, user.UserData.UserCoin);

				// The reel stops, the prize is paid and the lock is released; nothing is downloaded
				// meanwhile, so the frames need not take real time.
				Engine.Paced = false;
				Assert.True(Engine.RunUntil(() => !slot.SpinLockValue, 600));
				Assert.Equal(coins - slot.SlotLeft.BuyinAmount + (prize.PayoutType == "coin" ? prize.PayoutAmount : 0), user.UserData.UserCoin);
				if (prize.PayoutType == "item")
					Assert.Equal(items + prize.PayoutAmount, user.GetUserItem(prize.PayoutItemID).Quantity);
			});
		}

		[Fact]
		public void ASpinShortOfItsBuyInOpensTheShopOfItsCurrencyAskingForTheShortfall()
		{
			PlayAtTheSlotMachine((vm, user, panel) =>
			{
				vm.ClearCurrencyCommand.Execute(null);
				UICamera.Notify(panel.SlotLeft.Button.gameObject, "OnClick", null);
				Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<IapProductPanelView>() != null, 30));
				IapProductPanelViewModel shop = Object.FindObjectOfType<IapProductPanelView>().ViewModel;
				Assert.Equal("coin", shop.SelectedProductType);
				Assert.Equal(panel.ViewModel.SlotLeft.BuyinAmount, shop.CoinAmount);
				// The shop hears its close button once it has opened.
				Engine.RunFrames(30);
				TouchTests.Click(Object.FindObjectOfType<IapProductPanelView>().CloseButton);
				Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<IapProductPanelView>() == null, 100));

				UICamera.Notify(panel.SlotRight.Button.gameObject, "OnClick", null);
				Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<IapProductPanelView>() != null, 30));
				shop = Object.FindObjectOfType<IapProductPanelView>().ViewModel;
				Assert.Equal("gem", shop.SelectedProductType);
				Assert.Equal(panel.ViewModel.SlotRight.BuyinAmount, shop.GemAmount);
			});
		}
	}
}
