/*
 * Drives a new player's game scene to the main menu and checks three features through it. A
 * settings toggle click must update the view model and the saved preferences file, the order board
 * must create one cell view per order, and a cheat-spawned guest must move away from where it
 * appeared. Each test gets its own GameScene, disposed afterwards.
 */
using System;
using System.IO;
using EvdaFen.IO;
using LanteFen.ViewModels;
using Newtonsoft.Json.Linq;
using Tests.Start;
using UnityEngine;
using Xunit;

namespace Tests.Plugins
{
	/// <summary>
	/// The stand-ins' toggle binding, collection cells and A* paths, in the host's scene opened on
	/// a new player's main menu.
	/// </summary>
	[Collection("DataFolder")]
	public class PathAndToggleTests : IDisposable
	{
		readonly GameScene scene = new GameScene();

		public void Dispose()
		{
			scene.Dispose();
		}

		// The menu's panel commands open once the tutorial has ended.
		static T Open<T>(UserMainMenuView menu, System.Windows.Input.ICommand command) where T : UnityEngine.Object
		{
			// Skipping the tutorial first is what lets the panel command open its panel; RunUntil
			// then allows up to its limit of 100 for the panel object to appear.
			menu.ViewModel.SkipTutorialCommand.Execute(null);
			command.Execute(null);
			Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<T>() != null, 100));
			return (T)UnityEngine.Object.FindObjectOfType(typeof(T));
		}

		[Fact]
		public void ASettingsToggleClickReachesTheViewModelAndThePreferences()
		{
			scene.RunToMainMenu(menu =>
			{
				SettingPanelView view = Open<SettingPanelView>(menu, menu.ViewModel.ShowSettingPanelCommand);
				Assert.True(view.ViewModel.IsMusicEnabled);

				// The click goes through UICamera.Notify as an OnClick on the music button, as a
				// tap would. Afterwards the toggle, the view model and preferences.json must all
				// read off, with MusicVolume saved as 0.
				UICamera.Notify(view.MusicButton.gameObject, "OnClick", null);

				Assert.False(view.MusicButton.value);
				Assert.False(view.ViewModel.IsMusicEnabled);
				JObject preferences = JObject.Parse(File.ReadAllText(StoragePath.Instance.GetSecureDocumentPath("preferences.json")));
				Assert.Equal(0f, (float)preferences["MusicVolume"]);
			});
		}

		[Fact]
		public void TheOrderBoardShowsOneCellPerOrder()
		{
			scene.RunToMainMenu(menu =>
			{
				OrderBoardPanelView view = Open<OrderBoardPanelView>(menu, menu.ViewModel.OpenOrderBoardCommand);
				// Thirty more frames give the list binding time to create its cells before the
				// three counts are compared.
				Engine.RunFrames(30);

				Assert.NotEmpty(view.ViewModel.List);
				Assert.Equal(view.ViewModel.List.Count, view.OrderList.ChildList.Count);
				Assert.Equal(view.ViewModel.List.Count, UnityEngine.Object.FindObjectsOfType(typeof(OrderBoardElementView)).Length);
			});
		}

		[Fact]
		public void ASpawnedGuestWalksAwayFromItsSpawnPoint()
		{
			scene.RunToMainMenu(menu =>
			{
				menu.ViewModel.CheatSpawnGuestCommand.Execute(null);
				Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<GuestView>() != null
					&& UnityEngine.Object.FindObjectOfType<GuestView>().GetComponent<ArtLoader>().Art != null, 100));
				Transform art = UnityEngine.Object.FindObjectOfType<GuestView>().GetComponent<ArtLoader>().Art;
				// One frame after the art loads fixes the start position; the guest must then move
				// more than one unit (squared distance above 1) within a limit of 300.
				Engine.RunFrames(1);
				Vector3 spawn = art.position;

				Assert.True(Engine.RunUntil(() => (art.position - spawn).sqrMagnitude > 1f, 300));
			});
		}
	}
}
