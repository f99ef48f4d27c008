namespace EvdaFen.Loader
{
    /// <summary>
    /// Loader settings that debug builds may change; CurrentSettings is the one in force.
    /// </summary>
    public class LoaderDebugSettings
    {
        public static LoaderDebugSettings CurrentSettings = new LoaderDebugSettings();

        /// <summary>
        /// Which published content the bundle update service asks for.
        /// </summary>
        public BundleVersion BundleVersion = BundleVersion.Stable;
    }
}
