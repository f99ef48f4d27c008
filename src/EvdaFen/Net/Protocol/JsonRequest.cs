using System.Collections;
using System.Collections.Generic;

namespace EvdaFen.Net.Protocol
{
	/// <summary>
	/// A batch of header, request and protocol requests sent as one JSON body to the server's
	/// "protocol" address, highest Priority first. Each child of the answer goes to the handler
	/// of the request with its id.
	/// </summary>
	public class JsonRequest
	{
		private List<HeaderRequest> requests = new List<HeaderRequest>();

		public JsonRequestStatus Status { get; private set; }

		public void AddRequest(HeaderRequest request)
		{
			requests.Add(request);
		}

		public static string RequestTypeToString(JsonRequestType type)
		{
			return type.ToString().ToLowerInvariant();
		}

		public void Send()
		{
			Status = JsonRequestStatus.Initializing;
			// A stable sort keeps the adding order among equal priorities.
			List<HeaderRequest> ordered = new List<HeaderRequest>(requests);
			ordered.Sort((a, b) => b.Priority.CompareTo(a.Priority) != 0 ? b.Priority.CompareTo(a.Priority) : requests.IndexOf(a).CompareTo(requests.IndexOf(b)));
			ArrayList list = new ArrayList();
			foreach (HeaderRequest request in ordered)
			{
				list.Add(request.ToJsonRequestObject());
			}
			Hashtable body = new Hashtable();
			body["requests"] = list;

			Hashtable headers = new Hashtable();
			headers["Content-Type"] = "application/json";
			byte[] data = System.Text.Encoding.UTF8.GetBytes(MiniJSON.jsonEncode(body));

			Status = JsonRequestStatus.Connecting;
			HttpRequestControl.Add(this);
			new HttpRequest(HttpRequest.ServerPath("protocol"), HttpRequestMethod.Post, data, headers).Send(OnComplete);
		}

		private void OnComplete(HttpRequest httpRequest)
		{
			if (!HttpRequestControl.Remove(this))
			{
				return;
			}
			JsonResponse response = httpRequest.Error == null ? JsonResponse.Parse(httpRequest.Text) : null;
			if (response == null)
			{
				Status = JsonRequestStatus.Failure;
				// Every handler hears of the failure through a null response.
				foreach (HeaderRequest request in requests)
				{
					JsonResponse.CallbackHandler handler = HandlerOf(request);
					if (handler != null)
					{
						handler(null);
					}
				}
				return;
			}
			Status = JsonRequestStatus.Success;
			foreach (JsonResponse child in response.Children)
			{
				HeaderRequest request = requests.Find(r => r.Id == child.Id);
				if (request != null)
				{
					child.Handler = HandlerOf(request);
				}
			}
			response.ExecuteChildren();
		}

		private static JsonResponse.CallbackHandler HandlerOf(HeaderRequest request)
		{
			ProtocolRequest protocolRequest = request as ProtocolRequest;
			return protocolRequest == null ? null : protocolRequest.JsonResponseHandler;
		}
	}
}
