// Stand-in for MvvmCross: the setup (its Initialize sequence and overridable Create*/Initialize* steps).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Converters;
using Cirrious.CrossCore.Core;
using Cirrious.CrossCore.Exceptions;
using Cirrious.CrossCore.IoC;
using Cirrious.CrossCore.Platform;
using Cirrious.CrossCore.Plugins;
using Cirrious.MvvmCross.Binding;
using Cirrious.MvvmCross.Binding.Bindings.Target.Construction;
using Cirrious.MvvmCross.Binding.Unity;
using Cirrious.MvvmCross.Unity.Platform;
using Cirrious.MvvmCross.Unity.Views;
using Cirrious.MvvmCross.Unity.Views.Presenters;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.MvvmCross.Views;

namespace Cirrious.MvvmCross.Platform
{
    public abstract class MvxSetup
    {
        public enum MvxSetupState
        {
            Uninitialized,
            InitializingPrimary,
            InitializedPrimary,
            InitializingSecondary,
            Initialized,
        }

        private MvxSetupState _state;

        public MvxSetupState State
        {
            get { return _state; }
            private set
            {
                _state = value;
                var handler = StateChanged;
                if (handler != null)
                    handler(this, EventArgs.Empty);
            }
        }

        public event EventHandler StateChanged;

        protected IMvxPluginManager PluginManager { get; private set; }

        public virtual void Initialize()
        {
            InitializePrimary();
            InitializeSecondary();
        }

        public virtual void InitializePrimary()
        {
            if (State != MvxSetupState.Uninitialized)
                throw new MvxException("Cannot start primary - as state already {0}", State);
            State = MvxSetupState.InitializingPrimary;
            InitializeIoC();
            // MvvmCross's own primary setup also runs a first-chance step (InitializeFirstChance)
            // just after the IoC container is set up. This stub has no such step, so a subclass
            // has no hook between the container and the debug services.
            InitializeDebugServices();
            MvxTrace.Trace("Setup: Primary start");
            InitializePlatformServices();
            InitializeSettings();
            InitializeSingletonCache();
            State = MvxSetupState.InitializedPrimary;
        }

        public virtual void InitializeSecondary()
        {
            if (State != MvxSetupState.InitializedPrimary)
                throw new MvxException("Cannot start seconday - as state is currently {0}", State);
            State = MvxSetupState.InitializingSecondary;
            MvxTrace.Trace("Setup: StringToTypeParser start");
            InitializeStringToTypeParser();
            MvxTrace.Trace("Setup: ViewModelFramework start");
            InitializeViewModelFramework();
            MvxTrace.Trace("Setup: PluginManagerFramework start");
            PluginManager = InitializePluginFramework();
            MvxTrace.Trace("Setup: App start");
            InitializeApp(PluginManager);
            MvxTrace.Trace("Setup: ViewsContainer start");
            var container = InitializeViewsContainer();
            MvxTrace.Trace("Setup: ViewDispatcher start");
            InitializeViewDispatcher();
            MvxTrace.Trace("Setup: Views start");
            InitializeViewLookup(container);
            // MvvmCross's own secondary setup runs more steps before the last chance, among them
            // the command collection builder and the navigation serializer. This stub skips them,
            // so nothing here registers those services.
            MvxTrace.Trace("Setup: LastChance start");
            InitializeLastChance();
            MvxTrace.Trace("Setup: Secondary end");
            State = MvxSetupState.Initialized;
        }

        protected virtual void InitializeIoC()
        {
            MvxSimpleIoCContainer.Initialize();
            Mvx.RegisterSingleton(this);
        }

        protected virtual IMvxTrace CreateDebugTrace()
        {
            return new MvxDebugTrace();
        }

        protected virtual void InitializeDebugServices()
        {
            Mvx.RegisterSingleton<IMvxTrace>(CreateDebugTrace());
            MvxTrace.Initialize();
        }

        protected virtual void InitializePlatformServices()
        {
            Mvx.RegisterSingleton<IMvxUnityPlatformProperties>(new MvxUnityPlatformProperties());
        }

        protected virtual IMvxSettings CreateMvxSettings()
        {
            return new MvxSettings();
        }

        protected virtual void InitializeSettings()
        {
            Mvx.RegisterSingleton<IMvxSettings>(CreateMvxSettings());
        }

        protected virtual void InitializeSingletonCache()
        {
            MvxSingletonCache.Initialize();
        }

        protected virtual void InitializeStringToTypeParser()
        {
            var parser = new MvxStringToTypeParser();
            Mvx.RegisterSingleton<IMvxStringToTypeParser>(parser);
            Mvx.RegisterSingleton<IMvxFillableStringToTypeParser>(parser);
        }

        protected virtual void InitializeViewModelFramework()
        {
            Mvx.RegisterSingleton<IMvxViewModelLoader>(CreateViewModelLoader());
        }

