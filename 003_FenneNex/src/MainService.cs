/*
 * Drives navigation inside MainWindow. It swaps MainModel.TitleBarSource between title-bar XAML
 * paths, toggles the web list and live-class frames, and forwards classroom commands to
 * ClassRoomService, ClassPlayBackService or the LiveClassWindow in frameLiveClass. Init must run
 * first to store the script delegate and web view and to show the class-list title bar. The page
 * methods reach the window by casting Application.Current.MainWindow to MainWindow, so a
 * MainWindow must already be the application's main window. The static going counter keeps
 * GotoClassListPage from leaving a room twice until GotoClassRoomPage resets it.
 */
using System.ComponentModel.Composition;
using System.Windows;
using EO.WebEngine;
using EO.WebBrowser;
using System;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using FenneNex.live;

namespace FenneNex
{
    [Export]
    public class MainService
    {

        /// <summary>
        /// Script-evaluation callback stored by Init; it takes JavaScript source as a string.
        /// </summary>
        public delegate void EvalScript(string js);
        public EvalScript evalScript;
        public bool forceExit = false;

        /// <summary>
        /// Relative XAML paths assigned to TitleBarSource to choose the title bar for the class
        /// list, the live room and the playback pages.
        /// </summary>
        private static string classList = "../classList/ClassListTitleBar.xaml";
        private static string classRoom = "../classRoom/ClassRoomTitleBar.xaml";
        private static string classPlayBack = "../classPlayBack/ClassPlayBackTitleBar.xaml";
        /// <summary>
        /// Set to 0 on entering a room, 1 while GotoClassListPage is leaving it, and 2 once the
        /// views have switched; any value of 1 or more makes further leave requests return early.
        /// </summary>
        private static int going = 0;

        /// <summary>
        /// Lesson identifiers recorded by GotoClassRoomPage for the room currently shown.
        /// </summary>
        public long teacherId;

        public long courseId;

        public long lessonTimeId;

        public long classId;

        EO.WebBrowser.WebView webView;

        ClassPlayBackService _classPlayBackService;

        [Import] ClassPlayBackService classPlayBackService
        {
            get { return _classPlayBackService; }
            set { _classPlayBackService = value; }
        }

        AppConfig _appConfig; // 程序配置
        [Import] AppConfig appConfig
        {
            get { return _appConfig; }
            set { _appConfig = value; }
        }

        MainModel _mainModel;

        [Import] MainModel mainModel
        {
            get { return _mainModel; }
            set { _mainModel = value; }
        }

        ClassRoomService _classRoomService;

        [Import] ClassRoomService classRoomService
        {
            get { return _classRoomService; }
            set { _classRoomService = value; }
        }

        EOBrowser _eoBrowser;
        [Import] EOBrowser eoBrowser
        {
            get { return _eoBrowser; }
            set { _eoBrowser = value; }
        }


        public void Init(EvalScript evalScript, WebView webView)
        {
            this.evalScript = evalScript;
            this.mainModel.TitleBarSource = classList;
            this.webView = webView;
        }

        public void ShowCloseClassBtn()
        {
        }

        public void setMicStatus(int type)
        {
            this.classRoomService.setMicStatus(type);
        }

        public void setClassStatus(int type)
        {
            this.classRoomService.setClassStatus(type);
        }

        public void setTiming(string timing)
        {
            this.classRoomService.setTiming(timing);
        }

        public void GotoPlayBackPage(string courseTimeNm)
        {
            classPlayBackService.Init(courseTimeNm);
            mainModel.TitleBarSource = classPlayBack;
        }

        /// <summary>
        /// Passes display data and role to ClassRoomService, switches the title bar, stores the
        /// ids, and resets going to 0 so the next leave request is accepted.
        /// </summary>
        public void GotoClassRoomPage(string courseTimeNm, string courseName, String subjectName, String timeperiod, long teacherId, long courseId, long lessonTimeId, long classId, string status,RoleType role)
        {
            //课程直播

            classRoomService.Init(courseTimeNm, courseName, subjectName, timeperiod, status,role);
            mainModel.TitleBarSource = classRoom;

            this.teacherId = teacherId;
            this.courseId = courseId;
            this.lessonTimeId = lessonTimeId;
            this.classId = classId;
            going = 0;
        }

