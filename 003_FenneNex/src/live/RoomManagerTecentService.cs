/*
 * Drives a live class's SDK login and room entry for each role by reacting to result codes from a
 * native SDK. onLoginSuccess stores the business token and registers onSdkCallback as the native
 * callback. It then starts either a full SDK login or, when a full login ran within the last four
 * hours, loginEx. The SDK reports results through onSdkCallback as a (code, type) pair. Each type
 * branch updates the shared step, classStatus and the static loginFlag, then calls liveService to
 * create or join a room, open devices, and notify the web page and other members.
 */
using System;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using FenneNex.live.liveClass;
using EO.WebBrowser;

using System.Windows;
using System.Threading;
using System.Windows.Threading;
using System.Windows.Forms;
using System.Collections.Generic;

using Newtonsoft.Json;

namespace FenneNex.live
{
    public class RoomManagerTecentService : RoomManagerService
    {
        /// <summary>
        /// Signature of the native callback. Cdecl must match the convention the DLL uses when it
        /// calls the pointer, or the stack is left unbalanced.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DllSdkCall(int code, int type);

        /// <summary>
        /// Keeps the delegate handed to setSdkCallPFun reachable. The marshalled function pointer
        /// holds no managed reference, so without this field the garbage collector could collect
        /// the delegate while native code still calls it.
        /// </summary>
        private DllSdkCall dllSdkCall;

        /// <summary>
        /// Registers the pointer through which the native SDK reports each result. onLoginSuccess
        /// calls it on every business login with a fresh delegate.
        /// </summary>
        [DllImport("ManageILiveSdk.dll", EntryPoint = "setSdkCallPFun", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int setSdkCallPFun(DllSdkCall pfun);

        /// <summary>
        /// Static, so every instance shares it. 0 means the next onLoginSuccess runs a full login,
        /// 1 is set once that login is started, and 2 once type 23 reports success. A type 23
        /// failure or a gap of four hours puts it back to 0.
        /// </summary>
        private static int loginFlag = 0;
        /// <summary>
        /// Time of the last full login in FILETIME ticks (100 ns units). It is 0 until then, which
        /// makes the first gap huge and forces a full login.
        /// </summary>
        private static long preLoginTime = 0;

        public RoomManagerTecentService(LiveClass _liveClassWindow)
            : base(_liveClassWindow)
        {

        }


        public override void openScreen()
        {


        }

        /// <summary>
        /// Chooses between creating the room numbered roomnum and joining it. Only existflag 0
        /// creates it; every other value joins it with 0 as the second argument.
        /// </summary>
        public override void onBusinessCreateRoomSuccess(int roomnum,int existflag)
        {
            //0创建直播间成功，1 直播间已存在
            if (existflag == 0)
            {
                LogUtil.LogOut("createRoom！onBusinessCreateRoomSuccess ");
                liveClass.liveService.createRoom(roomnum);
            }
            else
            {
                LogUtil.LogOut("joinRoom！onBusinessCreateRoomSuccess ");

                liveClass.liveService.joinRoom(roomnum, 0);
            }
        }

        public override void onLoginSuccess(String userSig, String imUserSig, String token)
        {
            liveClass.szUserToken = token;
            LogUtil.LogOut("业务登录成功！onLoginSuccess ");

            // A new delegate is registered on each business login, and the field keeps it alive
            // for native calls.
            dllSdkCall = new DllSdkCall(onSdkCallback);
            setSdkCallPFun(dllSdkCall);

            long now = System.DateTime.UtcNow.ToFileTimeUtc();
            // FILETIME ticks are 100 ns, so dividing by 10,000 gives milliseconds, and 4 × 3600 ×
            // 1000 = 14,400,000 ms is four hours. Example: a full login 5 hours ago gives
            // 18,000,000 ms, which exceeds the limit and resets loginFlag to 0.
            long diffMs = (now - preLoginTime) / (10000);

            if (diffMs > 4 * 3600 * 1000)
            {
                loginFlag = 0;
            }


            // Full login: step goes back to 0 and the time is recorded before login is called.
            // loginFlag becomes 1 only after the call, so a second onLoginSuccess before any type
            // 23 result takes the loginEx branch.
            if (loginFlag == 0)
            {

                step = 0;
                preLoginTime = System.DateTime.UtcNow.ToFileTimeUtc();

                LogUtil.LogOut("Sdk开始登录！liveClass.liveService.login ");

                liveClass.liveService.login(liveClass.selfUserId, userSig, imUserSig);


                loginFlag = 1;
            }
            else
            {

                // A full login ran recently, so loginEx is used and the role path continues
                // directly in this method. Teachers fetch the class start time; every other role
                // runs missLogin, queued on the WPF dispatcher.
                LogUtil.LogOut("Sdk开始登录！liveClass.liveService.login 2");
                liveClass.liveService.loginEx(liveClass.selfUserId, userSig, imUserSig);


                if (liveClass.roleType == RoleType.largeTeacher || liveClass.roleType == RoleType.smallTeacher || liveClass.roleType == RoleType.otoTeacher)
                {
                    liveClass.roomManagerService.getClassStartTime();
                }
                else
                {
                    LogUtil.LogOut("liveClass.liveService.login222 " + System.DateTime.Now);
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate
                    {
                        liveClass.roomManagerService.missLogin();
                    }));
                }


            }
        }

