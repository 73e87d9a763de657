/*
 * Overrides three LiveService operations and leaves the others as no-ops. joinRoom and
 * closeScreenShare report success at once to roomManagerService.onSdkCallback, with codes (0, 1)
 * and (0, 2). Both SendMsg overloads build one tab-separated line and hand it to the page's
 * window.sendMsg.
 */
using Newtonsoft.Json;
using System;
using System.Text;

namespace FenneNex.live
{
    /// <summary>
    /// 紫晶云视频：音视频和消息都在课堂页面里，这里只把进房间、结束共享和发消息交给页面
    /// </summary>
    public class ZjLiveService : LiveService
    {
        private LiveClass liveClass;
        /// <summary>
        /// Starts at 0 and grows by one per message for the life of the instance; it feeds both the
        /// numeric field and the end of seqNo.
        /// </summary>
        private int index = 0;

        public ZjLiveService(LiveClass liveClass)
        {
            this.liveClass = liveClass;
        }

        /// <summary>
        /// 页面已经在会议里，进房间即成功
        /// </summary>
        public override void joinRoom(int roomNum, int type)
        {
            liveClass.roomManagerService.onSdkCallback(0, 1);
        }

        /// <summary>
        /// 结束屏幕共享（shareFlag 为 2）：和 sdk 的共享回调一样，由房间管理恢复课堂画面
        /// </summary>
        public override void closeScreenShare(int exitRoom = 0)
        {
            liveClass.roomManagerService.onSdkCallback(0, 2);
        }

        public override void SendMsg(string type, string nickName, string msg, string seqIdx)
        {
            SendMsg("ALL", type, nickName, msg, seqIdx);
        }

        /// <summary>
        /// 消息格式与页面 recvMsg 收到的相同：类型、接收者（ALL 为全体）、发送者、昵称、base64 内容、发送者、序号、消息号，用 \t 分隔
        /// </summary>
        public override void SendMsg(string dstUser, string type, string nickName, string msg, string seqIdx)
        {
            // E.g. selfUserId "t1", currentServerTime 500 and index 3 give "t1_500_3".
            string seqNo = liveClass.selfUserId + "_" + liveClass.currentServerTime + "_" + index;
            // The body is base64-encoded, so tabs in it cannot split fields; a null msg is sent as
            // an empty body.
            string text = string.Join("\t", type, dstUser, liveClass.selfUserId, nickName,
                Convert.ToBase64String(Encoding.UTF8.GetBytes(msg ?? "")), liveClass.selfUserId, index, seqNo);
            index++;
            // JsonConvert.ToString yields a quoted, escaped string literal, so quotes or line
            // breaks in the fields do not break the evaluated script.
            EOBrowser.wrapEvalScript(liveClass.baseWebControl.WebView, "window.sendMsg(" + JsonConvert.ToString(text) + ")");
        }
    }
}
