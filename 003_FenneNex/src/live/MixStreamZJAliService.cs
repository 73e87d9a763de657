/*
 * Starts the teacher's RTMP push from the base web page and then checks that a recording of it
 * appears in object storage. For ordinary classes, startPushStream signs a push URL, passes it to
 * the page's pushRtmp, posts a record entry to the class service on a background task and arms a
 * 5-second check timer. mixStreamRecordCheck looks for the recording in storage: it stops once the
 * recording is found and starts a fresh push if none appears soon enough. checkCutoff starts a new
 * push after a confirmed recording is reported as cut off. School-live classes push to a fixed
 * server instead and skip the signing, the record post and the check.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace FenneNex.live
{
    public class MixStreamZJAliService : MixStreamZJAbsService
    {


        System.Timers.Timer mixStreamRecordCheckTimer;

        LiveClass liveClass;

        private static int currentType = 0;
        public List<string> studentList = new List<string>();

        int mixFlag = 1;
        /// <summary>
        /// Set to 1 once the recording object for the current push is found, and reset to 0 by
        /// every new push. checkCutoff acts only when it is 1.
        /// </summary>
        int mixRecordFlag = 0;
        /// <summary>
        /// Holds the bizid-prefixed stream name of the latest ordinary push, which is also the last
        /// part of the storage key that mixStreamRecordCheck looks for.
        /// </summary>
        string videoName = "";

        /// <summary>
        /// The server time at which the current push started; mixStreamRecordCheck measures its
        /// timeout from this value.
        /// </summary>
        private long pushStartTime = 0;


        string vhost = "test4.video.example";
        string privateKey = "YOUR_PUSH_STREAM_KEY";

        public MixStreamZJAliService(LiveClass _liveClass)
          : base(_liveClass)
        {

            this.liveClass = _liveClass;

            // The values from the app configuration replace the field initializers, so signing
            // always uses the configured vhost and key.
            this.vhost = this.liveClass.appConfig.ZjPushStreamVHost;
            this.privateKey = this.liveClass.appConfig.ZjPushStreamKey;

            mixStreamRecordCheckTimer = new System.Timers.Timer(5000.0);
            mixStreamRecordCheckTimer.Elapsed += mixStreamRecordCheck;
            mixStreamRecordCheckTimer.AutoReset = true;
        }

        /// <summary>
        /// Returns the auth_key value "expiry-0-0-hash", where the hash is the lowercase MD5 of
        /// "url-expiry-0-0-" followed by the private key. For example, with url /ZJ/B_S and
        /// currentServerTime 1000, the expiry is 87400, the hashed text is "/ZJ/B_S-87400-0-0-"
        /// plus the key, and the result is "87400-0-0-" plus 32 hex digits.
        /// </summary>
        private string genAuthKey(String url)
        {
            Console.WriteLine(url + "genAuthKey ");
            // The expiry is 86400 after the current server time, which is one day if that clock
            // counts seconds.
            long timestamp = liveClass.currentServerTime + 86400;
            string authKeyStr = timestamp + "-0-0-";

            string decodeStr = url + "-" + authKeyStr + privateKey;

            string md5Res = this.CreateMD5Hash(decodeStr);
            
            authKeyStr += md5Res.ToLower();
            Console.WriteLine(authKeyStr + "authKey ");
            return authKeyStr;
        }


        /// <summary>
        /// Hashes the ASCII bytes of the input, so any non-ASCII character is hashed as '?'.
        /// Returns 32 uppercase hex digits, which genAuthKey lowercases.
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


        /// <summary>
        /// For bizid B and stream id S, the path /ZJ/B_S is signed, and the URL is the ingest host
        /// plus that path, then ?vhost= with the configured vhost and &amp;auth_key= with the
        /// signature. The signed path must match the pushed path exactly.
        /// </summary>
        private string getPushUrl(string streamId)
        {

            string streamName = this.liveClass.bizid + "_" + streamId;
            string inputURL = "/ZJ/" + streamName;

            string authKevStr = "&auth_key=" + genAuthKey(inputURL);

            return "rtmp://video-center.alivecdn.com" + inputURL + "?vhost=" + this.vhost + "" + authKevStr;

        }

        public override void startPushStream()
        {

            // Only large and small class teachers push here; for any other role, including
            // otoTeacher, the call does nothing.
            if (this.liveClass.roleType == RoleType.largeTeacher || this.liveClass.roleType == RoleType.smallTeacher)
            {

                if (this.liveClass.schoolLiveFlag == 1) {
                    // The UTC file time in 100 ns ticks makes the stream name unique and is also
                    // passed to pushRtmp as its second argument.
                    long currentClassTime = DateTime.Now.ToFileTimeUtc();
                    liveClass.currentRtmpName = "直播推流" + currentClassTime;
                    string liveCode = "SchoolLiveTest" + liveClass.classTimeId;
                    if (liveClass.domain == "solreno")
                    {
                        liveCode = "SchoolLive" + liveClass.classTimeId;
                    }
                  

                    string url = "rtmp://192.168.101.60:1935/live/" + liveCode;
                    // JsonConvert.ToString turns the URL into a quoted, escaped JS string literal.
                    EOBrowser.wrapEvalScript(liveClass.baseWebControl.WebView, "window.pushRtmp(" + JsonConvert.ToString(url) + "," + currentClassTime + ")");

                    
             
                }
                else {

                    long currentClassTime = DateTime.Now.ToFileTimeUtc();
                  
                    liveClass.currentRtmpName = "直播推流" + currentClassTime;

                    // For liveClassId 12 and ticks T, liveCode is "12_other_12_T". The pushed
                    // stream and videoName are both "B_12_other_12_T" when bizid is B.
                    string liveCode = liveClass.liveClassId + "_other_" + liveClass.liveClassId + "_" + currentClassTime;

                    string livecode = liveClass.bizid + "_" + liveCode;
                    
			 
			 string url = getPushUrl(liveCode);

			  LogUtil.LogOut(url + "   streamUrl " + liveClass.currentRtmpName + " " + currentClassTime);

                    videoName = livecode;
                    EOBrowser.wrapEvalScript(liveClass.baseWebControl.WebView, "window.pushRtmp(" + JsonConvert.ToString(url) + "," + currentClassTime + ")");
                    // Clears the recording flag and stamps the start time before the check timer's
                    // first tick can compare against them.
                    mixRecordFlag = 0;
                    mixStreamRecordCheckTimer.Enabled = true;
                    pushStartTime = liveClass.currentServerTime;
                    // Posts roomId, videoName, the storage path of the recording and the class
                    // start time to the class service. It runs off the calling thread so the push
                    // is not held up by the request.
                    Task recordInsert = new Task(() =>
                    {

                        Dictionary<string, object> param = new Dictionary<string, object>();

                        param.Add("roomId", liveClass.currentRoomNum);

                        param.Add("videoName",  livecode);
                       
                        param.Add("ossUrl", "zjrecord/record/ZJ/" + livecode);
                        param.Add("startTime", liveClass.startClassTime);



                        string param1 = JObject.FromObject(param).ToString();
                        EOResponse eoResponse = liveClass.eoBrowser.Post(liveClass.appConfig.ZBfwUrl + "/mstliveclassroom//videorecord/client", param1);
                        if (eoResponse.Status == 200 || eoResponse.Status == 201)
                        {


                          
                            JObject jsonObject = JObject.Parse(eoResponse.Content);
                            int status = (int)jsonObject["status"];

                        }

                    });
                    recordInsert.Start();
                }
            
            
            
            }
           

           
        }

        /// <summary>
        /// Only stops the recording check; the push in the page is left running.
        /// </summary>
        public override void destroy()
        {
            mixStreamRecordCheckTimer.Enabled = false;
        }

        public void mixStreamRecordCheck(object source, System.Timers.ElapsedEventArgs e)
        {
            // School-live pushes have no recording to check, so the timer tick does nothing for
            // them.
            if (this.liveClass.schoolLiveFlag == 1) {
                return;
            }
              string urlPath = "zjrecord/record/ZJ/" + videoName;

              
             // Looks up the key zjrecord/record/ZJ/ plus videoName, the same path that the record
             // post sent as ossUrl.
             bool result = OssUtil.checkZJAliRecordObject(urlPath);
             if (result)
             {
                 mixRecordFlag = 1;
                 mixStreamRecordCheckTimer.Enabled = false;
                 LogUtil.LogOut("mixStreamRecordCheck  successful " + liveClass.liveClassId + System.DateTime.Now);
             }

             else if (liveClass.currentServerTime - pushStartTime > 60) {
                 mixStreamRecordCheckTimer.Enabled = false;
                 mixRecordFlag = 0;
                 pushStartTime = 0;
                 startPushStream();
                 LogUtil.LogOut("mixStreamRecordCheck  fail " + liveClass.liveClassId + System.DateTime.Now);
             }

        }


        /// <summary>
        /// Starts a new push only when the recording was already confirmed and the caller reports
        /// status 2; until then, mixStreamRecordCheck handles retries.
        /// </summary>
        public override void checkCutoff(int recordingStatus) {
            if (mixRecordFlag == 1 && recordingStatus == 2)
            {
                startPushStream();
            }

        
        }



    }
}
