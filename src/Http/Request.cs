/*
 * Runs one HTTP request per Request object on a thread-pool task and gathers the whole answer into
 * a Response. Send builds a request message from method, uri, bytes and headers, passes it to one
 * of two shared clients, records status and headers once they arrive, then copies the body in
 * chunks. Timeout and Abort both cancel through one token, and a cancelled request ends with an
 * HttpException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Http
{
	/// <summary>
	/// One HTTP request. Send starts it in the background; isDone turns true once the whole body
	/// is read or the request failed, and exception then tells which.
	/// </summary>
	public class Request {
		/// <summary>
		/// Shared by every request; decompression is fixed per handler, so each setting of
		/// acceptGzip needs its own client.
		/// </summary>
		static readonly HttpClient gzipClient = CreateClient (true);
		static readonly HttpClient plainClient = CreateClient (false);

		public string method = "GET";
		public Uri uri;
		public byte[] bytes;
		public bool acceptGzip = true;
		/// <summary>
		/// Seconds before the request gives up; 0 waits for ever.
		/// </summary>
		public float timeout = 0;
		public Response response = null;
		public Exception exception = null;
		public RequestState state = RequestState.Waiting;

		/// <summary>
		/// Keys ignore case, so setting content-type after Content-Type replaces the earlier value.
		/// </summary>
		Dictionary<string, string> headers = new Dictionary<string, string> (StringComparer.OrdinalIgnoreCase);
		CancellationTokenSource cancellation;
		volatile bool isDoneFlag = false;

		public Request (string method, string uri) {
			this.method = method;
			this.uri = new Uri (uri);
		}

		public Request (string method, string uri, byte[] bytes) : this (method, uri) {
			this.bytes = bytes;
		}

		public bool isDone {
			get { return isDoneFlag; }
		}

		public void SetHeader (string name, string value) {
			headers[name] = value;
		}

		public string GetHeader (string name) {
			string value;
			return headers.TryGetValue (name, out value) ? value : "";
		}

		public void Send () {
			Send (null);
		}

		/// <summary>
		/// The callback runs on the worker thread that read the answer, once, whether the request
		/// succeeded or not.
		/// </summary>
		public void Send (Action<Request> callback) {
			// Refuses a request whose state has already moved past Waiting.
			if (state != RequestState.Waiting)
				throw new HttpException ("Request has already been sent");
			response = new Response ();
			cancellation = new CancellationTokenSource ();
			// A timeout of zero or less sets no deadline, and the clients' own timeout is
			// infinite, so such a request waits until Abort.
			if (timeout > 0)
				cancellation.CancelAfter (TimeSpan.FromSeconds (timeout));
			Task.Run (async () => {
				try {
					await Run (cancellation.Token);
				} catch (OperationCanceledException) {
					exception = new HttpException ("Request aborted or timed out: " + uri);
				} catch (Exception e) {
					exception = e;
				}
				// isDone is set after exception and response are filled, so a poller that sees it
				// true reads finished values; HTTP error statuses do not throw and leave exception
				// null.
				state = RequestState.Done;
				isDoneFlag = true;
				if (callback != null)
					callback (this);
			});
		}

		public void Abort () {
			if (cancellation != null)
				cancellation.Cancel ();
		}

		async Task Run (CancellationToken token) {
			using (HttpRequestMessage message = new HttpRequestMessage (new HttpMethod (method), uri)) {
				if (bytes != null)
					message.Content = new ByteArrayContent (bytes);
				foreach (KeyValuePair<string, string> h in headers) {
					// Headers the request refuses, such as Content-Type, go on the content
					// instead; a request without a body gets an empty one to carry them.
					if (!message.Headers.TryAddWithoutValidation (h.Key, h.Value)) {
						if (message.Content == null)
							message.Content = new ByteArrayContent (new byte[0]);
						message.Content.Headers.Remove (h.Key);
						message.Content.Headers.TryAddWithoutValidation (h.Key, h.Value);
					}
				}
				HttpClient client = acceptGzip ? gzipClient : plainClient;
				// ResponseHeadersRead makes the call return once the headers are in, so status and
				// ContentLength are visible before the body finishes.
				using (HttpResponseMessage answer = await client.SendAsync (message, HttpCompletionOption.ResponseHeadersRead, token)) {
					state = RequestState.Reading;
					response.status = (int)answer.StatusCode;
					response.message = answer.ReasonPhrase;
					foreach (KeyValuePair<string, IEnumerable<string>> h in answer.Headers)
						foreach (string v in h.Value)
							response.AddHeader (h.Key, v);
					foreach (KeyValuePair<string, IEnumerable<string>> h in answer.Content.Headers)
						foreach (string v in h.Value)
							response.AddHeader (h.Key, v);
					response.ContentLength = answer.Content.Headers.ContentLength ?? -1;

					using (Stream stream = await answer.Content.ReadAsStreamAsync (token))
					using (MemoryStream body = new MemoryStream ()) {
						byte[] buffer = new byte[81920];
						int read;
						while ((read = await stream.ReadAsync (buffer, 0, buffer.Length, token)) > 0) {
							body.Write (buffer, 0, read);
							response.Downloaded = body.Length;
						}
						response.bytes = body.ToArray ();
					}
				}
			}
		}

		static HttpClient CreateClient (bool gzip) {
			HttpClientHandler handler = new HttpClientHandler ();
			handler.AutomaticDecompression = gzip ? DecompressionMethods.GZip : DecompressionMethods.None;
			// Without cookies, a Set-Cookie answer stays a plain header and is not sent back by
			// later requests.
			handler.UseCookies = false;
			HttpClient c = new HttpClient (handler);
			c.Timeout = Timeout.InfiniteTimeSpan;
			return c;
		}
	}
}
