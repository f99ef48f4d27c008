using System.IO;
using UnityEngine;

namespace EvdaFen.IO
{
	/// <summary>
	/// The folders the application writes to: secure documents (the user database, logs and
	/// downloaded content), the streaming assets downloaded into them, a cache and a temporary
	/// folder. Instantiate creates them.
	/// </summary>
	public class StoragePath
	{
		public static StoragePath Instance {get; private set;}

		public static void Instantiate(ApplicationDetails details)
		{
			Instance = new StoragePath();
			Instance.SetupFolders();
		}

		public string SecureDocumentPath {get; private set;}
		public string StreamingAssetsPath {get; private set;}
		public string CachePath {get; private set;}
		public string TemporaryPath {get; private set;}

		private StoragePath()
		{
			SecureDocumentPath = Application.persistentDataPath;
			StreamingAssetsPath = Path.Combine(SecureDocumentPath, "StreamingAssets");
			CachePath = Path.Combine(Application.temporaryCachePath, "Cache");
			TemporaryPath = Path.Combine(Application.temporaryCachePath, "Temporary");
		}

		public string GetSecureDocumentPath(string fileName)
		{
			return Path.Combine(SecureDocumentPath, fileName);
		}

		public string GetStreamingAssetsPath()
		{
			return StreamingAssetsPath;
		}

		public void SetupFolders()
		{
			Directory.CreateDirectory(SecureDocumentPath);
			Directory.CreateDirectory(StreamingAssetsPath);
			Directory.CreateDirectory(CachePath);
			Directory.CreateDirectory(TemporaryPath);
		}

		public void PurgeCachePath()
		{
			Purge(CachePath);
		}

		public void PurgeTemporaryPath()
		{
			Purge(TemporaryPath);
		}

		/// <summary>
		/// Deletes the secure documents, the downloaded streaming assets with them.
		/// </summary>
		public void PurgeSecureDocument()
		{
			Purge(SecureDocumentPath);
		}

		public void PurgeAllFiles()
		{
			PurgeSecureDocument();
			PurgeCachePath();
			PurgeTemporaryPath();
		}

		/// <summary>
		/// Empties the folder, leaving the folder itself.
		/// </summary>
		private static void Purge(string path)
		{
			var directory = new DirectoryInfo(path);
			if (!directory.Exists)
			{
				return;
			}

			foreach (var file in directory.GetFiles())
			{
				file.Delete();
			}
			foreach (var subdirectory in directory.GetDirectories())
			{
				subdirectory.Delete(true);
			}
		}
	}
}
