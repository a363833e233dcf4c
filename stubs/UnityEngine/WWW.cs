// Stand-in for Unity's WWW and WWWForm: the request runs in the background with HttpClient; error
// is null on 2xx, else "<code> <reason>" (the body still in bytes/text) or the failure's message.
// file:// reads a file. With http_proxy set every request goes through it, https sent as http.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public partial class WWWForm
    {
        /// <summary>
        /// Each request runs on a thread-pool task and is counted in Runtime.pendingIO while in
        /// flight; isDone turns true when it ends, whether it succeeded or failed.
        /// </summary>
        readonly StringBuilder body = new StringBuilder();

        public void AddField(string fieldName, string value)
        {
            if (body.Length > 0) body.Append('&');
            body.Append(Uri.EscapeDataString(fieldName)).Append('=').Append(Uri.EscapeDataString(value ?? string.Empty));
        }

        public byte[] data => Encoding.UTF8.GetBytes(body.ToString());
        public Dictionary<string, string> headers => new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };
    }

    public partial class WWW : IDisposable
    {
        static HttpClient client;
        static string clientProxy;
        static string Proxy => Environment.GetEnvironmentVariable("http_proxy") ?? Environment.GetEnvironmentVariable("HTTP_PROXY");

        public string url { get; private set; }
        public bool isDone => done;
        public string error { get; private set; }
        public byte[] bytes { get; private set; } = new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);
        volatile bool done;

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            Interlocked.Increment(ref Runtime.pendingIO);
            Task.Run(() => Fetch(postData, headers));
        }

        static HttpClient Client
        {
            get
            {
                if (client == null || clientProxy != Proxy)
                {
                    clientProxy = Proxy;
                    var handler = new HttpClientHandler { UseProxy = Proxy != null, Proxy = Proxy != null ? new WebProxy(Proxy) : null };
                    client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(30) };
                }
                return client;
            }
        }

        async Task Fetch(byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                if (url.StartsWith("file://"))
                {
                    bytes = File.ReadAllBytes(url.Substring("file://".Length));
                    return;
                }
                string target = Proxy != null && url.StartsWith("https://") ? "http://" + url.Substring("https://".Length) : url;
                var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, target);
                if (postData != null) request.Content = new ByteArrayContent(postData);
                foreach (var h in headers ?? new Dictionary<string, string>())
                {
                    if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value)) request.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                using (HttpResponseMessage response = await Client.SendAsync(request))
                {
                    bytes = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = e.InnerException?.Message ?? e.Message;
            }
            finally
            {
                done = true;
                Interlocked.Decrement(ref Runtime.pendingIO);
            }
        }

        // Unity gives a small placeholder texture when the bytes are not an image.
        public Texture2D texture
        {
            get
            {
                var tex = new Texture2D(8, 8);
                LoadImageIntoTexture(tex);
                return tex;
            }
        }

        public void LoadImageIntoTexture(Texture2D tex) => tex.LoadImage(bytes);

        /// <summary>
        /// Dispose does nothing here, so the request keeps running, while Unity's Dispose aborts a
        /// download still in progress.
        /// </summary>
        public void Dispose() { }
    }
}
