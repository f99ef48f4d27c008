using System.IO;

namespace EvdaFen.IO
{
	/// <summary>
	/// Finds content files by name: first among the downloaded streaming assets, then among the
	/// files shipped with the application, which are copied out beside the downloaded ones when
	/// asked for their path.
	/// </summary>
	public static class FileRequestManager
	{
		private static StoragePath storagePath;
		private static PlatformFileUtilities fileUtilities;

		public static void Instantiate(StoragePath storage, PlatformFileUtilities platformFileUtilities)
		{
			storagePath = storage;
			fileUtilities = platformFileUtilities;
		}

		private static string DownloadedPath(string fileName)
		{
			return Path.Combine(storagePath.GetStreamingAssetsPath(), fileName);
		}

		public static bool FileExists(string fileName)
		{
			return File.Exists(DownloadedPath(fileName)) || fileUtilities.FileExists(fileName);
		}

		/// <summary>
		/// The full path the file can be read from; false when there is no such file.
		/// </summary>
		public static bool FilePath(string fileName, out string fullPath)
		{
			fullPath = DownloadedPath(fileName);
			if (File.Exists(fullPath))
			{
				return true;
			}
			return fileUtilities.FileExists(fileName) && fileUtilities.CopyFile(fileName, fullPath, 0);
		}

		/// <summary>
		/// Null when there is no such file.
		/// </summary>
		public static string FilePath(string fileName)
		{
			string fullPath;
			return FilePath(fileName, out fullPath) ? fullPath : null;
		}
	}

	/// <summary>
	/// Reads a whole content file found through FileRequestManager.
	/// </summary>
	public class FileRequest
	{
		public bool Loaded { get; private set; }
		public byte[] Data { get; private set; }

		public void Load(string fileName)
		{
			string fullPath;
			Loaded = false;
			Data = null;
			if (FileRequestManager.FilePath(fileName, out fullPath))
			{
				Data = File.ReadAllBytes(fullPath);
				Loaded = true;
			}
		}
	}
}
