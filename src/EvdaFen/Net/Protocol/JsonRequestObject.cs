/*
 * Keeps a request's id, type and data as hashtable entries under the keys "id", "type" and "data",
 * so the object itself forms the payload.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EvdaFen.Net.Protocol
{
	class JsonRequestDataObject : Dictionary<string, object>
	{
		public JsonRequestDataObject() : base()
		{
		}
	}

	
	public class JsonRequestObject : System.Collections.Hashtable
	{
		public JsonRequestObject() : base()
		{
			// Setting through the properties creates all three keys up front.
			id = 0;
			type = string.Empty;
			data = null;
		}
	
		public int id
		{
			set { this["id"] = value; }
			
			get {
				if (this.ContainsKey("id"))
				{
					// A missing key yields 0; a stored non-int value makes this cast throw.
					return (int)this["id"];
				}
				else
				{
					return 0;
				}
			}
		}
		
		public string type
		{
			set { this["type"] = value; }
			
			get {
				if (this.ContainsKey("type"))
				{
					if (this["type"] != null)
					{
						return (string)this["type"];
					}
				}
				
				return null;
			}
		}
		
		public System.Collections.Hashtable data
		{
			set { this["data"] = value; }
			
			get {
				if (this.ContainsKey("data"))
				{
					return (System.Collections.Hashtable)this["data"];
				}
				else
				{
					return null;
				}
			}
		}
	}
}
