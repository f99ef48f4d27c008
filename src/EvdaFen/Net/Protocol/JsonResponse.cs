using System.Collections;
using System.Collections.Generic;

namespace EvdaFen.Net.Protocol
{
	/// <summary>
	/// A server answer: {"status": "success"|"error", "message": ..., "data": ..., "children": [...]}.
	/// A batch answer carries one child per request, matched by "id".
	/// </summary>
	public class JsonResponse
	{
		/// <summary>
		/// Returns whether the response was handled.
		/// </summary>
		public delegate bool CallbackHandler(JsonResponse jsonResponse);

		public const string StatusSuccess = "success";
		public const string StatusError = "error";

		private List<JsonResponse> children = new List<JsonResponse>();

		public JsonResponse(Hashtable json)
		{
			Json = json ?? new Hashtable();
			if (Json["id"] is double)
			{
				Id = (int)(double)Json["id"];
			}
			Status = Json["status"] as string;
			Message = Json["message"] as string;
			Data = Json["data"];
			ArrayList childList = Json["children"] as ArrayList;
			if (childList != null)
			{
				foreach (object child in childList)
				{
					children.Add(new JsonResponse(child as Hashtable));
				}
			}
		}

		/// <summary>
		/// Null when the text is not a JSON object.
		/// </summary>
		public static JsonResponse Parse(string text)
		{
			Hashtable json = MiniJSON.jsonDecode(text) as Hashtable;
			if (json == null)
			{
				return null;
			}
			JsonResponse response = new JsonResponse(json);
			response.Text = text;
			return response;
		}

		public string Text { get; private set; }
		public Hashtable Json { get; private set; }
		public int Id { get; private set; }
		public string Status { get; private set; }
		public string Message { get; private set; }
		public object Data { get; private set; }

		public Hashtable DataAsHashtable
		{
			get { return Data as Hashtable; }
		}

		public ArrayList DataAsArrayList
		{
			get { return Data as ArrayList; }
		}

		public bool IsSuccess
		{
			get { return Status == StatusSuccess; }
		}

		public List<JsonResponse> Children
		{
			get { return children; }
		}

		/// <summary>
		/// The handler of the request this child answers; set when the batch comes back.
		/// </summary>
		public CallbackHandler Handler { get; set; }

		/// <summary>
		/// Hands each child to its handler; children with no handler are skipped.
		/// </summary>
		public void ExecuteChildren()
		{
			foreach (JsonResponse child in children)
			{
				if (child.Handler != null)
				{
					child.Handler(child);
				}
			}
		}
	}
}
