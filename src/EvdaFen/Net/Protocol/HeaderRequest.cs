using System;
using System.Collections;
using UnityEngine;

namespace EvdaFen.Net.Protocol
{
	public class HeaderRequest
	{
		/// <summary>
		/// Shared by all requests; incremented without locking, so ids are only unique when
		/// requests are built on one thread.
		/// </summary>
		protected static int lastRequestId = 0;	// Unique Id generation ...
		
		private int id = 0; 							// Unique request id
		private JsonRequestType type = JsonRequestType.Header;	// Request type
		private object bind = null;					// Request-specific object to be 'binded' to the request.
		
		private Hashtable data = null;
		
		public int Priority = 0;					// Request Priority.
		
		/// <summary>
		/// Default constructor.
		/// </summary>
		public HeaderRequest() : this(JsonRequestType.Header)
		{}
		
		/// <summary>
		/// Creates a new JSON request object.
		/// </summary>
		public HeaderRequest(JsonRequestType type) : this(type, null)
		{}
		
		/// <summary>
		/// Creates a new JSON request object with an object to be 'binded' as part of the request.
		/// This can be return when the response is received.
		/// </summary>
		public HeaderRequest(JsonRequestType type, object bind)
		{
			// Post-increment: the first request gets id 0, the next 1, and so on.
			id = lastRequestId++;
			this.type = type;
			this.bind = bind;
		}

		/// <summary>
		/// Static constructor.
		/// </summary>
		static HeaderRequest()
		{}
		
		/// <summary>
		/// Gets or sets the request id.
		/// </summary>
		public int Id
		{
			get { return id; }
			set { id = value; }
		}
		
		/// <summary>
		/// Gets the request bind object.
		/// </summary>
		public object Bind
		{
			get { return bind; }
		}
		

		/// <summary>
		/// Sets a key/pair value. Supported values are arrays, strings, chars,
		/// hashtables, dictionaries, array lists, booleans and primitive types.
		/// </summary>
		/// <exception cref="System.NotSupportedException">
		/// Thrown if the value is not of one of the supported types.
		/// </exception>
		public void SetData(string key, object value)
		{
			if (data == null)
			{
				data = new Hashtable();
			}
			
			// A null value passes the check and is stored as a null entry.
			if ((value != null)
			    && (!value.GetType().IsArray)
				&& !(value is string)
				&& !(value is char)
				&& !(value is System.Collections.Hashtable)
				&& !(value is System.Collections.Generic.Dictionary<string, string>)
				&& !(value is System.Collections.Generic.Dictionary<string, object>)
				&& !(value is System.Collections.ArrayList)
			    && !(value is bool)
				&& !(value.GetType().IsPrimitive))
			{
				throw new System.NotSupportedException("HeaderRequest: only array, string, char, hashtable, arraylist, boolean and primitive types are supported by MiniJSON");
			}
			
			// Hashtable.Add throws ArgumentException when the key is already present, so each key
			// can be set only once per request.
			data.Add(key, value);
		}
		
		/// <summary>
		/// Returns a JSON request object for this instance.
		/// </summary>
		public JsonRequestObject ToJsonRequestObject()
		{
			JsonRequestObject o = new JsonRequestObject();
			o.id = Id;
			o.type = JsonRequest.RequestTypeToString(type);
			// The data table is shared, not copied: later SetData calls show up in this object,
			// and data stays null if SetData was never called.
			o.data = data;
			
			return o;
		}

		/// <summary>
		/// Gets the request type.
		/// </summary>
		protected JsonRequestType RequestType
		{
			get { return type; }
		}
		
		/// <summary>
		/// Sends this request.
		/// </summary>
		public void Send()
		{
			// Each call wraps this request in a new JsonRequest, so it goes out on its own.
			JsonRequest request = new JsonRequest();
			request.AddRequest(this);
			request.Send();
		}
	}
}
