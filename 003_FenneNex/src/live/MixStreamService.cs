/*
 * Drives server-side mixing of a teacher's camera and auxiliary streams, then relays the mixed
 * output to a second RTMP ingest. delayStart works only for teacher roles: it sets the credentials
 * and a session id and arms a repeating timer. Each timer tick calls mixStream, which posts the
 * layout built by genContent until the service answers code 0 or the retry counter reaches ten.
 * The first success while mixFlag is 0 waits five seconds and calls startPushStream, which runs an
 * external relay process and relaunches it after each exit while workStatus stays 1.
 * cancelCurrent, cancelHistory and destroy wind this work down, and the credentials sit in static
 * fields shared by every instance.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Timers;
using System.Threading.Tasks;
using System.Threading;

#region 5.12001
namespace FenneNex.live
{
    /// <summary>
    /// Timer, flags and session id belong to each instance, but bizid, appId, sig and currentType
    /// are static, so any instance calling delayStart or cancelHistory overwrites them for all.
    /// </summary>
    public class MixStreamService
    {
        /// <summary>
        /// Once enabled it fires mixStreamStart every Interval; delayStart sets 1000 or 2000 ms,
        /// and mixStream disables it on success or at the retry limit.
        /// </summary>
        private System.Timers.Timer mixStreamStartTimer;
        private LiveClass liveClass = null;
        public List<String> studentList = new List<String>();
        /// <summary>
        /// Student whose main stream becomes a fourth mixed input, but only while mikeStuStatus is
        /// 1.
        /// </summary>
        public String mikeStuId = "";
        public int mikeStuStatus = 0;
        /// <summary>
        /// 1 while startPushStream should keep relaunching the relay; cancelCurrent and destroy set
        /// it to 0 to end that loop.
        /// </summary>
        private int workStatus = 0;
        /// <summary>
        /// Becomes true only after cancelHistory posts its last cancel or finds no records; an
        /// exception in that task leaves it false.
        /// </summary>
        private bool cancelStatus = false;
        private String serverUrl = "http://fcgi.video.qcloud.com/common_access?";
        /// <summary>
        /// 0 until the first successful mix; set to 1 inside the task that starts the relay, so
        /// later successes do not start another, and reset by a type 0 start.
        /// </summary>
        private int mixFlag = 0;
        /// <summary>
        /// Counts mixStream calls, including ones skipped by mixDoingMutex; reset on success, by
        /// delayStart, or on reaching 10.
        /// </summary>
        private int retryCnt = 0;

        /// <summary>
        /// Static signing and addressing values for mixing requests; delayStart and cancelHistory
        /// copy them from the LiveClass before use.
        /// </summary>
        public static String bizid = "YOUR_BIZ_ID";
        public static long appId = 0L;
        //混流约定的密钥
        public static String sig = "YOUR_MIX_STREAM_SIGN_KEY";
        /// <summary>
        /// Set by genContent to the output_stream_id it sends, then handed to startPushStream.
        /// </summary>
        public String videoName = "";

        /// <summary>
        /// The session id built by delayStart type 0 serves as mixing session, output stream, the
        /// name cancelCurrent cancels and the stream startPushStream relays.
        /// </summary>
        private String mix_stream_session_id = "", output_stream_id = "";
        /// <summary>
        /// When false the main camera goes in as a bare input_type 4 layer; when true it gets an
        /// explicit size and position chosen by currentType.
        /// </summary>
        public bool mainCameraStatus = false;
        private int cancelRetry = 0;
        /// <summary>
        /// Last type passed to delayStart; being static, it picks the genContent layout for every
        /// instance.
        /// </summary>
        private static int currentType = 0;
        /// <summary>
        /// Set while a mixing POST is in flight; a mixStream call that finds it set returns without
        /// posting.
        /// </summary>
        private bool mixDoingMutex = false;
        /// <summary>
        /// vhost and privateKey are overwritten from appConfig by each startPushStream before the
        /// push URL is signed with them.
        /// </summary>
        private string vhost = "test4.video.example";
        private string privateKey = "YOUR_PUSH_STREAM_PRIVATE_KEY";
        private static string ffmpegPath = System.AppDomain.CurrentDomain.BaseDirectory + "//mstlivepushrmp.exe";

        /// <summary>
        /// The timer starts disabled, so nothing is posted until delayStart enables it.
        /// </summary>
        public MixStreamService(LiveClass _liveClass)
        {
            this.liveClass = _liveClass;
            mixStreamStartTimer = new System.Timers.Timer(2000);
            mixStreamStartTimer.Elapsed += new System.Timers.ElapsedEventHandler(mixStreamStart);
            mixStreamStartTimer.AutoReset = true;
        }
        public void cancelHistory()
        {
            // Runs on a new task, so the caller returns at once and must watch cancelStatus to
            // learn when all stored records are cancelled.
            new Task(() =>
            {
                LogUtil.LogOut("cancelHistory  " +liveClass.liveClassId+ DateTime.Now);
                EOResponse eoResp = liveClass.eoBrowser.Get(liveClass.appConfig.ZBfwUrl + "/mstliveclassroom//videorecord/" + liveClass.liveClassId);
                // An empty JSON array means no records; completion is still reported.
                if (eoResp.Content == "[]")
                {
                    cancelStatus = true;
                    return;
                }
                IList<JToken> videoList = JArray.Parse(eoResp.Content);
                // Credentials go into the shared statics first because genSign and the request
                // read them from there.
                bizid = liveClass.bizid;
                appId = liveClass.liveAppId;
                sig = liveClass.sig;
                for (var i = 0; i < videoList.Count; i++)
                {
                    String name = (String)videoList[i]["videoName"];
                    // The same value goes into the t parameter and into the signature: server time
                    // 1000000 gives t=1600000 and sign = lowercase MD5 of sig followed by
                    // "1600000".
                    int time = liveClass.currentServerTime + 60 * 10 * 1000;
                    String restToken = genSign(sig, time);

                    string path = serverUrl + "appid=" + appId + "&interface=Mix_StreamV2&t=" + time + "&sign=" + restToken.ToLower();

                    Dictionary<String, Object> content = new Dictionary<String, Object>();
                    content.Add("timestamp", liveClass.currentServerTime);
                    content.Add("eventId", liveClass.currentServerTime);

                    Dictionary<String, Object> completeObj = new Dictionary<String, Object>();
                    completeObj.Add("interfaceName", "Mix_StreamV2");

                    Dictionary<String, Object> paraObj = new Dictionary<String, Object>();
                    paraObj.Add("app_id", appId);
                    paraObj.Add("interface", "mix_streamv2.cancel_mix_stream");
                    // Each record's videoName is sent as both session id and output stream id, as
                    // genContent does with one name for both.
                    paraObj["mix_stream_session_id"] = name;
                    LogUtil.LogOut(" mix_streamv2.cancel_mix_stream  " + name);
                    paraObj["output_stream_id"] = name;
                    completeObj["para"] = paraObj;

                    content["interface"] = completeObj;

                    String param = (JObject.FromObject(content)).ToString();

                    EOResponse resp = liveClass.eoBrowser.Post(path, param);
                    // A response without a numeric code throws here and ends the task before
                    // cancelStatus is set.
                    JObject json = JObject.Parse(resp.Content);
                    int errCode = (int)json["code"];
                    LogUtil.LogOut("errCode  " + errCode + " " + liveClass.liveClassId+ DateTime.Now);
                }
                cancelStatus = true;
                LogUtil.LogOut("cancelStatus  " + cancelStatus + "  " + DateTime.Now);
            }).Start();
        }

        public void cancelCurrent()
        {
            new Task(() =>
            {
                // Cleared first so the relay loop in startPushStream stops relaunching even if
                // this cancel request fails.
                workStatus = 0;
                // Uses the static sig and appId as last set by delayStart or cancelHistory.
                string name = mix_stream_session_id;
                int time = liveClass.currentServerTime + 60 * 10 * 1000;
                String restToken = genSign(sig, time);

                string path = serverUrl + "appid=" + appId + "&interface=Mix_StreamV2&t=" + time + "&sign=" + restToken.ToLower();

                Dictionary<String, Object> content = new Dictionary<String, Object>();
                content.Add("timestamp", liveClass.currentServerTime);
                content.Add("eventId", liveClass.currentServerTime);

                Dictionary<String, Object> completeObj = new Dictionary<String, Object>();
                completeObj.Add("interfaceName", "Mix_StreamV2");

                Dictionary<String, Object> paraObj = new Dictionary<String, Object>();
                paraObj.Add("app_id", appId);
                paraObj.Add("interface", "mix_streamv2.cancel_mix_stream");
                paraObj["mix_stream_session_id"] = name;
                LogUtil.LogOut(" mix_streamv2.cancel_mix_stream  " + name);
                paraObj["output_stream_id"] = name;
                completeObj["para"] = paraObj;

                content["interface"] = completeObj;

                string param = (JObject.FromObject(content)).ToString();
                LogUtil.LogOut("paramTc  " + param + " " + liveClass.liveClassId+ DateTime.Now);
                EOResponse resp = liveClass.eoBrowser.Post(path, param);

                JObject json = JObject.Parse(resp.Content);
                int errCode = (int)json["code"];
                LogUtil.LogOut("errCode  " + errCode + " " + resp.Content + liveClass.liveClassId+ DateTime.Now);
            }).Start();
        }

        #region MD5使用
        /// <summary>
        /// Hashes the ASCII bytes of input and returns the 16-byte digest as 32 uppercase hex
        /// characters; non-ASCII characters become '?' before hashing, and callers lowercase the
        /// result where needed.
        /// </summary>
        public string CreateMD5Hash(string input)
        {
            // Use input string to calculate MD5 hash
            System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();
            byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
            byte[] hashBytes = md5.ComputeHash(inputBytes);
            // Convert the byte array to hexadecimal string
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hashBytes.Length; i++)
            {
                sb.Append(hashBytes[i].ToString("X2"));
            }
            return sb.ToString();
        }
        #endregion

        /// <summary>
        /// The signature is the MD5 of key followed by the decimal time, e.g. key "k" and time 5
        /// hash "k5".
        /// </summary>
        private String genSign(string key, long time)
        {
            String utfString = key + time;
            return CreateMD5Hash(utfString);
        }

        /// <summary>
        /// Builds appId_room_id_aux or _main: appId 7, room 12, id "u3", aux true gives
        /// "7_12_u3_aux".
        /// </summary>
        private String genStreamCode(String id, bool aux, int roomId, String code) 
        {
            String sp_id = "";
            sp_id = roomId + "_" + id + "_" + (aux?"aux":"main");
            return liveClass.appId + "_" + sp_id;
        }

        /// <summary>
        /// Builds the start_mix_stream_advanced body from the session id, camera flags,
        /// mikeStuStatus and currentType, and stores the output name in videoName as a side effect.
        /// </summary>
        private String genContent() 
        {
            Dictionary<String, Object> content = new Dictionary<String, Object>();
            content.Add("timestamp", liveClass.currentServerTime);
            content.Add("eventId", liveClass.currentServerTime);

            Dictionary<String, Object> completeObj = new Dictionary<String, Object>();
            completeObj.Add("interfaceName", "Mix_StreamV2");

            Dictionary<String, Object> paraObj = new Dictionary<String, Object>();
            paraObj.Add("app_id", FenneNex.live.MixStreamService.appId);
            paraObj.Add("interface", "mix_streamv2.start_mix_stream_advanced"); 
            paraObj["mix_stream_session_id"] = mix_stream_session_id;
            LogUtil.LogOut(" outCode  " + mix_stream_session_id + " " + mix_stream_session_id);
            paraObj["output_stream_id"] = mix_stream_session_id;
            videoName = (String)paraObj["output_stream_id"];
            paraObj["output_stream_type"] = 1;  //合流输出类型，0指cdn流，1指LVB转码流，2指两者，默认为0.
            paraObj["mix_stream_template_id"] = 0;  //混流窗口编排，值0-静音方式，1-铺满方式，2-悬浮方式，3-四路视频和音频，默认为1

            // Sized 4 only when mikeStuStatus is 1, so the student slot at index 3 fits; every
            // later write goes to index imageLayer - 1.
            Dictionary<String, Object>[] inputStreamList = new Dictionary<String, Object>[3];

            if (!mainCameraStatus && mikeStuStatus == 0)
                inputStreamList = new Dictionary<String, Object>[3]; //当前标准课 或大课老师
            else if (mikeStuStatus == 1) //同时开全局和学生
                inputStreamList = new Dictionary<String, Object>[4];
            else if (mainCameraStatus || mikeStuStatus == 1)
                inputStreamList = new Dictionary<String, Object>[3]; 
            Dictionary<String, Object> layoutParamsObj = new Dictionary<String, Object>();
            int imageLayer = 0;

            // Layer 1 is the teacher's aux stream as input_type 3, 2000x720 for a small-class
            // teacher and 1680x720 otherwise, carrying the background color.
            Dictionary<String, Object> mInput = new Dictionary<String, Object>();
            mInput["input_stream_id"] = genStreamCode(liveClass.selfUserId, true, liveClass.currentRoomNum, FenneNex.live.MixStreamService.bizid);
            layoutParamsObj["image_layer"] = ++imageLayer;
            layoutParamsObj["input_type"] = 3;
            if (liveClass.roleType == RoleType.smallTeacher)
            {
                layoutParamsObj["image_width"] = 2000;
                layoutParamsObj["image_height"] = 720;
            }
            else
            {
                layoutParamsObj["image_width"] = 1680;
                layoutParamsObj["image_height"] = 720;
            }
            //edit location
            layoutParamsObj["location_x"] = 0;
            layoutParamsObj["location_y"] = 0;
            layoutParamsObj["color"] = "0xf0f0f0";
            mInput["layout_params"] = layoutParamsObj;
            inputStreamList[0] = mInput;
            // Two passes add layers 2 and 3: pass 0 the aux stream again, pass 1 the main camera.
            // For currentType 0, a small-class teacher and mainCameraStatus false, layer 2 is aux,
            // input_type 5, 1280x720 at (700,0), and layer 3 is main as input_type 4, after which
            // the loop breaks.
            for (var i = 0; i < 2; i++)
            {
                Dictionary<String, Object> input = new Dictionary<String, Object>();
                if (i == 0)
                {
                    input["input_stream_id"] = genStreamCode(liveClass.selfUserId, true, liveClass.currentRoomNum, FenneNex.live.MixStreamService.bizid);
                }
                // Without the main-camera flag the main stream gets only a layer and input_type,
                // and break skips the sized layout below.
                if (i == 1 && !mainCameraStatus)
                {
                    if (i == 1)
                    {//门脸
                        input["input_stream_id"] = genStreamCode(liveClass.selfUserId, false, liveClass.currentRoomNum, FenneNex.live.MixStreamService.bizid);
                    }
                    Dictionary<String, Object> layoutParamsObj1 = new Dictionary<String, Object>();
                    layoutParamsObj1["image_layer"] = ++imageLayer;
                    layoutParamsObj1["input_type"] = 4;
                    input["layout_params"] = layoutParamsObj1;
                    inputStreamList[imageLayer - 1] = input;

                    break;
                }
                if (i == 1)
                {
                    input["input_stream_id"] = genStreamCode(liveClass.selfUserId, false, liveClass.currentRoomNum, FenneNex.live.MixStreamService.bizid);
                }
                Dictionary<String, Object> layoutParamsObj2 = new Dictionary<String, Object>();
                layoutParamsObj2["image_layer"] = ++imageLayer;
                //如果当前窗口特殊 只有主板一个窗口 影响的
                if (currentType == 0 || currentType == 3 || currentType == 4)
                {
                    if (i == 0)
                    {
                        ////门脸
                        layoutParamsObj2["input_type"] = 5;

                        layoutParamsObj2["image_width"] = 1280;
                        layoutParamsObj2["image_height"] = 720;

                        if (liveClass.roleType == RoleType.smallTeacher)
                        {
                            layoutParamsObj2["location_x"] = 700;
                            layoutParamsObj2["location_y"] = 0;
                        }
                        else
                        {
                            layoutParamsObj2["location_x"] = 0;
                            layoutParamsObj2["location_y"] = 0;
                        }
                    }
                    if (i == 1)
                    {//黑板
                        layoutParamsObj2["image_width"] = 390;
                        layoutParamsObj2["image_height"] = 256;
                        if (liveClass.roleType == RoleType.smallTeacher)
                        {
                            layoutParamsObj2["location_x"] = 150;
                            layoutParamsObj2["location_y"] = 10;
                        }
                        else
                        {
                            layoutParamsObj2["location_x"] = 1290;
                            layoutParamsObj2["location_y"] = 10;
                        }
                    }
                }
                else
                {
                    //门脸
                    if (i == 1)
                    {
                        layoutParamsObj2["image_width"] = 1280;
                        layoutParamsObj2["image_height"] = 720;

                        if (liveClass.roleType == RoleType.smallTeacher)
                        {
                            layoutParamsObj2["location_x"] = 700;
                            layoutParamsObj2["location_y"] = 0;
                        }
                        else
                        {
                            layoutParamsObj2["location_x"] = 0;
                            layoutParamsObj2["location_y"] = 0;
                        }
                    }
                    if (i == 0)
                    {//黑板
                        layoutParamsObj2["input_type"] = 5;

                        layoutParamsObj2["image_width"] = 390;
                        layoutParamsObj2["image_height"] = 256;
                        if (liveClass.roleType == RoleType.smallTeacher)
                        {
                            layoutParamsObj2["location_x"] = 150;
                            layoutParamsObj2["location_y"] = 10;
                        }
                        else
                        {
                            layoutParamsObj2["location_x"] = 1290;
                            layoutParamsObj2["location_y"] = 10;
                        }
                    }
                }
                input["layout_params"] = layoutParamsObj2;
                // imageLayer is 2 in pass 0 and 3 in pass 1, so these land at indexes 1 and 2.
                inputStreamList[imageLayer - 1] = input;
            }
            // The student main stream becomes layer 4 at index 3.
            if (mikeStuStatus == 1)
            {
                for (int i = 0; i < 1; i++)
                {
                    Dictionary<String, Object> input = new Dictionary<String, Object>();
                    if (i == 0)
                    {
                        input["input_stream_id"] = genStreamCode(mikeStuId, false, liveClass.currentRoomNum, FenneNex.live.MixStreamService.bizid);
                    }
                    Dictionary<String, Object> layoutParamsObj3 = new Dictionary<String, Object>();
                    layoutParamsObj3["image_layer"] = ++imageLayer;
                    layoutParamsObj3["input_type"] = 4;
                    input["layout_params"] = layoutParamsObj3;
                    inputStreamList[imageLayer - 1] = input;
                }
            }
            paraObj["input_stream_list"] = inputStreamList;
            completeObj["para"] = paraObj;
            content["interface"] = completeObj;
            return JObject.FromObject(content).ToString();
        }

        /// <summary>
        /// Called on every timer tick and directly by delayStart types 2-4; posts the layout and
        /// starts the relay on the first success.
        /// </summary>
        public void mixStream()
        {
            // Incremented before the busy check, so skipped calls also count toward the limit of
            // 10.
            retryCnt++;
            // Offset here is 60000, against 600000 in the cancel requests; t and the signature
            // again share this value.
            int time = liveClass.currentServerTime + 60 * 1000;
            String restToken = genSign(sig, time);
            string path = serverUrl + "appid=" + appId + "&interface=Mix_StreamV2&t=" + time + "&sign=" + restToken.ToLower();
            // genContent runs even when the call is then skipped, so videoName is refreshed either
            // way.
            string param = genContent();
            LogUtil.LogOut("mixStream Start ------ ");
            if (mixDoingMutex)
            {
                return;
            }
            else
            {
                if (!mixDoingMutex) mixDoingMutex = true;
                // The POST blocks; the flag is cleared before parsing, so a malformed response
                // throwing below does not leave it set.
                EOResponse resp = liveClass.eoBrowser.Post(path, param);
                mixDoingMutex = false;
                JObject json = JObject.Parse(resp.Content);
                int errCode = (int)json["code"];

                if (errCode == 0)
                {
                    // Success stops the timer; failures leave it ticking until retryCnt reaches
                    // 10.
                    mixStreamStartTimer.Enabled = false;
                    retryCnt = 0;
                    LogUtil.LogOut("mixStream OK  " + retryCnt + " Content " + resp.Content);
                }
                else
                {
                    LogUtil.LogOut("mixStream retryCnt  " + retryCnt + " errCode " + errCode + " Content " + resp.Content);
                    if (currentType == 2 || currentType == 3 || currentType == 4)
                    { 
                    }
                    if (retryCnt >= 10)
                    {
                        mixStreamStartTimer.Enabled = false;
                        retryCnt = 0;
                    }
                }
                bool okAndNoFirstFlag = (errCode == 0 && mixFlag == 0);

                // The five-second wait runs on its own task, and startPushStream then blocks that
                // task on the relay process rather than the timer thread.
                if (okAndNoFirstFlag)
                {
                    LogUtil.LogOut("Ok1" + path);
                    new Task(() =>
                    {
                        mixFlag = 1;
                        Thread.Sleep(5000);
                        startPushStream(videoName);
                    }).Start();
                }
            }
        }

        /// <summary>
        /// Elapsed handler on a thread-pool thread each Interval while enabled, so it can overlap a
        /// direct mixStream call.
        /// </summary>
        public void mixStreamStart(Object source, System.Timers.ElapsedEventArgs e) 
        {
            mixStream();
        }

        public void checkCutoff(int recordingStatus)
        {

        }

        /// <summary>
        /// Ignored for roles other than small or large teacher. Type 0 starts a new session on 2 s
        /// ticks; types 1-4 keep the current session id and tick every 1 s, and types 2-4 also post
        /// once at once.
        /// </summary>
        public void delayStart(int type = 0) 
        {
            if (liveClass.roleType == RoleType.smallTeacher || liveClass.roleType == RoleType.largeTeacher)
            {
                // Set before any mixing call so genContent picks the matching layout.
                currentType = type;
                bizid = liveClass.bizid;
                appId = liveClass.liveAppId;
                sig = liveClass.sig;
                retryCnt = 0;
                if (type == 1)
                {
                    mixStreamStartTimer.Interval = 1000;
                    mixStreamStartTimer.Enabled = true;
                }

                if (type == 0)
                {
                    String msg = "";
                    msg = liveClass.currentRoomNum + "_" + liveClass.selfUserId + "_main";
                    String tmpCode = CreateMD5Hash(msg);

                    videoName = "";
                    // Joins bizid, room, "other", class start time and the lowercase MD5 of
                    // room_user_main, then "_tx": bizid "b", room 12, start 900 and hash "h" give
                    // "b_12_other_900_h_tx". The same room, user and start time always yield the
                    // same id.
                    mix_stream_session_id = bizid + "_"+liveClass.currentRoomNum+"_other_"+ liveClass.startClassTime + "_" + tmpCode.ToLower()+"_tx";

                    LogUtil.LogOut("mix_stream_session_id  " + mix_stream_session_id);
                    output_stream_id = genStreamCode(liveClass.selfUserId + "_" + Convert.ToString(liveClass.currentServerTime), true, liveClass.currentRoomNum, FenneNex.live.MixStreamService.bizid);

                    mixStreamStartTimer.Interval = 2000;
                    mixStreamStartTimer.Enabled = true;
                    cancelRetry = 0;
                    // Resetting mixFlag lets the next successful mix start the relay for this
                    // session.
                    mixFlag = 0;
                    // Registers the recording with the class server in the background, sending the
                    // session id as videoName and under a storage path prefix.
                    new Task(() =>
                    {
                        Dictionary<String, Object> participant = new Dictionary<String, Object>();
                        participant.Add("roomId", liveClass.currentRoomNum);
                        participant.Add("videoName", mix_stream_session_id);
                        participant.Add("ossUrl", "zjrecord/record/ZJ/" + mix_stream_session_id);
                        participant.Add("startTime", liveClass.startClassTime);
                        String paramTc = (JObject.FromObject(participant)).ToString();
                        EOResponse resp = liveClass.eoBrowser.Post(liveClass.appConfig.ZBfwUrl + "/mstliveclassroom//videorecord/client", paramTc);
                        if (resp.Status == 200 || resp.Status == 201)
                        {
                            JObject json = JObject.Parse(resp.Content);
                            int errCode = (int)json["status"];
                            if (errCode == 0) {
                            }
                            else {
                            }
                        }
                    }).Start();
                }

                if (type == 2)
                {
                    new Task(() =>
                    {
                        mixStream();
                    }).Start();
                    // The immediate call and a timer tick can overlap; whichever finds
                    // mixDoingMutex set returns without posting.
                    mixStreamStartTimer.Interval = 1000;
                    mixStreamStartTimer.Enabled = true;
                }
                if (type == 3)
                {
                    new Task(() =>
                    {
                        mixStream();
                    }).Start();
                    mixStreamStartTimer.Interval = 1000;
                    mixStreamStartTimer.Enabled = true;
                }

                if (type == 4)
                {
                    new Task(() =>
                    {
                        mixStream();
                    }).Start();
                    mixStreamStartTimer.Interval = 1000;
                    mixStreamStartTimer.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Teacher roles only: stops the retry timer and prevents a relaunch, while a relay process
        /// already running keeps going until it exits.
        /// </summary>
        public void destroy()
        {
            if (liveClass.roleType == RoleType.smallTeacher || liveClass.roleType == RoleType.largeTeacher)
            {
                workStatus = 0;
                mixStreamStartTimer.Enabled = false;
            }
        }

        #region 推流
        //rtmp://video-center.alivecdn.com/AppName/StreamName?vhost=YourDomainName&auth_key=timestamp-rand-uid-md5hash
        //vhost：加速域名，需要已经绑定到点播服务，并且配置过鉴权key。
        //AppName：应用名称，可以根据用户自己的应用来定义，用于区分摄像头。请注意AppName和StreamName 中不能有”?”，”&”等非法URL字符
        //StreamName：流名称，用于区分一个应用下的不同流
        //auth_key：鉴权串。取URI路径，不包括域名，不包括参数
        private string genAuthKey(string url)
        {
            // Returns "<expiry>-0-0-" plus the lowercase MD5 of url + "-<expiry>-0-0-" +
            // privateKey, expiry being server time plus 86400: url "/ZJ/s" at time 1000 hashes
            // "/ZJ/s-87400-0-0-" followed by the key and returns "87400-0-0-<hash>".
            Console.WriteLine(url + "genAuthKey ");
            long timestamp = liveClass.currentServerTime + 60 * 60 * 24;
            string authKey = timestamp + "-0-0-";
            string decodeStr = url + "-" + authKey + privateKey;
            Console.WriteLine(url + "-" + authKey + "decodeStr ");
            string md5key = CreateMD5Hash(decodeStr);
            authKey = authKey + md5key.ToLower();
            Console.WriteLine(authKey + "authKey ");
            return authKey;
        }
        /// <summary>
        /// Signs only the path /ZJ/&lt;streamId&gt;, the same string used in the URL, then appends
        /// vhost and auth_key as query parameters.
        /// </summary>
        private string getPushUrl(string streamId)
        {
            string path = streamId;
            var action = "/ZJ/" + path;
            var authKey = genAuthKey(action);
            var authParam = "&auth_key=" + authKey;
            return "rtmp://video-center.alivecdn.com" + action + "?vhost=" + vhost + authParam;
        }

        /// <summary>
        /// Pulls the mixed flv output and pushes it to the signed RTMP URL without re-encoding,
        /// then relaunches on a new task after each exit while workStatus stays 1.
        /// </summary>
        public void startPushStream(string vdName)
        {
            // Read before getPushUrl because genAuthKey and the URL use these fields.
            vhost = liveClass.appConfig.ZjPushStreamVHost;
            privateKey = liveClass.appConfig.ZjPushStreamKey;

            string url = getPushUrl(mix_stream_session_id);
            LogUtil.LogOut(url + "   streamUrl " + mix_stream_session_id + " ");
            workStatus = 1;
            string zjUrl = "http://" + liveClass.bizid + ".liveplay.example/live/" + mix_stream_session_id + ".flv";
            // Double quotes are stripped from both URLs so they cannot end the quoted arguments
            // early; the copy codecs forward audio and video as they are.
            string argument = " -i \"" + zjUrl.Replace("\"", "") + "\" -vcodec copy -acodec copy  -f flv \"" + url.Replace("\"", "") + "\"";

            Process pro = new Process();
            pro.StartInfo.UseShellExecute = false;
            pro.StartInfo.CreateNoWindow = true;
            pro.StartInfo.RedirectStandardOutput = true;
            pro.StartInfo.FileName = ffmpegPath;
            pro.StartInfo.Arguments = argument;
            pro.Start();
            // Blocks until the relay exits, which is why this runs on a task.
            pro.WaitForExit();
            int exitCode = pro.ExitCode;
            pro.Close();
            //主动退出
            while (liveClass.networkStatus == -1)
            {
                // While networkStatus is -1 it checks every 30 s and returns if workStatus was
                // cleared; once the network is back it falls through to relaunch.
                if (workStatus == 0)
                {
                    return;
                }
                Thread.Sleep(30000);
            }

            // Each relaunch is a new task and a new process, so the cycle continues until
            // cancelCurrent or destroy sets workStatus to 0.
            if (workStatus == 1)
                new Task(() =>
                {
                    startPushStream(videoName);
                }).Start();
        }
        #endregion
        
    }
}
#endregion
