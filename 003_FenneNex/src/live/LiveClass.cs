/*
 * Holds the state of one live class session and drives entry into it. Init stores the class data,
 * creates the services, loads the service configuration and class time, and builds the page panel
 * and sub-windows. It then registers page functions, opens the page and logs in to the business
 * server. Parts that differ by video service go to baseDelegate, chosen by serviceType in the
 * constructor, and many public operations forward to LiveUtilService. A 5-second business
 * heartbeat and a 1-second class clock on the UI thread drive the session, and SDK callbacks and
 * retries are queued to the dispatcher.
 */
using AForge.Controls;
using AForge.Video.DirectShow;
using EO.WebBrowser;
using EO.WinForm;
using FenneNex.live.liveClass;
using FenneNex.live.liveClassBean;
using FenneNex.live.liveClassService;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using System.Windows.Threading;

namespace FenneNex.live
{
    /// <summary>
    /// 直播课堂的公共部分：课堂数据、各服务、子窗口，以及进入课堂的初始化顺序。
    /// 与具体视频服务（Tc 原生 SDK / Zj 页面会议）有关的部分交给 baseDelegate。
    /// </summary>
    public class LiveClass
    {
        #region 常量
        /// <summary>
        /// Pixels taken off the work area height before sizing the class page in InitPanel.
        /// </summary>
        public const int TOP_HEIGTH = 50;
        public const int VD_PANEL_SPACE = 10;
        public const int VD_PANEL_HEAD_HEIGHT = 30;

        /// <summary>userType：0 观看者，1 创建者（老师），2 连麦者</summary>
        public class UserType
        {
            public const int Watcher = 0;
            public const int Creator = 1;
            public const int Joiner = 2;
            public const int IDLE = 3;
        }

        /// <summary>roomManagerService.step：0 未登录，1 登录后，2 在房间里，99 被踢</summary>
        public class STEP
        {
            public const int home = 0;
            public const int roomList = 1;
            public const int createOrJoin = 3;
        }

        /// <summary>classStatus：课堂中 0/1/2/7，以下为进出课堂的状态（不小于 99 时不再处理消息）</summary>
        public class ClassStatus : FenneNex.live.ClassStatus
        {
            /// <summary>
            /// At 98, login stays below destroy, so incoming messages are still handled while
            /// logging in.
            /// </summary>
            public const int login = 98;
            public const int destroy = 99;
            public const int create = 100;
        }
        #endregion

        /// <summary>SDK 每个进程只初始化一次</summary>
        public static int initFlag = 0;
        /// <summary>
        /// Static so that the static release() can reach the SDK service without a class instance;
        /// it is set only for the native service.
        /// </summary>
        private static LiveService sdkLiveService;

        /// <summary>显示缩放比例（DPI/96），WinForms 控件的尺寸除以它</summary>
        public static double WidthRatio = 1;
        /// <summary>
        /// Both ratios are recomputed in Init from the screen DPI; 144 dpi gives 1.5.
        /// </summary>
        public static double HeightRatio = 1;

        #region 课堂数据
        public RoleType roleType;
        public int serviceType;
        public LiveClassWindow parentWindow;
        public AppConfig appConfig;
        public EOBrowser eoBrowser;

        public string liveClassId, selfUserId, selfNickName, passwd = "";
        public int schoolId, classTimeId, courseId;
        public string zijingRoomId, hostPin, guestPin;
        public int schoolLiveFlag;

        public string appId, imAppId, bizid, sig, accessKeyId, accessKeySecret, domain, imuserSig, szUserToken;
        public long liveAppId;

        /// <summary>
        /// currentServerTime is the base of the clock shown by classTimerTick and the time stored
        /// in teacher-side message records; timerCount counts class timer ticks.
        /// </summary>
        public int currentRoomNum, currentServerTime, definition, startClassTime, countDownStatus, leftTime, forceStopStatus, timerCount;
        public int classStatus, serviceClassStatus, closeLevel, prepareService, reloadFlag, shareFlag, userType, mikeStatus;
        public int classStartCheckTimerOK, retryEnterRoomCnt, networkStatus, sdkCameraOffOnStatus, fullscreen;
        public long firstStartClassTime, fromTime, ovoRemoteVdSwitchTime;
        public string currentRtmpName = "", roomTeacherUserId = "", roomTeacherNickName = "", roomAssistantUserId = "", smallActiveStudentId = "", ovoRemoteUserId = "";
        public bool classStartCheckTimerMutex;
        public System.Timers.Timer classStartCheckTimer, heartbeatTimer, classTimer;
        #endregion

