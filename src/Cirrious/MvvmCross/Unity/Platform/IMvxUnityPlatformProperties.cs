/*
 * Reports the device form factor and display density. Phone and Normal are the zero values, so
 * they are the defaults, and TallPhone comes last with the value 2.
 */
namespace Cirrious.MvvmCross.Unity.Platform
{
    public enum MvxUnityFormFactor
    {
        Phone,
        Pad,
		TallPhone
    }

    public enum MvxUnityDisplayDensity
    {
        Normal,
        Retina
    }

    public interface IMvxUnityPlatformProperties
    {
        MvxUnityFormFactor FormFactor { get; }
        MvxUnityDisplayDensity DisplayDensity { get; }
    }
}
