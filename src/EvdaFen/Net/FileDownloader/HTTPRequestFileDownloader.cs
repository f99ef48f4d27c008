/*
 * Downloads Url by sending a request and polling it every 5 ms on the calling thread, copying the
 * content length and the bytes read so far into the progress fields while it reads. After the
 * loop, cancellation ends in Cancelled, while a transport exception, a status outside 200–299 or a
 * failed write sets Failed and throws HTTPRequestFileDownloaderException. Otherwise the whole body
 * is written out and State becomes Complete.
 */
using System;
using System.Threading;

namespace EvdaFen.Net.FileDownloader
{
	/// <summary>
	/// Downloads over a plain HTTP request; works from any thread.
	/// </summary>
	public class HTTPRequestFileDownloader : FileDownloader
	{
		public override void Download()
		{
			cancelRequested = false;
			State = States.Start;
			Http.Request request;
			try
			{
				request = new Http.Request("GET", Url);
			}
			catch (UriFormatException e)
			{
				State = States.Failed;
				throw new HTTPRequestFileDownloaderException("Bad url " + Url, e);
			}
			request.acceptGzip = false;
			State = States.Connecting;
			request.Send();
			while (!request.isDone)
			{
				if (cancelRequested)
				{
					request.Abort();
				}
				if (request.state == Http.RequestState.Reading)
				{
					State = States.Downloading;
					TotalLength = request.response.ContentLength;
					DownloadedLength = request.response.Downloaded;
				}
				Thread.Sleep(5);
			}

			// Checked before the exception, so an aborted request ends as Cancelled rather than
			// Failed.
			if (cancelRequested)
			{
				State = States.Cancelled;
				return;
			}
			if (request.exception != null)
			{
				State = States.Failed;
				throw new HTTPRequestFileDownloaderException("Download of " + Url + " failed: " + request.exception.Message, request.exception);
			}
			if (request.response.status < 200 || request.response.status >= 300)
			{
				State = States.Failed;
				throw new HTTPRequestFileDownloaderException("Download of " + Url + " failed: HTTP " + request.response.status + " " + request.response.message);
			}

			byte[] bytes = request.response.bytes;
			TotalLength = bytes.Length;
			DownloadedLength = bytes.Length;
			try
			{
				WriteOutput(bytes);
			}
			catch (Exception e)
			{
				State = States.Failed;
				throw new HTTPRequestFileDownloaderException("Writing " + Url + " failed: " + e.Message, e);
			}
			State = States.Complete;
		}
	}
}
