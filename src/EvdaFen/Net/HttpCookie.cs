using System.Collections.Generic;
using System.Text;

namespace EvdaFen.Net
{
	/// <summary>
	/// The cookies the server set, sent back with every request to it. Values live for the run.
	/// </summary>
	public static class HttpCookie
	{
		private static readonly Dictionary<string, string> cookies = new Dictionary<string, string>();

		/// <summary>
		/// Null when the cookie was never set.
		/// </summary>
		public static string Get(string name)
		{
			lock (cookies)
			{
				string value;
				return cookies.TryGetValue(name, out value) ? value : null;
			}
		}

		/// <summary>
		/// An empty or null value removes the cookie.
		/// </summary>
		public static void Set(string name, string value)
		{
			lock (cookies)
			{
				if (string.IsNullOrEmpty(value))
				{
					cookies.Remove(name);
				}
				else
				{
					cookies[name] = value;
				}
			}
		}

		/// <summary>
		/// The value of a Cookie request header, or null when there is no cookie.
		/// </summary>
		public static string ToHeader()
		{
			lock (cookies)
			{
				if (cookies.Count == 0)
				{
					return null;
				}
				StringBuilder header = new StringBuilder();
				foreach (KeyValuePair<string, string> cookie in cookies)
				{
					if (header.Length > 0)
					{
						header.Append("; ");
					}
					header.Append(cookie.Key).Append('=').Append(cookie.Value);
				}
				return header.ToString();
			}
		}

		/// <summary>
		/// Takes "name=value" from a Set-Cookie header; the attributes after ';' are ignored.
		/// </summary>
		public static void FromHeader(string setCookie)
		{
			string pair = setCookie.Split(';')[0];
			int equal = pair.IndexOf('=');
			if (equal > 0)
			{
				Set(pair.Substring(0, equal).Trim(), pair.Substring(equal + 1).Trim());
			}
		}

		public static void Clear()
		{
			lock (cookies)
			{
				cookies.Clear();
			}
		}
	}
}
