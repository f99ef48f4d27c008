using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace EvdaFen.WebService
{
	/// <summary>
	/// One bundle file as the latest-version answer lists it: {name, filename, url, size, md5},
	/// and optionally its tags, type, priority and whether the game needs it to start (initial).
	/// A bundle is tagged with its name and its tags.
	/// </summary>
	public class BundleFileInfo
	{
		public BundleFileInfo(string name, string fileName, string url, long size, string md5)
		{
			Name = name;
			FileName = fileName;
			Url = url;
			Size = size;
			Md5 = md5;
			Tags = new List<string> { name };
		}

		public string Name { get; private set; }
		public string FileName { get; private set; }
		public string Url { get; private set; }
		public long Size { get; private set; }
		public string Md5 { get; private set; }
		public List<string> Tags { get; private set; }
		public string Type { get; private set; }
		/// <summary>
		/// Higher is downloaded first.
		/// </summary>
		public int Priority { get; private set; }
		public bool IsInitial { get; private set; }

		public bool HasTag(string tag)
		{
			return Tags.Contains(tag);
		}

		/// <summary>
		/// Whether every one of the wanted tags is among the tags.
		/// </summary>
		public static bool ContainsTags(IEnumerable<string> tags, params string[] wantedTags)
		{
			return wantedTags.All(x => tags.Contains(x));
		}

		public static BundleFileInfo FromHashtable(Hashtable data)
		{
			BundleFileInfo info = new BundleFileInfo(
				data["name"] as string,
				data["filename"] as string,
				data["url"] as string,
				data["size"] == null ? 0 : Convert.ToInt64(data["size"]),
				data["md5"] as string);
			ArrayList tags = data["tags"] as ArrayList;
			if (tags != null)
			{
				info.Tags.AddRange(tags.Cast<object>().Select(x => x.ToString()).Where(x => !info.Tags.Contains(x)));
			}
			info.Type = data["type"] as string;
			info.Priority = data["priority"] == null ? 0 : Convert.ToInt32(data["priority"]);
			info.IsInitial = data["initial"] is bool && (bool)data["initial"];
			return info;
		}

		public Hashtable ToHashtable()
		{
			Hashtable data = new Hashtable();
			data["name"] = Name;
			data["filename"] = FileName;
			data["url"] = Url;
			data["size"] = Size;
			data["md5"] = Md5;
			data["tags"] = new ArrayList(Tags);
			data["type"] = Type;
			data["priority"] = Priority;
			data["initial"] = IsInitial;
			return data;
		}

		/// <summary>
		/// The md5 of a file as lowercase hex.
		/// </summary>
		public static string ComputeMd5(string path)
		{
			using (MD5 md5 = MD5.Create())
			using (FileStream stream = File.OpenRead(path))
			{
				return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "").ToLowerInvariant();
			}
		}
	}
}
