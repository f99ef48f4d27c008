/*
 * Requests an image of type T for a URL, delivered through a success or error callback.
 */
using System;

namespace Cirrious.MvvmCross.Plugins.DownloadCache
{
    public interface IMvxImageCache<T>
    {
        void RequestImage(string url, Action<T> success, Action<Exception> error);
    }
}
