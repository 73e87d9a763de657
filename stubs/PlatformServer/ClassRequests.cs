// Stand-in for the web platform: what the live class asks about its class time, after the login.
// The class times (large/small "live", "onevone", "schoollive") with their status (1 not begun,
// 2 begun, 3 ended; school live INIT, DOING, CLOSED) that begun/begin and finished move on (a
// school-live teacher finishes through the live address, which finishes the school-live class time
// of that id when there is no live one); the students of a course; the web conference's rooms per
// class time and course type (ZjysHyglUrl + /rooms) and its error log (/log). Class times and
// students come from files beside the program:
//   classtimes.txt  kind:classtimeId:courseId:teacher:start[:assistant]   (teacher, assistant: account
//                   names; start yyyyMMddHHmm, local time); a one-to-one's student is its course's first
//   students.txt    courseId:userId:name
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace PlatformServer
{
    public partial class Platform
    {
        class ClassTime
        {
            public string Kind, Id, CourseId, Teacher, Assistant;
            public long Start;
            public int Status = 1;
        }

        readonly List<ClassTime> classTimes = Records("classtimes.txt").Select(f => new ClassTime
        {
            Kind = f[0], Id = f[1], CourseId = f[2], Teacher = f[3], Assistant = f.Length > 5 ? f[5] : null,
            Start = Millis(DateTime.ParseExact(f[4], "yyyyMMddHHmm", CultureInfo.InvariantCulture))
        }).ToList();
        readonly List<string[]> students = Records("students.txt");
        // The conference rooms, by "classtimeId/courseType".
        readonly Dictionary<string, JObject> conferences = new Dictionary<string, JObject>();
        readonly Random pins = new Random();

        /// <summary>The lines of a file beside the program, split at ':'; none without the file.</summary>
        static List<string[]> Records(string name)
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
            return (File.Exists(file) ? File.ReadAllLines(file) : new string[0]).Where(l => l.Trim() != "").Select(l => l.Trim().Split(':')).ToList();
        }

        static long Millis(DateTime time)
        {
            return (long)(time.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
        }

        JArray Students(string courseId)
        {
            return new JArray(students.Where(s => s[0] == courseId).Select(s => new JObject { { "userId", long.Parse(s[1]) }, { "name", s[2] } }));
        }

        /// <summary>The teacher, by the name of his account.</summary>
        JObject Teacher(string name)
        {
            Account account = accounts[name];
            return new JObject { { "id", account.UserId }, { "name", account.Name }, { "account", account.Name } };
        }

        /// <summary>The class time as its kind's address gives it.</summary>
        JObject Answer(ClassTime time)
        {
            if (time.Kind == "onevone")
            {
                JToken student = Students(time.CourseId).First();
                return new JObject { { "id", time.Id }, { "oneVOneTeacher", Teacher(time.Teacher) }, { "fromTime", time.Start }, { "status", new JObject { { "code", time.Status } } },
                    { "oneVOneStudent", student } };
            }
            if (time.Kind == "schoollive")
            {
                // The school-live teacher is known by his organisation user id (identities.txt), if he has one.
                string org = identities.Where(i => i[0] == time.Teacher && i[1] == "teacher").Select(i => i[2]).FirstOrDefault();
                return new JObject { { "id", time.Id }, { "teacherId", org != null ? int.Parse(org) : Teacher(time.Teacher)["id"] }, { "teacherName", time.Teacher }, { "startTime", time.Start },
                    { "status", new[] { "INIT", "DOING", "CLOSED" }[time.Status - 1] } };
            }
            var live = new JObject { { "id", time.Id }, { "teacher", Teacher(time.Teacher) }, { "liveCourse", new JObject { { "id", int.Parse(time.CourseId) } } },
                { "fromTime", time.Start }, { "liveClassTimeStatus", new JObject { { "code", time.Status } } } };
            if (time.Assistant != null)
            {
                live["assistantTeacher"] = new JObject { { "id", accounts[time.Assistant].UserId.ToString() }, { "name", time.Assistant } };
            }
            return live;
        }

        /// <summary>The answer's status, or 0 when the request is not about a class time.</summary>
        int AnswerClass(string method, string path, NameValueCollection query, string body, ref string answer)
        {
            // "/wxs/12/live/classtimes/1001/begun" gives "", "wxs", "12", "live", "classtimes", "1001", "begun".
            string[] part = path.Split('/');
            string kind = null, id = null, step = null;
            if (part.Length >= 6 && part[1] == "wxs" && (part[3] == "live" || part[3] == "onevone") && part[4] == "classtimes")
            {
                kind = part[3];
                id = part[5];
                step = part.Length == 7 ? part[6] : part.Length == 6 ? "" : null;
            }
            if (path == "/schoollive/classtime" || path == "/schoollive/classtime/begin")
            {
                kind = "schoollive";
                id = query["id"];
                step = path.EndsWith("/begin") ? "begun" : "";
            }
            if (path == "/schoollive/classtime/search/studentlist")
            {
                kind = "schoollive";
                id = query["classtimeId"];
                step = "students";
            }
            lock (classTimes)
            {
                if (kind != null)
                {
                    ClassTime time = classTimes.FirstOrDefault(t => t.Kind == kind && t.Id == id)
                        ?? (kind == "live" && step == "finished" ? classTimes.FirstOrDefault(t => t.Kind == "schoollive" && t.Id == id) : null);
                    if (time == null)
                    {
                        return 404;
                    }
                    if (method == "GET" && step == "students")
                    {
                        answer = new JArray(Students(time.CourseId).Select(s => new JObject { { "studentId", s["userId"] }, { "name", s["name"] } })).ToString();
                        return 200;
                    }
                    if (method == "PUT" && step == "begun" && time.Status == 1)
                    {
                        time.Status = 2;
                    }
                    if (method == "PUT" && step == "finished")
                    {
                        time.Status = 3;
                    }
                    if (method == "GET" && step == "" || method == "PUT" && (step == "begun" || step == "finished"))
                    {
                        answer = Answer(time).ToString();
                        return 200;
                    }
                    return 404;
                }
                // A page of a course's students: {content: [{userId, name}]}, empty past the end.
                if (method == "GET" && part.Length == 5 && part[1] == "wxs" && part[3] == "live" && part[4] == "allstudents")
                {
                    int size = int.Parse(query["pagesize"]);
                    answer = new JObject { { "content", new JArray(Students(query["livecourseid"]).Skip(int.Parse(query["pagenum"]) * size).Take(size)) } }.ToString();
                    return 200;
                }
                // The web conference's room of a class time and course type: {classtimeInfo:
                // {classtimeId, courseType, maxNumber}} makes it (once), the query asks for it.
                if (path == "/zjys/rooms")
                {
                    JObject info = method == "POST" ? (JObject)JObject.Parse(body)["classtimeInfo"]
                        : new JObject { { "classtimeId", query["classtimeId"] }, { "courseType", query["courseType"] } };
                    string key = info["classtimeId"] + "/" + info["courseType"];
                    JObject conference;
                    if (method == "POST" && !conferences.ContainsKey(key))
                    {
                        conferences[key] = new JObject { { "classtimeInfo", info }, { "conferenceInfo", new JObject {
                            { "sipkey", (1000001 + conferences.Count).ToString() }, { "hostPin", pins.Next(100000, 1000000).ToString() }, { "guestPin", pins.Next(100000, 1000000).ToString() } } } };
                        answer = conferences[key].ToString();
                        return 201;
                    }
                    if (!conferences.TryGetValue(key, out conference))
                    {
                        return 404;
                    }
                    answer = conference.ToString();
                    return 200;
                }
            }
            // The conference's error log, per conference room: {message, roomId (its sipkey), userId}.
            if (method == "POST" && path == "/zjys/log")
            {
                JObject error = JObject.Parse(body);
                lock (rooms) Kept("log/" + error["roomId"]).Add(error);
                answer = new JObject { { "status", 0 } }.ToString();
                return 201;
            }
            return 0;
        }
    }
}
