using System;
using System.IO;
using System.Threading;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.Platform;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.ViewModels;
using EvdaFen;
using EvdaFen.IO;
using EvdaFen.Net;
using EvdaFen.Threading;
using EvdaFen.WebService;
using LanteFen.Messages;
using LanteFen.Models;
using LanteFen.Services;
using LanteFen.ViewModels;
using UnityEngine;
using Xunit;

namespace Tests.Start
{
	/// <summary>
	/// The start as the host's scene holds it: AppDelegateStartup enables LanteFenAppDelegate, whose
	/// setup registers the services; the bundle launch handler shows StartViewModel, the content
	/// comes from the server stand-in and the game opens on the main menu; then the pause, resume,
	/// reset and restart messages reach the delegate's handlers.
	/// </summary>
	[Collection("DataFolder")]
	public class StartPathTests : IDisposable
	{
		readonly string folder = Path.Combine(Path.GetTempPath(), "start-path-" + Guid.NewGuid().ToString("N"));
		readonly string previousFolder = Environment.GetEnvironmentVariable("LANTEFEN_DATA");
		readonly Server.GameServer server = new Server.GameServer(null, null, ContentFiles.PathOf(""));

		public StartPathTests()
		{
			Environment.SetEnvironmentVariable("LANTEFEN_DATA", folder);
			server.Start(0);
		}

		public void Dispose()
		{
			server.Stop();
			Environment.SetEnvironmentVariable("LANTEFEN_DATA", previousFolder);
			if (Directory.Exists(folder))
			{
				Directory.Delete(folder, true);
			}
		}

		static T Published<T>(IMvxMessenger messenger, Action send) where T : MvxMessage
		{
			T received = null;
			MvxSubscriptionToken token = messenger.Subscribe<T>(m => received = m);
			send();
			Engine.RunFrames(2);
			messenger.Unsubscribe<T>(token);
			return received;
		}

		/// <summary>
		/// Runs the host's scene against the server's address as the engine's main thread, with a
		/// storage of this test's own; what the scene started is stopped afterwards.
		/// </summary>
		void RunScene(Action body)
		{
			StartTests.OnMainThread(() =>
			{
				try
				{
					// Frames take real time, so the downloads finish within the frames given.
					Engine.Paced = true;
					// The service's setup may start before the delegate's: it finds this test's storage,
					// not the one another test left behind.
					StoragePath.Instantiate(null);
					Preferences.Instantiate(StoragePath.Instance, null);
					Program.ServerUrl = server.Url;
					Engine.LoadScene(Program.BuildScene);
					body();
				}
				finally
				{
					// The scene's service, cross-promotion database and singletons may not outlive
					// the test.
					BundleUpdateService<ParallelBundleUpdateService>.Reset();
					global::EvdaFen.SelbeTia.CrossPromoService.DetachSelbeTiaDB();
					MvxSingleton.ClearAllSingletons();
				}
			}, 60000);
		}

		[Fact]
		public void TheStartRunsSetupShowsStartViewModelAndHandlesTheApplicationMessages()
		{
			RunScene(() =>
			{
				LanteFenAppDelegate first = UnityEngine.Object.FindObjectOfType<LanteFenAppDelegate>();
				Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<StartView>() != null, 200));
				Assert.IsType<StartViewModel>(UnityEngine.Object.FindObjectOfType<StartView>().ViewModel);
				Assert.Equal(MvxSetup.MvxSetupState.Initialized, Mvx.Resolve<MvxSetup>().State);
				Assert.True(Mvx.CanResolve<IGameLogService>());
				Assert.True(Mvx.CanResolve<MgrScheduledNotificationService>());
				Assert.Equal(server.Url, HttpRequest.ServerUrl);

				// The content is downloaded, the new player's save opens with the level 1 reward.
				Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<UserMainMenuView>() != null, 1800));
				UserModel user = UnityEngine.Object.FindObjectOfType<UserMainMenuView>().ViewModel.UserModel;
				Assert.Equal(1, user.UserData.UserLevel);
				Assert.Equal(user.GetLevelConfig(1).RewardCoin, user.UserData.UserCoin);
				Assert.Equal(user.GetLevelConfig(1).RewardGem, user.UserData.UserGem);
				Assert.NotEmpty(user.UserStructureList);
				Assert.True(Mvx.CanResolve<IParallelBundleUpdateService>());

				IMvxMessenger messenger = Mvx.Resolve<IMvxMessenger>();
				Assert.NotNull(Published<ApplicationPauseMessage>(messenger, () => Engine.SendApplicationPause(true)));
				Assert.NotNull(Published<ApplicationResumeMessage>(messenger, () => Engine.SendApplicationPause(false)));

				// Restart keeps the user's preferences; reset clears them. Both build the scene again.
				Preferences.Instance.SetInt("kept", 1);
				Preferences.Instance.Save();
				messenger.Publish(new RestartGameMessage(this));
				Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<LanteFenAppDelegate>() != first && Mvx.CanResolve<IMvxMessenger>(), 20));
				Assert.True(Preferences.Instance.HasKey("kept"));
				// The new scene's bundle service hands on to the new delegate once it is set up.
				Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<StartView>() != null, 200));

				LanteFenAppDelegate second = UnityEngine.Object.FindObjectOfType<LanteFenAppDelegate>();
				Mvx.Resolve<IMvxMessenger>().Publish(new ResetGameMessage(this));
				Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<LanteFenAppDelegate>() != second && Mvx.CanResolve<IMvxMessenger>(), 20));
				Assert.False(Preferences.Instance.HasKey("kept"));

				// The new scene's setup ends with a thread that sizes the data folder: let it
				// finish before the folder goes.
				BundleLaunchHandler handler = GameObject.Find("AppDelegate").GetComponent<BundleLaunchHandler>();
				Assert.True(Engine.RunUntil(() => handler.OnSetupComplete, 300));
				Thread.Sleep(500);
			});
		}

		[Fact]
		public void WithoutTheServerAFirstStartShowsTheNoConnectionPanel()
		{
			server.Stop();
			RunScene(() =>
			{
				Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<StartView>() != null, 200));
				StartView view = UnityEngine.Object.FindObjectOfType<StartView>();
				StartViewModel start = view.ViewModel;
				Assert.True(Engine.RunUntil(() => start.ShowErrorPanel, 300));
				Assert.Equal("Please check your internet connection.", view.ErrorLabel.text);
				Assert.True(view.ErrorPanel.gameObject.activeSelf);
				// bound through To("VersionText")
				Assert.Contains("Version 1.68.0", view.BuildVersionLabel.text);
				Assert.Null(UnityEngine.Object.FindObjectOfType<UserMainMenuView>());
			});
		}
	}
}