        public void GotoClassListPage(int type = 0)
        {
            MainWindow mainWindow = ((MainWindow)Application.Current.MainWindow);

            // Type 3 leaves playback: it restores the list view and calls Exit on the
            // LiveClassPlayBackWindow in framePlayBack, bypassing both the time guard and the
            // going counter.
            if (type == 3)
            {
                mainModel.TitleBarSource = classList;
                mainWindow.webControl.Visibility = Visibility.Visible;

                mainWindow.frameLiveClass.Visibility = Visibility.Hidden;
                ((LiveClassPlayBackWindow)mainWindow.framePlayBack.Content).Exit();
                mainWindow.framePlayBack.Visibility = Visibility.Hidden;
                return;
            }
            else
            {
                // FILETIME ticks are 100 ns, so dividing by 10 000 000 gives whole seconds since
                // MainWindow.preGotoRoomTime; for example, 4.5 s is 45 000 000 ticks, which gives
                // 4.
                long currentTime = System.DateTime.UtcNow.ToFileTimeUtc();
                long cutTime = (currentTime - MainWindow.preGotoRoomTime) / 10000000;
                // Only OpLiveType.NORMAL requests are refused within 10 seconds of entering.
                if (type == (int)OpLiveType.NORMAL)
                {
                    if (cutTime < 10)
                    {
                        MessageWindowOK messageWindowOK = new MessageWindowOK("您刚刚进入课堂，稍后再退出！");
                        messageWindowOK.ShowDialog();
                        return;
                    }
                }
                // The leave time is recorded before the going check, so a repeated request still
                // updates it.
                MainWindow.preLeaveRoomTime = currentTime;
                if (going >= 1)
                {
                    return;
                }
                going = 1;
                // Expects frameLiveClass to hold a LiveClassWindow; destroy receives the same type
                // value.
                LiveClassWindow classWindow = (LiveClassWindow)(mainWindow.frameLiveClass.Content);
                classWindow.destroy(type);
                mainModel.TitleBarSource = classList;
                mainWindow.webControl.Visibility = Visibility.Visible;
                mainWindow.frameLiveClass.Visibility = Visibility.Hidden;
                //刷新班课列表
                going = 2;

                // The list is refreshed through the page's JavaScript. School-live lessons call
                // refreshClassList('zhibo') inside the iframe, the largeTeacher, smallTeacher and
                // largeAssistant roles call it on the window with 'zhibo', and every other role
                // uses 'yvy'.
                if (classWindow.currentLiveClass.schoolLiveFlag == 1)
                {
                    EOBrowser.wrapEvalScript(mainWindow.webView, "window.document.getElementById('iframe').contentWindow.refreshClassList('zhibo');");
                    return;
                }
                if (classWindow.currentLiveClass.roleType == RoleType.largeTeacher
                    || classWindow.currentLiveClass.roleType == RoleType.smallTeacher
                    || classWindow.currentLiveClass.roleType == RoleType.largeAssistant)
                {
                    EOBrowser.wrapEvalScript(mainWindow.webView, "window.refreshClassList('zhibo');");
                    return;
                }
                EOBrowser.wrapEvalScript(mainWindow.webView, "window.refreshClassList('yvy');");

            }
        }

        public void CloseScreenShare()
        {
            MainWindow mainWindow = ((MainWindow)Application.Current.MainWindow);
            int type = 0;
            if (type == 0)
            {
                LiveClassWindow classWindow = (LiveClassWindow)(mainWindow.frameLiveClass.Content);
                // After the live class window ends screen sharing, the classroom title bar is
                // restored.
                classWindow.CloseScreenShare();
            }
            mainModel.TitleBarSource = classRoom;

        }

        public void CloseClass()
        {
            MainWindow mainWindow = ((MainWindow)Application.Current.MainWindow);
            LiveClassWindow classWindow = (LiveClassWindow)(mainWindow.frameLiveClass.Content);
            classWindow.CloseClass();
        }

        public void ExitClass()
        {
            // Routes through GotoClassListPage with the CLASSLIST type, so it shares the going
            // guard.
            this.GotoClassListPage((int)OpLiveType.CLASSLIST);
        }


        public void StartClass(int level)
        {
            MainWindow mainWindow = ((MainWindow)Application.Current.MainWindow);
            LiveClassWindow classWindow = (LiveClassWindow)(mainWindow.frameLiveClass.Content);
            classWindow.Start(level);
        }

        public void OpenSetting()
        {
            MainWindow mainWindow = ((MainWindow)Application.Current.MainWindow);
            LiveClassWindow classWindow = (LiveClassWindow)(mainWindow.frameLiveClass.Content);
            classWindow.OpenSetting();
        }

        public void openScreeShareWindowTitle()
        {
            // The screen-share title bar path is given inline; closeScreeShareWindowTitle switches
            // back to the classroom one.
            mainModel.TitleBarSource = "../classRoomShare/ClassRoomShareTitleBar.xaml";
        }

        public void closeScreeShareWindowTitle()
        {
            mainModel.TitleBarSource = classRoom;
        }

        /*
         * 上传除照片和视频以外的软件到阿里云服务器
         */
        public String uploadLargeFile(EO.WebBrowser.WebView webview, String fileUrl, String fileName, double fileSize)
        {
            // Passes the injected EOBrowser and the caller's web view to
            // LargeFileOssUtil.PutObject and returns its string result unchanged.
            return FenneNex.live.LargeFileOssUtil.PutObject(eoBrowser, webview, fileUrl, fileName, fileSize);
        }
    }
}
