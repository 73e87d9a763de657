/*
 * Exchanges local UDP messages with a launcher process over loopback. initRecv binds the receive
 * port, asks for the logged-in user, then starts a background receive loop and a 100 ms heartbeat.
 * Each JSON message received replaces the static udpInfoVO and is followed by a login call, while
 * the heartbeat reads the same field to report the current command id. Messages in both directions
 * are UTF-16 text, and distroy tears down the thread, socket and timer.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Timers;

namespace import_questions_c.util
{
    /// <summary>
    /// Filled from received JSON by Newtonsoft's name matching, so each field name must correspond
    /// to a key in the launcher's message; absent keys leave the field null.
    /// </summary>
    public class UdpInfoVO
    {
        public string username;
        public string password;
        public string isIxretorYonghu;
        public string uploadFileUrl;
        public string currentDirectory;
        public string tkVstoDomain;
        public string rzPTDomain;
        public string ixreTorAuthUrl;
        public string isSyberioYonghu;
        public string syberioAuthUrl;
        public string ossDownloadDomain;
        public string cssFontFilePath;
        public string batchQuestionBankQuestionCmdId;
    }
    public class UdpClientHelper
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();
        private static Thread thrReceive;
        private static UdpClient udpcSend;
        private static UdpClient udpcRecv;
        /// <summary>
        /// 接收到的UDP消息
        /// </summary>
        public static UdpInfoVO udpInfoVO;
        private static System.Timers.Timer heartbeatTimer;
        private static readonly object sendLock = new object();

        /// <summary>
        /// 创建UDP客户端接收信息并启动心跳
        /// </summary>
        public static void initRecv()
        {
            IPEndPoint recvIpSocket = new IPEndPoint(IPAddress.Parse("127.0.0.1"), 2222);
            // The receive socket is bound before ObtainLoginUser goes out, so a reply that arrives
            // before the receive thread starts waits in the socket's buffer rather than being
            // lost.
            udpcRecv = new UdpClient(recvIpSocket);
            Dictionary<string, object> obtainLoginUserAction = new Dictionary<string, object>();
            obtainLoginUserAction.Add("type", "ObtainLoginUser");
            SendMassage(JsonHelper.SerializeObject(obtainLoginUserAction));
            thrReceive = new Thread(new ParameterizedThreadStart(ClientReceiveMessage));
            thrReceive.Start();
            initVSTOActivedHeartBeat();
        }


        /// <summary>
        /// 发送udp消息
        /// </summary>
        /// <param name="message"></param>
        public static void SendMassage(string message)
        {
            // Encoding.Unicode is UTF-16 little-endian, matching the decoding in
            // ClientReceiveMessage.
            byte[] messageBytes = Encoding.Unicode.GetBytes(message);
            IPEndPoint localSendSocket = new IPEndPoint(IPAddress.Parse("127.0.0.1"), 7777);
            // Sends from fixed local port 7777 to the launcher on port 1111. A socket is opened
            // and closed for each message, one message at a time, as heartbeat ticks run on
            // thread-pool threads.
            lock (sendLock)
            {
                udpcSend = new UdpClient(localSendSocket);
                IPEndPoint remoteSendSocket = new IPEndPoint(IPAddress.Parse("127.0.0.1"), 1111);
                //发送消息
                udpcSend.Send(messageBytes, messageBytes.Length, remoteSendSocket);
                udpcSend.Close();
            }
        }

        /// <summary>
        /// 接收其它进程udp消息
        /// </summary>
        /// <param name="obj"></param>
        private static void ClientReceiveMessage(object obj)
        {
            // Receive overwrites this endpoint with each sender's address; its starting value does
            // not filter who may send.
            IPEndPoint receiveSocket = new IPEndPoint(IPAddress.Parse("127.0.0.1"), 3333);
            while (true)
            {
                try
                {
                    //获取消息字节数
                    byte[] reciveBytes = udpcRecv.Receive(ref receiveSocket);
                    string recive = Encoding.Unicode.GetString(reciveBytes, 0, reciveBytes.Length);
                    // Masks any JSON password value before logging, so "password":"secret" is
                    // logged as "password":"***".
                    logger.Info(Regex.Replace(recive, @"""password""\s*:\s*""(?:[^""\\]|\\.)*""", "\"password\":\"***\""));
                    //如果是向导响应VSTO存活任务非试题导入任务则丢弃
                    if ("BroadcastHasVSTOActived".Equals(recive))
                    {
                        // This reply arrives as plain text rather than JSON, so it is skipped
                        // before deserialization.
                        continue;
                    }
                    // Replaces the shared reference that heartbeat ticks read on other threads;
                    // each message overwrites the previous one entirely, so fields missing from it
                    // become null.
                    udpInfoVO = JsonHelper.DeserializeJsonToObject<UdpInfoVO>(recive);
                    // The login call runs on this receive thread, so later messages wait in the
                    // socket buffer until it returns.
                    http.UploadFile.login();
                }
                catch (Exception ex)
                {
                    logger.Info(ex);
                    // Only the exception Receive throws once distroy closes the socket ends the
                    // loop; a failed login leaves it listening for the launcher's next message.
                    if (ex is SocketException || ex is ObjectDisposedException)
                    {
                        break;
                    }
                }

            }
        }

        /// <summary>
        /// Every 100 ms, sends VSTOActived with the command id from the last received message
        /// (none before the first).
        /// Elapsed runs on a thread-pool thread.
        /// </summary>
        private static void initVSTOActivedHeartBeat()
        {
            heartbeatTimer = new System.Timers.Timer();
            //设置间隔时间为100毫秒   
            heartbeatTimer.Interval = 100;
            //设置是执行一次（false）还是一直执行(true)   
            heartbeatTimer.AutoReset = true;
            //是否执行System.Timers.Timer.Elapsed事件   
            heartbeatTimer.Enabled = true;
            heartbeatTimer.Elapsed += (source, e) => {
                Dictionary<string, object> actionDic = new Dictionary<string, object>();
                // Reads the shared field once so the null check and the field access use the same
                // object even if a message replaces it mid-tick.
                UdpInfoVO info = udpInfoVO;
                actionDic.Add("type", "VSTOActived");
                actionDic.Add("batchQuestionBankQuestionCmdId", info == null ? null : info.batchQuestionBankQuestionCmdId);
                SendMassage(JsonHelper.SerializeObject(actionDic));

            };
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public static void distroy()
        {
            if (thrReceive != null)
            {
                thrReceive.Abort();
            }
            if (udpcRecv != null)
            {
                // Closing the socket makes a blocked Receive throw, which the catch in
                // ClientReceiveMessage treats as the signal to leave its loop.
                udpcRecv.Close();
            }
            if (heartbeatTimer != null)
            {
                heartbeatTimer.Enabled = false;
            }

        }
    }
}
