// Needs tests/Tests.csproj to reference stubs/Server/Server.csproj; drop this #if once it does.
using System;
using System.Collections;
using System.IO;
using System.Threading;
using EvdaFen.Net;
using EvdaFen.Net.Datamodel;
using EvdaFen.Net.Protocol;
using EvdaFen.WebService;
using EvdaFen.WebService.SelbeTia;
using Xunit;

namespace Tests.Net
{
	/// <summary>
	/// Sharing the ServerStandIn collection makes xunit run these tests one at a time with the
	/// others in it, since each one sets the static HttpRequest.ServerUrl.
	/// </summary>
	[Collection("ServerStandIn")]
	public class DataModelRequestTests : IDisposable
	{
		/// <summary>
		/// A unique temp folder for each test instance serves as the server's bundle folder, and
		/// Dispose deletes it recursively.
		/// </summary>
		readonly string bundles = Path.Combine(Path.GetTempPath(), "net-tests-" + Guid.NewGuid().ToString("N"));
		readonly Server.GameServer server;

		public DataModelRequestTests()
		{
			// One bundle, Level_1, holding a single file, is what the latest-version answer is
			// expected to list as Level_1.zip.
			Directory.CreateDirectory(Path.Combine(bundles, "Level_1"));
			File.WriteAllText(Path.Combine(bundles, "Level_1", "level.txt"), "level one");
			server = new Server.GameServer(bundles, null);
			server.Start(0);
			// ServerUrl is read from the started server, so it is set only after Start.
			HttpRequest.ServerUrl = server.Url;
		}

		public void Dispose()
		{
			server.Stop();
			Directory.Delete(bundles, true);
		}

		/// <summary>
		/// Builds a request around a fresh unsignalled event and blocks until a handler or OnError
		/// sets it. After 20 seconds the test fails with "no handler was called", and the returned
		/// request itself is ignored.
		/// </summary>
		static void Wait(Func<ManualResetEvent, DataModelRequest> commit)
		{
			var done = new ManualResetEvent(false);
			commit(done);
			Assert.True(done.WaitOne(TimeSpan.FromSeconds(20)), "no handler was called");
		}

		[Fact]
		public void LatestVersionAnswerReachesTheHandlerParsed()
		{
			JsonResponse answer = null;
			string error = null;
			Wait(done => new GeneralBundleUpdateServiceWebService("Update_Dm")
				.ActionLatestVersion("1.68", "ggl", "hd", "2x", null, "stable", false, (r, q) => { answer = r; done.Set(); })
				.OnError((e, q) => { error = e; done.Set(); })
				.Commit());

			Assert.Null(error);
			// The answer's update_service_dm is expected to match the name passed to the service's
			// constructor.
			Assert.Equal("Update_Dm", answer.DataAsHashtable["update_service_dm"]);
			var bundle = (Hashtable)((ArrayList)answer.DataAsHashtable["bundles"])[0];
			Assert.Equal("Level_1.zip", bundle["filename"]);
			// The bundle url is the server's Url followed by "bundles/" and the filename, so Url
			// is taken to end in a slash.
			Assert.Equal(server.Url + "bundles/Level_1.zip", bundle["url"]);
		}

		[Fact]
		public void AnErrorAnswerGoesToOnErrorNotToTheHandler()
		{
			bool handled = false;
			string error = null;
			Wait(done => new CrossPromoQuestSystemWebService()
				.ActionRewardQuest("device-1", null, 42, 0, 0, (r, q) => { handled = true; done.Set(); })
				.OnError((e, q) => { error = e; done.Set(); })
				.Commit());

			Assert.False(handled);
			// The fresh server holds no quest state 42, so OnError gets this exact text and the
			// success handler never runs.
			Assert.Equal("No quest state 42", error);
		}

		[Fact]
		public void WithTheServerDownOnErrorIsCalledAndTheConnectionIsReportedLost()
		{
			// With the server stopped the commit cannot connect, and the test expects OnError plus
			// IsInternetConnectionAvailable turning false; Dispose then calls Stop a second time.
			server.Stop();
			string error = null;
			Wait(done => new GeneralBundleUpdateServiceWebService("Update_Dm")
				.ActionLatestVersion("1.68", "ggl", "hd", "2x", null, "stable", true, (r, q) => done.Set())
				.OnError((e, q) => { error = e; done.Set(); })
				.Commit());

			Assert.NotNull(error);
			Assert.False(HttpRequest.IsInternetConnectionAvailable);
		}
	}
}
