using System;
using System.Collections.Generic;

namespace EvdaFen
{
	/// <summary>
	/// Settings of one build of the application: its id, version and server address. The
	/// details of every skin are added once at start; CurrentSkin picks the ones in use.
	/// </summary>
	[Serializable]
	public class ApplicationDetails
	{
		private static readonly Dictionary<ApplicationSkin, ApplicationDetails> detailsBySkin = new Dictionary<ApplicationSkin, ApplicationDetails>();

		public static ApplicationSkin CurrentSkin { get; set; }

		public static ApplicationDetails CurrentDetails
		{
			get { return detailsBySkin[CurrentSkin]; }
		}

		public static bool Has(ApplicationSkin skin)
		{
			return detailsBySkin.ContainsKey(skin);
		}

		public static void Add(ApplicationSkin skin, ApplicationDetails details)
		{
			detailsBySkin.Add(skin, details);
		}

		/// <summary>
		/// Splits a version such as "1.35.2" into its numbers, major first. Missing parts count as 0,
		/// so there are always at least major, minor and content: "" (no version yet) gives 0.0.0.
		/// </summary>
		public static IList<int> GetApplicationVersion(string version)
		{
			List<int> parts = new List<int>();
			foreach (string part in (version ?? "").Split('.'))
			{
				parts.Add(part.Length == 0 ? 0 : int.Parse(part));
			}
			while (parts.Count < 3)
			{
				parts.Add(0);
			}
			return parts;
		}

		public string AppId;
		public string ApplicationVersion;
		public string BuildVersion;

		/// <summary>
		/// Base address of the game's server, e.g. "http://127.0.0.1:8080/".
		/// </summary>
		public string ServerUrl;

		public EmailInfo EmailInfo;

		public IList<int> GetApplicationVersion()
		{
			return GetApplicationVersion(ApplicationVersion);
		}
	}

	/// <summary>
	/// Where the support mails of this build go.
	/// </summary>
	[Serializable]
	public class EmailInfo
	{
		public string Address;
		public string Subject;
	}
}
