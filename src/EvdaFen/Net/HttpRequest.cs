using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace EvdaFen.Net
{
	/// <summary>
	/// One request to the game's server, and the connection state shared by all of them. Send
	/// returns at once; the complete handler runs on a worker thread when the answer is read or
	/// the request failed.
	/// </summary>
	public class HttpRequest
	{
		public delegate void CompleteHandler(HttpRequest request);

		/// <summary>
		/// Base address of the game's server, e.g. "http://127.0.0.1:8080/". Set from the
		/// application details before the first request.
		/// </summary>
		public static string ServerUrl;

		/// <summary>
		/// Seconds the connection test waits for the server.
		/// </summary>
		public static float ConnectionTestTimeout = 5f;

		/// <summary>
		/// Raised when the server becomes reachable after it was not.
		/// </summary>
		public static event Action OnInternetConnectionAvailable;

		private static volatile bool isInternetConnectionAvailable;
		private static readonly List<Http.Request> activeRequests = new List<Http.Request>();
		private static int generation;

		public static bool IsInternetConnectionAvailable
		{
			get { return isInternetConnectionAvailable; }
		}

		public static void Init()
		{
			TestInternetConnection();
		}

		/// <summary>
		/// Aborts the requests in flight (their handlers are not called) and forgets the
		/// listeners, which belong to the objects being torn down.
		/// </summary>
		public static void Reset()
		{
			lock (activeRequests)
			{
				generation++;
				foreach (Http.Request request in activeRequests)
				{
					request.Abort();
				}
				activeRequests.Clear();
			}
			OnInternetConnectionAvailable = null;
		}

		/// <summary>
		/// Asks the server once and waits for the answer, so IsInternetConnectionAvailable is
		/// current when this returns.
		/// </summary>
		public static void TestInternetConnection()
		{
			bool available = false;
			if (!string.IsNullOrEmpty(ServerUrl))
			{
				try
				{
					Http.Request request = new Http.Request("GET", ServerUrl);
					request.timeout = ConnectionTestTimeout;
					ManualResetEvent done = new ManualResetEvent(false);
					request.Send(r => done.Set());
					done.WaitOne();
					available = request.exception == null;
				}
				catch (UriFormatException)
				{
					available = false;
				}
			}
			SetInternetConnectionAvailable(available);
		}

		private static void SetInternetConnectionAvailable(bool available)
		{
			bool becameAvailable = available && !isInternetConnectionAvailable;
			isInternetConnectionAvailable = available;
			if (becameAvailable)
			{
				Action handler = OnInternetConnectionAvailable;
				if (handler != null)
				{
					handler();
				}
			}
		}

		/// <summary>
		/// The server address with the path after it, one '/' between them.
		/// </summary>
		public static string ServerPath(string path)
		{
			string baseUrl = ServerUrl ?? string.Empty;
			return baseUrl.TrimEnd('/') + "/" + path.TrimStart('/');
		}

		public string Url { get; private set; }
		public HttpRequestMethod Method { get; private set; }
		public byte[] Data { get; private set; }
		public Hashtable Headers { get; private set; }

		public bool IsDone { get; private set; }
		/// <summary>
		/// 0 when no answer came.
		/// </summary>
		public int StatusCode { get; private set; }
		/// <summary>
		/// Null on success; the reason otherwise, including an error status.
		/// </summary>
		public string Error { get; private set; }
		public byte[] Bytes { get; private set; }

		public string Text
		{
			get { return Bytes == null ? null : System.Text.Encoding.UTF8.GetString(Bytes); }
		}

		public HttpRequest(string url) : this(url, HttpRequestMethod.Get, null, null)
		{
		}

		public HttpRequest(string url, WWWForm_Replacement form) : this(url, HttpRequestMethod.Post, form.data, form.headers)
		{
		}

		public HttpRequest(string url, HttpRequestMethod method, byte[] data, Hashtable headers)
		{
			Url = url;
			Method = method;
			Data = data;
			Headers = headers ?? new Hashtable();
		}

		public void Send(CompleteHandler completeHandler)
		{
			Http.Request request;
			try
			{
				request = new Http.Request(Method == HttpRequestMethod.Post ? "POST" : "GET", Url, Method == HttpRequestMethod.Post ? (Data ?? new byte[0]) : null);
			}
			catch (UriFormatException e)
			{
				Finish(null, "Bad server address '" + Url + "': " + e.Message, completeHandler);
				return;
			}
			foreach (DictionaryEntry header in Headers)
			{
				request.SetHeader(header.Key.ToString(), header.Value.ToString());
			}
			string cookie = HttpCookie.ToHeader();
			if (cookie != null)
			{
				request.SetHeader("Cookie", cookie);
			}

			int sentGeneration;
			lock (activeRequests)
			{
				sentGeneration = generation;
				activeRequests.Add(request);
			}
			request.Send(r =>
			{
				lock (activeRequests)
				{
					// A reset in between drops the answer.
					if (sentGeneration != generation)
					{
						return;
					}
					activeRequests.Remove(r);
				}
				Finish(r, null, completeHandler);
			});
		}

		private void Finish(Http.Request request, string error, CompleteHandler completeHandler)
		{
			if (request != null)
			{
				if (request.exception != null)
				{
					error = request.exception.Message;
					SetInternetConnectionAvailable(false);
				}
				else
				{
					StatusCode = request.response.status;
					Bytes = request.response.bytes;
					foreach (string setCookie in request.response.GetHeaders("Set-Cookie"))
					{
						HttpCookie.FromHeader(setCookie);
					}
					if (StatusCode < 200 || StatusCode >= 300)
					{
						error = "HTTP " + StatusCode + " " + request.response.message;
					}
					SetInternetConnectionAvailable(true);
				}
			}
			Error = error;
			IsDone = true;
			if (completeHandler != null)
			{
				completeHandler(this);
			}
		}
	}
}
