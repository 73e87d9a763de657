/*
 * Builds and tears down the floating sub-windows of a live class, and wraps the class's messaging,
 * camera, screen-share and class start/cancel calls around one shared LiveClass instance.
 * initSubWindow creates the IM, setting, lesson-summary, member and sign windows and stores them
 * on liveClass; later methods show, hide or exit those stored windows. It must therefore run
 * before OpenSetting, studentExitRoom or destroy, which read the windows back without checks.
 * destroy moves liveClass.classStatus to destroy and then back to create, so a second call returns
 * early. The class-start and cancel methods call HTTP endpoints through liveClass.eoBrowser and
 * act only on a success status.
 */
namespace FenneNex.live
{
    using FenneNex.live.liveClassUIControl;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

    /// <summary>
    /// Holds no state of its own beyond the two references passed in; every effect lands on the
    /// shared LiveClass or is forwarded to the delegate.
    /// </summary>
    public class LiveUtilService
    {
        /// <summary>
        /// Shared class state: windows, timers, services and role and user type are all read and
        /// written through this reference.
        /// </summary>
        private LiveClass liveClass;
        /// <summary>
        /// Receives the role-specific part of exit and teardown; studentExitRoom and destroy call
        /// it part-way, after timers are stopped and before windows are closed.
        /// </summary>
        private BaseDelegateLiveClass delegateClass;

        /// <summary>
        /// Both arguments are stored as given, with no null checks, so later calls fail if either
        /// is null.
        /// </summary>
        public LiveUtilService(LiveClass liveClass,BaseDelegateLiveClass delegateClas)
        {
            this.liveClass = liveClass;
            this.delegateClass = delegateClas;
        } 

