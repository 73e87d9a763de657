/*
 * Creates and drives the live-class services for a LiveClass. Constructor fills the service
 * fields, Init starts the SDK once per process and resets the retry counters, and destroy and
 * studentExitRoom tear down video state. preRetryAsync is the single entry for failure steps sent
 * from the web page. Steps 10, 5 and 9 end the lesson behind a one-shot closeLevel guard. Other
 * steps first go to preRetryAsyncNewSdk for warnings, then to retry branches that re-initialise
 * the SDK, log in to the business server again and restart the class-start timer for non-teacher
 * roles, with the counters deciding when the user must confirm.
 */
using AForge.Video.DirectShow;
using System.Windows;
using System.Windows.Controls;
using System;
using System.Threading;
using System.Windows.Threading;
using System.Collections.Generic;
using AForge.Video;
using System.Windows.Forms;
using ManageILiveSdk;


using System.Windows.Interop;
using EO.WebBrowser;
using System.Runtime.Serialization.Json;
using FenneNex.live.liveClass;
using System.Threading.Tasks;

namespace FenneNex.live
{
    public class BaseTcLiveClass : BaseDelegateLiveClass
    {
        /// <summary>
        /// Owner object: Constructor fills its service fields, and the other methods read and
        /// change its timers, panels, credentials and flags.
        /// </summary>
        LiveClass baseLiveClass;

        #region 不同的用户角色不同的计数器

        //抢麦顶麦退出房间等情况的计数
        public int step0_retrtCnt = 0;
        /// <summary>
        /// step1 counts retryLiveLogin rounds and step2 counts retryCreate/retryLiveError rounds;
        /// step0 above counts retryLogin rounds. Init resets all three to 0.
        /// </summary>
        public int step1_retrtCnt = 0;
        public int step2_retrtCnt = 0;
        #endregion

        public BaseTcLiveClass(LiveClass baseLiveClass) { this.baseLiveClass = baseLiveClass; }
        public BaseTcLiveClass() { }

        /// <summary>
        /// Must run before Init and preRetryAsync, which call the services created here; calling it
        /// again replaces every instance with a new one.
        /// </summary>
        public override void Constructor() {
            //服务类接口，java和tc实现各自的业务逻辑类 
            baseLiveClass.liveService = new TecentLiveService(baseLiveClass);
            //抽象管理类
            baseLiveClass.roomManagerService = new RoomManagerTecentService(baseLiveClass);
            //初始化vd容器类
            baseLiveClass.vdPanelControl = new VdPanelControl(baseLiveClass);
            //初始化一对多切换辅助画面类
            baseLiveClass.ovoAuxSmallVdService = new FenneNex.live.liveClass.OvoAuxSmallVdService(baseLiveClass);
            //初始化演示画面也服务
            baseLiveClass.vdSwitchService = new VdSwitchService(baseLiveClass);
            //初始化成员状态服务
            baseLiveClass.memStatusService = new MemStatusService(baseLiveClass);
            //视频语音控制服务
            baseLiveClass.deviceControlService = new DeviceControlService(baseLiveClass);
            //异常类
            baseLiveClass.exceptService = new ExceptService(baseLiveClass);
            //混流服务
            baseLiveClass.mixStreamService = new MixStreamService(baseLiveClass);

            baseLiveClass.smallStudentVdService = new SmallStudentVdService(baseLiveClass);


        }

        public override void Init() {
            // initFlag is static on LiveClass, so only the first Init in the process starts the
            // SDK; later Inits only reset counters, devices and member status. Int32.Parse throws
            // FormatException if appId or imAppId is not numeric.
            if (LiveClass.initFlag == 0) {
                
                baseLiveClass.liveService.initSDK(Int32.Parse(baseLiveClass.appId), Int32.Parse(baseLiveClass.imAppId));
                LiveClass.initFlag = 1;
            }

            //重试计数器设置为0
            step0_retrtCnt = 0;
            step1_retrtCnt = 0;
            step2_retrtCnt = 0;

            //2.摄像头和麦克风
            baseLiveClass.deviceService.initDevice();

            //3.初始化成员状态服务
            baseLiveClass.memStatusService.onMemStatusInit(); 
        }

