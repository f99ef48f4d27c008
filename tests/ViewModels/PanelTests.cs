/*
 * Runs view models with no views, against a fresh save and a fresh MvvmCross container: an
 * earn-gem panel held open as part of the UI process until the messenger's close message, and the
 * main menu's quest cheat, reward command and coin effect. The constructor rebuilds the container,
 * then registers the messenger, sound plugin, statistics service and user model; UserModel is
 * built only after the save is connected. Dispose closes the save.
 */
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
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own new save.
        /// </summary>
        readonly NewSave save = new NewSave();
        readonly MvxMessenger messenger = new MvxMessenger();
        readonly UserModel model;

        public PanelTests()
        {
            // The singletons and container are process-wide, so they are cleared and rebuilt
            // before anything is registered.
            MvxSingleton.ClearAllSingletons();
            MvxSimpleIoCContainer.Initialize();
            save.Connect();
            Mvx.RegisterSingleton<IMvxMessenger>(messenger);
            new Cirrious.MvvmCross.Plugins.Sound.Unity.Plugin().Load();
            // An empty collectable list and NoEvents give the view models a statistics service to
            // resolve.
            Mvx.RegisterSingleton<IStatisticsService>(new StatisticsService(new IStatisticsCollectable[0], new NoEvents()));
            model = new UserModel();
            Mvx.RegisterSingleton(model);
        }

        public void Dispose()
        {
            save.Dispose();
        }

        [Fact]
        public void PanelOfTheUIProcessHoldsItUntilAClosePanelMessageClosesIt()
        {
            // Reading the gem count first lets the assertion hold whatever amount the new save
            // starts with.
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
            // Quest 3 is added before the menu is built, and the cheat command then finishes it.
            model.AddUserQuest(3);
            var menu = new UserMainMenuViewModel();
            CollectEffect<int> coins = null;
            // The handler keeps the coin effect the menu raises, so the test can land it itself
            // instead of waiting for a view.
            menu.DisplayQuestCoinRequest.Raised += (sender, e) => coins = (CollectEffect<int>)e.Context;

            menu.CheatQuestCommand.Execute(null);
            Assert.Equal(QuestState.finished.ToString(), model.GetUserQuest(3).State);

            // the view runs this a second after the reward panel closes
            menu.QuestRewardCommand.Execute(new QuestRewardMessage(this) { QuestId = 3, RewardCoin = 120 });
            Assert.Equal(QuestState.rewarded.ToString(), model.GetUserQuest(3).State);
            // The reward pays one of item 202 at once, while the 120 coins wait for the effect.
            Assert.Equal(1, model.GetUserItem(202).Quantity);

            var before = model.UserData.UserCoin;
            // Coins are paid only when OnAfterEffect runs with the effect's value, which is 120
            // here.
            coins.OnAfterEffect(coins.Value);
            Assert.Equal(before + 120, model.UserData.UserCoin);
        }
    }
}
