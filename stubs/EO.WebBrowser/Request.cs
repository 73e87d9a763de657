// Stand-in for the EO.WebBrowser engine: loading a request into a WebView. The request really goes
// out through the framework's HTTP client; every WebView shares one cookie store, as the views of
// one browser engine do, so a login cookie is sent with every later request.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace EO.WebBrowser
{
    public class Request
    {
        public Request(string url)
        {
            Url = url;
            Method = "GET";
            Headers = new NameValueCollection();
            PostData = new PostData();
        }

        public string Url { get; private set; }

        public string Method { get; set; }

        public string ContentType { get; set; }

        public NameValueCollection Headers { get; private set; }

        public PostData PostData { get; private set; }
    }

    public class PostData
    {
        internal readonly List<KeyValuePair<string, string>> Values = new List<KeyValuePair<string, string>>();
        internal readonly List<PostDataItem> Items = new List<PostDataItem>();

        public void AddValue(string name, string value)
        {
            Values.Add(new KeyValuePair<string, string>(name, value));
        }

        public void Add(PostDataItem item)
        {
            Items.Add(item);
        }
    }

    public class PostDataItem
    {
        public PostDataItem(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; private set; }
    }

    public class NavigationTask
    {
        readonly ManualResetEvent done = new ManualResetEvent(false);

        internal NavigationTask(WebView webView)
        {
            WebView = webView;
        }

        public WebView WebView { get; private set; }

        public int HttpStatusCode { get; internal set; }

        public bool WaitOne()
        {
            return done.WaitOne();
        }

        public bool WaitOne(int millisecondsTimeout)
        {
            return done.WaitOne(millisecondsTimeout);
        }

        internal void Complete()
        {
            done.Set();
        }
    }

    public partial class WebView
    {
        static readonly HttpClient http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });

        NavigationTask currentTask;
        string text = "";

        /// <summary>Sends the request; the task completes when the whole response has arrived.</summary>
        public object LoadRequest(Request request)
        {
            var message = new HttpRequestMessage(new HttpMethod(request.Method.ToUpperInvariant()), request.Url);
            if (message.Method != HttpMethod.Get && message.Method != HttpMethod.Head)
            {
                var body = new MemoryStream();
                if (request.PostData.Values.Count > 0)
                {
                    new FormUrlEncodedContent(request.PostData.Values).CopyToAsync(body).Wait();
                }
                foreach (var item in request.PostData.Items)
                {
                    body.Write(item.Data, 0, item.Data.Length);
                }
                message.Content = new ByteArrayContent(body.ToArray());
                if (request.PostData.Values.Count > 0)
                {
                    message.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                }
            }
            if (request.ContentType != null)
            {
                request.Headers["Content-Type"] = request.ContentType;
            }
            foreach (string name in request.Headers)
            {
                if (!message.Headers.TryAddWithoutValidation(name, request.Headers[name]) && message.Content != null)
                {
                    message.Content.Headers.Remove(name);
                    message.Content.Headers.TryAddWithoutValidation(name, request.Headers[name]);
                }
            }

            var task = new NavigationTask(this);
            lock (this) currentTask = task;
            Task.Run(() =>
            {
                string body = "";
                try
                {
                    using (var response = http.SendAsync(message).Result)
                    {
                        task.HttpStatusCode = (int)response.StatusCode;
                        body = response.Content.ReadAsStringAsync().Result;
                    }
                }
                catch (Exception)
                {
                    // A request that throws leaves status 0 and an empty page. This stub raises no
                    // LoadFailed event, which the engine raises when a load fails.
                    task.HttpStatusCode = 0;
                }
                // A later load replaces the page of an earlier one that is still running.
                lock (this) if (currentTask == task) text = body;
                task.Complete();
            });
            return task;
        }

        /// <summary>The text of the page last loaded.</summary>
        public string GetText()
        {
            // GetText here gives the raw body of the last response, markup included, or an empty
            // string after a failed load. The engine's GetText gives the text of the rendered
            // page.
            lock (this) return text;
        }
    }
}
