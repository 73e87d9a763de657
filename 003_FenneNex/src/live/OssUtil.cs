/*
 * Two Aliyun OSS clients are kept in static state. One uses the oss-cn-hangzhou endpoint for
 * uploads and downloads in bucketName. The other uses the oss-cn-shanghai endpoint to look for
 * objects in the playback bucket. Both clients start null, so initClinet must run before any other
 * method. The upload methods log errors and rethrow them. GetObject and checkZJAliRecordObject log
 * errors and return null or false.
 */
using EO.WebBrowser;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Linq;
using System.Threading;

namespace FenneNex.live
{
    public static class OssUtil
    {
        /// <summary>
        /// Access key 
        /// </summary>
        public static string accessKeyId = "YOUR_ACCESS_KEY_ID";

        public static string accessKeySecret = "YOUR_ACCESS_KEY_SECRET";

        /// <summary>
        /// Endpoint
        /// </summary>
        public static string endpoint = "http://oss-cn-hangzhou.aliyuncs.com";

        public static string endpointAliZJ = "http://oss-cn-shanghai.aliyuncs.com";

        public static string bucketName = "";

        /// <summary>
        /// 阿里云上传文件client
        /// </summary>
        private static Aliyun.OSS.OssClient clientAliZJ = null;

        /// <summary>
        /// 阿里云上传文件client
        /// </summary>
        private static Aliyun.OSS.OssClient client = null;

        /// <summary>
        /// Bucket that checkZJAliRecordObject lists; initClinet overwrites it.
        /// </summary>
        private static String zjBucket = "lessonplayback-out";

        private static AutoResetEvent _event = new AutoResetEvent(false);

        private static EOBrowser eoBrowser;

        /// <summary>
        /// Shared by every key. Once any GetObject call passes the metadata check, all later calls
        /// skip that check.
        /// </summary>
        private static Boolean existFlag = false;

        /// <summary>
        /// Both clients are built from the given keys. Calling again replaces both clients and the
        /// bucket.
        /// </summary>
        public static void initClinet(EOBrowser eoBrowserX,String accessKeyIdParam, String accessKeySecretParam, String bucketNameX, int domainType, String ZjPushStreamBucket)
        {
            eoBrowser = eoBrowserX;
            accessKeyId = accessKeyIdParam;
            accessKeySecret = accessKeySecretParam;
            zjBucket = ZjPushStreamBucket;
            Console.WriteLine(" initClinet ZjPushStreamBucket "+ zjBucket +" ");

            // Create client
            client = new Aliyun.OSS.OssClient(endpoint, accessKeyId, accessKeySecret);
            // Both clients use the same key pair, so one initClinet call sets up uploads and the
            // playback check together.
            clientAliZJ = new Aliyun.OSS.OssClient(endpointAliZJ, accessKeyId, accessKeySecret);

            bucketName = bucketNameX;
        }

        /// <summary>
        /// Upload
        /// </summary>
        public static void PutObject(string key, Stream stream)
        {
            // Failures are logged and thrown on, so callers can tell a failed upload from a
            // successful one.
            try
            {
                client.PutObject(bucketName, key, stream);

                // The stream is closed only after a successful upload. If the upload throws, the
                // caller still holds it open.
                stream.Close();
            }
            catch (Aliyun.OSS.Common.OssException ex)
            {
                LogUtil.LogOut("Failed with error code: {0}; Error info: {1}. \nRequestID:{2}\tHostID:{3}",
                    ex.ErrorCode, ex.Message, ex.RequestId, ex.HostId);
                throw;
            }
            catch (System.Exception ex)
            {
                LogUtil.LogOut("Failed with error info: {0}", ex.Message);
                throw;
            }
        }

        public static void PutObject(string key,string fileName) 
        {
            try
            {
                client.PutObject(bucketName, key, fileName);
                // The local file is deleted only after the upload succeeds. If the delete itself
                // throws, that error is logged and rethrown even though the object was already
                // stored.
                File.Delete(fileName);
            }
            catch (Aliyun.OSS.Common.OssException ex)
            {
                LogUtil.LogOut("Failed with error code: {0}; Error info: {1}. \nRequestID:{2}\tHostID:{3}",
                    ex.ErrorCode, ex.Message, ex.RequestId, ex.HostId);
                throw;
            }
            catch (System.Exception ex)
            {
                LogUtil.LogOut("Failed with error info: {0}", ex.Message);
                throw;
            }
        }
        /// <summary>
        /// Download
        /// </summary>
        public static Stream GetObject(string key)
        {
            try
            {
                if (!existFlag)
                {
                    var metadata = client.GetObjectMetadata(bucketName, key);
                    // Example: a first call for a zero-length object returns null and leaves
                    // existFlag false. A first call for a 10-byte object sets it, and after that a
                    // zero-length object is fetched instead of giving null.
                    if (metadata.ContentLength == 0)
                    {
                        return null;
                    }
                }
                existFlag = true;
                var mainobj = client.GetObject(bucketName, key);
                // The content stream goes to the caller unread.
                return mainobj.Content;
            }
            catch (Aliyun.OSS.Common.OssException ex)
            {
                LogUtil.LogOut("Failed with error code: {0}; Error info: {1}. \nRequestID:{2}\tHostID:{3}",
                    ex.ErrorCode, ex.Message, ex.RequestId, ex.HostId);
            }
            catch (System.Exception ex)
            {
                LogUtil.LogOut("Failed with error info: {0}", ex.Message);
            }
            // Reached only after a logged error. Callers get null for both an empty object and a
            // failure.
            return null;
        }


        /// <summary>
        /// True when listing the playback bucket under this prefix finds an object; errors give
        /// false.
        /// </summary>
        public static Boolean checkZJAliRecordObject(string url)
        {
            try
            {
                // The url is passed as a key prefix, so any object whose key starts with it counts
                // as found.
                var mainobj = clientAliZJ.ListObjects(zjBucket, url);
                Console.WriteLine(url + " ZjPushStreamBucket "+ zjBucket +" " + mainobj.ContentLength);
                // An empty listing falls through to return false.
                if (mainobj.ObjectSummaries.Any())
                {
                    return true;
                }
            }
            catch (Aliyun.OSS.Common.OssException ex)
            {
                LogUtil.LogOut("Failed with error code: {0}; Error info: {1}. \nRequestID:{2}\tHostID:{3}",
                    ex.ErrorCode, ex.Message, ex.RequestId, ex.HostId);
            }
            catch (System.Exception ex)
            {
                LogUtil.LogOut("Failed with error info: {0}", ex.Message);
            }
            return false;
        }

    }
}