        /// <summary>
        /// Entry point for every native SDK result. Each result is first forwarded to
        /// liveClass.onBussinessSdkCallback and then handled by type. The types are distinct, so at
        /// most one branch runs per call, and an unknown type does nothing beyond the forward.
        /// </summary>
        public override void onSdkCallback(int code, int type)
        {
            liveClass.onBussinessSdkCallback(code, type);

            // Type 99 is passed to exceptService with its code. It does not return, but no later
            // branch matches 99.
            if (type == 99)
            {
                liveClass.exceptService.processSdkError(code);
            }

            //您的账号已在别处进入课堂，被动退出课堂
            if (type == 22)
            {
                // Only code 0 forces the exit. step becomes 99 before the modal dialog, which
                // blocks this call until dismissed; only then is screen sharing closed and the
                // main window sent to the class list.
                if (code == 0)
                {
                    liveClass.smallStudentVdService.destroy();
                    liveClass.roomManagerService.step = 99;
                    MessageWindowOK message = new MessageWindowOK("您的账号在其他客户端进入直播课堂，请退出直播。");
                    Boolean returnValueOK = message.ShowDialog().GetValueOrDefault();
                    if (liveClass.shareFlag == 1)
                    {
                        liveClass.CloseScreenShare(1);
                    }

                    MainWindow window = (MainWindow)System.Windows.Application.Current.MainWindow;
                    window.mainService.GotoClassListPage((int)OpLiveType.CLASSLIST);
                }

                return;
            }

                // Codes 80001 and 80002 both call delCurrentMsg(0), code 0 calls delCurrentMsg(1),
                // and any other code does nothing.
                if (type == 25)
                {
                if (code == 80001)
                {
                   Console.WriteLine(" delCurrentMsg  " + System.DateTime.Now.ToFileTime());
                   liveClass.imService.delCurrentMsg(0);
               }
               if (code == 80002)
               {
                      Console.WriteLine(" extends  " + System.DateTime.Now.ToFileTime());
                      liveClass.imService.delCurrentMsg(0);
                }

                if (code == 0)
                {
                Console.WriteLine(" ok  " + System.DateTime.Now.ToFileTime());
                liveClass.imService.delCurrentMsg(1);
               }


                
                return;
            }


            if (type == 0)
            {
                // On code 0, teacher roles fetch the class start time and every other role runs
                // window.missLogin() in the embedded page. Other codes are ignored.
                if (code == 0)
                {
                    if (liveClass.roleType == RoleType.largeTeacher || liveClass.roleType == RoleType.smallTeacher || liveClass.roleType == RoleType.otoTeacher)
                    {
                        //在拉流前，老师调用数据服务器上课，获取正确的上课时间！！

                        liveClass.roomManagerService.getClassStartTime();
                    }else{
                        EOBrowser.wrapEvalScript(liveClass.baseWebControl.WebView, "window.missLogin()");

                    }
                }
                return;
            }

            // Type 23 is handled as the SDK login result. Success sets step 1 and loginFlag 2, so
            // the next onLoginSuccess uses loginEx.
            if (type == 23)
            {
                if (code == 0)
                {
                    liveClass.classStatus = 0;

                    step = 1;
                    loginFlag = 2;

                    // int.Parse throws if liveClassId is not a valid int, so the id must be
                    // numeric whenever serviceClassStatus is 1.
                    if (liveClass.serviceClassStatus == 1)
                    {
                        //把得到直播 人员id，进行赋值
                        liveClass.currentRoomNum = int.Parse(liveClass.liveClassId);
                    }

                    LogUtil.LogOut("Sdk登录成功！OKK");
                    // Students and assistants start the class-start check timer. The timer was
                    // just enabled, so the next test depends only on Interval: at 2000 the device
                    // test is skipped, and at any other interval it starts.
                    if (liveClass.roleType == RoleType.smallStudent || liveClass.roleType == RoleType.smallAssistant || liveClass.roleType == RoleType.largeStudent || liveClass.roleType == RoleType.largeAssistant || liveClass.roleType == RoleType.otoStudent)
                    {
                        liveClass.classStartCheckTimer.Enabled = true;
                        liveClass.classStartCheckTimerMutex = false;

                        if (liveClass.classStartCheckTimer.Enabled == true && liveClass.classStartCheckTimer.Interval == 2000)
                        {
                      
                        }
                        else
                        {
                            liveClass.liveService.startDeviceTest();
                        }

                    }
                    else
                    {
                        // Non-student roles with a nonzero room number go through
                        // businessCreateRoom first. A room number of 0 goes straight to the device
                        // test.
                        if (liveClass.currentRoomNum != 0)
                        {
                            //==业务, 先上报源,创建房间===
                            businessCreateRoom();
                            LogUtil.LogOut("businessCreateRoomYDLAA");
                        }
                        else
                        {
                            liveClass.liveService.startDeviceTest();
                        }

                    }
                }
                else
                {
                    // loginFlag goes back to 0, so the next onLoginSuccess does a full login
                    // instead of loginEx.
                    liveClass.classStatus = 0;
                    loginFlag = 0;
                    LogUtil.LogOut("Sdk登录失败！" + code);
                    liveClass.exceptService.process("SdkLogin");

                }
                return;
            }

            if (type == 1)
            {
                // Room created. Devices open first: camera panel, initSdkDevice, player, mic, and
                // screen share into webMainControl's window. Then classStatus 1 is pushed to the
                // page, the room is reported, and the heartbeat and class timers start.
                if (code == 0)
                {
                    liveClass.retryEnterRoomCnt = 0;
                    step = 2;
                    // otoTeacher and largeTeacher use the teacher_mainVd panel; other roles look
                    // up the panel by the room teacher's id.
                    if (liveClass.roleType == RoleType.otoTeacher || liveClass.roleType == RoleType.largeTeacher)
                    {
                        // The dictionary indexer throws KeyNotFoundException if no panel is
                        // registered under this key. The cast throws if the panel's parent is not
                        // a VdPanelContainer.
                        Panel panel = liveClass.panelUserIdDic["teacher_mainVd"];
                        VdPanelContainer vdPanelContainer = (VdPanelContainer)panel.Parent;

                        vdPanelContainer.openVdPanelContainerCamera();
                    }
                    else
                    {
                        Panel panel = liveClass.panelUserIdDic[liveClass.roomTeacherUserId];
                        VdPanelContainer vdPanelContainer = (VdPanelContainer)panel.Parent;

                        vdPanelContainer.openVdPanelContainerCamera();

                    }

                    liveClass.deviceService.initSdkDevice(1);

                    liveClass.liveService.openPlayer(liveClass.deviceService.playerId);

                    liveClass.liveService.openMic(liveClass.deviceService.micId);

                    liveClass.liveService.openScreenShare(liveClass.webMainControl.Handle);
                    LogUtil.LogOut("Sdk创建房间成功！");

                    liveClass.classStatus = 1;

                    // Because classStatus was just set to 1, this builds window.setLiveClass("1").
                    string jsStr = "window.setLiveClass(\"" + liveClass.classStatus + "\");";
                    EOBrowser.wrapEvalScript(liveClass.baseWebControl.WebView, jsStr);

                    //==业务, 上报老师进入房间===
                    businessReportRoom();

                    //==业务心跳===
                    liveClass.heartbeatTimer.Enabled = true;
                    liveClass.classTimer.Enabled = true;


                    //==老师进入通知===
                    if (liveClass.userType == LiveClass.UserType.Creator)
                    {
                        liveClass.iLiveSendMsg("roomTeacherId", liveClass.roomTeacherNickName, "");
                        liveClass.iLiveSendMsg("ImDisableStatus", "", "0");
                    }

                    if (liveClass.roleType == RoleType.otoTeacher)
                    {
                        liveClass.iLiveSendMsg("AskAuxStatus", "", "");
                    }



                    //====开启混流服务=========
                    liveClass.mixStreamService.delayStart(0);

                    if (liveClass.roleType == RoleType.smallTeacher)
                    {
                        EOBrowser.wrapEvalScript(liveClass.baseWebControl.WebView, "window.closeAllMic()");
                    }
                }
                else
                {
                    // Code 1001 is dropped without an error report. Codes 10010 and 10015 call
                    // createRoom again with the same currentRoomNum, so each such result triggers
                    // another attempt. Any other code goes to exceptService.
                    if (code == 1001)
                    {
                        return;
                    }

                    if (code == 10010 || code == 10015)
                    {
                        liveClass.liveService.createRoom(liveClass.currentRoomNum);
                    }
                    else
                    {

                        liveClass.exceptService.process("SdkCreateRoom");
                        LogUtil.LogOut("Sdk创建房间失败！" + code);
                    }
                }

                return;
            }

            if (type == 3)
            {
                if (code == 0)
                {
                    // Type 3 success opens the mic and camera only for small and one-to-one
                    // students. The one-to-one student uses the fixed student_mainVd panel; the
                    // small student uses the panel keyed by its own user id.
                    if (liveClass.roleType == RoleType.smallStudent|| liveClass.roleType == RoleType.otoStudent)
                    {
                            liveClass.liveService.openMic(liveClass.deviceService.micId);
                   
                        if (liveClass.roleType == RoleType.otoStudent)
                        {
                            Panel panel = liveClass.panelUserIdDic["student_mainVd"];
                            VdPanelContainer vdPanelContainer = (VdPanelContainer)panel.Parent;

                            vdPanelContainer.openVdPanelContainerCamera();
                        }
                        else
                        {
                            Panel panel = liveClass.panelUserIdDic[liveClass.selfUserId];
                            VdPanelContainer vdPanelContainer = (VdPanelContainer)panel.Parent;

                            vdPanelContainer.openVdPanelContainerCamera();
                        }

                        liveClass.parentWindow.vdMainContent.Visibility = Visibility.Visible;
                    }

                }
                return;
            }

            //加入房间成功
            if (type == 2)
            {
                // Code 1003 is treated like 0, so both run the full join sequence.
                if (code == 0 || code == 1003)
                {
                    liveClass.classStartCheckTimerOK = 2;
                    liveClass.retryEnterRoomCnt = 0;

                    step = 2;
                    if (liveClass.roleType == RoleType.smallStudent)
                    {
                        liveClass.iLiveSendMsg("studentGotoRoom", liveClass.selfNickName, "");
                    }

                    liveClass.liveService.openPlayer(liveClass.deviceService.playerId);

                    //==业务上报===
                    businessReportRoomMemid();

                    //==业务心跳===
                    liveClass.heartbeatTimer.Enabled = true;
                    liveClass.classTimer.Enabled = true;

                    LogUtil.LogOut("学生加入房间！" + code);
                    liveClass.timerCount = 0;

                    liveClass.classStatus = 1;

                    string jsStr = "window.setLiveClass(\"" + liveClass.classStatus + "\");";
                    EOBrowser.wrapEvalScript(liveClass.baseWebControl.WebView, jsStr);

                    // A one-to-one student opens the mic and the student_mainVd camera, then
                    // becomes a Joiner with SDK role "LiveGuest". The small student below becomes
                    // a Watcher with role "Guest".
                    if (liveClass.roleType == RoleType.otoStudent)
                    {
                        liveClass.liveService.openMic(liveClass.deviceService.micId);

                        if (liveClass.roleType == RoleType.otoStudent)
                        {
                            Panel panel = liveClass.panelUserIdDic["student_mainVd"];
                            VdPanelContainer vdPanelContainer = (VdPanelContainer)panel.Parent;

                            vdPanelContainer.openVdPanelContainerCamera();
                        }
                        else
                        {
                            Panel panel = liveClass.panelUserIdDic[liveClass.selfUserId];
                            VdPanelContainer vdPanelContainer = (VdPanelContainer)panel.Parent;

                            vdPanelContainer.openVdPanelContainerCamera();
                        }

                        liveClass.userType = LiveClass.UserType.Joiner;
                        liveClass.liveService.iLiveChangeRole("LiveGuest");
                    }

                    if (liveClass.roleType == RoleType.smallStudent)
                    {
                        Panel panel = liveClass.panelUserIdDic[liveClass.selfUserId];
                        VdPanelContainer vdPanelContainer = (VdPanelContainer)panel.Parent;

                        vdPanelContainer.openVdPanelContainerCamera();
                        liveClass.userType = LiveClass.UserType.Watcher;
                        liveClass.liveService.iLiveChangeRole("Guest");
                    }


                    //==上报所有学生自己数据===
                    if (liveClass.roleType == RoleType.smallStudent)
                    {
                        liveClass.iLiveSendMsg("studentGotoRoom", liveClass.selfNickName, "");
                    }

                    //学生进入发送id,老师已经进入
                    if (liveClass.userType == LiveClass.UserType.Watcher || liveClass.userType == LiveClass.UserType.Joiner)
                    {
                        liveClass.iLiveSendMsg("whoisroomTeacherId", "", "");
                        liveClass.iLiveSendMsg("whoisroomAssistantTeacherId", "", "");
                    }


                    //一对一学生告诉老师，我来了
                    if (liveClass.roleType == RoleType.otoStudent)
                    {
                        liveClass.iLiveSendMsg("reportMe", "", "");
                    }

                    if (liveClass.roleType == RoleType.largeAssistant || liveClass.roleType == RoleType.smallAssistant)
                    {
                        liveClass.iLiveSendMsg("IamAssistant", "", "");
                    }

                    if (liveClass.roleType == RoleType.largeAssistant || liveClass.roleType == RoleType.smallAssistant || liveClass.roleType == RoleType.smallStudent || liveClass.roleType == RoleType.largeStudent)
                    {
                        liveClass.imService.currentImTime = 0;
                        liveClass.imService.sendMsgIdx = 0;
                    }

                    if (liveClass.roleType == RoleType.smallStudent)
                    {
                        liveClass.iLiveSendMsg("RefreshSmallStudentCamera", "", "");
                    }

                    if (liveClass.roleType == RoleType.smallStudent || liveClass.roleType == RoleType.largeStudent || liveClass.roleType == RoleType.otoStudent || liveClass.roleType == RoleType.largeAssistant)
                    {
                        liveClass.parentWindow.vdMainContentClose.Visibility = Visibility.Visible;
                    }


                }
                else
                {

                    // 1001 again returns silently. Any other failure sets classStatus back to 0
                    // and reports SdkJoinRoom.
                    if (code == 1001)
                    {
                        return;
                    }

                    liveClass.classStatus = 0;
                    liveClass.exceptService.process("SdkJoinRoom");
                    LogUtil.LogOut("Sdk创建房间失败！s " + code);
                }

                return;
            }

            if (type == 4)
            {
                // Type 4 reinitialises SDK devices with the same argument used after room
                // creation.
                liveClass.deviceService.initSdkDevice(1);
                return;
            }


            // Type 21 is accepted and ignored.
            if (type == 21)
            {

                return;
            }

            if (type == 41)
            {
                // Only teacher roles see this modal dialog. It blocks until dismissed, and its
                // result is not used.
                if(liveClass.roleType == RoleType.largeTeacher || liveClass.roleType == RoleType.smallTeacher || liveClass.roleType == RoleType.otoTeacher)
                {

                    MessageWindowOK message = new MessageWindowOK("老师，您的设备出现故障，比如断线或者拔掉，请确保设备好用后，操作画面的摄像头、声音开关，先关闭再打开，可以恢复使用。如果无效，可以退出课堂重新进入！");
                    Boolean returnValueOK = message.ShowDialog().GetValueOrDefault();
                }
            }

            if (type == 42)
            {

                // The mic is reopened only when mikeStatus is 0 and the user is a Joiner. In any
                // other state the result is ignored.
                if (liveClass.mikeStatus == 0 && liveClass.userType == LiveClass.UserType.Joiner)
                {
                    liveClass.liveService.openMic(liveClass.deviceService.micId);
                }
            }
        }

    }

}
