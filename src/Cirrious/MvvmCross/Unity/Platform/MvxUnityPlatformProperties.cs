/*
 * Reports fixed device properties: every read gives the phone form factor and normal display
 * density, whatever the hardware.
 */
namespace Cirrious.MvvmCross.Unity.Platform
{
	public class MvxUnityPlatformProperties : IMvxUnityPlatformProperties
	{
		#region IMvxUnityPlatformProperties Members
		public MvxUnityFormFactor FormFactor {
			get { return MvxUnityFormFactor.Phone; }
		}

		public MvxUnityDisplayDensity DisplayDensity {
			get {
				return MvxUnityDisplayDensity.Normal;
			}
		}

		#endregion
	}
}
