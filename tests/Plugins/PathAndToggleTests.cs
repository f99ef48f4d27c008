using System;
using System.Collections.Generic;
using System.IO;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.MvvmCross.Views;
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

		// A new save's tutorial keeps the menu's panel commands shut, so the panel is shown as
		// they show it: through the view dispatcher.
		static T Show<T>(Type viewModel) where T : UnityEngine.Object
		{
			var parameters = new Dictionary<string, string> { { "UpdateUIProcess", "True" } };
			Mvx.Resolve<IMvxViewDispatcher>().ShowViewModel(new MvxViewModelRequest(viewModel, new MvxBundle(parameters), null, null));
			Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<T>() != null, 100));
			return (T)UnityEngine.Object.FindObjectOfType(typeof(T));
		}

		[Fact]
		public void ASettingsToggleClickReachesTheViewModelAndThePreferences()
		{
			scene.RunToMainMenu(menu =>
			{
				SettingPanelView view = Show<SettingPanelView>(typeof(SettingPanelViewModel));
				Assert.True(view.ViewModel.IsMusicEnabled);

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
				OrderBoardPanelView view = Show<OrderBoardPanelView>(typeof(OrderBoardPanelViewModel));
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
				Engine.RunFrames(1);
				Vector3 spawn = art.position;

				Assert.True(Engine.RunUntil(() => (art.position - spawn).sqrMagnitude > 1f, 300));
			});
		}
	}
}
