using System.IO;

namespace EvdaFen.Net.FileDownloader
{
	/// <summary>
	/// Downloads Url into OutputStream, or into the file at OutputPath when no stream is given.
	/// Download blocks until the file is complete, cancelled or failed; State, the lengths and
	/// Progress may be read from another thread meanwhile.
	/// </summary>
	public abstract class FileDownloader : IFileDownloader
	{
		private volatile States state = States.Idle;
		private long totalLength = -1;
		private long downloadedLength;
		protected volatile bool cancelRequested;

		public string Url { get; set; }
		public string OutputPath { get; set; }
		public Stream OutputStream { get; set; }

		public States State
		{
			get { return state; }
			protected set { state = value; }
		}

		/// <summary>
		/// -1 until the server tells the length.
		/// </summary>
		public long TotalLength
		{
			get { return System.Threading.Interlocked.Read(ref totalLength); }
			protected set { System.Threading.Interlocked.Exchange(ref totalLength, value); }
		}

		public long DownloadedLength
		{
			get { return System.Threading.Interlocked.Read(ref downloadedLength); }
			protected set { System.Threading.Interlocked.Exchange(ref downloadedLength, value); }
		}

		/// <summary>
		/// 0 to 1; 1 once complete even when the length was never known.
		/// </summary>
		public float Progress
		{
			get
			{
				if (State == States.Complete)
				{
					return 1f;
				}
				long total = TotalLength;
				return total > 0 ? (float)DownloadedLength / total : 0f;
			}
		}

		public abstract void Download();

		public virtual void Cancel()
		{
			cancelRequested = true;
		}

		/// <summary>
		/// Writes the downloaded bytes to OutputStream, or to OutputPath (its folder is created).
		/// </summary>
		protected void WriteOutput(byte[] bytes)
		{
			if (OutputStream != null)
			{
				OutputStream.Write(bytes, 0, bytes.Length);
				OutputStream.Flush();
				return;
			}
			string folder = Path.GetDirectoryName(OutputPath);
			if (!string.IsNullOrEmpty(folder))
			{
				Directory.CreateDirectory(folder);
			}
			File.WriteAllBytes(OutputPath, bytes);
		}
	}
}
