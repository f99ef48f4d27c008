using UnityEngine;

namespace EvdaFen
{
	/// <summary>
	/// The store platform a build is made for; content bundles are built and named per platform.
	/// </summary>
	public static class BuildPlatform
	{
		public enum Platform
		{
			ios,
			ggl,
			amz
		}

		/// <summary>
		/// iOS on the iPhone player; elsewhere Google Play, or the Amazon store when bySkin is set and
		/// the application runs as its Amazon skin.
		/// </summary>
		public static Platform GetCurrentPlatform(bool bySkin)
		{
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				return Platform.ios;
			}
			if (bySkin && ApplicationDetails.CurrentSkin == ApplicationSkin.amazon)
			{
				return Platform.amz;
			}
			return Platform.ggl;
		}
	}
}
