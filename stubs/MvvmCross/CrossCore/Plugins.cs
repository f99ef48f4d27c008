// Stand-in for MvvmCross CrossCore: plugin loading (conventional platform plugins and loaders).
using System;
using System.Collections.Generic;
using Cirrious.CrossCore.Exceptions;

namespace Cirrious.CrossCore.Plugins
{
    public interface IMvxPlugin
    {
        void Load();
    }

    public interface IMvxPluginLoader
    {
        void EnsureLoaded();
    }

    public interface IMvxPluginManager
    {
        bool IsPluginLoaded<T>() where T : IMvxPluginLoader;
        void EnsurePluginLoaded<TType>();
        void EnsurePlatformAdaptionLoaded<T>() where T : IMvxPluginLoader;
        bool TryEnsurePlatformAdaptionLoaded<T>() where T : IMvxPluginLoader;
    }

    public class MvxLoaderPluginRegistry
    {
        private readonly string _extension;
        private readonly Dictionary<string, Func<IMvxPlugin>> _loaders;

        public MvxLoaderPluginRegistry(string extension, Dictionary<string, Func<IMvxPlugin>> loaders)
        {
            _extension = extension;
            _loaders = loaders;
        }

        public void AddConventionalPlugin<TPlugin>() where TPlugin : IMvxPlugin
        {
            AddConventionalPlugin(typeof(TPlugin));
        }

        public void AddConventionalPlugin(Type plugin)
        {
            var pluginNamespace = plugin.Namespace;
            // A plugin namespace that lacks the extension is kept whole here and registered
            // anyway. MvvmCross's registry throws an MvxException for such a type.
            if (pluginNamespace.EndsWith(_extension))
                pluginNamespace = pluginNamespace.Substring(0, pluginNamespace.Length - _extension.Length);
            Register(pluginNamespace + ".PluginLoader", () => (IMvxPlugin)Activator.CreateInstance(plugin));
        }

        public void Register<TPluginLoader, TPlugin>() where TPluginLoader : IMvxPluginLoader where TPlugin : IMvxPlugin
        {
            Register(typeof(TPluginLoader).FullName, () => (IMvxPlugin)Activator.CreateInstance(typeof(TPlugin)));
        }

        private void Register(string name, Func<IMvxPlugin> loader)
        {
            _loaders[name] = loader;
        }
    }

    public class MvxLoaderPluginManager : IMvxPluginManager
    {
        private readonly Dictionary<string, Func<IMvxPlugin>> _finders = new Dictionary<string, Func<IMvxPlugin>>();
        private readonly Dictionary<Type, IMvxPlugin> _loadedPlugins = new Dictionary<Type, IMvxPlugin>();
        private readonly HashSet<Type> _loadedLoaders = new HashSet<Type>();

        public Dictionary<string, Func<IMvxPlugin>> Finders
        {
            get { return _finders; }
        }

        public bool IsPluginLoaded<T>() where T : IMvxPluginLoader
        {
            lock (this)
                return _loadedLoaders.Contains(typeof(T));
        }

        public void EnsurePluginLoaded<TType>()
        {
            var loaderType = typeof(TType);
            var instanceField = loaderType.GetField("Instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);
            var loader = instanceField != null ? instanceField.GetValue(null) as IMvxPluginLoader : null;
            if (loader == null)
                throw new MvxException("Plugin loader {0} has no public static Instance", loaderType.FullName);
            loader.EnsureLoaded();
            lock (this)
                _loadedLoaders.Add(loaderType);
        }

        public void EnsurePlatformAdaptionLoaded<T>() where T : IMvxPluginLoader
        {
            if (!TryEnsurePlatformAdaptionLoaded<T>())
                throw new MvxException("Could not find plugin loader for type {0}", typeof(T).FullName);
        }

        public bool TryEnsurePlatformAdaptionLoaded<T>() where T : IMvxPluginLoader
        {
            lock (this)
            {
                if (_loadedPlugins.ContainsKey(typeof(T)))
                    return true;
                Func<IMvxPlugin> finder;
                if (!_finders.TryGetValue(typeof(T).FullName, out finder))
                    return false;
                var plugin = finder();
                plugin.Load();
                _loadedPlugins[typeof(T)] = plugin;
                _loadedLoaders.Add(typeof(T));
                return true;
            }
        }
    }
}