        public void initSubWindow()
        {
            // The window is stored on liveClass before any positioning, so other code can reach it
            // even though it is still hidden.
            IMWindow iMWindow = new IMWindow(liveClass);
            this.liveClass.imWindow = iMWindow;
            iMWindow.WindowStartupLocation = WindowStartupLocation.Manual;
            // Showing once far off-screen and hiding at once creates the window without it ever
            // appearing in view; the real position is set only after Hide.
            iMWindow.Left = -10000;
            iMWindow.Top = -10000;
            iMWindow.Show();
            iMWindow.Hide();
            // Default spot near the right of the primary work area: with a width of 1920 this
            // gives 1920 * 0.9 - 340 = 1388.
            iMWindow.Left = SystemParameters.WorkArea.Width * 0.9 - 340;
            iMWindow.Top = 100;

            // Finds the monitor that holds the main window; its Bounds offset is added to each
            // window's position further down, moving it onto that monitor.
            System.Windows.Forms.Screen s = System.Windows.Forms.Screen.FromHandle(new System.Windows.Interop.WindowInteropHelper(Application.Current.MainWindow).Handle);
           
            // Only one of the two setting windows is created, chosen by serviceType; the other
            // stays null, which destroy and OpenSetting rely on.
            if (this.liveClass.serviceType == LiveType.NativeService)
            {
                this.liveClass.settingWindow = new SettingWindow(liveClass);
                this.liveClass.settingWindow.WindowStartupLocation = WindowStartupLocation.Manual;
                this.liveClass.settingWindow.Left = SystemParameters.WorkArea.Width * 0.4;
                this.liveClass.settingWindow.Top = 100;
                // The setting window gets its monitor offset here, right away, unlike the other
                // windows, which get theirs at the end of the method.
                this.liveClass.settingWindow.Left = this.liveClass.settingWindow.Left + s.Bounds.Left;
                this.liveClass.settingWindow.Top = this.liveClass.settingWindow.Top + s.Bounds.Top;
            }

            if (this.liveClass.serviceType == 0)
            {
                this.liveClass.settingWindowZJ = new SettingWindowZJ(liveClass);
                this.liveClass.settingWindowZJ.WindowStartupLocation = WindowStartupLocation.Manual;
                this.liveClass.settingWindowZJ.Left = SystemParameters.WorkArea.Width * 0.4;
                this.liveClass.settingWindowZJ.Top = 100;
                this.liveClass.settingWindowZJ.Left = this.liveClass.settingWindowZJ.Left + s.Bounds.Left;
                this.liveClass.settingWindowZJ.Top = this.liveClass.settingWindowZJ.Top + s.Bounds.Top;
            }


            LessonSummaryWindow lessonSummaryWindow = new LessonSummaryWindow();
            this.liveClass.lessonSummaryWindow = lessonSummaryWindow;
            lessonSummaryWindow.WindowStartupLocation = WindowStartupLocation.Manual;
            lessonSummaryWindow.Left = -10000;
            lessonSummaryWindow.Top = -10000;
            lessonSummaryWindow.Show();
            lessonSummaryWindow.Hide();
            lessonSummaryWindow.Left = SystemParameters.WorkArea.Width * 0.9 - 340;
            lessonSummaryWindow.Top = 100;

            MemberWindow memberWindow = new MemberWindow();
            this.liveClass.memberWindow = memberWindow;
            memberWindow.WindowStartupLocation = WindowStartupLocation.Manual;
            memberWindow.Left = -10000;
            memberWindow.Top = -10000;
            memberWindow.Show();
            memberWindow.Hide();
            // With a work area of 1920 by 1040 this gives Left = 1920 * 0.8 - 240 = 1296 and Top =
            // 1040 - 580 - 52 = 408; the sign window below uses the same spot.
            memberWindow.Left = SystemParameters.WorkArea.Width * 0.8 - 240;
            memberWindow.Top = SystemParameters.WorkArea.Height - 580 - SystemParameters.WorkArea.Height * 0.05;

            SignWindow signWindow = new SignWindow();
            this.liveClass.signWindow = signWindow;
            signWindow.WindowStartupLocation = WindowStartupLocation.Manual;
            signWindow.Left = -10000;
            signWindow.Top = -10000;
            signWindow.Show();
            signWindow.Hide();
            signWindow.Left = SystemParameters.WorkArea.Width * 0.8 - 240;
            signWindow.Top = SystemParameters.WorkArea.Height - 580 - SystemParameters.WorkArea.Height * 0.05;

            // Teachers in small or one-to-one classes get the IM and summary windows further left:
            // 1920 * 0.7 - 340 = 1004 instead of 1388.
            if (this.liveClass.roleType == RoleType.smallTeacher || this.liveClass.roleType == RoleType.otoTeacher)
            {
                iMWindow.Left = SystemParameters.WorkArea.Width * 0.7 - 340;
                iMWindow.Top = 100;

                lessonSummaryWindow.Left = SystemParameters.WorkArea.Width * 0.7 - 340;
                lessonSummaryWindow.Top = 100;
            }
            // For these roles every sub-window stays above the main window; the setting window is
            // set only when it was created above.
            if (this.liveClass.roleType == RoleType.smallTeacher || this.liveClass.roleType == RoleType.smallStudent || this.liveClass.roleType == RoleType.largeTeacher)
            {
                iMWindow.Topmost = true;
                if (this.liveClass.serviceType == LiveType.NativeService)
                {
                    this.liveClass.settingWindow.Topmost = true;
                }
                if (this.liveClass.serviceType == 0)
                {
                    this.liveClass.settingWindowZJ.Topmost = true;
                }
                lessonSummaryWindow.Topmost = true;
                memberWindow.Topmost = true;
                signWindow.Topmost = true;
            }
            // Applied last, after the role tweaks, so each final position is relative to the main
            // window's monitor; a second monitor at Bounds.Left 1920 moves 1388 to 3308.
            iMWindow.Left = iMWindow.Left + s.Bounds.Left;
            iMWindow.Top = iMWindow.Top + s.Bounds.Top;

            lessonSummaryWindow.Left = lessonSummaryWindow.Left + s.Bounds.Left;
            lessonSummaryWindow.Top = lessonSummaryWindow.Top + s.Bounds.Top;

            memberWindow.Left = memberWindow.Left + s.Bounds.Left;
            memberWindow.Top = memberWindow.Top + s.Bounds.Top;

            signWindow.Left = signWindow.Left + s.Bounds.Left;
            signWindow.Top = signWindow.Top + s.Bounds.Top;
        }

