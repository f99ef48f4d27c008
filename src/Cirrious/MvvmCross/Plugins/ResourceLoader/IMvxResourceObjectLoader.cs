/*
 * Loads a resource object of type T identified by namespace, type and entry keys.
 */
namespace Cirrious.MvvmCross.Plugins.ResourceLoader
{
    public interface IMvxResourceObjectLoader<T>
        where T : IMvxResourceObject
    {
        T Load(string namespaceKey, string typeKey, string entryKey);
    }
}
