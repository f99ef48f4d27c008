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
		readonly GameScene scene = new GameScene();

		public void Dispose()
		{
			scene.Dispose();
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

		[Fact]
		public void TheStartRunsSetupShowsStartViewModelAndHandlesTheApplicationMessages()
		{
			scene.Run(() =>
			{
				LanteFenAppDelegate first = UnityEngine.Object.FindObjectOfType<LanteFenAppDelegate>();
				Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<StartView>() != null, 200));
				Assert.IsType<StartViewModel>(UnityEngine.Object.FindObjectOfType<StartView>().ViewModel);
				Assert.Equal(MvxSetup.MvxSetupState.Initialized, Mvx.Resolve<MvxSetup>().State);
				Assert.True(Mvx.CanResolve<IGameLogService>());
				Assert.True(Mvx.CanResolve<MgrScheduledNotificationService>());
				Assert.Equal(scene.Server.Url, HttpRequest.ServerUrl);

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
			scene.Server.Stop();
			scene.Run(() =>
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
