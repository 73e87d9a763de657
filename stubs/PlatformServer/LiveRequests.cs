// Stand-in for the web platform: the live classroom's rooms (ZBfwUrl + /mstliveclassroom/room/mng),
// as the live class creates them and asks for their service type.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace PlatformServer
{
    public partial class Platform
    {
        readonly Dictionary<long, JObject> rooms = new Dictionary<long, JObject>();

        /// <summary>The answer's status, or 0 when the request is not a room request.</summary>
        int AnswerLive(string method, string path, string body, ref string answer)
        {
            const string mng = "/mstliveclassroom/room/mng";
            long now = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds;
            lock (rooms)
            {
                // The teacher opens the room: {roomId, schoolId, serviceType, courseId, teacherId}.
                if (method == "POST" && path == mng)
                {
                    JObject room = JObject.Parse(body);
                    room["status"] = "Created";
                    room["definition"] = 1;
                    rooms[(long)room["roomId"]] = room;
                    answer = new JObject { { "roomId", room["roomId"] }, { "currentTime", now }, { "definition", room["definition"] } }.ToString();
                    return 201;
                }
                long roomId;
                if (method == "GET" && path.StartsWith(mng + "/") && long.TryParse(path.Substring(mng.Length + 1), out roomId))
                {
                    JObject room;
                    answer = rooms.TryGetValue(roomId, out room)
                        ? new JObject { { "status", room["status"] }, { "serviceType", room["serviceType"] }, { "definition", room["definition"] }, { "currentTime", now } }.ToString()
                        : new JObject { { "status", "None" } }.ToString();
                    return 200;
                }
            }
            return 0;
        }
    }
}