        /// <summary>
        /// Takes a student out of the current room while keeping the session alive, then re-arms
        /// the class-start check so a later class can be detected.
        /// </summary>
        public void studentExitRoom()
        {
            // The camera is stopped and its reference dropped, so a later open starts from null.
            if (null != liveClass.cam)
            {
                liveClass.cam.Stop();
                liveClass.cam = null;
            }
            if (null != liveClass.classStartCheckTimer)
                liveClass.classStartCheckTimer.Enabled = false;
            if (null != liveClass.heartbeatTimer)
                liveClass.heartbeatTimer.Enabled = false;
            if (null != liveClass.classTimer)
                liveClass.classTimer.Enabled = false;
            // Assumes initSubWindow has already run; imWindow is hidden, not exited, so it can be
            // shown again.
            liveClass.imWindow.Hide();
            if (RoleType.largeTeacher == liveClass.roleType)
            {
                liveClass.mikeWindow.Hide();
            }
            // Puts the mike host status back to the student module before the delegate runs its
            // own exit steps.
            liveClass.mikeService.mikestatusInit = FenneNex.live.MikeHostStatus.ClassModule.Student;
            delegateClass.studentExitRoom();
            // userType is read here before it is reset to IDLE below; only watchers and joiners
            // quit the room and close with code 2.
            if (liveClass.userType == LiveClass.UserType.Watcher || liveClass.userType == LiveClass.UserType.Joiner)
            {
                liveClass.roomManagerService.businessWatcherOrJoinerQuitRoom();
                liveClass.liveService.closeRoom(2);
            }
            liveClass.userType = LiveClass.UserType.IDLE;
            // Re-enables the check timer at 20000 ms (20 s) and clears its mutex flag, so the next
            // tick is free to run the check again.
            if (null != liveClass.classStartCheckTimer)
            {
                LogUtil.LogOut("   liveClass.classStartCheckTimer.Enabled = true ");
                liveClass.classStartCheckTimer.Interval = 20000;
                liveClass.classStartCheckTimer.Enabled = true;
                liveClass.classStartCheckTimerMutex = false;
            }
        }

