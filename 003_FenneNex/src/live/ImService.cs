/*
 * Receives classroom messages from the native SDK, drops repeated deliveries, and replays each
 * message on the UI thread. There it goes to the per-feature services and to command handlers for
 * teacher and assistant discovery, mic state, exit, screen share and sign-in. onImMsgInit must run
 * first to register the callback, and onImMsgCallback copies the text and queues dispatchMsg on
 * the dispatcher. Teachers also append every dispatched message to historyImMsgList. sendMsgIdx
 * counts only outgoing messages that delCurrentMsg reports as accepted.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Threading;

namespace FenneNex.live
{
    /// <summary>
    /// 课堂消息：收到的消息交给各业务服务处理，老师端记下课堂消息，下课时上传（LiveUtilService.destroy）
    /// </summary>
    public class ImService
    {
        private LiveClass liveClass;

        /// <summary>消息窗口是否显示</summary>
        public bool showImFlag = false;
        /// <summary>本次课堂消息的开始时间（服务器时间，秒），0 为未开始</summary>
        public int currentImTime = 0;
        /// <summary>本次课堂已发出的消息数</summary>
        public int sendMsgIdx = 0;
        /// <summary>
        /// Teacher-side record of each dispatched message, with userId, nickName, cmdType, msg and
        /// time keys, kept in arrival order.
        /// </summary>
        public List<Dictionary<string, object>> historyImMsgList = new List<Dictionary<string, object>>();

        /// <summary>
        /// sdk 收到消息的回调，和成员状态回调一样由 ManageILiveSdk.dll 设置
        /// </summary>
        [DllImport("ManageILiveSdk.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        public static extern int setImMsgCallPFun(DllImMsgCall pfun);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DllImMsgCall(int p2p, StringBuilder sender, StringBuilder cmdType, StringBuilder nickName, StringBuilder msg, StringBuilder fromReal, int seqNo);
        /// <summary>
        /// Held in a field so the delegate stays reachable while native code keeps its function
        /// pointer; if the garbage collector freed it, the SDK would call into a dead delegate.
        /// </summary>
        private DllImMsgCall dllImMsgCall;
        /// <summary>sdk 的每条消息发两次、序号相同（TecentLiveService.SendMsg）：收到过的发送者和序号</summary>
        private HashSet<string> imSeqNoSet = new HashSet<string>();

        public ImService(LiveClass _liveClass)
        {
            this.liveClass = _liveClass;
        }

        public void onImMsgInit()
        {
            // The key joins the sender id and sequence number with "_", for example "u7_15".
            // HashSet.Add returns false for the second copy, so that copy is dropped. Keys are
            // never removed, so the set grows for the whole class.
            dllImMsgCall = (p2p, sender, cmdType, nickName, msg, fromReal, seqNo) =>
            {
                if (imSeqNoSet.Add(sender + "_" + seqNo))
                    onImMsgCallback(p2p, sender, cmdType, nickName, msg, fromReal, seqNo);
            };
            // Calling onImMsgInit again replaces the stored delegate and registers the new one
            // with the SDK.
            setImMsgCallPFun(dllImMsgCall);
        }

        /// <summary>
        /// sdk 对刚发出的消息的答复：1 发出，0 被拒绝（80001/80002），不计入已发出的消息
        /// </summary>
        public void delCurrentMsg(int ok)
        {
            // Any value other than 1 leaves the count unchanged.
            if (ok == 1)
            {
                sendMsgIdx++;
            }
        }

        /// <summary>
        /// 收到一条消息。p2p：0 发给全体，1 发给自己。回调可能来自 sdk 的线程，内容先取出再到界面线程处理
        /// </summary>
        public void onImMsgCallback(int p2p, StringBuilder sender, StringBuilder cmdType, StringBuilder nickName, StringBuilder msg, StringBuilder fromReal, int seqNo)
        {
            // The strings are taken before queueing, so the dispatched action doesn't touch the
            // StringBuilder arguments after the callback returns.
            string senderId = sender.ToString(), cmd = cmdType.ToString(), nick = nickName.ToString(), text = msg.ToString(), fromId = fromReal.ToString();
            // BeginInvoke doesn't wait, so the SDK thread returns at once and messages are handled
            // in queue order on the UI thread.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => dispatchMsg(p2p, senderId, cmd, nick, text, fromId)));
        }

        /// <summary>
        /// Each check below is tested on its own, so one command can trigger several branches.
        /// Messages are discarded once classStatus reaches destroy (99) or create (100), while
        /// login (98) still passes.
        /// </summary>
        private void dispatchMsg(int p2p, string senderId, string cmd, string nick, string text, string fromId)
        {
            // 退出课堂后不再处理
            if (liveClass.classStatus >= LiveClass.ClassStatus.destroy)
                return;

            // Only large and small teachers keep history; the stored time is the server time last
            // held by the class, not a time carried in the message.
            if (liveClass.roleType == RoleType.largeTeacher || liveClass.roleType == RoleType.smallTeacher)
            {
                Dictionary<string, object> record = new Dictionary<string, object>();
                record.Add("userId", fromId);
                record.Add("nickName", nick);
                record.Add("cmdType", cmd);
                record.Add("msg", text);
                record.Add("time", liveClass.currentServerTime);
                historyImMsgList.Add(record);
            }

            if (liveClass.vdSwitchService != null)
            {
                // Each service gets fresh StringBuilder copies. vdSwitchService is optional, while
                // mikeService and lessonSummaryService are created in LiveClass.Init and called
                // unconditionally.
                liveClass.vdSwitchService.onVdSwitchNotify(p2p, new StringBuilder(senderId), new StringBuilder(cmd), new StringBuilder(nick), new StringBuilder(text));
            }
            liveClass.mikeService.onMikeNotify(p2p, new StringBuilder(senderId), new StringBuilder(cmd), new StringBuilder(nick), new StringBuilder(text));
            liveClass.lessonSummaryService.onLessonSummuryNotify(p2p, new StringBuilder(senderId), new StringBuilder(cmd), new StringBuilder(nick), new StringBuilder(text));

            //小班学生的画面
            if (liveClass.smallStudentVdService != null)
            {
                // For open and close, the student is identified by the sender id; for
                // smallStudentCloseCamera, by the message text.
                if (cmd == "openSmallStudentCamera")
                    liveClass.smallStudentVdService.onOpenAuxVd(senderId);
                if (cmd == "closeSmallStudentCamera")
                    liveClass.smallStudentVdService.onCloseAuxVd(senderId);
                //小班老师查到掉线的学生（MemStatusService.checkOnlineStatus），消息里是学生的 id
                if (cmd == "smallStudentCloseCamera")
                    liveClass.smallStudentVdService.onCloseAuxVd(text);
                if (cmd == "RefreshSmallStudentCamera")
                    liveClass.smallStudentVdService.refreshSmallStudentCamera();
            }
            if (cmd == "SmallStudentOnline" && liveClass.memStatusService != null)
            {
                liveClass.memStatusService.updateOnlineStatus(senderId, liveClass.currentServerTime);
            }
            //老师打开或关闭学生的麦克风
            if ((cmd == "openMic" || cmd == "closeMic") && liveClass.vdPanelContainerUserIdDic.ContainsKey(liveClass.selfUserId))
            {
                // openMic maps to 0 and closeMic to 1; this applies only when this user has a
                // video panel container.
                liveClass.vdPanelContainerUserIdDic[liveClass.selfUserId].initMic(cmd == "openMic" ? 0 : 1);
            }
            //老师、助教进入课堂时互相告知
            if (cmd == "whoisroomTeacherId" && liveClass.userType == LiveClass.UserType.Creator)
            {
                // Only the creator answers, and only to the asking user. A large teacher also
                // sends its mikeStatus number as text.
                liveClass.iLiveSendMsg(senderId, "roomTeacherId", liveClass.roomTeacherNickName, "");
                if (liveClass.roleType == RoleType.largeTeacher)
                    liveClass.iLiveSendMsg(senderId, "mikeStatus", "", liveClass.mikeStatus + "");
            }
            if (cmd == "roomTeacherId" && liveClass.userType != LiveClass.UserType.Creator)
            {
                liveClass.liveService.setTeacherUserId(senderId);
                System.Windows.Forms.Panel panel;
                // Moves the teacher's panel from the old teacher id key to the sender id, so panel
                // lookups follow the reported teacher. If no panel sits under the old id, the map
                // is left as it is.
                if (liveClass.panelUserIdDic.TryGetValue(liveClass.roomTeacherUserId, out panel))
                {
                    liveClass.panelUserIdDic.Remove(liveClass.roomTeacherUserId);
                    liveClass.panelUserIdDic[senderId] = panel;
                }
                liveClass.roomTeacherUserId = senderId;
                liveClass.roomTeacherNickName = nick;
            }
            if (cmd == "whoisroomAssistantTeacherId" && (liveClass.roleType == RoleType.largeAssistant || liveClass.roleType == RoleType.smallAssistant))
            {
                liveClass.iLiveSendMsg(senderId, "IamAssistant", "", "");
            }
            // Any role that receives IamAssistant records the sender as the room assistant.
            if (cmd == "IamAssistant")
            {
                liveClass.roomAssistantUserId = senderId;
            }
            //小班学生进入，老师告诉他自己画面上的麦克风状态
            if (cmd == "studentGotoRoom" && liveClass.roleType == RoleType.smallTeacher && liveClass.panelUserIdDic.ContainsKey(senderId))
            {
                // The status is read from the VdPanelContainer that is the parent of the student's
                // panel and sent as text.
                liveClass.iLiveSendMsg(senderId, "micStatus", "", ((VdPanelContainer)liveClass.panelUserIdDic[senderId].Parent).micStatus + "");
            }
            //一对一学生进入，老师再发一次主画面的状态
            if (cmd == "reportMe" && liveClass.roleType == RoleType.otoTeacher && !string.IsNullOrEmpty(liveClass.remoteOperator.cmdType))
            {
                // Uses the three-argument overload, which has no destination user:
                // remoteOperator.cmdType is the command and its userId is the message body.
                liveClass.iLiveSendMsg(liveClass.remoteOperator.cmdType, "", liveClass.remoteOperator.userId);
            }
            //老师下课，学生、助教退出房间
            if (cmd == "exitRoom" && (liveClass.userType == LiveClass.UserType.Watcher || liveClass.userType == LiveClass.UserType.Joiner))
            {
                liveClass.studentExitRoom();
            }
            //紫晶云学生、助教进入时，老师在共享中就再通知一次
            if (cmd == "askZjOpenScreen" && liveClass.captureScreenService != null && (liveClass.shareFlag == 1 || !liveClass.captureScreenService.stopFlag))
            {
                // Broadcasts openscreen only while sharing is flagged on or the capture service
                // hasn't stopped.
                liveClass.iLiveSendMsg("openscreen", "", "");
            }
            //签到：学生的回答，每人只记一次（回答只发给大班、小班老师）
            if (cmd == "studentSign" && !liveClass.memberService.signnickNameUserDic.ContainsKey(senderId))
            {
                // Students already in signnickNameUserDic are skipped, so a repeated answer counts
                // once.
                liveClass.memberService.studentSigned(senderId);
            }
            //一对一的辅助画面
            if (liveClass.ovoAuxSmallVdService != null)
            {
                if (cmd == "openAim")
                    liveClass.ovoAuxSmallVdService.onOpenAuxVd();
                if (cmd == "closeAim")
                    liveClass.ovoAuxSmallVdService.onCloseAuxVd();
            }
        }
    }
}
