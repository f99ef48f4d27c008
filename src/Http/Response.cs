using System;
using System.Collections.Generic;
using System.Text;

namespace Http
{
	/// <summary>
	/// The answer to a Request. Downloaded and ContentLength move while the body is read, so a
	/// caller may poll them before the request is done.
	/// </summary>
	public class Response {
		public int status = 200;
		public string message = "OK";
		public byte[] bytes;

		Dictionary<string, List<string>> headers = new Dictionary<string, List<string>> (StringComparer.OrdinalIgnoreCase);

		long downloaded;
		long contentLength = -1;

		public long Downloaded {
			get { return System.Threading.Interlocked.Read (ref downloaded); }
			internal set { System.Threading.Interlocked.Exchange (ref downloaded, value); }
		}

		/// <summary>
		/// -1 until the headers arrive, or when the server sends no length.
		/// </summary>
		public long ContentLength {
			get { return System.Threading.Interlocked.Read (ref contentLength); }
			internal set { System.Threading.Interlocked.Exchange (ref contentLength, value); }
		}

		public string Text {
			get {
				if (bytes == null)
					return "";
				return Encoding.UTF8.GetString (bytes);
			}
		}

		internal void AddHeader (string name, string value) {
			List<string> list;
			if (!headers.TryGetValue (name, out list)) {
				list = new List<string> ();
				headers[name] = list;
			}
			list.Add (value);
		}

		public List<string> GetHeaders (string name) {
			List<string> list;
			if (headers.TryGetValue (name, out list))
				return list;
			return new List<string> ();
		}

		public string GetHeader (string name) {
			List<string> list = GetHeaders (name);
			if (list.Count == 0)
				return "";
			return list[list.Count - 1];
		}
	}
}
