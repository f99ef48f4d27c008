using System;
using System.IO;
using UnityEngine;

namespace EvdaFen.IO
{
	/// <summary>
	/// Access to the files shipped with the application, given by paths relative to its
	/// streaming assets. Where the platform packs them (Android), a subclass reads the package.
	/// </summary>
	public class PlatformFileUtilities
	{
		public static PlatformFileUtilities Instance { get; private set; }

		public static void Instantiate()
		{
			if (Application.platform == RuntimePlatform.Android)
			{
				Instance = new AndroidPlatformFileUtilities();
			}
			else
			{
				Instance = new PlatformFileUtilities();
			}
		}

		public virtual bool FileExists(string path)
		{
			return File.Exists(Path.Combine(GetApplicationSourcePath(), path));
		}

		public virtual String GetApplicationSourcePath()
		{
			return Application.streamingAssetsPath;
		}

		public virtual long GetAvailableSpaceInBytes(String path)
		{
			return new DriveInfo(Path.GetFullPath(path)).AvailableFreeSpace;
		}

		/// <summary>
		/// Copies a shipped file out to dest.
		/// </summary>
		/// <param name="overwrite">0 = No, 1 = Yes, 2 = when the shipped file is newer</param>
		public virtual bool CopyFile(String src, String dest, int overwrite)
		{
			string source = Path.Combine(GetApplicationSourcePath(), src);
			try
			{
				if (File.Exists(dest))
				{
					if (overwrite == 0 || (overwrite == 2 && File.GetLastWriteTimeUtc(source) <= File.GetLastWriteTimeUtc(dest)))
					{
						return true;
					}
				}

				Directory.CreateDirectory(Path.GetDirectoryName(dest));
				File.Copy(source, dest, true);
				return File.Exists(dest);
			}
			catch (Exception e)
			{
				EvdaFenDebugTrace.TaggedError(GetType().Name, "File copy exception:" + e.Message, e);
			}
			return false;
		}
	}
}
