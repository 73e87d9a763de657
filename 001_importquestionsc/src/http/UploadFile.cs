/*
 * Static HTTP helpers for the importer: a form login, multipart uploads that return the server's
 * raw reply, a JSON POST and a file download. The login and both uploads go through one shared
 * static HttpClient and wait on .Result, so each call blocks the calling thread until the response
 * body is read. login takes its credentials and target URL from UdpClientHelper.udpInfoVO. Network
 * failures from those calls surface as AggregateException, while an HTTP error status is returned
 * or logged, not thrown.
 */
using System;
using System.Collections.Generic;


using System.Net; 
using System.Net.Http;
using System.Net.Http.Headers;

using System.IO;
using NLog;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using import_questions_c.util;

namespace import_questions_c.http
{
    public class UploadFile
    {
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
         
        /// <summary>
        /// A single client for the whole process; login and the uploads share its handler and any
        /// cookies that handler stores.
        /// </summary>
        private static HttpClient client = new HttpClient();

        /** 模拟登录 */
        public static void login()
        {
            //创建表单
            var postContent = new FormUrlEncodedContent(new Dictionary<string,string>() {
                {"username",UdpClientHelper.udpInfoVO.username},
                {"password",UdpClientHelper.udpInfoVO.password}
            });

            // The default URL is the configured domain with a fixed query text appended. A flag
            // equal to the exact string "True" replaces it, and the first flag wins if both are
            // set.
            string reqUrl = UdpClientHelper.udpInfoVO.rzPTDomain + "loginFrom=solrevex_clent";
            if("True".Equals( UdpClientHelper.udpInfoVO.isIxretorYonghu))
            {
                reqUrl = UdpClientHelper.udpInfoVO.ixreTorAuthUrl;
            }else if ("True".Equals(UdpClientHelper.udpInfoVO.isSyberioYonghu))
            {
                reqUrl = UdpClientHelper.udpInfoVO.syberioAuthUrl;
            }


            postContent.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
            postContent.Headers.Add("X-Auth-Source", "UP");
            // The reply is only logged; a non-success status does not throw here.
            string httpResult = client.PostAsync(reqUrl, postContent).Result.Content.ReadAsStringAsync().Result;

            logger.Info("UploadFile login result    " + httpResult);
        }

        public static string uploadMultipart(string url, string filePath)
        {
            using (var formDataContent = new MultipartFormDataContent())
            {
                // The whole file is read into memory and sent as the single part named file, under
                // its own file name; the reply body is returned unparsed, whatever the status
                // code.
                var fileContent = new ByteArrayContent(File.ReadAllBytes(filePath));  //filePath 为文件的全路径
                fileContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
                {
                    FileName = Path.GetFileName(filePath),
                    Name = "file"
                };
                fileContent.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                formDataContent.Add(fileContent);

                string httpResult = client.PostAsync(url, formDataContent).Result.Content.ReadAsStringAsync().Result; 
                return httpResult;
            }
        }

        public static string uploadMultipart(string url, Stream contentStream, string fileName)
        {
            using (var formDataContent = new MultipartFormDataContent())
            {
                // Same form layout as the file variant, but the content comes from the given
                // stream under the given name, so nothing is written to disk.
                var fileContent = new StreamContent(contentStream);
                fileContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
                {
                    FileName = fileName,
                    Name = "file"
                };
                fileContent.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                formDataContent.Add(fileContent);

                string httpResult = client.PostAsync(url, formDataContent).Result.Content.ReadAsStringAsync().Result;
                return httpResult;
            }
        }


        public static string HttpPost(string Url, string postDataStr)
        {
            // Sends the string as the JSON body and returns the reply text; GetResponse throws
            // WebException for error statuses, so those replies are never returned.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url);
            request.ContentType = "application/json; charset=utf-8";
            request.Method = "POST";

            using (StreamWriter writer = new StreamWriter(request.GetRequestStream()))
            {
                writer.Write(postDataStr);
                writer.Flush();
            } 

            HttpWebResponse response = (HttpWebResponse)request.GetResponse();

            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                string pageContent = reader.ReadToEnd();
                return pageContent;
            }
        }

        /// <summary>
        /// Streams the URL to the file in 1 KB chunks. It returns false on any error, in which case
        /// the streams are closed and a partly written file may remain.
        /// </summary>
        public static bool DownloadFile(string URL, string filename)
        {
            try
            {
                HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(URL);
                using (HttpWebResponse httpResponse = (HttpWebResponse)httpRequest.GetResponse())
                using (Stream responseStream = httpResponse.GetResponseStream())
                using (Stream stream = new FileStream(filename, FileMode.Create))
                {
                    byte[] bArr = new byte[1024];
                    int size = responseStream.Read(bArr, 0, bArr.Length);
                    // Reading stops when Read returns 0, the end of the response; each write uses
                    // the count actually read, which can be below 1024.
                    while (size > 0)
                    {
                        stream.Write(bArr, 0, size);
                        size = responseStream.Read(bArr, 0, bArr.Length);
                    }
                    stream.Close();
                    responseStream.Close();
                    httpResponse.Close();
                }
                httpRequest.Abort();

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
