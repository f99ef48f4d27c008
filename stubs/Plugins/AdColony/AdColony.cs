// Stand-in for the AdColony ads SDK: only the callback delegate types the code names; no ads are ever available.
public class AdColony
{
	public delegate void VideoStartedDelegate();
	public delegate void VideoFinishedDelegate(bool adWasShown);
	public delegate void V4VCResultDelegate(bool success, string name, int amount);
	public delegate void AdAvailabilityChangeDelegate(bool available, string zoneId);
}
