// Stand-in for the web platform: the requests of the live-classroom client (003), sent through its
// EOBrowser (one cookie session): the login, the user's info and school list.
using System;
using System.Collections.Specialized;
using System.Net;
using System.Web;
using Newtonsoft.Json.Linq;

namespace PlatformServer
{
    public partial class Platform
    {
        int AnswerClient(HttpListenerContext context, string method, string path, string body, Account user, ref string answer)
        {
            // AuthUrl, OAuthUrl (云海) and WenshanOAuthUrl (文山): form fields username, password.
            if (method == "POST" && (path == "/auth/login" || path == "/oauth/login" || path == "/wenshan/login"))
            {
                NameValueCollection form = HttpUtility.ParseQueryString(body);
                Account account;
                if (form["username"] == null || !accounts.TryGetValue(form["username"], out account) || account.Password != form["password"])
                {
                    return 401;
                }
                string session = Guid.NewGuid().ToString("N");
                lock (sessions) sessions[session] = account;
                context.Response.AppendHeader("Set-Cookie", "SESSION=" + session + "; Path=/; HttpOnly");
                answer = "{}";
                return 200;
            }
            int live = AnswerLive(method, path, context.Request.QueryString, body, ref answer);
            if (live != 0)
            {
                return live;
            }
            if (user == null)
            {
                return 401;
            }
            int classes = AnswerClass(method, path, context.Request.QueryString, body, ref answer);
            if (classes != 0)
            {
                return classes;
            }
            // UserInfoUrl
            if (method == "GET" && path == "/users/me")
            {
                answer = new JObject { { "userId", user.UserId }, { "petName", user.Name }, { "nickName", user.Name } }.ToString();
                return 200;
            }
            // WXryglUrl + /wxs/users/list: the schools the user works for.
            if (method == "GET" && path == "/wxs/users/list")
            {
                var list = new JArray();
                if (user.SchoolId != null) list.Add(new JObject { { "onlineSchool", new JObject { { "id", user.SchoolId } } } });
                answer = list.ToString();
                return 200;
            }
            return 404;
        }
    }
}