        #region 界面
        public WebControl baseWebControl, webMainControl, auxVdWebControl;
        public EO.WebBrowser.WebView currentImWebView, currentSecondImWebView;
        public IMWindow imWindow;
        public SettingWindow settingWindow;
        public SettingWindowZJ settingWindowZJ;
        public LessonSummaryWindow lessonSummaryWindow;
        public MemberWindow memberWindow;
        public SignWindow signWindow;
        public MikeWindow mikeWindow;

        public Panel vdPanel1, vdPanel2, vdPanel3, vdPanel4, vdPanel5, vdPanel6, vdPanel7, vdPanelMain, largeSmallVdPanel;
        public VideoSourcePlayer localSmallVideoPlayer;
        public VideoCaptureDevice cam;
        public PictureBox ovoRemotePictureBox;
        public int vdPanelWidth = 220, vdPanelHeight = 190, vdPanelGridWidth = 220, vdPanelGridHeight = 220;
        public int vdPanelBigWidth, vdPanelBigHeight, vdPanelBigGridWidth, vdPanelBigGridHeight, mainGridWidth, mainGridHeight;
        /// <summary>
        /// panelUserIdDic maps a user id to a video panel, and userIdpanelDic maps a panel back to
        /// its user id.
        /// </summary>
        public Dictionary<string, Panel> panelUserIdDic = new Dictionary<string, Panel>();
        public Dictionary<Panel, string> userIdpanelDic = new Dictionary<Panel, string>();
        public Dictionary<string, VdPanelContainer> vdPanelContainerUserIdDic = new Dictionary<string, VdPanelContainer>();
        public Dictionary<string, string> nickNameUserDic = new Dictionary<string, string>();
        public List<string> nickNameList = new List<string>();
        public List<string> userIdList = new List<string>();
        /// <summary>
        /// Its cmdType and userId are resent by the one-to-one teacher when a student sends
        /// reportMe.
        /// </summary>
        public RemoteOperator remoteOperator = new RemoteOperator();
        #endregion

        #region 服务
        public LiveService liveService;
        public RoomManagerService roomManagerService;
        public VdPanelControl vdPanelControl;
        public OvoAuxSmallVdService ovoAuxSmallVdService;
        public VdSwitchService vdSwitchService;
        public MemStatusService memStatusService;
        public DeviceControlService deviceControlService;
        public ExceptService exceptService;
        public MixStreamService mixStreamService;
        public SmallStudentVdService smallStudentVdService;
        public CaptureScreenService captureScreenService;
        public VdSwitchZJService vdSwitchZJService;
        public MixStreamZJService mixStreamZJService;
        public DeviceService deviceService;
        public MikeService mikeService;
        public LessonSummaryService lessonSummaryService;
        public MemberService memberService;
        public ImService imService;
        private LiveUtilService liveUtilService;
        private BaseDelegateLiveClass baseDelegate;
        #endregion

        /// <summary>
        /// clockServerTime is the server time last seen by classTimerTick, and clockSeconds is the
        /// number of ticks since it changed; together they advance the clock between heartbeats.
        /// </summary>
        private int clockServerTime, clockSeconds;
        /// <summary>
        /// Layout saved by openFullScreen and put back by closeFullScreen.
        /// </summary>
        private Thickness mainContentMargin;
        private double mainContentWidth, mainContentHeight;
        private System.Drawing.Size mainPanelSize;

        public LiveClass(int serviceType)
        {
            this.serviceType = serviceType;
            // The delegate is picked once per instance; Constructor, Init and preRetryAsync calls
            // all go to it.
            baseDelegate = LiveClassFactory.createBaseDelegateLiveClass(this, serviceType);
        }

