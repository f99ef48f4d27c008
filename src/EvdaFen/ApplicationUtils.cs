using UnityEngine;

namespace EvdaFen
{
	public static class ApplicationUtils
	{
		public static void Quit()
		{
			Application.Quit();
		}

		/// <summary>
		/// The platform removes the application; without one that can, the application quits
		/// with its data already purged.
		/// </summary>
		public static void Uninstall()
		{
			EvdaFenDebugTrace.TaggedWarning("ApplicationUtils", "Uninstall is not available on {0}", Application.platform);
			Application.Quit();
		}
	}
}