        /// <summary>
        /// Full teardown of the class session; type 1 skips the teacher's exitRoom broadcast, and
        /// any other value sends it.
        /// </summary>
        public void destroy(int type = 0) 
        {
            // No IM window means initSubWindow never ran, so there is nothing to tear down.
            if (null == liveClass.imWindow)
                return;

            // Status create means no session or a teardown already finished, since the method sets
            // create again at its end.
            if (liveClass.classStatus == LiveClass.ClassStatus.create)
                return;

            // Blocks the calling thread in 100 ms steps until a login in progress moves
            // classStatus to another value.
            while (liveClass.classStatus == LiveClass.ClassStatus.login) 
            {
                Thread.Sleep(100);
            }

            liveClass.classStatus = LiveClass.ClassStatus.destroy;
            LogUtil.LogOut("destroy liveClass.classStatus " + liveClass.classStatus);
                // Teachers upload the IM history collected during class before the room closes.
                if (RoleType.largeTeacher == liveClass.roleType || RoleType.smallTeacher == liveClass.roleType)
                {
                    if (liveClass.imService.historyImMsgList.Count > 0)
                    {       
                        Dictionary<string, object> argsDict = new Dictionary<string, object>();                        
                        argsDict.Add("roomId",liveClass.liveClassId);
                        argsDict.Add("msgList",liveClass.imService.historyImMsgList);
                        // The list is serialized to a string before Clear, so clearing it right
                        // away does not empty what the background upload sends.
                        string param = JObject.FromObject(argsDict).ToString();
                        liveClass.imService.historyImMsgList.Clear();
                       
                        // The upload runs on a separate task, so teardown does not wait for the
                        // HTTP reply, and its result does not change what follows.
                        var task = new Task(() =>
                        {
                        var result = liveClass.eoBrowser.Post(liveClass.appConfig.ZBfwUrl + "/mstliveclassroom/imrecord", param);                        
                        if (result.Status == 200||result.Status == 201)
                        {
                            JObject jo = JObject.Parse(result.Content);
                            int status = (int)jo["status"];
                        }
                    });

                        task.Start();
                    }
                }

            if (type != 1) 
           {
               if (RoleType.largeTeacher == liveClass.roleType || RoleType.smallTeacher == liveClass.roleType || RoleType.otoTeacher == liveClass.roleType)
                {
                    liveClass.iLiveSendMsg("exitRoom", "", "");
                }
           }

             // Large-class and one-to-one students send studentExitRoom only to the room teacher,
             // whatever type is.
             if (RoleType.largeStudent == liveClass.roleType)
             {
                 liveClass.iLiveSendMsg(liveClass.roomTeacherUserId, "studentExitRoom", "", "");
             }

            if (RoleType.otoStudent == liveClass.roleType)
            {
                liveClass.iLiveSendMsg(liveClass.roomTeacherUserId, "studentExitRoom", "", "");
            } 

            // Same camera and timer shutdown as studentExitRoom, done after the exit messages are
            // sent.
            if (null != liveClass.cam)
            {
                liveClass.cam.Stop();
                liveClass.cam = null;
            }
            if (null != liveClass.classStartCheckTimer)
                liveClass.classStartCheckTimer.Enabled = false;
            if (null != liveClass.heartbeatTimer)
                liveClass.heartbeatTimer.Enabled = false;
            if (null != liveClass.classTimer)
                liveClass.classTimer.Enabled = false;

            // The delegate's teardown runs before the sub-windows are closed.
            delegateClass.destroy(type);
            LogUtil.LogOut("destroy delegateClass.destroy(type) ");          
            // Exit is called on each window made by initSubWindow; the two setting windows are
            // null-checked because only one of them was created.
            liveClass.imWindow.Exit();
            if (null != liveClass.settingWindow)
                liveClass.settingWindow.Exit();
            if(null != liveClass.settingWindowZJ)
                liveClass.settingWindowZJ.Exit();
            liveClass.lessonSummaryWindow.Exit();
            liveClass.memberWindow.Exit();
            liveClass.signWindow.Exit();
            if (liveClass.roleType == RoleType.largeTeacher)
            {
                liveClass.mikeWindow.Exit();
            }
            liveClass.liveService.logout();

            // The close code depends on the step the room manager has reached: 4 for home or
            // create-or-join, 3 for the room list; any later step closes by user type.
            if (liveClass.roomManagerService.step == LiveClass.STEP.home)
            {                
                liveClass.liveService.closeRoom(4);
            } else if (liveClass.roomManagerService.step == LiveClass.STEP.createOrJoin)
            {                
                liveClass.liveService.closeRoom(4);
            }
            else if (liveClass.roomManagerService.step == LiveClass.STEP.roomList)
            {                
                liveClass.liveService.closeRoom(3);                
            }
            else
            {
                // A creator quits by room number and closes with code 1; a teacher on the native
                // service also cancels the current stream mix.
                if (liveClass.userType == LiveClass.UserType.Creator)
                {
                    liveClass.roomManagerService.businessCreatorQuitRoom(liveClass.currentRoomNum);

                    liveClass.liveService.closeRoom(1);

                    if (liveClass.roleType == RoleType.largeTeacher || liveClass.roleType == RoleType.smallTeacher)
                    {
                        if (liveClass.serviceType == LiveType.NativeService)
                        {
                            liveClass.mixStreamService.cancelCurrent();
                        }                        
                    }
                }

                if (liveClass.userType == LiveClass.UserType.Watcher || liveClass.userType == LiveClass.UserType.Joiner)
                {
                    liveClass.roomManagerService.businessWatcherOrJoinerQuitRoom();
                    liveClass.liveService.closeRoom(0);
                }
            }
            
            ((MainWindow)Application.Current.MainWindow).Topmost = false;
            liveClass.vdPanelWidth = 220;
            liveClass.vdPanelHeight = 190;
            liveClass.vdPanelGridWidth = 220;
            liveClass.vdPanelGridHeight = 220;
            liveClass.parentWindow.vdMainContentClose.Visibility = Visibility.Hidden;
            WindowUtil.initGrid(liveClass.parentWindow);

            // Set last, so a repeat call returns early only once the whole teardown has finished.
            liveClass.classStatus = LiveClass.ClassStatus.create;
        } 

