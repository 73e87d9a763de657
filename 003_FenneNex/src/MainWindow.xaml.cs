/*
 * Hosts the main web view and swaps it for a live-class or playback frame when the page asks. The
 * constructor fills its imported services through MEFContainer, registers the JavaScript extension
 * functions the page calls, copies configured URLs into VstoStarter and then loads the home page.
 * A gotoLiveRoom call from the page leads to gotoClassRoom, which throttles repeated calls,
 * derives a role and room name, queries the route and room services over HTTP, and hands the
 * result to the LiveClassWindow in frameLiveClass. Closing the window releases the live-class and
 * VstoStarter resources.
 */
using FenneNex;
using FenneNex.live;
using FenneNex.main;
using EO.Wpf;
using EO.WebBrowser;
using Microsoft.Win32;
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace FenneNex
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
           
        /// <summary>
        /// These imports are set by MEFContainer.Inject in the constructor and are null until then,
        /// so no code may touch them earlier.
        /// </summary>
        [Import]
        private MainModel mainModel { get; set; }
        [Import]
        public MainService mainService { get; set; }
        [Import]
        private AppConfig appConfig { get; set; }
        [Import]
        public EOBrowser eoBrowser { get; set; }
        /// <summary>
        /// The constructor creates this timer but does not start it; every time it is enabled,
        /// delayReload runs.
        /// </summary>
        private System.Timers.Timer delayTimer = null;
        /// <summary>
        /// 防止重复进入
        /// </summary>
        public bool mutexFlag = false;

        public LoginWindow loginWindow;
        /// <summary>
        /// Both timestamps count FILETIME ticks of 100 nanoseconds. They are static, so every
        /// MainWindow shares them, and a value of 0 makes any lag large enough to pass its check.
        /// </summary>
        public static long preGotoRoomTime = 0;
        public static long preLeaveRoomTime = 0;

        public MainWindow()
        {
            // This must run first, because webView, the frames and webControl are created from the
            // XAML.
            InitializeComponent();
            ResizeWindow();

            // Injection must come before BindBrowerEvent and the VstoStarter settings, which read
            // appConfig. A composition error is rethrown and aborts the constructor.
            MEFContainer.Inject(this);
            BindBrowerEvent();
           
            VstoStarter.TkstglUrl = appConfig.TkstglUrl;
            VstoStarter.TkVstoUrl = appConfig.TkVstoUrl;
            VstoStarter.AuthUrl = appConfig.AuthUrl;
            VstoStarter.IxreTorAuthUrl = appConfig.OAuthUrl;
            VstoStarter.SyberioAuthUrl = appConfig.WenshanOAuthUrl;
            VstoStarter.OssDownloadDomain = appConfig.OssDownloadDomain;
            VstoStarter.CssFontFilePath = appConfig.CssFontFilePath;
            VstoStarter.registerJSExtension(webView);//插件需要用到,提前进行注入处理
            EOBrowser.InitCommonEvent(webView, appConfig.DefaultDownloadDir, 1);
            // The service receives a callback that evaluates script text in webView, and it also
            // receives the view itself.
            mainService.Init((string js)=> { webView.EvalScript(js); }, webView);
            this.DataContext = mainModel;
            // The URL is loaded only after all extension functions are registered. For example,
            // schoolId 12 gives HomeUrl followed by "12/index".
            webView.Url = $@"{appConfig.HomeUrl}{LoginService.schoolId}/index";
            // The live-class frame starts hidden, and gotoClassRoom makes it visible.
            frameLiveClass.Visibility = Visibility.Hidden;

            // Elapsed is raised on a thread-pool thread because no SynchronizingObject is set.
            delayTimer = new System.Timers.Timer(1000);
            //设置是否重复计时（false：只在倒计时结束弹窗一次，true：循环执行）  
            delayTimer.Elapsed += new System.Timers.ElapsedEventHandler(delayReload);
            delayTimer.AutoReset = true;
        }
        /// <summary>
        /// The handler reloads the view and then disables the timer, so each enable produces one
        /// reload one second later, even though AutoReset is true.
        /// </summary>
        public void delayReload(System.Object source, System.Timers.ElapsedEventArgs e)
        {
            webView.Reload();
            delayTimer.Enabled = false;
        }

        /// <summary>
        /// startTime and endTime are Unix milliseconds, and type with identity selects the role.
        /// schoolLiveFlag 1 switches to the school-live variant and uses orgUserId as the class
        /// user.
        /// </summary>
        public void gotoClassRoom(string classTimeName, int schoolId, int classtime,int type,int identity,long startTime,long endTime,int schoolLiveFlag,string orgUserId, string orgUserName) {
            // FILETIME ticks divided by 10,000,000 give whole seconds. A call less than 3 seconds
            // after the last accepted call is dropped without feedback, and only accepted calls
            // update preGotoRoomTime.
            long currentTime = System.DateTime.UtcNow.ToFileTimeUtc();
            long timeLag = (currentTime - preGotoRoomTime) / 10000000;
            if(timeLag >= 3) {
                preGotoRoomTime = currentTime;

                string sipDomain = classTimeName;
            string lectureName = "";
            string subject = "";
            // dt is the Unix epoch converted to local time, so the start and end computed below
            // are local clock times.
            DateTime dt = TimeZone.CurrentTimeZone.ToLocalTime(DateTime.Parse("1970-1-1 00:00:00"));
            long longstartTime = startTime /1000;
            long longendTime = endTime / 1000;
            // Milliseconds were divided down to whole seconds, and appending seven zeros to the
            // text multiplies by 10^7 to give ticks. For example, 1,700,000,123,456 ms becomes
            // 1,700,000,123 s and then 17,000,001,230,000,000 ticks.
            long timelongStartTime = long.Parse(longstartTime+"0000000");
            TimeSpan tslongStartTime = new TimeSpan(timelongStartTime);
            DateTime startFormatTime = dt.Add(tslongStartTime);

                long timelongEndTime = long.Parse(longendTime + "0000000");
                TimeSpan tslongEndTime = new TimeSpan(timelongEndTime);
                DateTime endFormatTime = dt.Add(tslongEndTime);


                // The "t" format uses the current culture's short time pattern, for example
                // "09:00-09:45" in a 24-hour culture.
                string formatTime = startFormatTime.ToString("t") + "-"
                + endFormatTime.ToString("t");
            string loginName = "111";
            string userName = "222";
            string fileId = "111";
            string currentUserName = "222";
            string currentUserId = "333";

            // Any type and identity pair not listed below keeps largeTeacher, and type 2 gives
            // otoTeacher for both identities.
            RoleType role = RoleType.largeTeacher;
            if(type == 0 && identity == 0) role = RoleType.largeTeacher;
            if(type == 0 && identity == 1) role = RoleType.largeAssistant;
            if (type == 1 && identity == 0) role = RoleType.smallTeacher;
            if (type == 1 && identity == 1) role = RoleType.smallAssistant;
            if (type == 2 && identity == 0) role = RoleType.otoTeacher;
            if (type == 2 && identity == 1) role = RoleType.otoTeacher;

                if (role == RoleType.otoTeacher
                || role == RoleType.largeTeacher
                || role == RoleType.smallTeacher)
                  {
                    if (mainService.forceExit)
                    {
                    }
                }
                // The flag is raised while room setup runs and lowered in both outcomes below.
                mutexFlag = true;

                // The override comes after the role is chosen, so it changes only sipName and the
                // type passed to Init. For example, classtime 42 with type 1 gives sipName "421",
                // or "423" for school live.
                if (schoolLiveFlag == 1)
                {
                    type = 3;
                }
                string sipName = string.Format("{0}", classtime*10 + type);
                int serverType = 0;
                int realServerType = 0;

                // The server's route code minus one becomes the fallback service type. If the
                // reply is not 200, the value stays 0.
                EOResponse result = eoBrowser.Get(appConfig.XlglUrl + "/lectureroutes/" + schoolId);
                if (result.Status == 200)
                {
                    JObject jb = JObject.Parse(result.Content);
                    realServerType = (int)jb["route"]["code"];
                    realServerType--;
                }
                
                string sipkey = "";
                string hostPin = "";
                string guestPin = "";
                // A result of -1 takes the branch where teacher roles post a new room and the
                // route value is used. Any other value keeps the type looked up here.
                serverType = RoomManagerService.getServiceType(eoBrowser, sipName, appConfig.ZBfwUrl);
            
                if (serverType == -1)
                {
                    
                    if (role == RoleType.largeTeacher 
                            || role == RoleType.smallTeacher || role == RoleType.otoTeacher)
                    {
                        // Capacity and course type depend on the role: smallTeacher gets 20,
                        // largeTeacher 10000, and otoTeacher 10 with OnevOne. School live
                        // overrides the course type but not the capacity.
                        int maxNumber = 0;
                        String courseType = "Live";
                        if (role == RoleType.smallTeacher)
                        {
                            maxNumber = 20;
                        }
                        if (role == RoleType.largeTeacher)
                        {
                            maxNumber = 10000;
                            courseType = "Live";
                        }
                        if (role == RoleType.otoTeacher)
                        {
                            courseType = "OnevOne";
                            maxNumber = 10;
                        }
                        if (schoolLiveFlag == 1)
                        {
                            courseType = "SchoolLive";
                        }

                        
                        // The body nests the fields as
                        // {"classtimeInfo":{"classtimeId":"42","courseType":"Live","maxNumber":20}},
                        // with classtimeId sent as text.
                        var formatdata = new Dictionary<string, object>();
                        var formatdatakey = new Dictionary<string, object>();
                        formatdatakey.Add("classtimeId", classtime+"");
                        formatdatakey.Add("courseType", courseType);
                        formatdatakey.Add("maxNumber", maxNumber);
                        formatdata.Add("classtimeInfo", JObject.FromObject(formatdatakey));
                        string uploaddata = JObject.FromObject(formatdata)+"";
                        
                        EOResponse eoResult = eoBrowser.PostHeader(appConfig.ZjysHyglUrl + "/rooms", uploaddata);

                        // Both 200 and 201 count as success. On any other status the key and pins
                        // stay empty.
                        if (eoResult.Status == 201 || eoResult.Status == 200)
                        {
                            JObject jo = JObject.Parse(eoResult.Content);
                            sipkey = (string)jo["conferenceInfo"]["sipkey"];
                            hostPin = (string)jo["conferenceInfo"]["hostPin"];
                            guestPin = (string)jo["conferenceInfo"]["guestPin"];
                        }
                    }
                    // Non-teacher roles reach this line too, with an empty key and pins. School
                    // live ends at service type 0 in this branch.
                    serverType = realServerType;
                    if (schoolLiveFlag == 1)
                    {
                        serverType = 0;
                    }
                    
                }
                else
                {
                    // In this branch only service type 0, which school live forces, reads the
                    // existing room's key and pins by classtime and course type.
                    if (schoolLiveFlag == 1)
                    {
                        serverType = 0;
                    }
                    if (serverType == 0)
                    {
                        String courseType = "Live";
                        if (role == RoleType.otoTeacher)
                        {
                            courseType = "OnevOne";
                        }
                        if (schoolLiveFlag == 1)
                        {
                            courseType = "SchoolLive";
                        }
                        EOResponse eoResult = eoBrowser.Get(appConfig.ZjysHyglUrl + "/rooms?classtimeId=" + classtime + "&courseType=" + courseType);
                        if (eoResult.Status == 200)
                        {
                            JObject jo = JObject.Parse(eoResult.Content);
                            sipkey = (string)jo["conferenceInfo"]["sipkey"];
                            hostPin = (string)jo["conferenceInfo"]["hostPin"];
                            guestPin = (string)jo["conferenceInfo"]["guestPin"];
                        }
                    }
                    
                }
            
                

                // Entering service type 0 within 5 seconds of the last leave only shows a notice
                // and clears mutexFlag. Other service types skip this wait.
                long leaveLag = (currentTime - preLeaveRoomTime) / 10000000;
                if (serverType == 0 && leaveLag < 5)
                {
                    MessageWindowOK wn = new MessageWindowOK("您刚刚离开课堂，稍后再进入！");
                    bool? dialogResult = wn.ShowDialog();
                    if (dialogResult == true)
                    {

                    }
                    else
                    {

                    }
                    mutexFlag = false;
                }
                else
                {
                    
                    LogUtil.LogOut("liveClassWindow 1111111111  ");

                    // School live enters as the org user; otherwise the current room-manager user
                    // is used.
                    string classUserId = RoomManagerService.currentUserId;
                    if (schoolLiveFlag == 1)
                    {
                        classUserId = orgUserId;
                    }

                    // The page switch happens before the frame is shown. The LiveClassWindow is
                    // then initialized with the resolved service type, key and pins.
                    mainService.GotoClassRoomPage(sipDomain, lectureName, subject, formatTime,
                    long.Parse(loginName), long.Parse(userName), long.Parse(fileId), long.Parse(currentUserName)
                    , currentUserId, role);

                    LogUtil.LogOut("liveClassWindow 2222222222  ");

                    mutexFlag = false;
                    frameLiveClass.Visibility = System.Windows.Visibility.Visible;
                    // frameLiveClass must already hold a LiveClassWindow or this cast throws.
                    LiveClassWindow liveClassWindow = (LiveClassWindow)frameLiveClass.Content;
                    // Hiding webControl leaves the live-class frame as the visible content.
                    webControl.Visibility = Visibility.Hidden;
                
                    liveClassWindow.Init(serverType, role, sipName, classUserId
                        , schoolId, classtime,type,identity, sipkey, hostPin, guestPin, schoolLiveFlag, orgUserName);
                }
            }
        }
        private void BindBrowerEvent()  
        {
            // Arguments are read by position and cast directly, so if the page passes other types,
            // the cast throws inside the handler.
            webView.RegisterJSExtensionFunction("gotoLivePlayback", (object sender, JSExtInvokeArgs e)=>
            {
                string classTimeName = e.Arguments[0] as string;
                int classId = (int)e.Arguments[1];
                int type = (int)e.Arguments[2];
                this.gotoLivePlayback(classTimeName, classId, type);
            });
            webView.RegisterJSExtensionFunction("gotoLiveRoom", (object sender, JSExtInvokeArgs e)=>
            {
                string classTimeName = e.Arguments[0] as string;
                // The school id may arrive as text or as a number. Text is parsed, and anything
                // else is cast to int.
                string schoolIdStr = e.Arguments[1] as string;
                int schoolId = 0;
                if(schoolIdStr == null)
                {
                    schoolId = (int)e.Arguments[1];
                }
                else
                {
                    schoolId = int.Parse(schoolIdStr);
                }
                int classTime = (int)e.Arguments[2];
                int type = (int)e.Arguments[3];
                int identity = (int)e.Arguments[4];

                // JavaScript numbers arrive as double, and the start and end milliseconds are
                // truncated to long.
                double startTimeMs = (double)e.Arguments[5];

                double endTimeMs = (double)e.Arguments[6];
                long endTime = (long)endTimeMs;

                int schoolLiveFlag = 0;
                string orgUserId = "";
                string orgUserName = "";

                // With eight or fewer arguments, the call is a normal live class with empty org
                // user fields.
                if (e.Arguments.Length > 8)
                {
                    schoolLiveFlag = (int)e.Arguments[8];
                    orgUserId = (string)e.Arguments[9];
                    orgUserName = (string)e.Arguments[10];
                }

                this.gotoClassRoom(classTimeName, schoolId, classTime, type, identity, (long)startTimeMs, endTime, schoolLiveFlag, orgUserId, orgUserName);
            });
            
            webView.RegisterJSExtensionFunction("originalImportQuestions", (object sender, JSExtInvokeArgs e) =>
            {
                JSRealObject obj = (JSRealObject)e.Arguments[0];
                int classId = (int)((object[])obj.ToArray())[0];
                int gradeId = (int)((object[])obj.ToArray())[1];
                int subject = (int)((object[])obj.ToArray())[2];
                int type = (int)((object[])obj.ToArray())[3];
                long startTime = (int)((object[])obj.ToArray())[4];
                long endTime = (int)((object[])obj.ToArray())[5];
            });
            webView.RegisterJSExtensionFunction("uploadLargeFile", (object sender, JSExtInvokeArgs e) =>
            {
                // Mode 0, the default when no argument is given, accepts mp4 and avi files. Mode 1
                // adds documents and images.
                int mode = 0;
                if (e.Arguments.Length > 0)
                {
                    mode = (int)e.Arguments[0];
                }

                string fileName = "";
                System.Windows.Forms.OpenFileDialog openPicDialog = new System.Windows.Forms.OpenFileDialog();
                openPicDialog.InitialDirectory = @"C:\";
                openPicDialog.Filter = @"视频|*.mp4;*.avi";
                if (mode == 1)
                {
                    openPicDialog.Filter = @"资料|*.mp4;*.avi;*.doc;*.docx;*.pdf;*.jpg;*.jpeg;*.png;";
                }
                
                openPicDialog.RestoreDirectory = true;
                openPicDialog.FilterIndex = 1;
                if (openPicDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    fileName = openPicDialog.FileName;
                    FileInfo info = new FileInfo(fileName);
                    if(mode == 1)
                    { 
                        // 1073741824 is 2^30 bytes and 2147483648 is 2^31 bytes, so a 1.5 GiB file
                        // passes in mode 0 but is refused in mode 1.
                        if (info.Length > 1073741824)
                        {
                            var tipWindow = new MessageWindowOK("资料大小不超过1G！");
                            tipWindow.ShowDialog();
                            return;
                        }
                    }
                    else if (info.Length > 2147483648)
                    {
                        var tipWindow = new MessageWindowOK("支持mp4,avi格式，大小不超过2G！");
                        tipWindow.ShowDialog();
                        return;
                    }
                    // The page first receives the file name and byte size. The service then starts
                    // the upload with the size in MiB, so 5,242,880 bytes gives 5.0.
                    string startUploadScript = @"window.startUploadLargeFile(""" + openPicDialog.SafeFileName + @""","
                    + info.Length + ");";
                    webView.EvalScript(startUploadScript);
                    mainService.uploadLargeFile(webView,fileName, openPicDialog.SafeFileName, info.Length / 1048576.0);
                }
            });
            // 上传成功
            webView.RegisterJSExtensionFunction("clientSuccessToast", (object sender, JSExtInvokeArgs e) =>
            {
                MessageWindowToast toast = new MessageWindowToast("上传成功！");
                toast.Show();
            });

            // 上传失败
            webView.RegisterJSExtensionFunction("clientFailToast", (object sender, JSExtInvokeArgs e) =>
            {
                MessageWindowToast toast = new MessageWindowToast("上传失败！");
                toast.Show();
            });

            //判断是不是从客户端中打开【桌面端判断】
            if (appConfig.AuthUrl.Contains("solreno"))
            {
                // This function is registered only when the AuthUrl check above passes, and its
                // empty body does nothing when called.
                webView.RegisterJSExtensionFunction("isOnLineSchoolClient", (object sender, JSExtInvokeArgs e) =>
                {
                });
            }

            //web端判断web或桌面客户端
            webView.RegisterJSExtensionFunction("isCSharpClient", (object sender, JSExtInvokeArgs e) =>
            {
            });

            // Arguments 4 to 7 go through ToString before long.Parse, so both numbers and numeric
            // text work. The role passed on is always otoTeacher.
            webView.RegisterJSExtensionFunction("_gotoClassRoomPage", (object sender, JSExtInvokeArgs e) =>
            {
                //事件名称仍然使用_gotoClassRoomPage,会在桌面客户端或web端调用
                string sipDomain = e.Arguments[0] as string;

                string lectureName = e.Arguments[1] as string;

                string subject = e.Arguments[2] as string;

                string formatTime = e.Arguments[3] as string;

                long loginName = long.Parse(e.Arguments[4].ToString());

                long userName = long.Parse(e.Arguments[5].ToString());

                long fileId = long.Parse(e.Arguments[6].ToString());

                long currentUserName = long.Parse(e.Arguments[7].ToString());

                string currentUserId = e.Arguments[8].ToString();

                mainService.GotoClassRoomPage(sipDomain, lectureName, subject, formatTime, loginName, userName, fileId, currentUserName, currentUserId, RoleType.otoTeacher);  
            });

            webView.RegisterJSExtensionFunction("_showCloseClassBtn", (object sender, JSExtInvokeArgs e) =>
            {
                mainService.ShowCloseClassBtn();
            });

            webView.RegisterJSExtensionFunction("open", (object sender, JSExtInvokeArgs e) =>
            {
                // Page calls to open show a notice that the client does not support the action and
                // that it should be done in a web browser.
                var tipWindow = new MessageWindowOK("客户端不支持该操作，请你到web浏览器操作");
                bool? dialogResult = tipWindow.ShowDialog();
                if (dialogResult == true)
                {

                }
                else
                {

                }
            });

        }

        /// <summary>
        /// The steps run in the same order as in gotoClassRoom. framePlayBack must already hold a
        /// LiveClassPlayBackWindow, or the cast throws.
        /// </summary>
        public void gotoLivePlayback(string classTimeName, int classtime, int type)
        {
            mainService.GotoPlayBackPage(classTimeName);
            framePlayBack.Visibility = Visibility.Visible;
            LiveClassPlayBackWindow liveClassPlayBackWindow = (LiveClassPlayBackWindow)framePlayBack.Content;
            liveClassPlayBackWindow.Start(classtime, type);
            webControl.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Reads the Version value under the named HKLM key as text, and returns null when the key
        /// is absent.
        /// </summary>
        private string CheckFlashPlayer()
        {
            RegistryKey objRk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Macromedia\FlashPlayerPepper");
            if (objRk != null)
            {
                Object objRes = objRk.GetValue("Version");
                return objRes.ToString();
            }
            return null;
        }

        private void Demo_GotoClassRoomPage(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// Moves the window to the top-left corner and sizes it to the work area, which excludes
        /// the taskbar.
        /// </summary>
        private void ResizeWindow()
        {
            this.Left = 0;
            this.Top = 0;
            this.Height = SystemParameters.WorkArea.Height;
            this.Width = SystemParameters.WorkArea.Width;

        }

        /// <summary>
        /// Dragging with the left button held moves the application's main window.
        /// </summary>
        private void frame_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                Application.Current.MainWindow.DragMove();
        }

        /// <summary>
        /// A double-click restores the work-area size, except while the title bar source contains
        /// ClassRoomShareTitleBar.
        /// </summary>
        private void frame_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (mainModel.TitleBarSource.Contains("ClassRoomShareTitleBar"))
            {
                return;
            }
            ResizeWindow();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {

        }
         /// <summary>
         /// Live-class resources are released and VstoStarter is destroyed before the base close
         /// handling runs.
         /// </summary>
         protected override void OnClosed(EventArgs e) 
        {
            LiveClass.release();
            VstoStarter.destroy();
            base.OnClosed(e);
        } 
         
    }
}
