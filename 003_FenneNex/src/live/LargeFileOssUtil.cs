/*
 * Uploads a local file to an OSS bucket with temporary credentials fetched from the server named
 * by the DpMstUrl setting, while a one-second timer pushes an estimated percentage into the page.
 * PutObject fetches the grant, starts the timer and runs the upload on a background task. The page
 * learns the outcome only through window.closeUploadLargeFile plus a success or failure toast. The
 * static fields are shared by PutObject, the timer callback and restore. Each task compares a
 * captured copy of the STS token with seqId, so a finished upload reports only if no later
 * PutObject has replaced it.
 */
using Aliyun.OSS;
using Aliyun.OSS.Common;
using EO.WebBrowser;
using EO.WebBrowser.DOM;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using System.Timers;

namespace FenneNex.live
{
    public static class LargeFileOssUtil
    {
        /// <summary>
        /// Timer ticks since the current upload started, about one per second. Reset to 0 by
        /// restore and by PutObject.
        /// </summary>
        private static int secCnt = 0;
        /// <summary>
        /// Timer of the latest upload, kept so that restore and the timeout in processTimerFunc can
        /// stop it.
        /// </summary>
        private static System.Timers.Timer processTimerPre = null;
        /// <summary>
        /// STS security token of the upload that currently owns the page. Each background task
        /// compares its own copy with it before touching the page.
        /// </summary>
        private static String seqId = "";
        /// <summary>
        /// PutObject sets this and webviewG to the same view. The timer sends progress through this
        /// one and the timeout through webviewG.
        /// </summary>
        private static WebView webviewEx = null;
        /// <summary>
        /// File size as passed to PutObject; it only scales the progress estimate.
        /// </summary>
        private static double fileSizeEx = 0;
        private static WebView webviewG = null;

