using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace EvdaFen.WebService
{
	/// <summary>
	/// A named list of bundles of one service: "general" holds the latest-version answer's
	/// bundles, or the installed ones until an answer came.
	/// </summary>
	public class BundleUpdateInfo
	{
		private readonly object sync = new object();
		private List<BundleFileInfo> bundles = new List<BundleFileInfo>();

		public string Name { get; private set; }
		public string VersionHash { get; private set; }

		/// <summary>
		/// The service's info of that name, created when missing; data, when given, is a
		/// latest-version answer whose bundles replace the info's.
		/// </summary>
		public static BundleUpdateInfo GetOrCreate(BundleUpdateService service, string name, Hashtable data)
		{
			BundleUpdateInfo info;
			lock (service.UpdateInfos)
			{
				if (!service.UpdateInfos.TryGetValue(name, out info))
				{
					info = new BundleUpdateInfo { Name = name };
					service.UpdateInfos[name] = info;
				}
			}
			if (data != null)
			{
				info.VersionHash = data["version_hash"] as string;
				ArrayList list = data["bundles"] as ArrayList;
				info.SetBundles(list == null ? new List<BundleFileInfo>() : list.OfType<Hashtable>().Select(BundleFileInfo.FromHashtable).ToList());
			}
			return info;
		}

		/// <summary>
		/// A snapshot, safe to enumerate while the list is replaced.
		/// </summary>
		public IList<BundleFileInfo> Bundles
		{
			get
			{
				lock (sync)
				{
					return bundles.ToArray();
				}
			}
		}

		public void SetBundles(List<BundleFileInfo> newBundles)
		{
			lock (sync)
			{
				bundles = new List<BundleFileInfo>(newBundles);
			}
		}

		public void AddBundle(BundleFileInfo info)
		{
			lock (sync)
			{
				bundles.RemoveAll(x => x.FileName == info.FileName);
				bundles.Add(info);
			}
		}

		/// <summary>
		/// Null when no bundle has that file name.
		/// </summary>
		public BundleFileInfo GetBundleInfo(string fileName)
		{
			lock (sync)
			{
				return bundles.FirstOrDefault(x => x.FileName == fileName);
			}
		}
	}
}
