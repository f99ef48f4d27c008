using System.Collections.Generic;

using EvdaFen.Net.Protocol;

namespace EvdaFen.Net
{
	/// <summary>
	/// Sends protocol requests and keeps the batches that wait for an answer; Reset forgets them,
	/// so their answers are dropped.
	/// </summary>
	public static class HttpRequestControl
	{
		private static readonly List<JsonRequest> pending = new List<JsonRequest>();

		/// <summary>
		/// With a null callback the protocol request's own handler runs the answer's children.
		/// </summary>
		public static void Protocol(string protocolName, RequestParams param, JsonResponse.CallbackHandler callbackHandler)
		{
			ProtocolRequest request = new ProtocolRequest(protocolName, param);
			if (callbackHandler != null)
			{
				request.JsonResponseHandler = callbackHandler;
			}
			request.Send();
		}

		public static void Reset()
		{
			lock (pending)
			{
				pending.Clear();
			}
		}

		internal static void Add(JsonRequest request)
		{
			lock (pending)
			{
				pending.Add(request);
			}
		}

		/// <summary>
		/// False when the request was forgotten by a reset.
		/// </summary>
		internal static bool Remove(JsonRequest request)
		{
			lock (pending)
			{
				return pending.Remove(request);
			}
		}
	}
}
