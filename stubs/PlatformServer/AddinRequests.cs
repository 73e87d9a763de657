// Stand-in for the web platform: the requests of the Word add-in (001). Its login is the client's
// (AuthUrl); users also come from users.txt beside the program (name:password[:schoolId] a line).
// The upload (multipart, field "file", needs the login's session) stores the file and answers
// {"url":"appname/date/filename"}; the download address is OssDownloadDomain (/download) with
// ?appname=&date=&filename=, as the add-in builds it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace PlatformServer
{
    public partial class Platform
    {
        static readonly string usersFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users.txt");
        readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();

        static IEnumerable<string> FileUsers()
        {
            return File.Exists(usersFile) ? File.ReadAllLines(usersFile) : new string[0];
        }

        /// <summary>Answers the add-in's upload and download; false for any other request.</summary>
        bool AnswerAddin(HttpListenerContext context, byte[] body, Account user)
        {
            HttpListenerRequest request = context.Request;
            byte[] answer;
            if (request.HttpMethod == "POST" && request.Url.AbsolutePath == "/upload")
            {
                string name = null;
                byte[] content = user == null ? null : FilePart(request.ContentType, body, out name);
                if (content == null)
                {
                    context.Response.StatusCode = user == null ? 401 : 400;
                    answer = new byte[0];
                }
                else
                {
                    string url = "vsto/" + DateTime.Now.ToString("yyyyMMdd") + "/" + Guid.NewGuid().ToString("N") + Path.GetExtension(name);
                    lock (files) files[url] = content;
                    answer = Encoding.UTF8.GetBytes("{\"url\":\"" + url + "\"}");
                    context.Response.ContentType = "application/json; charset=utf-8";
                }
            }
            else if (request.HttpMethod == "GET" && request.Url.AbsolutePath == "/download")
            {
                string url = request.QueryString["appname"] + "/" + request.QueryString["date"] + "/" + request.QueryString["filename"];
                lock (files) files.TryGetValue(url, out answer);
                context.Response.StatusCode = answer == null ? 404 : 200;
                context.Response.ContentType = "application/octet-stream";
                answer = answer ?? new byte[0];
            }
            else
            {
                return false;
            }
            context.Response.ContentLength64 = answer.Length;
            context.Response.OutputStream.Write(answer, 0, answer.Length);
            context.Response.Close();
            return true;
        }

        /// <summary>The bytes and file name of the multipart field "file"; null without it.</summary>
        static byte[] FilePart(string contentType, byte[] body, out string name)
        {
            name = null;
            int b = contentType == null ? -1 : contentType.IndexOf("boundary=");
            if (b < 0)
            {
                return null;
            }
            byte[] boundary = Encoding.ASCII.GetBytes("--" + contentType.Substring(b + 9).Trim('"'));
            // Latin-1 keeps one char per byte, so offsets in the text are offsets in the body.
            string text = Encoding.GetEncoding(28591).GetString(body);
            string mark = Encoding.ASCII.GetString(boundary);
            for (int start = text.IndexOf(mark); start >= 0; )
            {
                int next = text.IndexOf(mark, start + mark.Length);
                int headersEnd = text.IndexOf("\r\n\r\n", start);
                if (next < 0 || headersEnd < 0 || headersEnd > next)
                {
                    break;
                }
                string headers = Encoding.UTF8.GetString(body, start, headersEnd - start);
                if (headers.Contains("name=file") || headers.Contains("name=\"file\""))
                {
                    int f = headers.IndexOf("filename=");
                    name = f < 0 ? "" : headers.Substring(f + 9).Split(';', '\r')[0].Trim('"');
                    byte[] content = new byte[next - 2 - (headersEnd + 4)];
                    Array.Copy(body, headersEnd + 4, content, 0, content.Length);
                    return content;
                }
                start = next;
            }
            return null;
        }
    }
}