        protected virtual IMvxViewModelLoader CreateViewModelLoader()
        {
            return new MvxViewModelLoader();
        }

        protected virtual IMvxPluginManager InitializePluginFramework()
        {
            var pluginManager = new MvxLoaderPluginManager();
            var registry = new MvxLoaderPluginRegistry(".Unity", pluginManager.Finders);
            AddPluginsLoaders(registry);
            Mvx.RegisterSingleton<IMvxPluginManager>(pluginManager);
            Mvx.RegisterSingleton(registry);
            LoadPlugins(pluginManager);
            return pluginManager;
        }

        protected virtual void AddPluginsLoaders(MvxLoaderPluginRegistry registry)
        {
        }

        public virtual void LoadPlugins(IMvxPluginManager pluginManager)
        {
        }

        protected abstract IMvxApplication CreateApp();

        protected virtual IMvxApplication InitializeApp(IMvxPluginManager pluginManager)
        {
            var app = CreateApp();
            Mvx.RegisterSingleton(app);
            Mvx.RegisterSingleton<IMvxViewModelLocatorCollection>(app);
            app.LoadPlugins(pluginManager);
            app.Initialize();
            return app;
        }

        protected virtual MvxUnityViewsContainer CreateViewsContainer()
        {
            return new MvxUnityViewsContainer();
        }

        protected virtual MvxUnityViewsContainer InitializeViewsContainer()
        {
            var container = CreateViewsContainer();
            Mvx.RegisterSingleton<IMvxViewsContainer>(container);
            Mvx.RegisterSingleton<IMvxViewFinder>(container);
            Mvx.RegisterSingleton<IMvxUnityViewCreator>(container);
            Mvx.RegisterSingleton<IMvxCurrentRequest>(container);
            return container;
        }

        protected virtual IMvxUnityViewPresenter CreateViewPresenter()
        {
            return new MvxUnityViewPresenter();
        }

        protected virtual Action<Action> CreateDispatcher()
        {
            return action => action();
        }

        protected virtual void InitializeViewDispatcher()
        {
            var presenter = CreateViewPresenter();
            Mvx.RegisterSingleton<IMvxUnityViewPresenter>(presenter);
            Mvx.RegisterSingleton<IMvxViewPresenter>(presenter);
            Mvx.RegisterSingleton<IMvxUnityModalHost>(presenter);
            var dispatcher = new MvxUnityViewDispatcher(presenter, CreateDispatcher());
            Mvx.RegisterSingleton<IMvxViewDispatcher>(dispatcher);
            Mvx.RegisterSingleton<IMvxMainThreadDispatcher>(dispatcher);
        }

        protected virtual Assembly[] GetViewAssemblies()
        {
            return new[] { GetType().Assembly };
        }

        protected virtual Assembly[] GetViewModelAssemblies()
        {
            return new[] { GetType().Assembly };
        }

        protected virtual void InitializeViewLookup(IMvxViewsContainer container)
        {
            var viewTypes = GetViewAssemblies().SelectMany(SafeGetTypes)
                .Where(t => typeof(IMvxView).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract);
            container.AddSecondary(new MvxViewModelViewTypeFinder(viewTypes));
        }

        protected static IEnumerable<Type> SafeGetTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException exception)
            {
                return exception.Types.Where(t => t != null);
            }
        }

        protected virtual void InitializeLastChance()
        {
            InitializeBindingBuilder();
        }

        protected virtual MvxBindingBuilder CreateBindingBuilder()
        {
            return new MvxUnityBindingBuilder();
        }

        protected virtual void InitializeBindingBuilder()
        {
            RegisterBindingBuilderCallbacks();
            var bindingBuilder = CreateBindingBuilder();
            bindingBuilder.DoRegistration();
        }

        protected virtual void RegisterBindingBuilderCallbacks()
        {
            Mvx.CallbackWhenRegistered<IMvxValueConverterRegistry>(FillValueConverters);
            Mvx.CallbackWhenRegistered<IMvxTargetBindingFactoryRegistry>(FillTargetFactories);
            Mvx.CallbackWhenRegistered<IMvxBindingNameRegistry>(FillBindingNames);
        }

        protected virtual List<Assembly> ValueConverterAssemblies
        {
            get { return new List<Assembly> { GetType().Assembly }; }
        }

        protected virtual List<Type> ValueConverterHolders
        {
            get { return new List<Type>(); }
        }

        protected virtual void FillValueConverters(IMvxValueConverterRegistry registry)
        {
            registry.Fill(ValueConverterAssemblies);
            registry.Fill(ValueConverterHolders);
        }

        protected virtual void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
        {
            MvxUnityBindingDefaults.FillTargetFactories(registry);
        }

        protected virtual void FillBindingNames(IMvxBindingNameRegistry registry)
        {
            MvxUnityBindingDefaults.FillBindingNames(registry);
        }
    }
}