        /// <summary>
        /// Sends to one user; like the other overloads, it records the remote operator first, then
        /// passes an empty sequence index.
        /// </summary>
        public void iLiveSendMsg(string dstUser, String type, String nickName, String msg) 
        {
            setRemoteOperator(type, msg);
            liveClass.liveService.SendMsg(dstUser, type, nickName, msg, "");
        }

        /// <summary>
        /// Sends with no destination user and an empty sequence index.
        /// </summary>
        public void iLiveSendMsg( String type, String nickName, String msg)
        {
            setRemoteOperator(type, msg);

            liveClass.liveService.SendMsg(type, nickName, msg,"");
        }

        /// <summary>
        /// Same as the overload above, but passes seqIdx through in place of the empty string.
        /// </summary>
        public void iLiveSendMsg(String type, String nickName, String msg,String seqIdx, int t)
        {
            setRemoteOperator(type, msg);

            liveClass.liveService.SendMsg(type, nickName, msg, seqIdx);
        }

        /// <summary>
        /// Tracks which video command was last sent and for whom; a close clears both fields, the
        /// four open types store the type with msg as the user id, and any other type leaves them
        /// unchanged.
        /// </summary>
        private void setRemoteOperator(String type, String msg)
        {
            if (type == "mainwindowVdClose")
            {
                liveClass.remoteOperator.cmdType = "";
                liveClass.remoteOperator.userId = "";
            }
            else if (type == "mainwindowNormalOpen" ||
                    type == "mainwindowRemoteVdOpen" ||
                    type == "mainOvoLocalVdOpenNew" ||
                    type == "mainAuxVdOpenNew" 
                ) 
            {
                liveClass.remoteOperator.cmdType = type;
                liveClass.remoteOperator.userId = msg;
            }          
        }