        /// <summary>
        /// 进入课堂：保存课堂数据，创建服务，取服务配置和课次，布局，子窗口，注册页面函数，打开页面，登录业务服务器
        /// </summary>
        public void Init(LiveClassWindow parentWindow, RoleType roleType, string roomNum, string userId, int schoolId, int classtime, int type, int identity, String zijingRoomId, String hostPin, String guestPin, int schoolLiveFlag, String orgUserName)
        {
            this.parentWindow = parentWindow;
            this.eoBrowser = parentWindow.eoBrowser;
            this.roleType = roleType;
            this.liveClassId = roomNum;
            this.selfUserId = userId;
            this.schoolId = schoolId;
            this.classTimeId = classtime;
            this.zijingRoomId = zijingRoomId;
            this.hostPin = hostPin;
            this.guestPin = guestPin;
            this.schoolLiveFlag = schoolLiveFlag;
            // School live classes use the organisation user name; others use the nickname held by
            // RoomManagerService.
            this.selfNickName = schoolLiveFlag == 1 ? orgUserName : RoomManagerService.currentNickName;
            // A Graphics object for the whole screen (window handle zero) gives the system DPI; at
            // 96 dpi both ratios are 1.
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                WidthRatio = g.DpiX / 96;
                HeightRatio = g.DpiY / 96;
            }

            deviceService = new DeviceService(this);
            mikeService = new MikeService(this);
            lessonSummaryService = new LessonSummaryService(this);
            memberService = new MemberService(this);
            imService = new ImService(this);
            // 各服务的构造要用到 appConfig，所以在这里而不是在构造函数里创建
            baseDelegate.Constructor();
            // Created after the delegate's Constructor step, and given both the class and the
            // delegate.
            liveUtilService = new LiveUtilService(this, baseDelegate);
            if (serviceType == LiveType.NativeService)
            {
                // Only the native service's liveService is kept statically, for release().
                sdkLiveService = liveService;
            }

            roomManagerService.getServiceConfig(eoBrowser);
            if (appId == null)
            {
                return;   //取不到服务配置，已经退出课堂
            }
            // The OSS client uses the access keys from the configuration loaded above.
            OssUtil.initClinet(eoBrowser, accessKeyId, accessKeySecret, OssUtil.bucketName, 0, appConfig.ZjPushStreamBucket);

            // Entry stops before any timers, panels or login are set up when getClassTime returns
            // 1.
            if (memberService.getClassTime() == 1)
            {
                MainWindow mainWindow = (MainWindow)System.Windows.Application.Current.MainWindow;
                mainWindow.mainService.ExitClass();
                return;   //课次已经结束
            }
            memberService.getClassStudents();

            // Both timers repeat but aren't started here. The heartbeat handler runs on a
            // thread-pool thread, while the class timer queues classTimerTick to the UI thread.
            heartbeatTimer = new System.Timers.Timer(5000);
            heartbeatTimer.Elapsed += (sender, e) => roomManagerService.businessHeartbeat();
            heartbeatTimer.AutoReset = true;
            // 课堂计时：和心跳一起在上课时开始、停止，每秒在界面线程走一次
            classTimer = new System.Timers.Timer(1000);
            classTimer.Elapsed += (sender, e) => System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(classTimerTick));
            classTimer.AutoReset = true;

            // The order matters. InitPanel creates baseWebControl, InitWebJs registers functions
            // on its WebView, and only then does Init set up the page, so the functions exist
            // before the page uses them.
            InitPanel();
            liveUtilService.initSubWindow();
            InitWebJs();
            Init();

