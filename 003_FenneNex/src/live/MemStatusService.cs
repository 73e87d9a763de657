/*
 * Tracks which remote users are sending video and reacts to this in the class window. A heartbeat
 * map keeps each user's last timestamp. checkOnlineStatus compares it with the server time, closes
 * the video of users silent for more than 30 units and parks them at long.MaxValue.
 * updateOnlineStatus asks for a camera refresh when a parked user reports again. A native SDK
 * callback, registered through onMemStatusInit, reports video start (type 0) and stop (type 1) per
 * user. Depending on the local role, the handler then shows or hides video panels or changes the
 * mixed-stream mic student.
 */
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using AForge.Video.DirectShow;
using System.Runtime.InteropServices;

namespace FenneNex.live
{
    public class MemStatusService
    {
        private LiveClass liveClass;

        /// <summary>
        /// Last reported timestamp per user id. long.MaxValue marks a user that has already timed
        /// out and had its video closed.
        /// </summary>
        public Dictionary<string, long> smallUserIdOnlineDic = new Dictionary<string, long>();
        /// <summary>
        /// Scratch list of timed-out ids, filled and emptied within a single checkOnlineStatus
        /// call.
        /// </summary>
        private List<string> timeOutList = new List<string>();

        public MemStatusService(LiveClass _liveClassWindow)
        {
            this.liveClass = _liveClassWindow;

        }

        public void updateOnlineStatus(string userId, long timeStamp) 
        {
            if (smallUserIdOnlineDic.ContainsKey(userId))
            {
                // A parked entry means this is the first report since a timeout, so the refresh
                // message is sent once before the real timestamp replaces the marker.
                if (smallUserIdOnlineDic[userId] == long.MaxValue)
                {
                    //目前该小学员有可能是掉线后又上线了 sdk开启视频接口不稳定需要通知下对应小学员机器 RefreshSmallStudentCamera
                    this.liveClass.iLiveSendMsg("RefreshSmallStudentCamera", "", "");
                }
                // Remove followed by Add replaces the value, since Add alone would throw on an
                // existing key.
                smallUserIdOnlineDic.Remove(userId);
            }
            smallUserIdOnlineDic.Add(userId, timeStamp);
        }
        public void updateOnlineLastStatus(string userId, long timeStamp)
        {
        }

        public void checkOnlineStatus()
        {
            foreach (string memId in smallUserIdOnlineDic.Keys)
            {
                // Example: with server time 1000, a last report of 965 gives 35 and times out,
                // while 970 gives exactly 30 and stays. Parked entries give a negative difference
                // for any non-negative server time, so they are not closed again.
                if (this.liveClass.currentServerTime - smallUserIdOnlineDic[memId] > 30)
                {
                    this.liveClass.iLiveSendMsg("smallStudentCloseCamera","", memId);
                    EOBrowser.wrapEvalScript(this.liveClass.baseWebControl.WebView, "window.closeSmallAuxVd(\"" + memId + "\")");
                    LogUtil.LogOut(" checkOnlineStatus " + memId + this.liveClass.currentServerTime + "   " + smallUserIdOnlineDic[memId]);
                    // Ids are collected here instead of being changed in place, because modifying
                    // the dictionary while enumerating its Keys throws InvalidOperationException.
                    timeOutList.Add(memId);

                }
            }

            // 处理离线用户的 dirc列表问题
            foreach (string memId in timeOutList)
            {
                if (smallUserIdOnlineDic.ContainsKey(memId))
                {
                    smallUserIdOnlineDic.Remove(memId);
                }
                // Each timed-out id is added back as long.MaxValue instead of being dropped, which
                // is what lets updateOnlineStatus detect the user's return.
                smallUserIdOnlineDic.Add(memId, long.MaxValue);
            }

            // Cleared so the next check starts from an empty list.
            timeOutList.Clear();
        }

