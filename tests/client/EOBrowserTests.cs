using FenneNex;
using System.Collections.Generic;
using Xunit;

namespace Tests.client
{
    // EOBrowser is the client's HTTP client: every platform call goes through it, and the session
    // cookie of the login must be sent with every later call.
    public class EOBrowserTests
    {
        static Dictionary<string, string> Login(string password)
        {
            return new Dictionary<string, string> { { "username", "teacher" }, { "password", password }, { "loginFrom", "solrevex_clent" } };
        }

        [Fact]
        public void LoginCookieIsSentWithLaterCalls()
        {
            string url;
            var platform = Platform.Start(out url, "teacher:secret:12");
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
