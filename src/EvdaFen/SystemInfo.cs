namespace EvdaFen
{
	/// <summary>
	/// Device facts the application reads.
	/// </summary>
	public static class SystemInfo
	{
		public static string DeviceUniqueIdentifier
		{
			get { return UnityEngine.SystemInfo.deviceUniqueIdentifier; }
		}

		/// <summary>
		/// Megabytes of memory.
		/// </summary>
		public static int SystemMemorySize
		{
			get { return UnityEngine.SystemInfo.systemMemorySize; }
		}
	}
}
