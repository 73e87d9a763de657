// Stand-in for the web platform the client and the add-in talk to. It listens on 127.0.0.1 on the
// port given first on the command line and answers only the requests their jobs make, from what it
// is sent and what it stored. Each further argument adds an account: name:password[:schoolId].
//   PlatformServer 8090 teacher:secret:12
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace PlatformServer
{
    public class Account
    {
        public int UserId;
        public string Name;
        public string Password;
        public string SchoolId;
    }

    public partial class Platform
    {
        readonly HttpListener listener = new HttpListener();
        readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
        readonly Dictionary<string, Account> sessions = new Dictionary<string, Account>();

        public Platform(int port, IEnumerable<string> accountArgs)
        {
            foreach (var arg in accountArgs.Concat(FileUsers()))
            {
                var parts = arg.Split(':');
                accounts[parts[0]] = new Account
                {
                    UserId = accounts.Count + 1,
                    Name = parts[0],
                    Password = parts[1],
                    SchoolId = parts.Length > 2 ? parts[2] : null
                };
            }
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public static void Main(string[] args)
        {
            var platform = new Platform(int.Parse(args[0]), new List<string>(args).GetRange(1, args.Length - 1));
            platform.Start();
            Console.WriteLine("listening on 127.0.0.1:" + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); }
                    catch (Exception) { return; }
                    // An answer the listener already closed ends only its own request (see Serve).
                    ThreadPool.QueueUserWorkItem(_ => { try { Serve(context); } catch (ObjectDisposedException) { } });
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        void Serve(HttpListenerContext context)
        {
            // Mono's listener answers a POST or PUT without Content-Length with 411 itself and closes
            // the answer: this throws then, before the request does anything.
            context.Response.StatusCode = 200;
            var request = context.Request;
            var raw = new MemoryStream();
            request.InputStream.CopyTo(raw);
            string body = Encoding.UTF8.GetString(raw.ToArray());
            Account user = null;
            var cookie = request.Cookies["SESSION"];
            if (cookie != null) lock (sessions) sessions.TryGetValue(cookie.Value, out user);
            if (AnswerAddin(context, raw.ToArray(), user)) return;

            int status = 404;
            string answer = "";
            try
            {
                // A path with "//" is taken as with one slash, as common web servers do.
                string path = Regex.Replace(request.Url.AbsolutePath, "//+", "/");
                status = AnswerClient(context, request.HttpMethod, path, body, user, ref answer);
            }
            catch (Exception e)
            {
                status = 500;
                answer = e.Message;
            }
            var bytes = Encoding.UTF8.GetBytes(answer);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
