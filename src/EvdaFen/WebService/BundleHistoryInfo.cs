using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace EvdaFen.WebService
{
	/// <summary>
	/// One installed bundle: the bundle file as it was when it was unpacked. The installed
	/// bundles of a service are kept in one JSON file.
	/// </summary>
	public class BundleHistoryInfo
	{
		public BundleHistoryInfo(BundleFileInfo bundleFileInfo)
		{
			BundleFileInfo = bundleFileInfo;
		}

		public BundleFileInfo BundleFileInfo { get; private set; }

		public string FileName
		{
			get { return BundleFileInfo.FileName; }
		}

		public string Md5
		{
			get { return BundleFileInfo.Md5; }
		}

		/// <summary>
		/// The installed bundles by file name; none when the file is missing or unreadable.
		/// </summary>
		public static Dictionary<string, BundleHistoryInfo> Load(string path)
		{
			Dictionary<string, BundleHistoryInfo> history = new Dictionary<string, BundleHistoryInfo>();
			ArrayList bundles = File.Exists(path) ? MiniJSON.jsonDecode(File.ReadAllText(path)) as ArrayList : null;
			if (bundles != null)
			{
				foreach (object bundle in bundles)
				{
					if (bundle is Hashtable)
					{
						BundleHistoryInfo info = new BundleHistoryInfo(BundleFileInfo.FromHashtable((Hashtable)bundle));
						history[info.FileName] = info;
					}
				}
			}
			return history;
		}

		/// <summary>
		/// Writes through a temporary file, so a crash leaves the old history or the new one.
		/// </summary>
		public static void Save(string path, IEnumerable<BundleHistoryInfo> history)
		{
			ArrayList bundles = new ArrayList();
			foreach (BundleHistoryInfo info in history)
			{
				bundles.Add(info.BundleFileInfo.ToHashtable());
			}
			string temporary = path + ".tmp";
			File.WriteAllText(temporary, MiniJSON.jsonEncode(bundles));
			File.Move(temporary, path, true);
		}
	}
}
