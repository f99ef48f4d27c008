/*
 * Gathers the keys and identifiers of the application's outside services into one serializable
 * object that derives from ApplicationDetails, with one small info object per service. Every
 * nested info object and array field starts as an empty instance rather than null, so a freshly
 * created details object can be read through without null checks.
 */
using System;
using EvdaFen;

/// <summary>
/// The application details with the keys of the advertising, tracking and social services.
/// An empty key leaves that service out.
/// </summary>
[Serializable]
public class EvdaFenApplicationDetails : ApplicationDetails
{
	/// <summary>
	/// Casts the base class's current details; a null there comes back as null, while an object of
	/// another ApplicationDetails type makes the cast throw InvalidCastException.
	/// </summary>
	public static new EvdaFenApplicationDetails CurrentDetails
	{
		get { return (EvdaFenApplicationDetails)ApplicationDetails.CurrentDetails; }
	}

	public string AndroidIapKey;

	public ChartboostInfo ChartboostInfo = new ChartboostInfo();
	public TapjoyInfo TapjoyInfo = new TapjoyInfo();
	public AdColonyInfo AdColonyInfo = new AdColonyInfo();
	public AdjustInfo AdjustInfo = new AdjustInfo();
	public PolljoyInfo PolljoyInfo = new PolljoyInfo();
	public MobileAppTrackingInfo MobileAppTrackingInfo = new MobileAppTrackingInfo();
	public TwitterInfo TwitterInfo = new TwitterInfo();
	public AdmobInfo AdmobInfo = new AdmobInfo();
}

[Serializable]
public class ChartboostInfo
{
	public string AppId;
	public string AppSignature;
}

[Serializable]
public class TapjoyInfo
{
	public string AppId;
	public string SecretKey;
	public string TutorialFinishEngagementId;
}

[Serializable]
public class AdColonyInfo
{
	public string AppId;
	public string[] ZoneIds = new string[0];
}

[Serializable]
public class AdjustInfo
{
	public string AppToken;
	public string OpenudidUniqueToken;
}

[Serializable]
public class PolljoyInfo
{
	public string AppId;
}

[Serializable]
public class MobileAppTrackingInfo
{
	public string AdvertiserId;
	public string Key;
}

[Serializable]
public class TwitterInfo
{
	public string ApiKey;
	public string SecretKey;
}

[Serializable]
public class AdmobInfo
{
	public string[] AdUnitIds = new string[0];
}
