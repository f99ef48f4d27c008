using System;
using System.IO;
using System.Linq;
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
		/// Plays from the start to the main menu, then quits the game, which stops the main
		/// menu's tick timer.
		/// </summary>
		static void Play(GameScene scene, Action<UserMainMenuView> body)
		{
			scene.RunToMainMenu(menu =>
			{
				try
				{
					body(menu);
				}
				finally
				{
					Engine.Quit();
				}
			});
		}

		static AlertView WaitForAlert()
		{
			Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<AlertView>() != null, 200));
			return UnityEngine.Object.FindObjectOfType<AlertView>();
		}

		static void Click(Component widget)
		{
			UICamera.Notify(widget.gameObject, "OnClick", null);
		}

		[Fact]
		public void ExitConfirmKeepsTheGameOnCancelAndSavesAndQuitsOnOk()
		{
			using (var scene = new GameScene())
				Play(scene, menu =>
				{
					menu.ViewModel.ExitGameCommand.Execute(null);
					AlertView alert = WaitForAlert();
					Assert.Equal("Confirm exit game?", alert.MessageLabel.text);
					Click(alert.ButtonGrid.transform.GetChild(0));
					Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<AlertView>() == null, 100));
					Engine.RunFrames(10);
					Assert.False(Engine.HasQuit);
					Assert.False(menu.ViewModel.UserModel.UserData.IsUIPanelOpened);

					menu.ViewModel.ExitGameCommand.Execute(null);
					Click(WaitForAlert().ButtonGrid.transform.GetChild(1));
					Engine.RunFrames(1);
					Assert.True(Engine.HasQuit);
				});
		}

		[Fact]
		public void ClearAllObstacleRemovesTheObstacleAndPaysItsReward()
		{
			using (var scene = new GameScene())
				Play(scene, menu =>
				{
					var model = menu.ViewModel.UserModel;
					Assert.NotEmpty(model.GetUserStructureListOfType("obstacle"));
					menu.ViewModel.ClearAllObstacle.Execute(null);
					Assert.True(Engine.RunUntil(() => !model.GetUserStructureListOfType("obstacle").Any(), 600));
					Assert.True(model.GetUserIncomeRecord("xp", "remove_obstacle").Amount > 0);
				});
		}

		[Fact]
		public void TheScreenshotPanelSavesLastScreenshot()
		{
			using (var scene = new GameScene())
				Play(scene, menu =>
				{
					menu.ViewModel.ShowScreenShotPanelCommand.Execute(null);
					Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<ScreenShotPanelView>() != null, 100));
					ScreenShotPanelView panel = UnityEngine.Object.FindObjectOfType<ScreenShotPanelView>();
					Assert.True(Engine.RunUntil(() => panel.Preview.mainTexture != null, 200));
					Click(panel.SaveButton);
					Assert.True(File.Exists(global::EvdaFen.IO.StoragePath.Instance.GetSecureDocumentPath("LastScreenshot.jpg")));
					Assert.True(Engine.RunUntil(() => !menu.ViewModel.UserModel.UserData.IsUIPanelOpened, 100));
				});
		}
	}
}
