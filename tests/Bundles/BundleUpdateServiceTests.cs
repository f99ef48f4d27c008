/*
 * Runs the parallel bundle update service end to end against a live game server over the content
 * folder, in a fresh data folder named by LANTEFEN_DATA, and checks the exact order of the
 * handler's callbacks. Start runs setup on its own engine main thread, pumps frames until a chosen
 * last callback appears, then runs the test's assertions on that thread. The constructor and
 * Dispose set and undo the process-wide state all of this shares: the variable,
 * HttpRequest.ServerUrl, the server and the static service instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Threading;
using EvdaFen;
using EvdaFen.Data;
using EvdaFen.IO;
using EvdaFen.Net;
using EvdaFen.Threading;
using EvdaFen.WebService;
using LanteFen.Models.DB;
using UnityEngine;
using Tests.Start;
using Xunit;

namespace Tests.Bundles
{
	/// <summary>
	/// The parallel bundle update service against the server stand-in serving the game's content,
	/// in a fresh data folder, on an engine main thread of its own.
	/// </summary>
	[Collection("DataFolder")]
	public class BundleUpdateServiceTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so every test gets its own empty data folder,
		/// and Dispose deletes it.
		/// </summary>
		readonly string folder = Path.Combine(Path.GetTempPath(), "bundle-tests-" + Guid.NewGuid().ToString("N"));
		readonly string previousFolder = Environment.GetEnvironmentVariable("LANTEFEN_DATA");
		readonly Server.GameServer server = new Server.GameServer(null, null, ContentFiles.PathOf(""));

		/// <summary>
		/// Records the callbacks and, as the game's handler does, checks for an update once setup
		/// is complete.
		/// </summary>
		class Handler : IParallelBundleUpdateServiceLaunchingHandler
		{
			/// <summary>
			/// Callback names in arrival order; the tests compare the whole list, so an extra,
			/// missing or repeated callback fails them.
			/// </summary>
			public readonly List<string> Calls = new List<string>();
			public ParallelBundleUpdateService ParallelBundleUpdateService { get; set; }
			/// <summary>
			/// Start calls this before SetupAsync and reads ParallelBundleUpdateService right after
			/// it, so the service has to be set by the time this returns.
			/// </summary>
			public void Init() { this.ApplySettings("Update_Dm", new CheckForUpdateSettings { VersionHash = "stable" }, null, false); }
			public void OnSetupStart() { Calls.Add("SetupStart"); }
			public void OnSetupFailure() { Calls.Add("SetupFailure"); }
			public void OnSetupComplete() { Calls.Add("SetupComplete"); ParallelBundleUpdateService.TryCheckForUpdate(); }
			public void OnCheckForUpdateStart() { Calls.Add("CheckStart"); }
			public void OnCheckForUpdateFailure() { Calls.Add("CheckFailure"); }
			public void OnCheckForUpdateComplete() { Calls.Add("CheckComplete"); }
			public void OnInitialDownloadStart() { Calls.Add("DownloadStart"); }
			public void OnInitialDownloadFailure() { Calls.Add("DownloadFailure"); }
			public void OnInitialDownloadComplete() { Calls.Add("DownloadComplete"); }
			public void OnNotEnoughContentToProceedAndNoInternetConnection() { Calls.Add("NotEnoughContent"); }
			public void OnEnterGame() { Calls.Add("EnterGame"); }
		}

		/// <summary>
		/// The data folder is set before the server starts, and ServerUrl is taken after Start, so
		/// the service talks to this test's server.
		/// </summary>
		public BundleUpdateServiceTests()
		{
			Environment.SetEnvironmentVariable("LANTEFEN_DATA", folder);
			server.Start(0);
			HttpRequest.ServerUrl = server.Url;
		}

		public void Dispose()
		{
			// The service instance is static, so without this reset the next test would reuse this
			// one's service; tests that stopped the server themselves reach Stop here a second
			// time.
			BundleUpdateService<ParallelBundleUpdateService>.Reset();
			server.Stop();
			Environment.SetEnvironmentVariable("LANTEFEN_DATA", previousFolder);
			if (Directory.Exists(folder))
			{
				Directory.Delete(folder, true);
			}
		}

		/// <summary>
		/// Starts the handler's service on a fresh engine main thread and runs frames until the
		/// handler saw the last call, then runs the check on that thread.
		/// </summary>
		static void Start(Handler handler, string lastCall, Action check)
		{
			StartTests.OnMainThread(() =>
			{
				ParallelBundleUpdateServiceThreadManager.Instantiate();
				// The details are registered only when missing, since this static registry
				// outlives one test; storage paths and then preferences are built from them, in
				// that order.
				if (!ApplicationDetails.Has(ApplicationDetails.CurrentSkin))
				{
					ApplicationDetails.Add(ApplicationDetails.CurrentSkin, new ApplicationDetails { ApplicationVersion = "1.60" });
				}
				StoragePath.Instantiate(ApplicationDetails.CurrentDetails);
				Preferences.Instantiate(StoragePath.Instance, ApplicationDetails.CurrentDetails);
				handler.Init();
				handler.ParallelBundleUpdateService.SetupAsync();
				Stopwatch watch = Stopwatch.StartNew();
				// On a timeout the loop just ends and the check still runs, so its exact-list
				// assertion fails showing how far the flow got.
				while (!handler.Calls.Contains(lastCall) && watch.Elapsed < TimeSpan.FromSeconds(20))
				{
					Engine.Frame();
					Thread.Sleep(2);
				}
				// Three more frames after the last call, so a stray callback arriving just after
				// it still lands in Calls and fails the exact-list assertions.
				Engine.RunFrames(3);
				check();
			}, 40000);
		}

		[Fact]
		public void SetupCheckAndInitialDownloadLandTheContentWhereDatabaseFindsIt()
		{
			Handler handler = new Handler();
			Start(handler, "EnterGame", () =>
			{
				Assert.Equal(new[] { "SetupStart", "SetupComplete", "CheckStart", "CheckComplete", "DownloadStart", "DownloadComplete", "EnterGame" }, handler.Calls);
				Assert.True(handler.ParallelBundleUpdateService.IsBundleReady("Content"));
				ApplicationDetails details = ApplicationDetails.CurrentDetails;
				Assert.Equal(details.ApplicationVersion + "#" + details.BuildVersion, Preferences.Instance.GetString("bus_last_app_version"));

				// Opens the user database from streaming assets with the app database attached;
				// rows in app.level_bundle_mapping show the downloaded content was written where
				// the database reads it.
				Database database = new Database { From = LoadDatabaseFrom.StreamingAssets, Name = "user.db", AttachmentNames = new[] { "app.db" } };
				database.Connect();
				try
				{
					Assert.True(database.Connection.ExecuteScalar<int>("SELECT count(*) FROM app.level_bundle_mapping") > 0);
					// A new player's save upgrades without rolling back.
					database.Upgrade(new List<int> { 1, 60 });
					Assert.Equal(details.ApplicationVersion, database.Connection.Table<UserKeyValue>().Where(x => x.Key == "version").First().Value);
					Assert.Equal(1, database.Connection.Table<UserData>().First().UserLevel);
				}
				finally
				{
					database.Disconnect();
				}
			});
		}

		[Fact]
		public void WithoutTheServerAFirstStartHasNotEnoughContentToProceed()
		{
			// Stopped before Start: nothing is installed yet, so the failed check ends in
			// NotEnoughContent and the initial download stays Idle.
			server.Stop();
			Handler handler = new Handler();
			Start(handler, "NotEnoughContent", () =>
			{
				Assert.Equal(new[] { "SetupStart", "SetupComplete", "CheckStart", "CheckFailure", "NotEnoughContent" }, handler.Calls);
				Assert.Equal(ProgressState.Error, handler.ParallelBundleUpdateService.GetCheckForUpdateProgress().State);
				Assert.Equal(ProgressState.Idle, handler.ParallelBundleUpdateService.GetInitialDownloadProgress().State);
			});
		}

		[Fact]
		public void WithoutTheServerALaterStartEntersTheGameOnTheInstalledContent()
		{
			// The first run, with the server up, installs the content in this test's folder; the
			// reset drops the static service so the second Start builds a new one over that same
			// folder.
			Start(new Handler(), "EnterGame", () => { });
			BundleUpdateService<ParallelBundleUpdateService>.Reset();
			server.Stop();

			Handler handler = new Handler();
			Start(handler, "EnterGame", () =>
			{
				Assert.Equal(new[] { "SetupStart", "SetupComplete", "CheckStart", "CheckFailure", "EnterGame" }, handler.Calls);
				Assert.True(handler.ParallelBundleUpdateService.IsBundleReady("Content"));
			});
		}
	}
}