        /// <summary>
        /// forceOpen 1 always tries to open; any other value opens only while sdkCameraOffOnStatus
        /// is 0 and otherwise reports status 13 back through the SDK callback.
        /// </summary>
        public void iLiveOpenCamera(String deviceId,int forceOpen=0)
        {
            if (forceOpen == 1)
            {
                
                // Lists the DirectShow video input devices and looks for one whose moniker
                // contains deviceId; with several matches the last one wins.
                AForge.Video.DirectShow.FilterInfoCollection RunTimeDevices = new AForge.Video.DirectShow.FilterInfoCollection(AForge.Video.DirectShow.FilterCategory.VideoInputDevice);
                string foundDeviceMonikerString = null;
                if (RunTimeDevices.Count > 0)
                {
                    for (int i = 0; i < RunTimeDevices.Count; i++)
                    {
                        if (RunTimeDevices[i].MonikerString.Contains(deviceId))
                        {
                            foundDeviceMonikerString = RunTimeDevices[i].MonikerString;
                        }
                    }
                }
                // Only teacher roles stop on a missing device; other roles call openCamera whether
                // or not a match was found.
                if (liveClass.roleType == RoleType.largeTeacher || liveClass.roleType == RoleType.smallTeacher || liveClass.roleType == RoleType.otoTeacher)
                {
                    if (foundDeviceMonikerString == null)
                    {
                        // On the forced path the main camera status on the stream mix service,
                        // when one exists, is marked off before the modal message is shown.
                        if (liveClass.mixStreamService != null) liveClass.mixStreamService.mainCameraStatus = false;
                        MessageWindowOK messageWindowOK = new MessageWindowOK("选择的设备没找到，请在设置画面使用设备重置功能重新选择设备后，再打开。如果摄像头和麦克是一体化设备，请把麦克也重新打开！");
                        messageWindowOK.ShowDialog();
                        return;
                    }
                }
                
                liveClass.liveService.openCamera(deviceId);
                
                
            }
            else
            {
                // Same device check as the forced path, but without touching the stream mix
                // status.
                if (liveClass.sdkCameraOffOnStatus == 0)
                {
                    AForge.Video.DirectShow.FilterInfoCollection RunTimeDevices = new AForge.Video.DirectShow.FilterInfoCollection(AForge.Video.DirectShow.FilterCategory.VideoInputDevice);
                    string foundDeviceMonikerString = null;
                    if (RunTimeDevices.Count > 0)
                    {
                        for (int i = 0; i < RunTimeDevices.Count; i++)
                        {
                            if (RunTimeDevices[i].MonikerString.Contains(deviceId))
                            {
                                foundDeviceMonikerString = RunTimeDevices[i].MonikerString;
                            }
                        }
                    }
                    if (liveClass.roleType == RoleType.largeTeacher || liveClass.roleType == RoleType.smallTeacher || liveClass.roleType == RoleType.otoTeacher)
                    {
                        if (foundDeviceMonikerString == null)
                        {
                            MessageWindowOK messageWindowOK = new MessageWindowOK("选择的设备没找到，请在设置画面使用设备重置功能重新选择设备后，再打开。如果摄像头和麦克是一体化设备，请把麦克也重新打开！");
                            messageWindowOK.ShowDialog();
                            return;
                        }
                    }
                    
                    liveClass.liveService.openCamera(deviceId);
                    

                }
                else
                {
                    // Camera already reported on: nothing is opened, and status 13 is passed to
                    // the business callback instead.
                    liveClass.onBussinessSdkCallback(0, 13);
                }
            }
        }
        /// <summary>
        /// Runs a script in the base web control that selects the start image, resetting the main
        /// view.
        /// </summary>
        public void RestoreMain()
        {
            EOBrowser.wrapEvalScript(liveClass.baseWebControl.WebView, "window.selectPpt(\"baseInit.png\");");
        }
        
        /// <summary>
        /// shareFlag is set to 2 before the live service is asked to close the share; exitRoom is
        /// passed through unchanged.
        /// </summary>
        public void CloseScreenShare(int exitRoom=0)
        {
            liveClass.shareFlag = 2;
            liveClass.liveService.closeScreenShare(exitRoom);           
        }

        /// <summary>
        /// Marks the class as begun on the server and, on success, sets serviceClassStatus to 1 and
        /// creates the room; a non-200 reply leaves everything unchanged.
        /// </summary>
        public void StartClass(int level)
        {
            if (liveClass.schoolLiveFlag == 1)
            {
                // School-live classes use their own begin endpoint keyed by classTimeId.
                var result = liveClass.eoBrowser.Put(liveClass.appConfig.EduSchoolLiveUrl + "/schoollive/classtime/begin?id=" + liveClass.classTimeId,null);
                if (result.Status == 200)
                {
                    JObject jo = JObject.Parse(result.Content);
                    string status = (string)jo["status"];
                    // A CLOSED class stops the heartbeat and class timers and calls preRetry(10)
                    // instead of creating the room.
                    if (status == "CLOSED")
                    {
                        liveClass.heartbeatTimer.Enabled = false;
                        liveClass.classTimer.Enabled = false;
                        liveClass.preRetry(10);
                    }
                    else
                    {
                        liveClass.serviceClassStatus = 1;
                        liveClass.roomManagerService.businessCreateRoom();
                    }
                }
            }
            else
            {
                // Small and large teachers use the live class-times endpoint; every other role
                // uses the one-to-one endpoint.
                if (liveClass.roleType == RoleType.smallTeacher || liveClass.roleType == RoleType.largeTeacher)
                {
                    var result = liveClass.eoBrowser.Put(liveClass.appConfig.ZBKCIUrl + "/wxs/" + liveClass.schoolId + "/live/classtimes/" + liveClass.classTimeId + "/begun", null);
                    if (result.Status == 200)
                    {
                        liveClass.serviceClassStatus = 1;
                        liveClass.roomManagerService.businessCreateRoom();
                    }
                }
                else
                {
                    var result = liveClass.eoBrowser.Put(liveClass.appConfig.YvyUrl + "/wxs/" + liveClass.schoolId + "/onevone/classtimes/" + liveClass.classTimeId +  "/begun", null);
                    if (result.Status == 200)
                    {
                        liveClass.serviceClassStatus = 1;
                        liveClass.roomManagerService.businessCreateRoom();
                    }
                }
            } 
        }

