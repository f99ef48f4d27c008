/*
 * Shows panels through a real MvvmCross setup. ViewsSetup uses the game's binding builder and
 * finds views and view models in the game's assembly; a request to the view dispatcher goes to the
 * Unity presenter, and the test then finds the bound view in the engine scene. The constructor
 * resets the engine and singletons before Initialize, loads the messenger plugin and connects a
 * new save. It then registers the statistics service, a quest system and the user model for the
 * view models to resolve. Clicks go through SendMessage so the bound commands run, and a frame
 * lets a closed view be destroyed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.Binding;
using Cirrious.MvvmCross.Platform;
using Cirrious.MvvmCross.Unity.Views.Presenters;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.MvvmCross.Views;
using EvdaFen;
using EvdaFen.Data;
using EvdaFen.Diagnostics;
using EvdaFen.IO;
using EvdaFen.Quest;
using EvdaFen.Services.Iap;
using LanteFen.Models;
using LanteFen.Services;
using LanteFen.ViewModels;
using Microsoft.Data.Sqlite;
using UnityEngine;
using Xunit;

namespace Tests.Views
{
    /// <summary>
    /// A panel shown through the game's binding builder and the Unity presenter, over a new
    /// player's save.
    /// </summary>
    public class PanelViewTests : IDisposable
    {
        /// <summary>
        /// An empty application, since the tests show view models by request rather than through an
        /// app start.
        /// </summary>
        class App : MvxApplication
        {
        }

        /// <summary>
        /// Only the application, the binding builder and the assemblies are overridden; the rest of
        /// the setup is MvvmCross's own.
        /// </summary>
        class ViewsSetup : MvxSetup
        {
            protected override IMvxApplication CreateApp() { return new App(); }
            protected override MvxBindingBuilder CreateBindingBuilder() { return new LanteFenBindingBuilder(); }
            /// <summary>
            /// Both assemblies are found from game types, so views and view models are paired from
            /// the game's assembly.
            /// </summary>
            protected override Assembly[] GetViewAssemblies() { return new[] { typeof(EarnGemPanelView).Assembly }; }
            protected override Assembly[] GetViewModelAssemblies() { return new[] { typeof(EarnGemPanelViewModel).Assembly }; }
        }

        readonly NewSave save = new NewSave();
        readonly UserModel model;

        public PanelViewTests()
        {
            Engine.Reset();

            MvxSingleton.ClearAllSingletons();
            new ViewsSetup().Initialize();
            // The messenger plugin is loaded after Initialize, into the container that Initialize
            // built.
            Cirrious.MvvmCross.Plugins.Messenger.PluginLoader.Instance.EnsureLoaded();
            save.Connect();
            Mvx.RegisterSingleton<IStatisticsService>(new StatisticsService(new IStatisticsCollectable[0], new NoEvents()));
            model = new UserModel();
            var questSystem = new QuestSystem();
            questSystem.Init(model);
            Mvx.RegisterSingleton(questSystem);
            Mvx.RegisterSingleton(model);
        }

        public void Dispose()
        {
            // Resetting again on dispose removes the views this test left in the scene before the
            // next test starts.
            Engine.Reset();
            save.Dispose();
        }

        [Fact]
        public void EarnGemPanelOpensFromItsViewModelAndItsConfirmButtonCloses()
        {
            int gems = model.UserData.UserGem;
            // Parameters travel as strings in an MvxBundle; "25" becomes the EarnGem count when
            // the view model runs Init.
            var parameters = new Dictionary<string, string> { { "EarnGem", "25" } };
            Mvx.Resolve<IMvxViewDispatcher>().ShowViewModel(new MvxViewModelRequest(typeof(EarnGemPanelViewModel), new MvxBundle(parameters), null, null));

            var presenter = Mvx.Resolve<IMvxUnityViewPresenter>();
            // GetVisibleViewModel returns the view model the presenter is showing, and IsType both
            // checks its type and casts it.
            var viewModel = Assert.IsType<EarnGemPanelViewModel>(presenter.GetVisibleViewModel());
            var view = UnityEngine.Object.FindObjectOfType<EarnGemPanelView>();
            Assert.Same(viewModel, view.ViewModel);
            // Init grants the gems, and the label shows them through the StringFormat binding
            Assert.Equal(gems + 25, model.UserData.UserGem);
            Assert.Equal("[gem] 25", view.EarnGemLabel.text);

            // RequireReceiver has SendMessage report a button that has no OnClick handler, so a
            // missing binding does not pass unnoticed.
            view.ConfirmButton.gameObject.SendMessage("OnClick", SendMessageOptions.RequireReceiver);
            // The close takes effect on a frame, after which the presenter is showing nothing.
            Engine.Frame();

            Assert.Null(presenter.GetVisibleViewModel());
            // The comparison view == null uses Unity's destroyed-object equality and is true once
            // the view's object is destroyed, which Assert.Null would not see.
            Assert.True(view == null);
        }

        [Fact]
        public void DesireStructureHintPanelChainedBindingsAllApply()
        {
            // StructureId 1 is the Beach Hut, as the name label below checks.
            var parameters = new Dictionary<string, string> { { "StructureId", "1" }, { "Rating", "1" } };
            Mvx.Resolve<IMvxViewDispatcher>().ShowViewModel(new MvxViewModelRequest(typeof(DesireStructureHintPanelViewModel), new MvxBundle(parameters), null, null));
            var view = UnityEngine.Object.FindObjectOfType<DesireStructureHintPanelView>();

            // the set's first binding (the close button) and a later one (the name label) are both in
            Assert.Equal("Beach Hut", view.StructureNameLabel.text);
            view.CloseButton.gameObject.SendMessage("OnClick", SendMessageOptions.RequireReceiver);
            Engine.Frame();

            Assert.Null(Mvx.Resolve<IMvxUnityViewPresenter>().GetVisibleViewModel());
        }

        [Fact]
        public void IapProductPanelGemToggleClickRunsTheSelectCommandWithItsParameter()
        {
            // The IAP panel resolves an IIapService, which the constructor does not register, so
            // it is registered here.
            Mvx.RegisterSingleton<IIapService>(IapService.Instantiate());
            var parameters = new Dictionary<string, string> { { "SelectedProductType", "coin" } };
            Mvx.Resolve<IMvxViewDispatcher>().ShowViewModel(new MvxViewModelRequest(typeof(IapProductPanelViewModel), new MvxBundle(parameters), null, null));
            var view = UnityEngine.Object.FindObjectOfType<IapProductPanelView>();
            Assert.True(view.CoinToggle.value);

            // No frame runs after the click: the command and both toggles update at once.
            view.GemToggle.gameObject.SendMessage("OnClick", SendMessageOptions.RequireReceiver);

            Assert.Equal("gem", view.ViewModel.SelectedProductType);
            Assert.True(view.GemToggle.value);
            Assert.False(view.CoinToggle.value);
        }
    }
}
