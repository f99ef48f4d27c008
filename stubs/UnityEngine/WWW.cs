// Stand-in for the Unity engine: WWW, a web request done with real HTTP in the background.
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient();

        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        volatile bool done;
        byte[] data = new byte[0];
        string errorText;

        public WWW(string url) : this(url, null)
        {
        }

        // With post data (even empty) the request is a POST.
        public WWW(string url, byte[] postData)
        {
            HttpRequestMessage request;
            try
            {
                request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            }
            catch (Exception e)
            {
                errorText = e.Message;
                done = true;
                return;
            }
            if (postData != null)
            {
                request.Content = new ByteArrayContent(postData);
                request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
            }
            Task.Run(() => Fetch(request));
        }

        async Task Fetch(HttpRequestMessage request)
        {
            try
            {
                using (HttpResponseMessage response = await client.SendAsync(request, cancel.Token))
                {
                    data = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode)
                        errorText = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                errorText = e.Message;
            }
            finally
            {
                done = true;
            }
        }

        public bool isDone
        {
            get { return done; }
        }

        public string error
        {
            get { return done ? errorText : null; }
        }

        public byte[] bytes
        {
            // Before the request is done this gives an empty array with no message, where Unity's
            // WWW also logs an error for a URL that isn't a file URL; text below does the same
            // with an empty string.
            get { return done ? data : new byte[0]; }
        }

        public string text
        {
            get { return done ? Encoding.UTF8.GetString(data) : ""; }
        }

        public void Dispose()
        {
            cancel.Cancel();
        }
    }
}
