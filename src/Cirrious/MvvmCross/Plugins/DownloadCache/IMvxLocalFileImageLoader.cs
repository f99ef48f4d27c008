/*
 * Loads an image wrapper of type T from a local path, with a flag that controls caching.
 */
namespace Cirrious.MvvmCross.Plugins.DownloadCache
{
    public interface IMvxLocalFileImageLoader<T>
    {
		MvxImage<T> Load(string localPath, bool shouldCache);
    }
}