        /// <summary>
        /// 程序关闭需要做的事情
        /// </summary>
        public override void destroy(int type = 0)
        { 
            //销毁一对多辅助画面 
            baseLiveClass.ovoAuxSmallVdService.destroy();
            //销毁小班学生辅助画面
            baseLiveClass.smallStudentVdService.destroy();
            // These services are destroyed synchronously on the caller's thread, before the web
            // views are closed.
            baseLiveClass.mixStreamService.destroy();


            // The web views are closed on a thread-pool task after a one-second pause, so destroy
            // returns without waiting. webMainControl is skipped when null; baseWebControl is
            // closed without a check.
            Task.Run(() =>
            {

                Thread.Sleep(1000);
                baseLiveClass.baseWebControl.WebView.Close(true);
                LogUtil.LogOut("baseLiveClass.baseWebControl.WebView.Close  close!!!");
                if (baseLiveClass.webMainControl != null)
                {
                    baseLiveClass.webMainControl.WebView.Close(true);
                }
            });
             

        }

        //学生退出房间需要做的工作
        public override void studentExitRoom()
        {

            //恢复连麦过程中，被切换的相关音视频设置
            baseLiveClass.vdSwitchService.restoreInit(); 
            // Only the two student roles release video here; for any other role the method ends
            // after restoring the switch state above.
            if (baseLiveClass.roleType == RoleType.smallStudent || baseLiveClass.roleType == RoleType.otoStudent)
            {
                VdPanelContainer vdPanelStudentPanel;
                // A one-to-one student finds its panels by fixed keys, not by user id. It closes
                // its own main and aux cameras, marks the aux and both teacher panels closed, and
                // returns before the small-class cleanup. A missing key throws
                // KeyNotFoundException.
                if (baseLiveClass.roleType == RoleType.otoStudent)
                {
                    //退出摄像头
                    vdPanelStudentPanel = baseLiveClass.vdPanelContainerUserIdDic["student_mainVd"];
                    vdPanelStudentPanel.closeCamera();

                    VdPanelContainer vdPanelAuxPanel = baseLiveClass.vdPanelContainerUserIdDic["student_auxVd"];
                    vdPanelAuxPanel.closeCamera();
                    vdPanelAuxPanel.modifyCloseStatus();

                    VdPanelContainer vdPanelMainPanel = baseLiveClass.vdPanelContainerUserIdDic["teacher_mainVd"];
                    vdPanelMainPanel.modifyCloseStatus();

                    VdPanelContainer vdTeacherAux = baseLiveClass.vdPanelContainerUserIdDic["teacher_auxVd"];
                    vdTeacherAux.modifyCloseStatus();
                    return;
                }

                //退出摄像头
                vdPanelStudentPanel = baseLiveClass.vdPanelContainerUserIdDic[baseLiveClass.selfUserId];
                // A small-class student's panel is keyed by selfUserId; after its camera closes,
                // the small-student aux service is destroyed too.
                vdPanelStudentPanel.closeCamera();
                baseLiveClass.smallStudentVdService.destroy();
            }
        }


        #region 回调处理函数集合

        #region JS回调走到这个统一的处理过程

