namespace EvdaFen.WebService
{
	/// <summary>
	/// What the latest-version request asks for, and whether content of an older minor version
	/// of the application stays valid.
	/// </summary>
	public class CheckForUpdateSettings
	{
		public BuildPlatform.Platform Platform { get; set; }
		public BundleUpdateService.TextureQuality TextureQuality { get; set; }
		public BundleUpdateService.ImageQuality ImageQuality { get; set; }
		public string VersionHash { get; set; }
		public bool IgnoreMinorVersion { get; set; }
	}
}
