/*
 * Requests a download from a URL to a local path, with success and error callbacks.
 */
using System;

namespace Cirrious.MvvmCross.Plugins.DownloadCache
{
    public interface IMvxHttpFileDownloader
    {
	    void RequestDownload(string url, string downloadPath, Action success, Action<Exception> error);
    }
}
