using System;
using System.IO;
using System.Linq;
using System.Threading;
using EvdaFen.Net;
using EvdaFen.Net.Datamodel;
using EvdaFen.Net.Protocol;
using EvdaFen.SelbeTia;
using EvdaFen.WebService.SelbeTia;
using Xunit;

namespace Tests.SelbeTia
{
	public class CrossPromoServiceTests : IDisposable
	{
		readonly string folder = Path.Combine(Path.GetTempPath(), "selbetia-tests-" + Guid.NewGuid().ToString("N"));
		readonly string previousData = Environment.GetEnvironmentVariable("LANTEFEN_DATA");
		readonly Server.GameServer server;

		public CrossPromoServiceTests()
		{
			Directory.CreateDirectory(folder);
			// The client's data goes to a subfolder, while apps.json sits in the folder itself,
			// which the server gets as its second argument.
			Environment.SetEnvironmentVariable("LANTEFEN_DATA", Path.Combine(folder, "client"));
			// Apps 1 (this game, "mgr") and 2 (the promoted one, "frm").
			File.WriteAllText(Path.Combine(folder, "apps.json"),
				"[{\"app_name\":\"Resort\",\"app_short_form\":\"mgr\",\"android_path\":\"market://resort\"}," +
				"{\"app_name\":\"Farm\",\"app_short_form\":\"frm\",\"android_path\":\"market://farm\"}]");
			server = new Server.GameServer(null, folder);
			server.Start(0);
			HttpRequest.ServerUrl = server.Url;

			// A quest of app 1 done in app 2 (its client quest 5), released.
			var quest = new DataModel.Conditions { { "belongApp", 1 }, { "targetApp", 2 }, { "targetClientQuestId", 5 }, { "questSeq", 1 },
				{ "buttonJson", "{\"quest_title\":\"Visit the farm\"}" }, { "rewardJson", "{\"coins\":100,\"gems\":2}" } };
			// The add is awaited before the release is sent, so the release finds the quest
			// already stored.
			Wait(done => Commit(new CrossPromoQuestSystemWebService().GetModelRequest("actionAddCrossPromoQuest", quest), done));
			Wait(done => Commit(new CrossPromoQuestSystemWebService().GetModelRequest("actionMoveBetaQuestToReleaseQuest", new DataModel.Conditions()), done));
		}

		public void Dispose()
		{
			CrossPromoService.DetachSelbeTiaDB();
			server.Stop();
			Environment.SetEnvironmentVariable("LANTEFEN_DATA", previousData);
			Directory.Delete(folder, true);
		}

		static void Commit(DataModelRequest request, ManualResetEvent done)
		{
			// Both the handler and OnError set the event, so Wait returns on either outcome and a
			// failed request shows up only in later asserts.
			request.Handler((JsonResponse r, DataModelRequest q) => done.Set()).OnError((e, q) => done.Set()).Commit();
		}

		static void Wait(Action<ManualResetEvent> call)
		{
			var done = new ManualResetEvent(false);
			call(done);
			Assert.True(done.WaitOne(TimeSpan.FromSeconds(20)), "no callback");
		}

		/// <summary>
		/// Passes a callback that stores its bool and signals, so Call returns false when the
		/// service reports failure.
		/// </summary>
		static bool Call(Action<Action<bool>> call)
		{
			bool result = false;
			Wait(done => call(success => { result = success; done.Set(); }));
			return result;
		}

		static CrossPromoService Start(string app)
		{
			var cp = new CrossPromoService();
			// InitSelbetiaDB runs before Init, and Init's completion is awaited so the quest lists
			// are filled when Start returns.
			cp.InitSelbetiaDB();
			Wait(done => cp.Init("device-1", app, true, () => done.Set()));
			return cp;
		}

		[Fact]
		public void AQuestGoesFromOfferedToAcceptedToCompletedToRewarded()
		{
			CrossPromoService cp = Start("mgr");
			// Single fails unless exactly one quest is offered: the one added in the constructor.
			ClientQuestData quest = cp.GetInitialQuestList().Single();
			Assert.Equal("not_accepted", quest.QuestState);
			Assert.Equal("Visit the farm", quest.QuestTitle);
			Assert.Equal(100, quest.RewardCoins);
			Assert.Equal("market://farm", cp.GetTargetAppUrl(quest.TargetApps));

			Assert.True(Call(cb => cp.AcceptQuest(quest.QuestId, cb)));
			Assert.Equal("accepted", cp.GetInitialQuestList().Single().QuestState);
			Assert.True(Call(cb => cp.FinishQuest(quest.QuestId, cb)));
			Assert.Equal(quest.QuestId, cp.GetCompletedQuestList().Single().QuestId);
			Assert.True(Call(cb => cp.RewardQuest(quest.QuestId, cb)));

			Assert.Empty(cp.GetInitialQuestList());
			Assert.Equal("rewarded", cp.GetFullQuestList().Single().QuestState);
		}

		[Fact]
		public void AnAcceptedQuestIsATargetOnlyInTheAppItIsDoneIn()
		{
			CrossPromoService offering = Start("mgr");
			int questId = offering.GetInitialQuestList().Single().QuestId;
			Assert.True(Call(cb => offering.AcceptQuest(questId, cb)));
			// The quest belongs to mgr, so in the offering app GetAcceptedQuestList(true) is empty
			// while GetAcceptedQuestList(false) holds it.
			Assert.Empty(offering.GetAcceptedQuestList(true));
			Assert.Single(offering.GetAcceptedQuestList(false));

			// The database is detached before a second service starts for frm, the target app.
			// There the quest is not offered, but it is an accepted target carrying client quest
			// id 5.
			CrossPromoService.DetachSelbeTiaDB();
			CrossPromoService target = Start("frm");
			Assert.Empty(target.GetInitialQuestList());
			Assert.Equal(5, target.GetAcceptedQuestList(true).Single().TargetClientQuestId);
		}
	}
}
