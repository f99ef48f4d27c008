using System;
using System.Threading;

using UnityEngine;

namespace EvdaFen.Net.FileDownloader
{
	/// <summary>
	/// Downloads through the engine's WWW. Download blocks until WWW is done, so it is called
	/// from a worker thread.
	/// </summary>
	public class WWWFileDownloader : FileDownloader
	{
		public override void Download()
		{
			cancelRequested = false;
			State = States.Start;
			State = States.Connecting;
			using (WWW www = new WWW(Url))
			{
				while (!www.isDone)
				{
					if (cancelRequested)
					{
						State = States.Cancelled;
						return;
					}
					State = States.Downloading;
					Thread.Sleep(5);
				}

				if (!string.IsNullOrEmpty(www.error))
				{
					State = States.Failed;
					throw new WWWFileDownloaderException("Download of " + Url + " failed: " + www.error);
				}

				byte[] bytes = www.bytes;
				TotalLength = bytes.Length;
				DownloadedLength = bytes.Length;
				try
				{
					WriteOutput(bytes);
				}
				catch (Exception e)
				{
					State = States.Failed;
					throw new WWWFileDownloaderException("Writing " + Url + " failed: " + e.Message, e);
				}
			}
			State = States.Complete;
		}
	}
}