        /// <summary>
        /// Returns 0 only when the server refuses the cancel and the user is told; every other
        /// outcome, declined dialog and failed HTTP calls included, returns 1.
        /// </summary>
        public int CloseClass()
        {
            // The server first reports whether the room can still be cancelled; "result" true is
            // read as cancellable.
            var result = liveClass.eoBrowser.Get(liveClass.appConfig.ZBfwUrl + "/mstliveclassroom/room/member/cancel/" + liveClass.currentRoomNum);
            if (result.Status == 200)
            {
                JObject jo = JObject.Parse(result.Content);
                if ((bool)jo["result"])
                {
                    MessageWindowQuery mwq = new MessageWindowQuery("确认要进行课次取消操作么？取消课次后，本课次将会提前结束。点击确定后提示课次已提前结束。");
                    // The confirmation dialog's nullable result is cast to bool; only a true
                    // result goes on to finish the class.
                    bool dialogResult = (bool)mwq.ShowDialog();
                    if (dialogResult)
                    {
                        {
                            if (liveClass.roleType == RoleType.smallTeacher || liveClass.roleType == RoleType.largeTeacher)
                            {
                                // Finishing uses the same role split as StartClass, and a 200
                                // reply sends the main window back to the class list page.
                                var finishResult = liveClass.eoBrowser.Put(liveClass.appConfig.ZBKCIUrl + "/wxs/" + liveClass.schoolId + "/live/classtimes/" + liveClass.classTimeId + "/finished?userId=" + liveClass.selfUserId, null);
                                if (finishResult.Status == 200)
                                {
                                    MainWindow mw = (MainWindow)Application.Current.MainWindow;
                                    mw.mainService.GotoClassListPage((int)OpLiveType.CLASSLIST);
                                }
                            }
                            else
                            {
                                var finishResult = liveClass.eoBrowser.Put(liveClass.appConfig.YvyUrl + "/wxs/" + liveClass.schoolId + "/onevone/classtimes/" + liveClass.classTimeId + "/finished?userId=" + liveClass.selfUserId, null);
                                if (finishResult.Status == 200)
                                {
                                    MainWindow mw = (MainWindow)Application.Current.MainWindow;
                                    mw.mainService.GotoClassListPage((int)OpLiveType.CLASSLIST);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // False means the server refused the cancel; the user is told and the method
                    // returns 0.
                    MessageWindowOK mwk = new MessageWindowOK("已经有学生进入课堂，所以不能取消本课次！");
                    mwk.ShowDialog();
                    return 0;
                }
            }
            return 1;
        }   

        /// <summary>
        /// Toggles whichever setting window initSubWindow created for this serviceType; the other
        /// one is null and is never touched.
        /// </summary>
        public void OpenSetting()
        {
            
            if (liveClass.serviceType == LiveType.NativeService)
            {
                ToggleSubWindow(liveClass.settingWindow);
            }

            if (liveClass.serviceType == 0)
            {
                ToggleSubWindow(liveClass.settingWindowZJ);
            }
        } 

        /// <summary>
        /// Shows a hidden sub-window or hides a shown one (the setting window from the title bar,
        /// the others from their buttons on the class page). Returns true when it has just been shown.
        /// </summary>
        public bool ToggleSubWindow(Window window)
        {
            // Any state other than Visible, Hidden or Collapsed alike, leads to Show.
            if (window.Visibility == Visibility.Visible)
            {
                window.Hide();
                return false;
            }
            window.Show();
            return true;
        }
    }
}
