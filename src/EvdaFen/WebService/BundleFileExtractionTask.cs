using System;
using System.IO;
using EvdaFen.IO.Compression.IonicAdapter;

namespace EvdaFen.WebService
{
	/// <summary>
	/// Unpacks one downloaded bundle into the content folder: a zip is extracted into a work
	/// folder and its files moved over the content folder's; any other file is moved as it is.
	/// </summary>
	public class BundleFileExtractionTask
	{
		private readonly BundleUpdateService service;
		private volatile string errorMessage;

		public BundleFileExtractionTask(BundleUpdateService service, BundleFileDownloadProgress bundleFileDownloadProgress)
		{
			this.service = service;
			BundleFileDownloadProgress = bundleFileDownloadProgress;
			State = BundleFileExtractionState.Queued;
		}

		public BundleFileDownloadProgress BundleFileDownloadProgress { get; private set; }
		public BundleFileExtractionState State { get; private set; }

		public string GetErrorMessage()
		{
			return errorMessage;
		}

		public void Run()
		{
			string downloaded = BundleFileDownloadProgress.DownloadedPath;
			string work = Path.Combine(service.DownloadFolder, Path.GetFileNameWithoutExtension(downloaded) + ".extract");
			try
			{
				State = BundleFileExtractionState.Extracting;
				if (IsZip(downloaded))
				{
					ExtractAll(downloaded, work);
					State = BundleFileExtractionState.Extracted;
					State = BundleFileExtractionState.Moving;
					BundleFileDownloadProgress.SetState(ProgressState.Moving);
					MoveAll(work, service.ContentFolder);
				}
				else
				{
					State = BundleFileExtractionState.Moving;
					BundleFileDownloadProgress.SetState(ProgressState.Moving);
					Directory.CreateDirectory(service.ContentFolder);
					File.Copy(downloaded, Path.Combine(service.ContentFolder, Path.GetFileName(downloaded)), true);
				}
				State = BundleFileExtractionState.Moved;
				File.Delete(downloaded);
				State = BundleFileExtractionState.Complete;
				BundleFileDownloadProgress.SetState(ProgressState.Complete);
			}
			catch (Exception e)
			{
				BundleFileDownloadProgress.Fail(BundleFileDownloadProgress.ErrorTypeOf(e), e.Message);
				errorMessage = e.Message;
				State = BundleFileExtractionState.Error;
			}
		}

		internal void Fail(string message)
		{
			errorMessage = message;
			State = BundleFileExtractionState.Error;
			BundleFileDownloadProgress.Fail(BundleErrorType.Unknown, message);
		}

		/// <summary>
		/// Unpacks a zip over the content folder, through the work folder.
		/// </summary>
		public static void Extract(string zipPath, string contentFolder, string workFolder)
		{
			ExtractAll(zipPath, workFolder);
			MoveAll(workFolder, contentFolder);
		}

		private static bool IsZip(string path)
		{
			using (FileStream stream = File.OpenRead(path))
			{
				return stream.Length >= 4 && stream.ReadByte() == 'P' && stream.ReadByte() == 'K' && stream.ReadByte() == 3 && stream.ReadByte() == 4;
			}
		}

		private static void ExtractAll(string zipPath, string folder)
		{
			if (Directory.Exists(folder))
			{
				Directory.Delete(folder, true);
			}
			Directory.CreateDirectory(folder);
			using (ZipFile zip = ZipFile.Read(zipPath))
			{
				zip.ExtractAll(folder);
			}
		}

		/// <summary>
		/// Moves every file of the folder to the same place under the target, replacing what is
		/// there, then removes the folder.
		/// </summary>
		private static void MoveAll(string folder, string target)
		{
			foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
			{
				string destination = Path.Combine(target, Path.GetRelativePath(folder, file));
				Directory.CreateDirectory(Path.GetDirectoryName(destination));
				File.Move(file, destination, true);
			}
			Directory.Delete(folder, true);
		}
	}
}
