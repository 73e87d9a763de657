using FenneNex;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace Tests.client
{
    // EOBrowser is the client's HTTP client: every platform call goes through it, and the session
    // cookie of the login must be sent with every later call.
    public class EOBrowserTests
    {
        static PlatformServer.Platform StartPlatform(out string url)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var platform = new PlatformServer.Platform(port, new[] { "teacher:secret:12" });
            platform.Start();
            url = "http://127.0.0.1:" + port;
            return platform;
        }

        static Dictionary<string, string> Login(string password)
        {
            return new Dictionary<string, string> { { "username", "teacher" }, { "password", password }, { "loginFrom", "solrevex_clent" } };
        }

        [Fact]
        public void LoginCookieIsSentWithLaterCalls()
        {
            string url;
            var platform = StartPlatform(out url);
            try
            {
                var eoBrowser = new EOBrowser();

                Assert.Equal(401, eoBrowser.Post(url + "/auth/login", Login("wrong"), 1).Status);
                Assert.Null(eoBrowser.GetAsJson(url + "/users/me"));

                Assert.Equal(200, eoBrowser.Post(url + "/auth/login", Login("secret"), 1).Status);
                Assert.Equal("teacher", (string)eoBrowser.GetAsJson(url + "/users/me")["petName"]);
                Assert.Equal("12", (string)eoBrowser.GetAsJsonArray(url + "/wxs/users/list")[0]["onlineSchool"]["id"]);
            }
            finally
            {
                platform.Stop();
            }
        }
    }
}
