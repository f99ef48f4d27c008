/*
 * Sets up an application by loading plugins through a plugin manager and through a separate
 * initialize call, and finds view model locators.
 */
using Cirrious.CrossCore.Plugins;

namespace Cirrious.MvvmCross.ViewModels
{
    public interface IMvxApplication
        : IMvxViewModelLocatorCollection
    {
        void LoadPlugins(IMvxPluginManager pluginManager);
        void Initialize();
    }
}
