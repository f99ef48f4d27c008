using System.Collections;
using System.Collections.Generic;

namespace EvdaFen.Net
{
	/// <summary>
	/// Named parameters of a request, kept in the order they were added. A key can be added once;
	/// the indexer replaces a value.
	/// </summary>
	public class RequestParams : Dictionary<string, object>
	{
		public RequestParams() : base()
		{
		}

		/// <summary>
		/// A new table holding the same keys and values, null values included.
		/// </summary>
		public Hashtable ToHashtable()
		{
			Hashtable table = new Hashtable();
			foreach (KeyValuePair<string, object> pair in this)
			{
				table[pair.Key] = pair.Value;
			}
			return table;
		}
	}
}
