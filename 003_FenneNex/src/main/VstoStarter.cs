using EO.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace FenneNex.main
{
    /// <summary>
    /// 试题导入插件（Word）的启动器：本机UDP 1111端口接收插件的消息，应答发往插件的2222端口，
    /// 消息是UTF-16（Encoding.Unicode）的JSON
    /// </summary>
    public static class VstoStarter
    {
        public static string TkstglUrl;//插件上传文件的地址
        public static string TkVstoUrl;//插件的页面
        public static string AuthUrl;
        public static string IxreTorAuthUrl;
        public static string SyberioAuthUrl;
        public static string OssDownloadDomain;
        public static string CssFontFilePath;

        /// <summary>
        /// SendLoginUser reads this file on every reply; if it is missing the read throws, which
        /// the receive loop catches and logs.
        /// </summary>
        static string userInfoFile = Path.GetTempPath() + "MstLiveTeacherUser.json";
        static IPEndPoint vstoEndPoint = new IPEndPoint(IPAddress.Parse("127.0.0.1"), 2222);
        static UdpClient udpcRecv;
        static string batchQuestionBankQuestionCmdId;
        /// <summary>
        /// MinValue makes the one-second check in batchImportQuestions fail until a first
        /// VSTOActived arrives.
        /// </summary>
        static DateTime vstoActivedTime = DateTime.MinValue;

        /// <summary>
        /// 绑定1111端口并开始接收；端口已被另一个客户端占用时抛出异常
        /// </summary>
        public static void initRecv()
        {
            UdpClient udpc = new UdpClient();
            //不与其它客户端共用端口
            udpc.ExclusiveAddressUse = true;
            udpc.Client.Bind(new IPEndPoint(IPAddress.Parse("127.0.0.1"), 1111));
            udpcRecv = udpc;
            Thread thrReceive = new Thread(ReceiveMessage);
            thrReceive.IsBackground = true;
            thrReceive.Start(udpcRecv);
        }

        private static void ReceiveMessage(object obj)
        {
            UdpClient udpc = (UdpClient)obj;
            IPEndPoint remote = new IPEndPoint(IPAddress.Any, 0);
            while (true)
            {
                byte[] bytes;
                try
                {
                    // Receive blocks; it throws once destroy closes the socket, and the break ends
                    // the thread.
                    bytes = udpc.Receive(ref remote);
                }
                catch (Exception)
                {
                    //destroy关闭了端口
                    break;
                }
                try
                {
                    // Bad bytes, bad JSON or a failure while replying are caught below and logged,
                    // and the loop goes on; a missing or unknown type matches neither branch and
                    // is ignored.
                    JObject message = JObject.Parse(Encoding.Unicode.GetString(bytes));
                    string type = (string)message["type"];
                    if ("ObtainLoginUser".Equals(type))
                    {
                        SendLoginUser();
                    }
                    else if ("VSTOActived".Equals(type))
                    {
                        vstoActivedTime = DateTime.Now;
                    }
                }
                catch (Exception ex)
                {
                    FenneNex.live.LogUtil.LogOut("VstoStarter " + ex.Message);
                }
            }
        }

        /// <summary>
        /// 把登录保存的用户、插件用到的地址、客户端目录和导入命令发给插件
        /// </summary>
        private static void SendLoginUser()
        {
            JObject user = JObject.Parse(File.ReadAllText(userInfoFile, Encoding.UTF8));
            JObject udpInfo = new JObject();
            udpInfo.Add("username", (string)user["username"]);
            // The password is stored as base64 of a DPAPI blob with no extra entropy in
            // CurrentUser scope, so only the same Windows account can unprotect it; it goes into
            // the reply decrypted. A missing password makes the base64 decode throw.
            udpInfo.Add("password", Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String((string)user["password"]), null, DataProtectionScope.CurrentUser)));
            udpInfo.Add("isIxretorYonghu", (string)user["isIxretorYonghu"]);
            udpInfo.Add("isSyberioYonghu", (string)user["isSyberioYonghu"]);
            udpInfo.Add("uploadFileUrl", TkstglUrl);
            udpInfo.Add("currentDirectory", AppDomain.CurrentDomain.BaseDirectory);
            udpInfo.Add("tkVstoDomain", TkVstoUrl);
            udpInfo.Add("rzPTDomain", AuthUrl);
            udpInfo.Add("ixreTorAuthUrl", IxreTorAuthUrl);
            udpInfo.Add("syberioAuthUrl", SyberioAuthUrl);
            udpInfo.Add("ossDownloadDomain", OssDownloadDomain);
            udpInfo.Add("cssFontFilePath", CssFontFilePath);
            // This is null until the page calls batchImportQuestions, and is then sent as a JSON
            // null.
            udpInfo.Add("batchQuestionBankQuestionCmdId", batchQuestionBankQuestionCmdId);
            // Formatting.None keeps the JSON on one line; UTF-16 matches the encoding the receive
            // loop reads.
            byte[] bytes = Encoding.Unicode.GetBytes(udpInfo.ToString(Formatting.None));
            // The reply uses the receiving socket, so it leaves from port 1111; it needs initRecv
            // to have run and destroy not to have.
            udpcRecv.Send(bytes, bytes.Length, vstoEndPoint);
        }

        /// <summary>
        /// 页面开始导入一批试题：插件在运行（每100毫秒一次心跳）时直接发给它，否则打开Word，插件启动后来取
        /// </summary>
        public static void registerJSExtension(WebView webView)
        {
            webView.RegisterJSExtensionFunction("batchImportQuestions", (object sender, JSExtInvokeArgs e) =>
            {
                // The id is stored before either branch, so a Word started here gets it when its
                // add-in sends ObtainLoginUser.
                batchQuestionBankQuestionCmdId = Convert.ToString(e.Arguments[0]);
                // A heartbeat less than one second old counts as running: one 0.3 s ago sends now,
                // one 1.5 s ago starts Word.
                if ((DateTime.Now - vstoActivedTime).TotalSeconds < 1)
                {
                    SendLoginUser();
                }
                else
                {
                    // Nothing is sent now; the reply goes out when the new add-in asks.
                    Process.Start("winword.exe");
                }
            });
        }

        public static void destroy()
        {
            if (udpcRecv != null)
            {
                udpcRecv.Close();
                // Setting null makes a second destroy do nothing and lets initRecv bind the port
                // again.
                udpcRecv = null;
            }
        }
    }
}
