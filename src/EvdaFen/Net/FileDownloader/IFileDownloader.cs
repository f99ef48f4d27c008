/*
 * Describes a file download that can start and cancel, and that reports its URL, total and
 * downloaded lengths, progress and state. The in-progress states run from 0 to 4, and Cancelled
 * and Failed are negative.
 */
namespace EvdaFen.Net.FileDownloader
{
	public enum States
	{
		Idle = 0,
		Start = 1,
		Connecting = 2,
		Downloading = 3,
		Complete = 4,
		Cancelled = -1,
		Failed = -2
	}

	public interface IFileDownloader
	{
		void Download();
		void Cancel();
		string Url {get;}
		long TotalLength {get;}
		long DownloadedLength {get;}
		float Progress {get;}
		States State {get;}
	}
}
