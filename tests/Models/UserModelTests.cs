/*
 * Each test runs against a fresh save and a freshly built UserModel, because xUnit constructs the
 * class anew for every test and Dispose releases the save afterwards. The constructor resets the
 * MvvmCross singletons and IoC container, connects the save, and registers a statistics service
 * whose logger only records event names. Only then does it create the model and a QuestSystem
 * initialized on it. The tests drive the model through its public methods and check the resulting
 * coins, items, levels, factory slots and quests, in one case rereading the row from the database.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Core;
using Cirrious.CrossCore.IoC;
using EvdaFen;
using EvdaFen.Data;
using EvdaFen.Diagnostics;
using EvdaFen.IO;
using EvdaFen.Quest;
using LanteFen.Models;
using LanteFen.Models.DB;
using LanteFen.Services;
using Microsoft.Data.Sqlite;
using Xunit;

namespace Tests.Models
{
    /// <summary>
    /// UserModel over a new player's save (user.sql) with the content (app.sql) attached, in a
    /// fresh data folder, as the game connects it.
    /// </summary>
    public class UserModelTests : IDisposable
    {
        /// <summary>
        /// Records only each logged event's name, in order, and reports itself as threadable.
        /// </summary>
        class Events : IEventLoggable
        {
            public readonly List<string> Names = new List<string>();
            public bool IsThreadable { get { return true; } }
            public void LogEvent(string eventName, Dictionary<string, object> parameters) { Names.Add(eventName); }
        }

        readonly NewSave save = new NewSave();
        readonly Events events = new Events();
        readonly UserModel model;

        /// <summary>
        /// The order matters: singletons are cleared and the container initialized before anything
        /// is registered, and the save is connected and the statistics service registered before
        /// the model is built. The QuestSystem is initialized with this model, then registered so
        /// that Mvx.Resolve returns this same instance.
        /// </summary>
        public UserModelTests()
        {
            MvxSingleton.ClearAllSingletons();
            MvxSimpleIoCContainer.Initialize();
            save.Connect();
            new Cirrious.MvvmCross.Plugins.Sound.Unity.Plugin().Load();
            // Registers the service with no statistics collectors, so only the Events logger
            // observes it.
            Mvx.RegisterSingleton<IStatisticsService>(new StatisticsService(new IStatisticsCollectable[0], events));
            model = new UserModel();
            var questSystem = new QuestSystem();
            questSystem.Init(model);
            Mvx.RegisterSingleton(questSystem);
        }

        public void Dispose()
        {
            save.Dispose();
        }

        [Fact]
        public void ReadsTheStartingSaveAndTheContentThroughItsGetters()
        {
            Assert.Equal(1, model.UserData.UserLevel);
            Assert.Equal(1000, model.GetLevelConfig(1).RewardCoin);
            Assert.Equal("Beach Hut", model.GetStructure(1).StructureName);
            Assert.Equal("Structure/BeachHut1", model.GetStructureRating(1, 1).ResourcePath);
            Assert.Equal("Coconut", model.GetItem(101).ItemName);
        }

        [Fact]
        public void BuildingASecondCopyChargesThatCopysBuildCost()
        {
            model.EarnCoin(1000);
            Assert.True(model.CanBuildStructure(1));
            model.PreBuildStructure(1);
            // PreBuildStructure leaves a placeholder under id -1, which BuildUserStructure then
            // turns into a real structure.
            model.BuildUserStructure(model.GetUserStructure(-1));

            model.PreBuildStructure(1);
            var placeholder = model.GetUserStructure(-1);
            model.BuildUserStructure(placeholder);

            // The rating's price is 100; the second Beach Hut costs its own 150.
            Assert.Equal(750, model.UserData.UserCoin);
            Assert.True(placeholder.UserStructureId > 0);
            // The model keeps the same placeholder object, now found under its newly assigned
            // positive id.
            Assert.Same(placeholder, model.GetUserStructure(placeholder.UserStructureId));
            Assert.Equal(2, model.GetUserStructureCount(1));
            // Reads the row back from the database, showing that the charge was written to the
            // save and not only held in memory.
            Assert.Equal(750, save.Database.Connection.Table<UserData>().First().UserCoin);
        }
        [Fact]
        public void CollectingPaysOutTheWholeCoinsAndKeepsTheFraction()
        {
            var palmGrove = model.GetUserStructure(3);
            // 12.5 pending coins are collected as 12, and the 0.5 remainder stays on the
            // structure.
            palmGrove.CurrentCollectCoin = 12.5f;

            model.CollectUserStructure(3);

            Assert.Equal(12, model.GetUserIncomeRecord("coin", "collect_structure").Amount);
            Assert.Equal(0.5f, palmGrove.CurrentCollectCoin);
        }

        [Fact]
        public void EarningXpPastTheNextLevelLevelsUpOnceAndCarriesTheRestOver()
        {
            var levels = new List<int>();
            model.UserLevelUp.Raised += (sender, e) => levels.Add(e.UserLevel);
            // Preloads 12 so that the reset to 0 after the level-up is observable.
            model.UpdateUserIncomeRecord("coin", "collect_structure", 12);

            // Level 2 needs 300 XP.
            model.EarnXp(350);

            Assert.Equal(2, model.UserData.UserLevel);
            // 350 − 300 = 50 is carried into level 2, and the single event shows that only one
            // level-up was raised.
            Assert.Equal(50, model.UserData.UserXp);
            Assert.Equal(new[] { 2 }, levels);
            // A level-up hands the income gathered so far to the statistics and starts over.
            Assert.Equal(0, model.GetUserIncomeRecord("coin", "collect_structure").Amount);
        }
        [Fact]
        public void CraftingSpendsTheMaterialsAndQueuesBehindTheSlotAlreadyWorking()
        {
            model.EarnCoin(1000);
            model.PreBuildStructure(7);
            var juiceBar = model.GetUserStructure(-1);
            model.BuildUserStructure(juiceBar);
            // Five coconuts are earned, and two crafts at two each leave the single coconut
            // asserted below.
            model.EarnItem(101, 5);

            // Coconut Juice takes two coconuts.
            model.CraftItem(201, juiceBar.UserStructureId);
            model.CraftItem(201, juiceBar.UserStructureId);

            Assert.Equal(1, model.GetUserItem(101).Quantity);
            var slots = model.GetUserFactorySlotListForStructure(juiceBar.UserStructureId).OrderBy(x => x.Slot).Select(x => x.Status);
            // The first craft runs in slot 1, the second waits in slot 2, and slot 3 stays locked.
            Assert.Equal(new[] { "started", "waiting", "locked" }, slots);
        }
        [Fact]
        public void AQuestStartsOnlyOnceTheQuestBeforeItIsRewarded()
        {
            // "A Roof for Guests" (2) follows "Welcome" (1).
            model.CheckAndStartUserQuests(1, 2);

            Assert.NotNull(model.GetUserQuest(1));
            Assert.Null(model.GetUserQuest(2));
            // The quest flow reports quest 1 as current, since quest 2 was held back.
            Assert.Equal(1, Mvx.Resolve<QuestSystem>().GetQuestFlow().QuestId);
        }
    }
}