        /// <summary>
        /// 初始化 sdk  aux 回调函数
        /// http://stackoverflow.com/questions/27579174/unable-to-load-dll-windows-form/27579239#27579239
        /// </summary>
        [DllImport("ManageILiveSdk.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        public static extern int setmemStatusCallPFun(DllMemStatusCall pfun);
        /// <summary>
        /// Cdecl to match the native import; userId arrives in a StringBuilder as an ANSI buffer.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DllMemStatusCall(int type, StringBuilder userId);
        public void onMemStatusInit()
        {
            // The delegate is kept in a field so it stays reachable while native code holds its
            // function pointer. A delegate referenced only locally could be garbage-collected, and
            // the next callback would then fail.
            dllMemStatusCall = new DllMemStatusCall(onMemStatusCallback);
            setmemStatusCallPFun(this.dllMemStatusCall);
        }

        private DllMemStatusCall dllMemStatusCall;

        /// <summary>
        ///  userId 成员断线状态回调函数
        /// </summary>
        /// <param name="type"></param>
        /// <param name="userId"></param>
        private void onMemStatusCallback(int type, StringBuilder userId){

            // While classStatus is 0, the roles listed here ignore every callback, both start and
            // stop. All other roles handle the callback at once.
            if (this.liveClass.classStatus == 0 && (this.liveClass.roleType == RoleType.largeAssistant || this.liveClass.roleType == RoleType.largeStudent || this.liveClass.roleType == RoleType.smallStudent || this.liveClass.roleType == RoleType.otoStudent))
            {
                //初始化时檢測不到佔位佈局，則在WindowOnload締造初始化時重新檢測
            }
            else
            {

                //存在 视频
                if (type == 0)
                {
                    //  slrc 小助手 =minivedio
                    if (this.liveClass.roleType == RoleType.otoStudent || this.liveClass.roleType == RoleType.largeStudent ||  this.liveClass.roleType == RoleType.largeAssistant)
                    {
                        // For these roles only the room teacher's video matters. Its panel is
                        // always keyed 'teacher_mainVd' rather than by user id, and a missing key
                        // would throw KeyNotFoundException.
                        if (userId.ToString() == this.liveClass.roomTeacherUserId)
                        {
                            Panel p1 = this.liveClass.panelUserIdDic["teacher_mainVd"];
                            p1.Visible = true;

                            VdPanelContainer vdpc = this.liveClass.vdPanelContainerUserIdDic["teacher_mainVd"];
                            vdpc.modifyNormalStatus();

                        }
                    }

                    //一对一推流-视频   大屏框不用管  最大显示  伙伴的 接受 機器人有開啓音頻和音量靜音都會觸發
                    if (this.liveClass.roleType == RoleType.otoTeacher)
                    {
                        // A one-to-one teacher shows the student panel for whatever user id is
                        // reported. It then hides each sibling PictureBox named basePictureBox
                        // that sits in the same parent.
                        Panel p1 = this.liveClass.panelUserIdDic["student_mainVd"];
                        p1.Visible = true;

                        // 老师端小画面 背景显示
                        PictureBox mpic = null;
                        for (int k = 0; k < p1.Parent.Controls.Count; k++)
                        {
                            if (p1.Parent.Controls[k] is PictureBox && p1.Parent.Controls[k].Name == "basePictureBox")
                            {
                                mpic = (PictureBox)p1.Parent.Controls[k];
                                mpic.Visible = false;
                            }
                        }

                        //满足自动切换视频条件，最大画板则切换远程伙伴视频
                        this.liveClass.ovoRemoteVdSwitchTime = 0;
                       

                    }

                    //小班教学学生端-播放小班讲师视频  minivedio
                    if (this.liveClass.roleType == RoleType.smallStudent && userId.ToString() == this.liveClass.roomTeacherUserId)
                    {
                        Panel p1 = this.liveClass.panelUserIdDic[userId.ToString()];
                        p1.Visible = true;

                        VdPanelContainer vdpc = this.liveClass.vdPanelContainerUserIdDic[userId.ToString()];
                        vdpc.modifyNormalStatus();

                    }


                    // 老师
                    if (this.liveClass.roleType == RoleType.smallTeacher || this.liveClass.roleType == RoleType.largeTeacher)
                    {
                        // Any non-teacher user with video becomes the mic student with status 1,
                        // replacing any earlier one, and the mix stream service is then
                        // rescheduled.
                        if (userId.ToString() != this.liveClass.roomTeacherUserId)
                        {
                            //slrc 大小班  SDK回调 小学员加入教室存在视频数据，设置小学员为连麦学员 小班。旁听       
                            this.liveClass.mixStreamService.mikeStuId = userId.ToString();
                            this.liveClass.mixStreamService.mikeStuStatus = 1;
                            this.liveClass.mixStreamService.delayStart(3);

                        }

                    }
                }


                // 视频停止
                if (type == 1)
                {
                    

                    //  停止推流小班学员  取消连麦学员 小班   提示视频超时 伙伴停止推流
                    if (this.liveClass.roleType == RoleType.smallTeacher || this.liveClass.roleType == RoleType.largeTeacher)
                    {
                        if (userId.ToString() != this.liveClass.roomTeacherUserId)
                        {
                            // Any non-teacher stop clears the mic student, whichever user it was.
                            this.liveClass.mixStreamService.mikeStuId = "";
                            this.liveClass.mixStreamService.mikeStuStatus = 0;
                            this.liveClass.mixStreamService.delayStart(3);
                        }
                    }

                    // 停止推流,大班助教,大班学员 退化为 普通画面
                    // slrc 大班助教
                    if (this.liveClass.roleType == RoleType.otoStudent || this.liveClass.roleType == RoleType.largeStudent || this.liveClass.roleType == RoleType.largeAssistant)
                    {
                        if (userId.ToString() == this.liveClass.roomTeacherUserId)
                        {
                            Panel p1 = this.liveClass.panelUserIdDic["teacher_mainVd"];
                            p1.Visible = false;
                         

                            // A width above both the big-grid width and the normal panel width
                            // means the panel is currently enlarged, so the main layout is
                            // restored before the panel is marked closed.
                            if (p1.Width > this.liveClass.vdPanelBigGridWidth && p1.Width > this.liveClass.vdPanelWidth)
                            {
                                this.liveClass.RestoreMain();
                            }

                            VdPanelContainer vdpc = this.liveClass.vdPanelContainerUserIdDic["teacher_mainVd"];
                            vdpc.modifyCloseStatus();

                        }
                    }


                   

                    // 停止推流, 1v1 学生 退化为背景图 或照片 slrc
                    if (this.liveClass.roleType == RoleType.otoTeacher)
                    {
                        // The panel is hidden even when the early return below skips the rest of
                        // this branch.
                        Panel p1 = this.liveClass.panelUserIdDic["student_mainVd"];
                        p1.Visible = false;

                        //学员vedio 切换后10S内不处理超时通知
                        if ((this.liveClass.currentServerTime - this.liveClass.ovoRemoteVdSwitchTime) < 10)
                        {
                            // Example: a switch time of 500 and a stop at 506 give 6, so apart
                            // from the hiding the stop is ignored. A type 0 callback resets the
                            // switch time to 0, so after one this return is not taken for any
                            // server time of 10 or more.
                            return;
                        }

                        if (p1.Width > this.liveClass.vdPanelBigGridWidth && p1.Width > this.liveClass.vdPanelWidth)
                        {
                            LogUtil.LogOut(" liveClass.RestoreMain()  ");
                            this.liveClass.RestoreMain();
                        }

                        VdPanelContainer vdpc = this.liveClass.vdPanelContainerUserIdDic["student_mainVd"];
                        vdpc.modifyCloseStatus();
                    }


                    //  停止推流, 小班导播，停止播放小班讲播放
                    if (this.liveClass.roleType == RoleType.smallStudent && userId.ToString() == this.liveClass.roomTeacherUserId)
                    {
                        // A small-class student uses the teacher's user id itself as the panel
                        // key, unlike the other student roles.
                        Panel p1 = this.liveClass.panelUserIdDic[userId.ToString()];
                        p1.Visible = false;


                        if (p1.Width > this.liveClass.vdPanelBigGridWidth && p1.Width > this.liveClass.vdPanelWidth)
                        {
                            this.liveClass.RestoreMain();
                        }


                        VdPanelContainer vdpc = this.liveClass.vdPanelContainerUserIdDic[userId.ToString()];
                        vdpc.modifyCloseStatus();
                    }
                }
            
            }
        
        }
    
    }
}