            // Logs in last; passwd is an empty string unless it has been set elsewhere.
            Dictionary<string, string> loginParm = new Dictionary<string, string>();
            loginParm.Add("id", selfUserId);
            loginParm.Add("pwd", passwd);
            loginParm.Add("appid", appId);
            roomManagerService.businessLogin(loginParm);
        }

        /// <summary>
        /// 初始化 sdk、设备等；子类在此设置页面地址
        /// </summary>
        public virtual void Init()
        {
            baseDelegate.Init();
            // Only the native service registers the SDK message callback.
            if (serviceType == LiveType.NativeService)
            {
                imService.onImMsgInit();
            }
        }

        /// <summary>
        /// 课堂主页面铺满课堂画面
        /// </summary>
        public virtual void InitPanel()
        {
            int width = (int)SystemParameters.WorkArea.Width;
            // For example, a 1920x1040 work area at 125% scaling gives a control size of 1536x792
            // (1920/1.25 and (1040-50)/1.25).
            int height = (int)SystemParameters.WorkArea.Height - TOP_HEIGTH;
            baseWebControl = new WebControl();
            baseWebControl.Location = new System.Drawing.Point(0, 0);
            baseWebControl.Name = "webBrowser0";
            baseWebControl.Size = new System.Drawing.Size((int)(width / WidthRatio), (int)(height / HeightRatio));
            baseWebControl.WebView = new EO.WebBrowser.WebView();
            EOBrowser.InitLiveEvent(baseWebControl.WebView, "", BrowserType.CLASSROOM);

            WindowsFormsHost host = new WindowsFormsHost();
            host.Child = baseWebControl;
            // The WPF container gets the unscaled size, and the hosted WinForms control gets the
            // size divided by the ratios.
            parentWindow.baseWebContent.Width = width;
            parentWindow.baseWebContent.Height = height;
            parentWindow.baseWebContent.Children.Add(host);
        }

        /// <summary>
        /// 注册页面函数，须在打开页面（Init）之前
        /// </summary>
        public virtual void InitWebJs()
        {
            lessonSummaryService.initWebJs();

            // 子窗口由课堂页面上的按钮打开、关闭
            EO.WebBrowser.WebView page = baseWebControl.WebView;
            // ToggleSubWindow's result becomes showImFlag. The other handlers act only when it
            // returns true, resetting the unread count or refreshing the member and sign lists.
            page.RegisterJSExtensionFunction("openImWindow", (sender, e) => imService.showImFlag = liveUtilService.ToggleSubWindow(imWindow));
            page.RegisterJSExtensionFunction("openLessonSummaryWindow", (sender, e) =>
            {
                if (liveUtilService.ToggleSubWindow(lessonSummaryWindow))
                    lessonSummaryService.unreadCount = 0;
            });
            page.RegisterJSExtensionFunction("openMemberWindow", (sender, e) =>
            {
                if (liveUtilService.ToggleSubWindow(memberWindow))
                    memberService.showAllMember();
            });
            page.RegisterJSExtensionFunction("openSignWindow", (sender, e) =>
            {
                if (liveUtilService.ToggleSubWindow(signWindow))
                    memberService.updateSignList();
            });
            page.RegisterJSExtensionFunction("openMikeWindow", (sender, e) => liveUtilService.ToggleSubWindow(mikeWindow));
        }

        /// <summary>
        /// 课堂计时的每一秒：标题栏显示上课时长（上次心跳的服务器时间加上之后的秒数，减去开课时间），
        /// 倒计时中显示剩余时间。大班的成员名单在第一秒和之后每 30 秒重取（成员窗口显示时），
        /// 在线成员和小班老师查学生在线、画面状态每 5 秒一次（心跳周期）
        /// </summary>
        private void classTimerTick()
        {
            // timerCount is 0 on the first tick, so both refreshes run then, followed by every
            // 30th and every 5th tick.
            if (roleType == RoleType.largeTeacher || roleType == RoleType.largeAssistant)
            {
                if (timerCount % 30 == 0)
                    memberService.updateAllLargeMemberList(timerCount);
                if (timerCount % 5 == 0)
                    memberService.updateLargeMemberList();
            }
            // The small teacher's checks share the same 5-tick cadence and call vdSwitchService
            // together with memStatusService.
            if (roleType == RoleType.smallTeacher && memStatusService != null && timerCount % 5 == 0)
            {
                memStatusService.checkOnlineStatus();
                vdSwitchService.getVdStatus();
            }
            // Incremented after the checks, so ticks 0, 5, 10 and so on trigger the 5-tick work.
            timerCount++;

            // A new heartbeat value resets the sub-count; otherwise the seconds keep accumulating
            // from the last server time.
            if (currentServerTime != clockServerTime)
            {
                clockServerTime = currentServerTime;
                clockSeconds = 0;
            }
            else
            {
                clockSeconds++;
            }
            if (firstStartClassTime == 0 && countDownStatus == 0)
                return;   //还没有开课时间
            // Elapsed example: currentServerTime 1000, three ticks since it changed and
            // firstStartClassTime 400 give 603 seconds, shown as 00:10:03. Countdown example:
            // leftTime 90 after 30 ticks gives 60, shown as 00:01:00, and the value never goes
            // below zero.
            long seconds = countDownStatus == 1 ? Math.Max(leftTime - clockSeconds, 0) : currentServerTime + clockSeconds - firstStartClassTime;
            MainWindow mainWindow = (MainWindow)System.Windows.Application.Current.MainWindow;
            mainWindow.mainService.setTiming(string.Format("{0:D2}:{1:D2}:{2:D2}", seconds / 3600, seconds / 60 % 60, seconds % 60));
        }

        #region 交给 LiveUtilService
        /// <summary>
        /// Each method in this region passes its arguments straight to LiveUtilService and returns
        /// its result.
        /// </summary>
        public void StartClass(int level)
        {
            liveUtilService.StartClass(level);
        }

        public int CloseClass()
        {
            return liveUtilService.CloseClass();
        }

        public void OpenSetting()
        {
            liveUtilService.OpenSetting();
        }

        public void destroy(int type = 0)
        {
            liveUtilService.destroy(type);
        }

        public void CloseScreenShare(int exitRoom = 0)
        {
            liveUtilService.CloseScreenShare(exitRoom);
        }

        public void studentExitRoom()
        {
            liveUtilService.studentExitRoom();
        }

        /// <summary>
        /// The three-argument form has no destination user, while the four-argument form addresses
        /// dstUser.
        /// </summary>
        public void iLiveSendMsg(String type, String nickName, String msg)
        {
            liveUtilService.iLiveSendMsg(type, nickName, msg);
        }

        public void iLiveSendMsg(string dstUser, String type, String nickName, String msg)
        {
            liveUtilService.iLiveSendMsg(dstUser, type, nickName, msg);
        }

        public void iLiveOpenCamera(String deviceId, int forceOpen = 0)
        {
            liveUtilService.iLiveOpenCamera(deviceId, forceOpen);
        }

        public void RestoreMain()
        {
            liveUtilService.RestoreMain();
        }
        #endregion

        #region 重试和 sdk 回调（可能来自其他线程，转到界面线程）
        public void preRetryAsync(int step)
        {
            baseDelegate.preRetryAsync(step);
        }

        /// <summary>
        /// Queues preRetryAsync on the UI thread at normal priority and returns immediately;
        /// preRetryAsync itself calls the delegate on the current thread.
        /// </summary>
        public void preRetry(int step)
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => preRetryAsync(step)));
        }

        public void onBussinessSdkCallback(int code, int type)
        {
            // The null test runs on the calling thread before queueing, so nothing is queued while
            // vdSwitchService is null.
            if (vdSwitchService != null)
            {
                System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => vdSwitchService.onBussinessSdkCallback(code, type)));
            }
        }

        /// <summary>
        /// 程序关闭时释放 sdk
        /// </summary>
        public static void release()
        {
            // Skipped when the SDK was never initialised. Resetting initFlag makes a second call
            // do nothing.
            if (initFlag == 1)
            {
                sdkLiveService.release();
                initFlag = 0;
            }
        }
        #endregion

        #region 主画面的全屏
        public void showFullScreenBtn()
        {
            parentWindow.vdMainContentClose.Visibility = Visibility.Visible;
        }

        public void hideFullScreenBtn()
        {
            parentWindow.vdMainContentClose.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// 主画面铺满课堂画面
        /// </summary>
        public void openFullScreen()
        {
            // The saved values are overwritten on every call, so closeFullScreen returns to the
            // layout captured by the most recent openFullScreen.
            mainContentMargin = parentWindow.vdMainContent.Margin;
            mainContentWidth = parentWindow.vdMainContent.Width;
            mainContentHeight = parentWindow.vdMainContent.Height;
            mainPanelSize = vdPanelMain.Size;
            double width = parentWindow.ActualWidth;
            double height = parentWindow.ActualHeight;
            parentWindow.vdMainContentFullScreenCtrl.Visibility = Visibility.Visible;
            parentWindow.vdMainContent.Margin = new Thickness(0);
            parentWindow.vdMainContent.Width = width;
            parentWindow.vdMainContent.Height = height;
            // Uses the same scaling as InitPanel: the window size divided by the DPI ratios.
            vdPanelMain.Size = new System.Drawing.Size((int)(width / WidthRatio), (int)(height / HeightRatio));
            fullscreen = 1;
        }

        public void closeFullScreen()
        {
            parentWindow.vdMainContent.Margin = mainContentMargin;
            parentWindow.vdMainContent.Width = mainContentWidth;
            parentWindow.vdMainContent.Height = mainContentHeight;
            vdPanelMain.Size = mainPanelSize;
            parentWindow.vdMainContentFullScreenCtrl.Visibility = Visibility.Hidden;
            fullscreen = 0;
        }
        #endregion
    }
}
