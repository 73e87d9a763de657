// Stand-in for the web platform: the live classroom's requests to ZBfwUrl + /mstliveclassroom (the
// service settings, the users' live signatures, the rooms as the live class creates, asks for, joins,
// beats and closes them, their IM history and groups and recordings) and ZBfwUrl + /liveLessonSummary
// (the lesson summaries of a room). Like the rooms, they need no login.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace PlatformServer
{
    public partial class Platform
    {
        readonly Dictionary<long, JObject> rooms = new Dictionary<long, JObject>();
        // What the class sends, kept per room under "kind/room": IM records and groups, recordings,
        // lesson summaries, the conference error log.
        readonly Dictionary<string, JArray> kept = new Dictionary<string, JArray>();
        int lastSummaryId;

        // The stand-in's own service settings; accessKeySecret also signs the users' live signatures.
        static readonly JObject serverConfig = new JObject
        {
            { "appId", "1400000001" }, { "bizid", "10001" }, { "liveAppId", "1250000001" }, { "sig", "standin-sig" },
            { "accessKeyId", "standin-key" }, { "accessKeySecret", "standin-secret" }, { "domain", "standin" }
        };

        /// <summary>The list kept under this key, made empty on first use.</summary>
        JArray Kept(string key)
        {
            JArray list;
            if (!kept.TryGetValue(key, out list)) kept[key] = list = new JArray();
            return list;
        }

        /// <summary>The answer's status, or 0 when the request is not a room request.</summary>
        int AnswerLive(string method, string path, NameValueCollection query, string body, ref string answer)
        {
            const string mng = "/mstliveclassroom/room/mng";
            long now = Millis(DateTime.UtcNow);
            // "/mstliveclassroom/heartbeat/12340/1" gives "", "mstliveclassroom", "heartbeat", "12340", "1".
            string[] part = path.Split('/');
            lock (rooms)
            {
                // The teacher opens the room: {roomId, schoolId, serviceType, courseId, teacherId}.
                // Opened again (after a close or a new start), it keeps its creation time and members.
                if (method == "POST" && path == mng)
                {
                    JObject room = JObject.Parse(body), old;
                    if (rooms.TryGetValue((long)room["roomId"], out old))
                    {
                        old.Merge(room);
                        room = old;
                    }
                    else
                    {
                        room["createTime"] = now;
                        room["recordingStatus"] = 0;
                        room["members"] = new JArray();
                    }
                    room["status"] = "Created";
                    room["definition"] = 1;
                    room["lastUpdateTime"] = now;
                    rooms[(long)room["roomId"]] = room;
                    answer = new JObject { { "roomId", room["roomId"] }, { "currentTime", now }, { "definition", room["definition"] } }.ToString();
                    return 201;
                }
                long roomId;
                if (method == "GET" && path.StartsWith(mng + "/") && long.TryParse(path.Substring(mng.Length + 1), out roomId))
                {
                    JObject room;
                    answer = rooms.TryGetValue(roomId, out room)
                        ? new JObject { { "status", room["status"] }, { "serviceType", room["serviceType"] }, { "definition", room["definition"] }, { "currentTime", now },
                            { "createTime", room["createTime"] }, { "lastUpdateTime", room["lastUpdateTime"] }, { "recordingStatus", room["recordingStatus"] } }.ToString()
                        : new JObject { { "status", "None" } }.ToString();
                    return 200;
                }
                if (method == "GET" && path == "/mstliveclassroom/serverconfig")
                {
                    answer = serverConfig.ToString();
                    return 200;
                }
                // The user's live (and IM) signature.
                if (method == "POST" && part.Length == 5 && path.StartsWith("/mstliveclassroom/account/userlivesig/"))
                {
                    using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes((string)serverConfig["accessKeySecret"])))
                    {
                        string sig = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(serverConfig["appId"] + ":" + part[4])));
                        answer = new JObject { { "result", sig } }.ToString();
                    }
                    return 201;
                }
                // IM history of a room, sent by its teacher on leaving: {roomId, msgList}.
                if (method == "POST" && path == "/mstliveclassroom/imrecord")
                {
                    JObject record = JObject.Parse(body);
                    foreach (var message in record["msgList"]) Kept("imrecord/" + record["roomId"]).Add(message);
                    answer = new JObject { { "status", 0 } }.ToString();
                    return 201;
                }
                // The IM group of a room (made once; the teacher's and the assistant's page both ask).
                if (method == "POST" && part.Length == 4 && path.StartsWith("/mstliveclassroom/imgroup/"))
                {
                    JArray groups = Kept("imgroup/" + part[3]);
                    if (groups.Count == 0) groups.Add(new JObject { { "groupId", part[3] }, { "createTime", now } });
                    answer = groups[0].ToString();
                    return 201;
                }
                // A recording of a room: {roomId, videoName, ossUrl, startTime}; the room is recording.
                if (method == "POST" && path == "/mstliveclassroom/videorecord/client")
                {
                    JObject video = JObject.Parse(body);
                    Kept("videorecord/" + video["roomId"]).Add(video);
                    JObject room;
                    if (rooms.TryGetValue((long)video["roomId"], out room)) room["recordingStatus"] = 1;
                    answer = new JObject { { "status", 0 } }.ToString();
                    return 201;
                }
                if (method == "GET" && part.Length == 4 && path.StartsWith("/mstliveclassroom/videorecord/"))
                {
                    answer = Kept("videorecord/" + part[3]).ToString();
                    return 200;
                }
                int kinds = AnswerRoom(method, path, query, part, now, ref answer);
                if (kinds != 0)
                {
                    return kinds;
                }
                // Lesson summaries of a room, per class kind (0 large, 1 small, 2 one-to-one):
                // listed, added ({content, userId, userName}), deleted by a POST to ".../{id}".
                if (part.Length >= 5 && part[1] == "liveLessonSummary" && part[2] == "lessonSummary")
                {
                    JArray summaries = Kept("summary/" + part[3] + "/" + part[4]);
                    if (method == "GET" && part.Length == 5)
                    {
                        answer = summaries.ToString();
                        return 200;
                    }
                    if (method == "POST" && part.Length == 5)
                    {
                        JObject summary = JObject.Parse(body);
                        summary["id"] = ++lastSummaryId;
                        summaries.Add(summary);
                        answer = new JObject { { "status", 0 }, { "id", summary["id"] } }.ToString();
                        return 201;
                    }
                    JToken gone = part.Length == 6 ? summaries.FirstOrDefault(s => (string)s["id"] == part[5]) : null;
                    if (method == "POST" && gone != null)
                    {
                        gone.Remove();
                        answer = new JObject { { "status", 0 } }.ToString();
                        return 200;
                    }
                    return 404;
                }
            }
            return 0;
        }

        /// <summary>The requests about a room that must exist: its devices, members, heartbeat and
        /// close (404 for another room); 0 when the request is none of them.</summary>
        int AnswerRoom(string method, string path, NameValueCollection query, string[] part, long now, ref string answer)
        {
            string id = method == "PUT" && path == "/mstliveclassroom/room/member" ? query["roomId"]
                : method == "PUT" && part.Length == 6 && part[2] == "room" && part[3] == "device" ? part[4]
                : method == "GET" && part.Length == 5 && part[2] == "room" && part[3] == "member" ? part[4]
                : method == "GET" && part.Length == 6 && part[2] == "room" && part[3] == "member" && part[4] == "cancel" ? part[5]
                : method == "PUT" && part.Length == 5 && part[2] == "heartbeat" ? part[3]
                : method == "PUT" && part.Length == 5 && part[2] == "room" && part[3] == "mng" ? part[4]
                : null;
            if (id == null || part[1] != "mstliveclassroom")
            {
                return 0;
            }
            long roomId;
            JObject room;
            if (!long.TryParse(id, out roomId) || !rooms.TryGetValue(roomId, out room))
            {
                return 404;
            }
            var members = (JArray)room["members"];
            // The device kind the teacher reports (2 for the client).
            if (part[3] == "device")
            {
                room["device"] = int.Parse(part[5]);
                answer = new JObject { { "status", 0 } }.ToString();
                return 200;
            }
            // Joining (operate=0) or leaving (operate=1): role 0 watcher, 1 creator, 2 joiner, 4 the assistant.
            if (method == "PUT" && part[3] == "member")
            {
                long userId = long.Parse(query["userId"]);
                JToken member = members.FirstOrDefault(m => (long)m["userId"] == userId);
                if (member == null) members.Add(member = new JObject { { "userId", userId } });
                member["role"] = int.Parse(query["role"]);
                member["status"] = query["operate"] == "0" ? "Online" : "Offline";
                answer = new JObject { { "status", 0 } }.ToString();
                return 200;
            }
            // The members who ever joined, a page of them: [{userId, role, status}].
            if (part.Length == 5 && part[3] == "member")
            {
                int size = int.Parse(query["pageSize"] ?? "50");
                answer = new JArray(members.Skip(int.Parse(query["pageNum"] ?? "0") * size).Take(size)).ToString();
                return 200;
            }
            // The class may be cancelled while no student (anyone but the creator and the assistant) came.
            if (part[3] == "member")
            {
                answer = new JObject { { "result", !members.Any(m => (int)m["role"] != 1 && (int)m["role"] != 4) } }.ToString();
                return 200;
            }
            // The creator leaves: the room is closed, everyone is out.
            if (part[3] == "mng")
            {
                room["status"] = "Closed";
                foreach (var member in members) member["status"] = "Offline";
                answer = new JObject { { "status", room["status"] } }.ToString();
                return 200;
            }
            // A heartbeat: the teacher's (role 1) keeps the room's lastUpdateTime; a closed room answers "Closed".
            if (query["role"] == "1" && (string)room["status"] != "Closed")
            {
                room["lastUpdateTime"] = now;
            }
            answer = new JObject { { "currentTime", now }, { "status", room["status"] }, { "serviceType", room["serviceType"] }, { "recordingStatus", room["recordingStatus"] } }.ToString();
            return 200;
        }
    }
}
