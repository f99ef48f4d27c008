/*
 * Runs the whole game through GameScene, from the start to a new save's main menu. It then plays
 * the menu's commands and clicks, checking the views that open, the alert texts and the user data
 * they change. WaitForAlert and the RunUntil calls step engine frames until a view appears or
 * goes, failing once a frame budget runs out. Click sends the same OnClick notification that a tap
 * on a widget would. Each test makes its own GameScene and disposes of it.
 */
using System;
using System.IO;
using System.Linq;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Plugins.Messenger;
using LanteFen.Messages;
using LanteFen.ViewModels;
using Tests.Start;
using UnityEngine;
using Xunit;

namespace Tests.Views
{
	/// <summary>
	/// The alert box, the store, announcements, obstacle removal and the main menu's panels, from
	/// the host's start to the main menu of a new player's save.
	/// </summary>
	[Collection("DataFolder")]
	public class AlertAndStoreTests
	{
		/// <summary>
		/// RunUntil returns false when the frame budget runs out, so the Assert fails the test
		/// instead of handing back null.
		/// </summary>
		static AlertView WaitForAlert(int maxFrames = 200)
		{
			Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<AlertView>() != null, maxFrames));
			return UnityEngine.Object.FindObjectOfType<AlertView>();
		}

		/// <summary>
		/// UICamera.Notify delivers OnClick with no data to the widget's game object.
		/// </summary>
		static void Click(Component widget)
		{
			UICamera.Notify(widget.gameObject, "OnClick", null);
		}

		[Fact]
		public void ExitConfirmKeepsTheGameOnCancelAndQuitsOnOk()
		{
			using (var scene = new GameScene())
				scene.RunToMainMenu(menu =>
				{
					menu.ViewModel.ExitGameCommand.Execute(null);
					AlertView alert = WaitForAlert();
					Assert.Equal("Confirm exit game?", alert.MessageLabel.text);
					// Child 0 of the button grid is Cancel and child 1 is OK, as the two halves of
					// this test show.
					Click(alert.ButtonGrid.transform.GetChild(0));
					Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<AlertView>() == null, 100));
					// Ten more frames give a late quit the chance to happen before HasQuit is
					// read.
					Engine.RunFrames(10);
					Assert.False(Engine.HasQuit);
					Assert.False(menu.ViewModel.UserModel.UserData.IsUIPanelOpened);

					menu.ViewModel.ExitGameCommand.Execute(null);
					Click(WaitForAlert().ButtonGrid.transform.GetChild(1));
					// One frame is enough for the OK answer to quit.
					Engine.RunFrames(1);
					Assert.True(Engine.HasQuit);
				});
		}

		[Fact]
		public void AnAnnouncementHeldByTheServerShowsOnTheNextStart()
		{
			using (var scene = new GameScene())
				scene.RunToMainMenu(menu =>
				{
					// A first start asks for no announcement and the menu shows none before the
					// tutorial's end; the next start asks a server that holds one.
					menu.ViewModel.SkipTutorialCommand.Execute(null);
					// The announcements file goes in a server folder under the scene's data
					// folder, which the test server is given as its data.
					string serverData = Directory.CreateDirectory(Path.Combine(scene.DataFolder, "server")).FullName;
					File.WriteAllText(Path.Combine(serverData, "announcements.json"),
						"[{\"announcement_id\": 1, \"title\": \"News\", \"message\": \"Server maintenance tonight\", \"has_close_button\": 1, \"buttons\": \"[{\\\"title\\\": \\\"OK\\\"}]\"}]");
					var server = new Server.GameServer(null, serverData, ContentFiles.PathOf(""));
					server.Start(0);
					try
					{
						// The game reads the server address from Program.ServerUrl, so the address
						// is set before the restart message starts the game again.
						Program.ServerUrl = server.Url;
						Mvx.Resolve<IMvxMessenger>().Publish(new RestartGameMessage(this));
						// A restart runs the whole start again, so the alert is given a budget of
						// 2400 frames.
						AlertView alert = WaitForAlert(2400);
						Assert.Equal("News", alert.TitleLabel.text);
						Assert.Equal("Server maintenance tonight", alert.MessageLabel.text);
					}
					finally
					{
						// The server is stopped in finally, so a failed assertion does not leave
						// it running.
						server.Stop();
					}
				});
		}

		[Fact]
		public void ClearAllObstacleRemovesTheObstacleAndPaysItsReward()
		{
			using (var scene = new GameScene())
				scene.RunToMainMenu(menu =>
				{
					var model = menu.ViewModel.UserModel;
					int obstacles = model.GetUserStructureListOfType("obstacle").Count();
					Assert.True(obstacles > 0);
					// The obstacles on land not yet owned keep their views.
					int views = UnityEngine.Object.FindObjectsOfType(typeof(ObstacleView)).Length;
					int xp = model.UserData.UserXp;
					menu.ViewModel.ClearAllObstacle.Execute(null);
					// Clearing runs over frames, so the test waits up to 600 frames for the last
					// obstacle record to go.
					Assert.True(Engine.RunUntil(() => !model.GetUserStructureListOfType("obstacle").Any(), 600));
					// Every user obstacle loses its view, so for example 12 views over 5 user
					// obstacles leave 7.
					Assert.Equal(views - obstacles, UnityEngine.Object.FindObjectsOfType(typeof(ObstacleView)).Length);
					// The XP is paid when its effect, dropped at the obstacle, reaches the menu's XP
					// icon (a new save has no rare item due, so no item drops).
					int earned = model.GetUserIncomeRecord("xp", "remove_obstacle").Amount;
					Assert.True(earned > 0);
					Assert.True(Engine.RunUntil(() => model.UserData.UserXp == xp + earned, 300));
				});
		}

		[Fact]
		public void TheScreenshotPanelSavesLastScreenshot()
		{
			using (var scene = new GameScene())
				scene.RunToMainMenu(menu =>
				{
					menu.ViewModel.ShowScreenShotPanelCommand.Execute(null);
					Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<ScreenShotPanelView>() != null, 100));
					ScreenShotPanelView panel = UnityEngine.Object.FindObjectOfType<ScreenShotPanelView>();
					// Save is clicked only once the view model holds a screenshot to write.
					Assert.True(Engine.RunUntil(() => panel.ViewModel.Screenshot != null, 200));
					Click(panel.SaveButton);
					Assert.True(File.Exists(global::EvdaFen.IO.StoragePath.Instance.GetSecureDocumentPath("LastScreenshot.jpg")));
					// After the save the panel closes, so the UI-panel flag clears within 100
					// frames.
					Assert.True(Engine.RunUntil(() => !menu.ViewModel.UserModel.UserData.IsUIPanelOpened, 100));
				});
		}

		[Fact]
		public void TheShopOpenedByTooFewGemsHasItsViewModelAGemPurchaseGivesNothingAndTheShopCloses()
		{
			using (var scene = new GameScene())
				scene.RunToMainMenu(menu =>
				{
					var data = menu.ViewModel.UserModel.UserData;
					// The storage upgrade's missing item is bought one gem at a time until the gems
					// run out; the next buy opens the gem shop.
					menu.ViewModel.StorageFullButtonCommand.Execute(null);
					Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<StoragePanelView>() != null, 100));
					Click(UnityEngine.Object.FindObjectOfType<StoragePanelView>().ToggleUpgradeButton);
					Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<ItemRequirementView>() != null, 100));
					ItemRequirementView missingItem = UnityEngine.Object.FindObjectOfType<ItemRequirementView>();
					// The loop ends only when a buy opens the gem shop; each pass clicks the
					// missing item, buys it and waits for the buy panel to go.
					while (UnityEngine.Object.FindObjectOfType<IapProductPanelView>() == null)
					{
						Click(missingItem.ItemButton);
						Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<BuyItemPanelView>() != null, 100));
						Click(UnityEngine.Object.FindObjectOfType<BuyItemPanelView>().BuyItemButton);
						Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<BuyItemPanelView>() == null, 100);
						// Gems never go below zero while the buys use them up.
						Assert.True(data.UserGem >= 0);
					}
					// Coins and gems are noted once the shop is open, so the failed purchase can
					// be checked to change neither.
					int coins = data.UserCoin, gems = data.UserGem;
					IapProductPanelView shop = UnityEngine.Object.FindObjectOfType<IapProductPanelView>();
					Assert.NotNull(shop.ViewModel);
					Assert.Equal("gem", shop.ViewModel.SelectedProductType);

					Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<IapProductElementView>() != null, 100));
					Click(UnityEngine.Object.FindObjectOfType<IapProductElementView>().PurchaseButton);
					AlertView alert = WaitForAlert();
					Assert.Equal("There's an error, please retry.", alert.MessageLabel.text);
					Click(alert.ButtonGrid.transform.GetChild(0));
					// Sixty frames give any late payment time to land before the balances are
					// compared.
					Engine.RunFrames(60);
					Assert.Equal(coins, data.UserCoin);
					Assert.Equal(gems, data.UserGem);

					Click(shop.CloseButton);
					Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<IapProductPanelView>() == null, 100));
				});
		}

		[Fact]
		public void GoOnTheBuyPanelOfAnItemWhoseStructureIsNotBuiltOpensTheBuildPanel()
		{
			using (var scene = new GameScene())
				scene.RunToMainMenu(menu =>
				{
					// The storage upgrade's missing Wheat grows at structure 4, which the new save
					// lacks; its user structure 4 is the Bush.
					menu.ViewModel.StorageFullButtonCommand.Execute(null);
					Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<StoragePanelView>() != null, 100));
					Click(UnityEngine.Object.FindObjectOfType<StoragePanelView>().ToggleUpgradeButton);
					Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<ItemRequirementView>() != null, 100));
					Click(UnityEngine.Object.FindObjectOfType<ItemRequirementView>().ItemButton);
					Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<BuyItemPanelView>() != null, 100));
					Click(UnityEngine.Object.FindObjectOfType<BuyItemPanelView>().GoButton);
					Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<BuildStructurePanelView>() != null, 100));
					// HintedStructure.StructureId is the structure's catalogue id, so 4 here is
					// the Wheat's structure and not the Bush, which has user structure id 4.
					Assert.Equal(4, UnityEngine.Object.FindObjectOfType<BuildStructurePanelView>().ViewModel.HintedStructure.StructureId);
				});
		}

		[Fact]
		public void TheBuildPanelClosesAndOpensAgain()
		{
			using (var scene = new GameScene())
				scene.RunToMainMenu(menu =>
				{
					// The build button opens the panel once the tutorial has ended.
					menu.ViewModel.SkipTutorialCommand.Execute(null);
					// Two rounds check that a closed build panel opens again and that each close
					// clears the UI-panel flag.
					for (int open = 0; open < 2; open++)
					{
						menu.ViewModel.OpenBuildCommand.Execute(null);
						Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<BuildStructurePanelView>() != null, 100));
						UnityEngine.Object.FindObjectOfType<BuildStructurePanelView>().ViewModel.CloseCommand.Execute(null);
						Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<BuildStructurePanelView>() == null, 100));
						Assert.False(menu.ViewModel.UserModel.UserData.IsUIPanelOpened);
					}
				});
		}
	}
}
