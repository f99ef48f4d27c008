namespace EvdaFen.Net.Protocol
{
	/// <summary>
	/// Moves from Idle toward either Success or Failure.
	/// </summary>
	public enum JsonRequestStatus
	{
		//Nothing
		Idle,

		//Initialize
		Initializing,

		//Connecting
		Connecting,

		//Downloading
		Downloading,

		//Success
		Success,

		//Fail
		Failure
	}
}
