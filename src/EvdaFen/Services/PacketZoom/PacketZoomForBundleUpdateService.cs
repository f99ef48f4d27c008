// Stands in for the PacketZoom network SDK's hook into the bundle update service: the SDK is not available, so downloads keep the plain HTTP request.
namespace EvdaFen.Services.PacketZoom
{
	public static class PacketZoomForBundleUpdateService
	{
		/// <summary>
		/// Whether downloads may go through the SDK; never, as it is not available.
		/// </summary>
		public static bool AllowPacketZoom
		{
			get { return false; }
		}

		public static void OnCheckForUpdateComplete()
		{
		}

		public static void OnInitialDownloadComplete()
		{
		}
	}
}