        //步骤等出现状况，处理函数，异步调用
        public override void preRetryAsync(int step)
        { 
            // closeLevel ranks the forced endings. Step 10 needs a level below 101, step 5 below
            // 100 and step 9 below 99, and each raises the level to its own value, so each runs at
            // most once. A stronger ending can still follow a weaker one but not the reverse.
            // After step 9 (99), step 5 may run and set 100; once step 10 has set 101, both 5 and
            // 9 return at once.
            if (step == 10)
            {
                if (baseLiveClass.closeLevel < 101){
                    baseLiveClass.closeLevel = 101;
                }else{
                    return;
                }
                //有老师强行结束课程
                MessageWindowOK message = new MessageWindowOK("当前课次已经结束！");
                // The dialog is modal, so the close steps below wait until it is dismissed; its
                // result is not used.
                bool result = message.ShowDialog().Value;

                // An active screen share (shareFlag 1) is stopped as a student-initiated close
                // before the page changes.
                if (baseLiveClass.shareFlag == 1)
                {
                    baseLiveClass.CloseScreenShare((int)OpScreenShareType.STUDENTACTIVECLOSE);
                }
                // Of the three forced endings, only this one calls closeLiveClass before going to
                // the class list.
                baseLiveClass.liveService.closeLiveClass();
                MainWindow mainWin = (MainWindow)System.Windows.Application.Current.MainWindow;
                mainWin.mainService.GotoClassListPage((int)OpLiveType.CLASSLIST);
            }
            else if (step == 5)
            {
                if (baseLiveClass.closeLevel < 100)
                {
                    baseLiveClass.closeLevel = 100;
                }
                else
                {
                    return;
                }
                MessageWindowOK Message = new MessageWindowOK("课程共享内容存在不当内容，管理员做出停课管制，当前课堂强制结束！");
                bool result = Message.ShowDialog().Value;

                if (baseLiveClass.shareFlag == 1)
                {
                    baseLiveClass.CloseScreenShare((int)OpScreenShareType.STUDENTACTIVECLOSE);
                }
                MainWindow mainWin = (MainWindow)System.Windows.Application.Current.MainWindow;
                if (mainWin != null)
                    mainWin.mainService.GotoClassListPage((int)OpLiveType.CLASSLIST);

            }
            else if (step == 9)
            {
                if (baseLiveClass.closeLevel < 99)
                {
                    baseLiveClass.closeLevel = 99;
                }
                else
                {
                    return;
                }
                //由于是严重的问题，弹出提醒框后，强制跳转入课堂列表界面
                MessageWindowOK Message = new MessageWindowOK("服务出现问题，请您退出课堂，重新进入！");
                bool result = Message.ShowDialog().Value;

                if (baseLiveClass.shareFlag == 1)
                {
                    baseLiveClass.CloseScreenShare((int)OpScreenShareType.STUDENTACTIVECLOSE);
                }
                MainWindow mainWin = (MainWindow)System.Windows.Application.Current.MainWindow;
                // This ending opens the list page with OpLiveType.NORMAL, while steps 10 and 5
                // pass CLASSLIST.
                if (mainWin != null)
                    mainWin.mainService.GotoClassListPage((int)OpLiveType.NORMAL);
            }
            else
            {

                // Every step other than 10, 5 and 9 goes through preRetryAsyncNewSdk first, so its
                // dialogs or re-entry run before the retry branches below.
                preRetryAsyncNewSdk(step);

                #region 0 业务验证
                if (step == (int)RetryStatus.retryLogin)
                {

                    // The first login failure retries silently; each later one asks the user and
                    // logs in again only on confirmation. The counter grows on declined calls too.
                    if (step0_retrtCnt == 0)
                    {
                        step0_retrtCnt++;
                        Dictionary<string, string> loginParm = new Dictionary<string, string>();
                        loginParm.Add("id", baseLiveClass.selfUserId);
                        loginParm.Add("pwd", baseLiveClass.passwd);
                        loginParm.Add("appid", baseLiveClass.appId);
                        baseLiveClass.roomManagerService.businessLogin(loginParm);
                    }
                    else
                    {
                        step0_retrtCnt++;
                        //弹出强制提示，尝试业务服务器断链
                        MessageWindowQuery Message = new MessageWindowQuery("可能因为网络或者服务器原因，无法正常上课。选择确认，系统为您再尝试一次，如果多次尝试，可以退出课堂，排除故障后再进入？");
                        bool result = Message.ShowDialog().Value;
                        if(result)
                        {
                            Dictionary<string, string> loginParm = new Dictionary<string, string>();
                            loginParm.Add("id", baseLiveClass.selfUserId);
                            loginParm.Add("pwd", baseLiveClass.passwd);
                            loginParm.Add("appid", baseLiveClass.appId);
                            baseLiveClass.roomManagerService.businessLogin(loginParm);
                        }
                    }


                }
                #endregion

                #region 1 sdk还原初始化
                else if (step == (int)RetryStatus.retryLiveLogin)
                {
                    MessageWindowQuery Message;
                    bool retry;

                    // The SDK is released before the counter check, so it stays released if the
                    // user declines.
                    baseLiveClass.liveService.release();

                    // Calls 1 to 3 (counter 0, 1, 2) retry without asking; from the fourth call
                    // the user must confirm. The counter is raised after the decision either way.
                    if (step1_retrtCnt < 3)
                    {
                        retry = true;
                    }
                    else
                    {
                        Message = new MessageWindowQuery("可能因为网络或者服务器原因，无法正常上课。选择确认，系统为您再尝试一次，如果多次尝试，可以退出课堂，排除故障后再进入？");
                        retry = Message.ShowDialog().Value;
                    }


                    step1_retrtCnt++;
                    if (retry)
                    {
                        baseLiveClass.liveService.initSDK(Int32.Parse(baseLiveClass.appId), Int32.Parse(baseLiveClass.imAppId));
                        Dictionary<string, string> loginParm = new Dictionary<string, string>();
                        loginParm.Add("id", baseLiveClass.selfUserId);
                        loginParm.Add("pwd", baseLiveClass.passwd);
                        loginParm.Add("appid", baseLiveClass.appId);
                        baseLiveClass.roomManagerService.businessLogin(loginParm);


                        // Teacher roles do nothing more. All other roles re-enable
                        // classStartCheckTimer at 1000 ms and clear classStartCheckTimerMutex.
                        if (baseLiveClass.roleType == RoleType.smallTeacher || baseLiveClass.roleType == RoleType.largeTeacher ||
                           baseLiveClass.roleType == RoleType.otoTeacher)
                        {

                        }
                        else
                        {
                            baseLiveClass.classStartCheckTimer.Enabled = true;
                            baseLiveClass.classStartCheckTimer.Interval = 1000;
                            baseLiveClass.classStartCheckTimerMutex = false;
                        }
                    }

                }
                #endregion

                #region 2 进房间被挤或者TRTC进入房间退出各自状态异常 
                else if (step == (int)RetryStatus.retryCreate || step == (int)RetryStatus.retryLiveError)
                {
                    // Capture and timers are stopped before the room is left; classTimer is
                    // disabled only when heartbeatTimer exists.
                    if (baseLiveClass.cam != null)
                    {
                        baseLiveClass.cam.Stop();
                        baseLiveClass.cam = null;
                    }

                    if (baseLiveClass.heartbeatTimer != null)
                    {
                        baseLiveClass.heartbeatTimer.Enabled = false;
                        baseLiveClass.classTimer.Enabled = false;
                    }

                    //业务服务器退出房间
                    if (baseLiveClass.userType == LiveClass.UserType.Creator)
                    {
                        // A Creator quits by room number and closes with argument 0, and a Watcher
                        // or Joiner closes with argument 1. Any other userType leaves no room
                        // here.
                        baseLiveClass.roomManagerService.businessCreatorQuitRoom(baseLiveClass.currentRoomNum);
                        baseLiveClass.liveService.closeRoom(0);
                    }
                    if (baseLiveClass.userType == LiveClass.UserType.Watcher || baseLiveClass.userType == LiveClass.UserType.Joiner)
                    {
                        baseLiveClass.roomManagerService.businessWatcherOrJoinerQuitRoom();
                        baseLiveClass.liveService.closeRoom(1);
                    }

                    MessageWindowQuery Message;
                    bool retry;

                    // Same policy as the SDK branch, with its own counter: three silent retries,
                    // then confirmation every time.
                    if (step2_retrtCnt < 3)
                    {
                        retry = true;
                    }
                    else
                    {
                        Message = new MessageWindowQuery("可能因为网络或者服务器原因，无法正常上课。选择确认，系统为您再尝试一次，如果多次尝试，可以退出课堂，排除故障后再进入？");
                        retry = Message.ShowDialog().Value;
                    }


                    step2_retrtCnt++;
                    if (retry)
                    {
                        baseLiveClass.liveService.initSDK(Int32.Parse(baseLiveClass.appId), Int32.Parse(baseLiveClass.imAppId));
                        Dictionary<string, string> loginParm = new Dictionary<string, string>();
                        loginParm.Add("id", baseLiveClass.selfUserId);
                        loginParm.Add("pwd", baseLiveClass.passwd);
                        loginParm.Add("appid", baseLiveClass.appId);
                        baseLiveClass.roomManagerService.businessLogin(loginParm);

                        if (baseLiveClass.roleType == RoleType.smallTeacher || baseLiveClass.roleType == RoleType.largeTeacher ||
                           baseLiveClass.roleType == RoleType.otoTeacher)
                        {

                        }
                        else
                        {
                            baseLiveClass.classStartCheckTimer.Enabled = true;
                            // Same timer restart as the SDK branch, but at 2000 ms.
                            baseLiveClass.classStartCheckTimer.Interval = 2000;
                            baseLiveClass.classStartCheckTimerMutex = false;
                        }
                    }
                }
                #endregion

            }
        }
        #endregion


