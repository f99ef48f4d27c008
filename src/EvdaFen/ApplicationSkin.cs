namespace EvdaFen
{
	/// <summary>
	/// The builds the application ships as. The numeric value indexes the delegate's details
	/// array, so the order here is the order of that array.
	/// </summary>
	public enum ApplicationSkin
	{
		evdafen,
		amazon,
		MGR,
		GunSword
	}
}
