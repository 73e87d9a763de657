/*
 * Starts an RTMP push for the live class and, for teacher roles, registers and keeps confirming a
 * server-side video record for that stream. startPushStream builds a signed push URL, hands it to
 * the embedded web page and posts saveClassVideoRecord. It then enables a 5-second timer whose
 * callback polls getClassVideoRecord until a row carries the same videoName, re-posting the save
 * each time it is not found. Once found, the timer stops and mixRecordFlag is set, which lets
 * checkCutoff start a fresh push when it is given recording status 2.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;

namespace FenneNex.live
{
    public class MixStreamZJTcService : MixStreamZJAbsService
    {
        /// <summary>
        /// Runs mixStreamRecordCheck every 5 seconds on a thread-pool thread while enabled; only
        /// the teacher branch of startPushStream enables it.
        /// </summary>
        private System.Timers.Timer mixStreamRecordCheckTimer;
        LiveClass liveClass;
        public List<string> studentList = new List<string>();
        private static int currentType = 0;
        /// <summary>
        /// mixFlag gates both the polling and the re-save in the timer callback; mixRecordFlag
        /// becomes 1 only after the server lists the current videoName, and checkCutoff reads it.
        /// </summary>
        private int mixFlag = 1;
        private int mixRecordFlag = 0;
        /// <summary>
        /// Full published stream name (bizid_streamId) of the latest push; the timer matches server
        /// records against it.
        /// </summary>
        string videoName = "";
        public MixStreamZJTcService(LiveClass _liveClass) : base(_liveClass)
        {
            liveClass = _liveClass;
            mixStreamRecordCheckTimer = new System.Timers.Timer(5000);
            mixStreamRecordCheckTimer.Elapsed += mixStreamRecordCheck;
            mixStreamRecordCheckTimer.AutoReset = true;
        }
        /// <summary>
        /// Returns the MD5 digest as 32 uppercase hex characters, two per byte; getPushUrl
        /// lowercases it.
        /// </summary>
        public string CreateMD5Hash(string input)
        {
            //Step 2, calculate MD5 hash from input
            System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();
            // ASCII encoding turns any non-ASCII character into '?' before hashing, so such input
            // changes the signature.
            byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
            byte[] hash = md5.ComputeHash(inputBytes);

            // Step 3, convert byte array to hex string
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                sb.Append(hash[i].ToString("X2"));

            }
            return sb.ToString();
        }
        private string getPushUrl(string streamId)
        {
            // Builds the signed push URL; livecode here equals the videoName that startPushStream
            // records.
            String keyStr = "YOUR_PUSH_KEY";
            string livecode = liveClass.bizid + "_" + streamId;
            // Converts the Unix epoch to local time so that subtracting it from local DateTime.Now
            // yields seconds since the epoch.
            DateTime dt1970 = TimeZone.CurrentTimeZone.ToLocalTime(DateTime.Parse("1970-1-1 00:00:00"));
            TimeSpan ts = DateTime.Now - dt1970;
            string hexstr = "";
            // The expiry is one day ahead, written in hex: for example 1000 elapsed seconds gives
            // 87400, which is "15568".
            hexstr = string.Format("{0:X}", Convert.ToInt64(ts.TotalSeconds) + 86400L);
            string txTime = hexstr.ToUpper();
            // The signature covers key, stream name and txTime, so the same txTime must go into both
            // the hash and the query.
            string txSecret = (CreateMD5Hash(keyStr + livecode + txTime)).ToLower();
            string param = "?bizid=" + liveClass.bizid + "&txSecret=" + txSecret + "&txTime=" + txTime;
            return "rtmp://" + liveClass.bizid + ".livepush.myqcloud.com/live/" + livecode + param;
        }

        public override void startPushStream()
        {
            // ToFileTimeUtc counts 100-nanosecond ticks since 1601, so each push gets a different
            // stream name and rtmp name.
            long time = DateTime.Now.ToFileTimeUtc();

            liveClass.currentRtmpName = "直播推流" + time;
            string streamId = liveClass.liveClassId + "_other_" + liveClass.liveClassId + "_"+time;
            string videoPublishStreamId = liveClass.bizid + "_" + streamId;
            string streamUrl = getPushUrl(streamId);
            LogUtil.LogOut(streamId + "   streamUrl " + liveClass.currentRtmpName + " " + time);
            videoName = videoPublishStreamId;
            // The push itself happens in the page script, which receives the URL and the same time
            // value.
            EOBrowser.wrapEvalScript(liveClass.baseWebControl.WebView, "window.pushRtmp(\"" + streamUrl + "\"," + time + ")");

            Dictionary<string, Object> parameters2 = new Dictionary<string, object>();

            parameters2.Add("token", liveClass.szUserToken);
            parameters2.Add("type", "live");
            parameters2.Add("roomnum", liveClass.liveClassId);
            parameters2.Add("videoName", videoName);
            parameters2.Add("startTime", liveClass.startClassTime);
            LogUtil.LogOut("Ok2  "+ videoName + " "+ liveClass.liveClassId+ DateTime.Now+ " " + liveClass.startClassTime+ " " + liveClass.currentRtmpName);

            // Only teacher roles register the record and start the confirmation timer; for other
            // roles mixRecordFlag stays unchanged, so checkCutoff never restarts their push.
            if (liveClass.roleType == RoleType.largeTeacher || liveClass.roleType == RoleType.smallTeacher)
            {
                new Task(async () =>
                {
                    // Flags are reset before the timer is enabled, so a check for an earlier
                    // stream cannot leave mixRecordFlag at 1 for the new one.
                    mixFlag = 1;
                    mixRecordFlag = 0;
                    mixStreamRecordCheckTimer.Enabled = true;
                    // The save is sent a second after the page was asked to push; success is only
                    // logged, as the timer re-sends the save until the record shows up.
                    await Task.Delay(1000);
                    string parameter2 = JObject.FromObject(parameters2).ToString();
                    EOResponse response2 = liveClass.eoBrowser.PostAsync(liveClass.appConfig.ZBfwUrl + "index.php?svc=live&cmd=saveClassVideoRecord", parameter2);
                    LogUtil.LogOut("response2.Status   " + videoName + DateTime.Now + " " + response2.Status);

                    if (response2.Status == 200)
                    {
                        JObject o2 = JObject.Parse(response2.Content);
                        int errCode = (int)o2["errorCode"];
                        LogUtil.LogOut("errCode2   " + videoName + DateTime.Now + " " + errCode);
                        if (errCode == 0)
                        {
                            LogUtil.LogOut("Ok3  " + videoName + DateTime.Now);
                        }
                    }
                }).Start();
            }
            LogUtil.LogOut("response2.XX   " + videoName + DateTime.Now);
        }

        /// <summary>
        /// Timer callback: first asks for this class's records, then re-posts the save if the
        /// current videoName is not among them.
        /// </summary>
        public void mixStreamRecordCheck(object source, System.Timers.ElapsedEventArgs e)
        {
            bool isOver = false;
            if (mixFlag == 1)
            {
                Dictionary<string, Object> parameters = new Dictionary<string, object>();

                parameters.Add("token", liveClass.szUserToken);
                parameters.Add("type", "live");
                parameters.Add("roomnum", liveClass.liveClassId);
                LogUtil.LogOut("mixStreamRecordCheck  " + liveClass.liveClassId + DateTime.Now);
                string parameter = JObject.FromObject(parameters).ToString();
                EOResponse response = liveClass.eoBrowser.Post(liveClass.appConfig.ZBfwUrl + "index.php?svc=live&cmd=getClassVideoRecord", parameter);
                JObject o = JObject.Parse(response.Content);
                // Expects the record list at data.data in the response; Post and Parse run
                // synchronously on the timer thread.
                IList<JToken> results = (IList<JToken>)o["data"]["data"];
                for (int i = 0; i < results.Count; i++)
                {
                    string videoName2 = (string)results[i]["videoName"];
                    if (videoName2 == videoName)
                    {
                        mixRecordFlag = 1;
                        // Stopping the timer on a match ends polling until the next
                        // startPushStream enables it again.
                        mixStreamRecordCheckTimer.Enabled = false;
                        isOver = true;
                        LogUtil.LogOut("mixStreamRecordCheck  successful " + liveClass.liveClassId + DateTime.Now);
                    }
                }
            }

            if (mixFlag == 1 && isOver == false)
            {
                Task.Factory.StartNew(() =>
                {
                    Dictionary<string, Object> parameters2 = new Dictionary<string, object>();

                    parameters2.Add("token", liveClass.szUserToken);
                    parameters2.Add("type", "live");
                    parameters2.Add("roomnum", liveClass.liveClassId);
                    parameters2.Add("videoName", videoName);
                    parameters2.Add("startTime", liveClass.startClassTime);
                    LogUtil.LogOut("mixStreamRecordCheckRequest  "+videoName+" "+ liveClass.liveClassId + DateTime.Now);
                    string parameter2 = JObject.FromObject(parameters2).ToString();
                    // The re-save goes to ZBfwRecordUrl, while the first save in startPushStream
                    // uses ZBfwUrl.
                    EOResponse response2 = liveClass.eoBrowser.PostAsync(liveClass.appConfig.ZBfwRecordUrl + "index.php?svc=live&cmd=saveClassVideoRecord", parameter2);
                });

            }
        }

        public override void destroy()
        {
            // Only stops future ticks; a callback already running may still complete.
            mixStreamRecordCheckTimer.Enabled = false;
        }

        public override void checkCutoff(int recordingStatus)
        {
            // Restarts the push once the current record is confirmed and status 2 arrives,
            // producing a new stream name and a new record.
            if (mixRecordFlag == 1 && recordingStatus == 2)
            {
                startPushStream();
            }
        }
    }
}
