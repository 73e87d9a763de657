// Stand-in for the web platform: the requests of the live-classroom client (003), sent through its
// EOBrowser (one cookie session): the login, the user's info and school list, and for an account
// without a school its identities in organisations and their school-live teacher roles; the route
// of a school's live classes; a large file's upload grant; the update check's version file
// (WebClient, no login). From files beside the program:
//   identities.txt   account:roleCode:orgUserId[:schoolId]   (schoolId: the school where this
//                    organisation user has a school-live teacher role)
//   routes.txt       schoolId:routeCode   (1 the web conference, 2 the live SDK)
//   VersionInfo.xml  the published version: <VersionInfo><Version/><UpdateDate/><Changes/><DownloadFile/></VersionInfo>
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Web;
using Newtonsoft.Json.Linq;

namespace PlatformServer
{
    public partial class Platform
    {
        readonly List<string[]> identities = Records("identities.txt");
        readonly List<string[]> routes = Records("routes.txt");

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
            // updateVersionFileUrl, asked without the login cookie.
            if (method == "GET" && path == "/update/VersionInfo.xml")
            {
                string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VersionInfo.xml");
                if (!File.Exists(file))
                {
                    return 404;
                }
                answer = File.ReadAllText(file);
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
            // YhptUrl + /yhdh-pt/usernavigation/{userId}: the user's identities in organisations.
            if (method == "GET" && path.StartsWith("/yhdh-pt/usernavigation/"))
            {
                Account account = accounts.Values.FirstOrDefault(a => "/yhdh-pt/usernavigation/" + a.UserId == path);
                if (account == null)
                {
                    return 404;
                }
                answer = new JObject { { "identities", new JArray(identities.Where(i => i[0] == account.Name).Select(i => new JObject {
                    { "role", new JObject { { "code", i[1] } } }, { "orgUserInfo", new JObject { { "orgUserId", i[2] } } } })) } }.ToString();
                return 200;
            }
            // EduSchoolLiveUrl + /schoollive/teacherrole/search/teachers/schoollist?teacherIds=..: the
            // schools where these organisation users are school-live teachers.
            if (method == "GET" && path == "/schoollive/teacherrole/search/teachers/schoollist")
            {
                string[] teachers = context.Request.QueryString.GetValues("teacherIds") ?? new string[0];
                answer = new JArray(identities.Where(i => i[1] == "teacher" && i.Length > 3 && teachers.Contains(i[2]))
                    .Select(i => new JObject { { "teacherId", i[2] }, { "schoolId", i[3] } })).ToString();
                return 200;
            }
            // DpMstUrl + /vod/sts?fileName=: a grant to upload a large file to the OSS cloud store
            // (stubs/Aliyun.OSS keeps it under the bucket and the object key it names).
            if (method == "GET" && path == "/mst/vod/sts")
            {
                string key = "vod/" + DateTime.Now.ToString("yyyyMMdd") + "/" + Guid.NewGuid().ToString("N") + Path.GetExtension(context.Request.QueryString["fileName"]);
                answer = new JObject { { "bucketName", "standin-vod" }, { "endpointName", "cn-hangzhou" }, { "fileName", key }, { "stsTokenDTO", new JObject {
                    { "accessKeyId", "STS." + Guid.NewGuid().ToString("N") }, { "accessKeySecret", Guid.NewGuid().ToString("N") }, { "securityToken", Guid.NewGuid().ToString("N") } } } }.ToString();
                return 200;
            }
            // XlglUrl + /lectureroutes/{schoolId}: the school's route, {route: {code}}.
            if (method == "GET" && path.StartsWith("/lectureroutes/"))
            {
                string[] route = routes.FirstOrDefault(r => "/lectureroutes/" + r[0] == path);
                if (route == null)
                {
                    return 404;
                }
                answer = new JObject { { "route", new JObject { { "code", int.Parse(route[1]) } } } }.ToString();
                return 200;
            }
            return 404;
        }
    }
}
