/*
 * Resolves an HTTP source to a local file path, reporting the path or an exception through
 * callbacks.
 */
using System;

namespace Cirrious.MvvmCross.Plugins.DownloadCache
{
    public interface IMvxFileDownloadCache
    {
		void RequestLocalFilePath (string httpSource, Action<string> success, Action<Exception> error);
    }
}
