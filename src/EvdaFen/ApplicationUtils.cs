using UnityEngine;
using EvdaFen.IO;

namespace EvdaFen
{
	public static class ApplicationUtils
	{
		public static void Quit()
		{
			Application.Quit();
		}

		/// <summary>
		/// Hands the application to the platform to be removed. On Android the package installer
		/// removes it; elsewhere the process ends at once, as the platform ends a removed
		/// application, so no quit path runs over the purged data.
		/// </summary>
		public static void Uninstall()
		{
			if (Application.platform == RuntimePlatform.Android)
			{
				((AndroidPlatformFileUtilities)PlatformFileUtilities.Instance).UninstallPackage(Application.bundleIdentifier);
			}
			else
			{
				System.Diagnostics.Process.GetCurrentProcess().Kill();
			}
		}
	}
}
