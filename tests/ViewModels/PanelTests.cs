using System;
using System.Collections.Generic;
using System.IO;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Core;
using Cirrious.CrossCore.IoC;
using Cirrious.MvvmCross.Plugins.Messenger;
using EvdaFen;
using EvdaFen.Data;
using EvdaFen.Diagnostics;
using EvdaFen.IO;
using EvdaFen.Quest;
using LanteFen.Interactivity;
using LanteFen.Messages;
using LanteFen.Models;
using LanteFen.Services;
using LanteFen.ViewModels;
using Microsoft.Data.Sqlite;
using Xunit;

namespace Tests.ViewModels
{
    /// <summary>
    /// A panel view model over a new player's save, as the main menu's UI process opens it.
    /// </summary>
    public class PanelTests : IDisposable
    {
        class NoEvents : IEventLoggable
        {
            public bool IsThreadable { get { return true; } }
            public void LogEvent(string eventName, Dictionary<string, object> parameters) { }
        }

        readonly string folder = Path.Combine(Path.GetTempPath(), "panel-tests-" + Guid.NewGuid().ToString("N"));
        readonly string previousFolder = Environment.GetEnvironmentVariable("LANTEFEN_DATA");
        readonly Database database = new Database { From = LoadDatabaseFrom.StreamingAssets, Name = "user.db", AttachmentNames = new[] { "app.db" } };
        readonly MvxMessenger messenger = new MvxMessenger();
        readonly UserModel model;

        public PanelTests()
        {
            Environment.SetEnvironmentVariable("LANTEFEN_DATA", folder);
            if (!ApplicationDetails.Has(ApplicationDetails.CurrentSkin))
            {
                ApplicationDetails.Add(ApplicationDetails.CurrentSkin, new ApplicationDetails { ApplicationVersion = "1.60" });
            }
            StoragePath.Instantiate(ApplicationDetails.CurrentDetails);
            ContentFiles.Load(Path.Combine(StoragePath.Instance.GetStreamingAssetsPath(), "app.db"), "app.sql");
            ContentFiles.Load(StoragePath.Instance.GetSecureDocumentPath("user.db"), "user.sql");

            MvxSingleton.ClearAllSingletons();
            MvxSimpleIoCContainer.Initialize();
            database.Connected += connection => IDataAccessObjectExtensionMethods.Connection = connection;
            database.Connect();
            database.Upgrade(new List<int> { 1, 60 });
            Mvx.RegisterSingleton(database);
            Mvx.RegisterSingleton<IMvxMessenger>(messenger);
            new Cirrious.MvvmCross.Plugins.Sound.Unity.Plugin().Load();
            Mvx.RegisterSingleton<IStatisticsService>(new StatisticsService(new IStatisticsCollectable[0], new NoEvents()));
            model = new UserModel();
            Mvx.RegisterSingleton(model);
        }

        public void Dispose()
        {
            database.Disconnect();
            SqliteConnection.ClearAllPools();
            MvxSingleton.ClearAllSingletons();
            Environment.SetEnvironmentVariable("LANTEFEN_DATA", previousFolder);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void PanelOfTheUIProcessHoldsItUntilAClosePanelMessageClosesIt()
        {
            var gems = model.UserData.UserGem;
            var panel = new EarnGemPanelViewModel();
            panel.Init(new EarnGemPanelViewModel.Parameters { EarnGem = 5, UpdateUIProcess = true });

            Assert.Equal(gems + 5, model.UserData.UserGem);
            Assert.True(model.UserData.IsUIPanelOpened);

            // the back key publishes ClosePanelMessage while a panel is open
            messenger.Publish(new ClosePanelMessage(this));
            Assert.False(model.UserData.IsUIPanelOpened);
        }

        [Fact]
        public void MainMenuRewardsAFinishedQuestWithItsItemsAndItsCoinsWhenTheEffectLands()
        {
            var questSystem = new QuestSystem();
            Mvx.RegisterSingleton(questSystem);
            questSystem.Init(model);
            model.AddUserQuest(3);
            var menu = new UserMainMenuViewModel();
            CollectEffect<int> coins = null;
            menu.DisplayQuestCoinRequest.Raised += (sender, e) => coins = (CollectEffect<int>)e.Context;

            menu.CheatQuestCommand.Execute(null);
            Assert.Equal(QuestState.finished.ToString(), model.GetUserQuest(3).State);

            // the view runs this a second after the reward panel closes
            menu.QuestRewardCommand.Execute(new QuestRewardMessage(this) { QuestId = 3, RewardCoin = 120 });
            Assert.Equal(QuestState.rewarded.ToString(), model.GetUserQuest(3).State);
            Assert.Equal(1, model.GetUserItem(202).Quantity);

            var before = model.UserData.UserCoin;
            coins.OnAfterEffect(coins.Value);
            Assert.Equal(before + 120, model.UserData.UserCoin);
        }
    }
}
