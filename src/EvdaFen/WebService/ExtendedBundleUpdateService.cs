using System.Linq;

namespace EvdaFen.WebService
{
	/// <summary>
	/// Also downloads bundles by the type the latest-version answer gives them.
	/// </summary>
	public class ExtendedBundleUpdateService : BundleUpdateService
	{
		public void DownloadBundleByType(string Type)
		{
			string[] names = GeneralInfo.Bundles.Where(x => x.Type == Type).Select(x => x.Name).ToArray();
			if (names.Length > 0)
			{
				DownloadBundle(names);
			}
		}
	}
}