        /// <summary>
        /// Runs on each timer tick and estimates progress from elapsed time alone, since the upload
        /// call reports nothing until it ends. It allows three ticks per unit of fileSizeEx: with a
        /// size of 20, tick 30 gives 30*100/60 = 50 percent.
        /// </summary>
        public static void processTimerFunc(Object source, ElapsedEventArgs e)
        {
            int tmpPercent = 0;
            tmpPercent = (int)(secCnt * 100 / (fileSizeEx * 3));
            // Capped at 99, so the estimate never shows completion; the page learns of the end
            // only from closeUploadLargeFile.
            if (tmpPercent >= 100)
            {
                tmpPercent = 99;
            }
            string jsTxt = @"window.updateProgressPercentage(" + tmpPercent + ");";
            EOBrowser.wrapEvalScript(webviewEx, jsTxt);
            secCnt = secCnt + 1;
            // After more than 10800 ticks, roughly three hours at one per second, the page is told
            // the upload failed and this timer stops. Nothing here cancels the upload task itself.
            if (secCnt > 10800)
            {
                jsTxt = @"window.closeUploadLargeFile(""""" + ");";
                EOBrowser.wrapEvalScript(webviewG, jsTxt);
                jsTxt = @"window.clientFailToast();";
                EOBrowser.wrapEvalScript(webviewG, jsTxt);
                processTimerPre.Enabled = false;
            }
        }

        /// <summary>
        /// Stops the previous timer and clears seqId, so an upload still running no longer matches
        /// it and stays silent when it ends. Does nothing before the first PutObject.
        /// </summary>
        public static void restore()
        {
            if (processTimerPre != null)
            {
                processTimerPre.Enabled = false;
                LargeFileOssUtil.seqId = "";
                secCnt = 0;
            }
        }
        /// <summary>
        /// Always returns null; the outcome reaches the page through script calls. fileUrl is
        /// passed to PutBigObject as the local file to send. fileName only goes into the grant
        /// request, whose reply names the object key actually used.
        /// </summary>
        public static String PutObject(EOBrowser eoBrowser, WebView webview, String fileUrl, string fileName, double fileSize)
        {
            System.Timers.Timer processTimer = new System.Timers.Timer(1000);

            // A new upload stops the previous one's timer and silences the previous upload.
            restore();
            processTimerPre = processTimer;
            processTimer.Elapsed += new ElapsedEventHandler(processTimerFunc);
            // AutoReset keeps the timer firing every second until something sets Enabled to false.
            processTimer.AutoReset = true;
            //句柄赋值
            secCnt = 0;
            webviewEx = webview;
            webviewG = webview;
            fileSizeEx = fileSize;

            try
            {

                String keyRet = "";
                // Asks the server for a grant. The JSON reply must carry bucketName, endpointName,
                // fileName and stsTokenDTO with accessKeyId, accessKeySecret and securityToken. A
                // failed request or a missing stsTokenDTO throws into the outer catch before the
                // timer starts.
                EOResponse response = eoBrowser.Get(System.Configuration.ConfigurationManager.AppSettings["DpMstUrl"] + "/vod/sts?fileName=" + fileName);
                JObject config = JObject.Parse(response.Content);
                string bucketName = (string)config["bucketName"];
                string endpoint = "https://oss-" + (string)config["endpointName"] + ".aliyuncs.com";
                string accessKeyId = (string)config["stsTokenDTO"]["accessKeyId"];
                string accessKeySecret = (string)config["stsTokenDTO"]["accessKeySecret"];
                string token = (string)config["stsTokenDTO"]["securityToken"];
                string key = (string)config["fileName"];
                // Marks this upload as current; localToken keeps this upload's own copy for the
                // checks in the task below.
                seqId = token;
                String localToken = token;
                // Enabled before the upload starts, so that a quick upload's end stops it for good.
                processTimer.Enabled = true;
                // The upload runs on a thread-pool task, so PutObject returns at once and every
                // later result goes to the page from that task.
                new Task(() =>
                {
                    try
                    {

                        var meta = new ObjectMetadata();

                        LogUtil.LogOut(" Start " + DateTime.Now.ToLocalTime());
                        OssClient client = new OssClient(endpoint, accessKeyId, accessKeySecret, token);
                        // Multipart upload with 5 MB parts (1024*1024*5 = 5,242,880 bytes). It
                        // blocks this task until the whole file is sent or an error is thrown.
                        var result = client.PutBigObject(bucketName, key, fileUrl, meta, 1024 * 1024 * 5);
                        keyRet = key;
                        LogUtil.LogOut(" End " + DateTime.Now.ToLocalTime());
                        // Only the upload that still owns seqId closes the dialog, shows a toast
                        // and stops its timer; a replaced upload just logs.
                        if (localToken == seqId)
                        {
                            // JsonConvert.ToString wraps the key in quotes and escapes it, so it
                            // forms a valid JavaScript string literal.
                            String jsTxt = @"window.closeUploadLargeFile(" + JsonConvert.ToString(key) + @");";
                            EOBrowser.wrapEvalScript(webview, jsTxt);
                            jsTxt = @"window.clientSuccessToast();";
                            EOBrowser.wrapEvalScript(webview, jsTxt);
                            processTimer.Enabled = false;
                        }
                        
                    }
                    catch (OssException ex)
                    {
                        LogUtil.LogOut("Failed with error code: {0}; Error info: {1}. \nRequestID:{2}\tHostID:{3}",
                           ex.ErrorCode, ex.Message, ex.RequestId, ex.HostId);

                        if (localToken == seqId)
                        {
                            // Failure passes an empty string where success passes the object key.
                            String jsTxt = @"window.closeUploadLargeFile(""""" + ");";
                            EOBrowser.wrapEvalScript(webview, jsTxt);
                            jsTxt = @"window.clientFailToast();";
                            EOBrowser.wrapEvalScript(webview, jsTxt);
                            processTimer.Enabled = false;
                        }
                    }
                    catch (Exception ex)
                    {
                        LogUtil.LogOut("Failed with error info: {0}", ex.Message);

                        if (localToken == seqId)
                        {
                            String jsTxt = @"window.closeUploadLargeFile(""""" + ");";
                            EOBrowser.wrapEvalScript(webview, jsTxt);
                            jsTxt = @"window.clientFailToast();";
                            EOBrowser.wrapEvalScript(webview, jsTxt);
                            processTimer.Enabled = false;
                        }
                    }
                }).Start();
            }
            catch (System.Exception ex)
            {
                LogUtil.LogOut("Ex with error info: {0}", ex.Message);

                // No upload grant: the page is told the upload failed and no progress is shown.
                String jsTxt = @"window.closeUploadLargeFile(""""" + ");";
                EOBrowser.wrapEvalScript(webview, jsTxt);
                jsTxt = @"window.clientFailToast();";
                EOBrowser.wrapEvalScript(webview, jsTxt);
            }
            return null;
        }
    }
}
