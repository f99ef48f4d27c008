using System;
using System.IO;
using System.Threading;
using Cirrious.CrossCore.Core;
using EvdaFen;
using EvdaFen.IO;
using EvdaFen.WebService;
using UnityEngine;
using Xunit;

namespace Tests.Start
{
	/// <summary>
	/// The host's scene against a server stand-in and a data folder of its own, run as the engine's
	/// main thread; what the scene started is stopped afterwards.
	/// </summary>
	public sealed class GameScene : IDisposable
	{
		readonly string folder = Path.Combine(Path.GetTempPath(), "game-scene-" + Guid.NewGuid().ToString("N"));
		readonly string previousFolder = Environment.GetEnvironmentVariable("LANTEFEN_DATA");
		public readonly Server.GameServer Server = new Server.GameServer(null, null, ContentFiles.PathOf(""));

		public GameScene()
		{
			Environment.SetEnvironmentVariable("LANTEFEN_DATA", folder);
			Server.Start(0);
		}

		public string DataFolder
		{
			get { return folder; }
		}

		public void Dispose()
		{
			Server.Stop();
			Environment.SetEnvironmentVariable("LANTEFEN_DATA", previousFolder);
			if (Directory.Exists(folder))
			{
				Directory.Delete(folder, true);
			}
		}

		public void Run(Action body, int timeoutMilliseconds = 180000)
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
					Program.ServerUrl = Server.Url;
					Engine.LoadScene(Program.BuildScene);
					body();
				}
				finally
				{
					// The main menu's tick runs on the thread pool: the pause stops it before the
					// singletons it resolves go.
					Engine.SendApplicationPause(true);
					Engine.RunFrames(2);
					Thread.Sleep(100);
					// The scene's service, cross-promotion database, singletons and harnesses may not
					// outlive the test (the engine abandons the scene's objects unannounced).
					BundleUpdateService<ParallelBundleUpdateService>.Reset();
					global::EvdaFen.SelbeTia.CrossPromoService.DetachSelbeTiaDB();
					MvxSingleton.ClearAllSingletons();
					Harness.InstanceList.Clear();
				}
			}, timeoutMilliseconds);
		}

		/// <summary>
		/// Runs the start to the main menu of a new player's save and hands the menu's view on.
		/// </summary>
		public void RunToMainMenu(Action<UserMainMenuView> body, int timeoutMilliseconds = 180000)
		{
			Run(() =>
			{
				Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<UserMainMenuView>() != null, 2000));
				body(UnityEngine.Object.FindObjectOfType<UserMainMenuView>());
			}, timeoutMilliseconds);
		}
	}
}