        /// <summary>
        /// 属于该事业部特殊处理函数集合
        /// </summary>
        /// <param name="step"></param>
        private void preRetryAsyncNewSdk(int step)
        {
            //当出现最严重的错误状况
            if (step == (int)RetryStatus.retryNetError)
            {
                //最严重的步骤
                MessageWindowOK Message = new MessageWindowOK("您的网络可能出现故障，请您检查一下网络后，再继续上课！");
                bool result = Message.ShowDialog().Value;
            }


            // retryEnterRoomCnt lives on the LiveClass and is tested for equality. Only the call
            // that brings it to exactly 3 releases the SDK, starts it again and logs in; all other
            // calls just count.
            if (step == 101)
            {
                baseLiveClass.retryEnterRoomCnt++;
                if (baseLiveClass.retryEnterRoomCnt == 3)
                {
                    //重新进入课堂
                    baseLiveClass.liveService.release();
                    baseLiveClass.liveService.initSDK(Int32.Parse(baseLiveClass.appId), Int32.Parse(baseLiveClass.imAppId));
                    Dictionary<string, string> loginParm = new Dictionary<string, string>();
                    loginParm.Add("id", baseLiveClass.selfUserId);
                    loginParm.Add("pwd", baseLiveClass.passwd);
                    loginParm.Add("appid", baseLiveClass.appId);
                    baseLiveClass.roomManagerService.businessLogin(loginParm);

                    // Teachers get no timer restart; other roles re-enable classStartCheckTimer at
                    // 2000 ms.
                    if (baseLiveClass.roleType == RoleType.smallTeacher || baseLiveClass.roleType == RoleType.largeTeacher ||
                     baseLiveClass.roleType == RoleType.otoTeacher)
                    {
                    }
                    else
                    {
                        baseLiveClass.classStartCheckTimer.Enabled = true;
                        baseLiveClass.classStartCheckTimer.Interval = 2000;
                        baseLiveClass.classStartCheckTimerMutex = false;
                    }

                }
            }

            // The remaining statuses only show a modal notice and retry nothing. They are separate
            // ifs, so a step matching more than one check shows each dialog in turn.
            if (step == 102)
            {
                MessageWindowOK Message = new MessageWindowOK("摄像头打开失败，请您检查一下硬件设备后，再继续上课！");
                bool result = Message.ShowDialog().Value;
            }


            if (step == 103)
            {
                MessageWindowOK Message = new MessageWindowOK("麦克打开失败，请您检查一下硬件设备后，再继续上课！");
                bool result = Message.ShowDialog().Value;
            }

            if (step == (int)RetryStatus.push30)
            {
                MessageWindowOK Message = new MessageWindowOK("老师，您的麦克设备出现故障，比如断线或者拔掉，请确保设备好用后，操作画面的声音开关，先关闭再打开，可以恢复使用。如果无效，可以退出课堂重新进入！");
                Message.ShowDialog();
            }

            if (step == (int)RetryStatus.pushCDN)
            {
                MessageWindowOK Message = new MessageWindowOK("老师，您的摄像头设备出现故障，比如断线或者拔掉，请确保设备好用后，操作画面的摄像头开关，先关闭再打开，可以恢复使用。如果无效，可以退出课堂重新进入！");
                Message.ShowDialog();
            }
        }

        #endregion
    }
}
