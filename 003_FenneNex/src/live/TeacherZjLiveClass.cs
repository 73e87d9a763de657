/*
 * Teacher-side hooks for the classroom window that add a second web view, auxVd, for camera video
 * and screen sharing, plus the JS functions the base page calls to switch between slides, camera
 * and screen share. afterInitPanel creates and hosts the auxVd control, and Init then points that
 * control at the local main_auxVd.html page, so Init needs the control to exist first.
 * afterInitWebJs registers the handlers. Switching to slides starts image capture and leaves the
 * video room. Switching to camera or screen share stops capture and joins through the auxVd page,
 * and checkOpTime allows one such switch per 20 seconds.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using EO.WebBrowser;
using EO.WinForm;

namespace FenneNex.live
{
    public class TeacherZjLiveClass : TeacherDelegateLiveClass
    {
        
        /// <summary>
        /// All shared state lives on the wrapped TeacherLiveClass. The parameterless constructor
        /// leaves this field null, so the hooks need the other constructor.
        /// </summary>
        private TeacherLiveClass baseLiveClass;
        /// <summary>
        /// UTC file-time ticks of the last switch that checkOpTime accepted. It starts at 0, so the
        /// first switch is always accepted.
        /// </summary>
        private long preTime = 0;
  

        public TeacherZjLiveClass(TeacherLiveClass baseLiveClass) {
   
            this.baseLiveClass = baseLiveClass;
           
        }
        public TeacherZjLiveClass()
        {
        }

        override public void Init()
        {

            string path = AppDomain.CurrentDomain.BaseDirectory;
           
     

            // One-to-one teachers load the page with closeButton=0 and every other role with
            // closeButton=1; currentRole=8 is the same for both.
            if (baseLiveClass.roleType == RoleType.otoTeacher)
            {
                baseLiveClass.auxVdWebControl.WebView.Url = @"file://" + path + "//view//main_auxVd.html?currentRole=8&closeButton=0";
            }
            else
            {
                baseLiveClass.auxVdWebControl.WebView.Url = @"file://" + path + "//view//main_auxVd.html?currentRole=8&closeButton=1";
        
            }
        
           
         }

        override public void preInitPanel()
        {

          
        }

        public override void afterInitPanel()
        {

           
            baseLiveClass.auxVdWebControl = new WebControl();
            baseLiveClass.auxVdWebControl.Location = new System.Drawing.Point(-1, -3);
            baseLiveClass.auxVdWebControl.Name = "webBrowser3";
      
            // The control is sized to the main grid and vdMainContent gets the same size, so the
            // video area covers the slide area.
            baseLiveClass.auxVdWebControl.Size = new System.Drawing.Size(baseLiveClass.mainGridWidth, baseLiveClass.mainGridHeight);
       
            WebView view = new EO.WebBrowser.WebView();
            baseLiveClass.auxVdWebControl.WebView = view;
            EOBrowser.InitLiveEvent(baseLiveClass.auxVdWebControl.WebView, "", BrowserType.CLASSROOM);
            
            // The WinForms browser control is placed in the WPF panel through a WindowsFormsHost.
            WindowsFormsHost host = new WindowsFormsHost();
            host.Child = baseLiveClass.auxVdWebControl;
            baseLiveClass.parentWindow.vdMainContent.Width = baseLiveClass.mainGridWidth;
            baseLiveClass.parentWindow.vdMainContent.Height = baseLiveClass.mainGridHeight;
            baseLiveClass.parentWindow.vdMainContent.Children.Add(host);
        
            // Both panels start hidden, and the handlers below show or hide vdMainContent when the
            // teacher switches.
            baseLiveClass.parentWindow.vdMainContent.Visibility = System.Windows.Visibility.Hidden;
            baseLiveClass.parentWindow.webMainContent.Visibility = System.Windows.Visibility.Hidden;


        }

        /// <summary>
        /// Converts any value to a string and then to a quoted, escaped JS string literal; a null
        /// value becomes an empty string literal.
        /// </summary>
        private static string jsString(object value)
        {
            return JsonConvert.ToString(Convert.ToString(value));
        }

        /// <summary>
        /// Returns false when fewer than 20 seconds have passed since the last accepted call. Only
        /// an accepted call moves preTime, so rejected attempts do not extend the wait. For
        /// example, ticks 100,000,000 apart give 100,000,000 / 10,000,000 = 10 seconds, which is
        /// rejected. With type 0 a message dialog is shown; any other type fails silently.
        /// </summary>
        private bool checkOpTime(int type = 0) {

            long curTimestamp = System.DateTime.UtcNow.ToFileTimeUtc();

            long second =  (curTimestamp - preTime) / 10000000;
            LogUtil.LogOut(" checkOpTime  " + second);
            if (second < 20)
            {
                if (type == 0) {
                    MessageWindowOK msgWindow = new MessageWindowOK("频繁操作屏幕共享，请稍候！");
                    msgWindow.ShowDialog();
                }
                return false;
            }
            else {
                preTime = curTimestamp;
                return true;
            }
        }

        /// <summary>
        /// Registers the functions the pages call by name; each handler runs when a page invokes
        /// it.
        /// </summary>
        public override void afterInitWebJs()
        {

            baseLiveClass.baseWebControl.WebView.RegisterJSExtensionFunction("switchRemoteMicrophone", (sender, e) =>
            {
                string userId = (e.Arguments[0] as string);
                int flag = Convert.ToInt32(e.Arguments[1]);
                string account = (userId == null ? "" : userId);
                LogUtil.LogOut("switchRemoteMicrophone  " + account + flag);
                // A flag of 1 sends closeMic and any other value sends openMic; a null user id is
                // sent as an empty account.
                if (flag == 1)
                {
                    baseLiveClass.iLiveSendMsg(account, "closeMic", "", "");
                }
                else
                {
                    baseLiveClass.iLiveSendMsg(account, "openMic", "", "");
                }
                
            });

            baseLiveClass.baseWebControl.WebView.RegisterJSExtensionFunction("selectPpt", (sender, e) =>
           {

               baseLiveClass.vdSwitchZJService.restoreVd();
               LogUtil.LogOut(" selectPptStart  T " + DateTime.Now + " " + DateTime.Now.Millisecond);
               // Switching from video back to slides: when the video panel is showing, image
               // capture starts, the panel is hidden, the page leaves the room, and after a short
               // pause the page is reloaded.
               if (baseLiveClass.roleType != RoleType.student && baseLiveClass.parentWindow.vdMainContent.Visibility == System.Windows.Visibility.Visible) {
                   baseLiveClass.captureScreenService.start(1);
                   baseLiveClass.parentWindow.vdMainContent.Visibility = System.Windows.Visibility.Hidden;
                   EOBrowser.wrapEvalScript(baseLiveClass.auxVdWebControl.WebView, "window.exitRoom()");
                   System.Threading.Thread.Sleep(10);
                   baseLiveClass.auxVdWebControl.WebView.Reload();
               }
               // The first argument is the slide path. An optional second argument is the slide
               // index, which defaults to 0.
               string switchResult = (e.Arguments[0] as string);
               int pptIndex = 0;
               if (e.Arguments.Length > 1)
               {
                   pptIndex = Convert.ToInt32(e.Arguments[1]);
               }
               // A fixed first-slide file name is removed before the checks. Only paths containing
               // baseInit.png or blankBoard lead to a switchPPT call; anything else stops here.
               string final = switchResult.Replace("幻灯片1.JPG", "");
               final = final.Trim();
               //切换PPT
               if (final.Contains("baseInit.png"))
               {
                   EOBrowser.wrapEvalScript(baseLiveClass.baseWebControl.WebView, "window.clearActiveBorder();");
                   System.Threading.Thread.Sleep(10);
                   // With serviceType 0, switchPPT is sent to the base page, and otherwise to the
                   // main page; blankBoard passes an empty path.
                   if (baseLiveClass.serviceType == 0)
                   {
                        EOBrowser.wrapEvalScript(baseLiveClass.baseWebControl.WebView, "window.switchPPT(\"baseInit.png\","+0+","+pptIndex+")");
                   }
                   else {
                        EOBrowser.wrapEvalScript(baseLiveClass.webMainControl.WebView, "window.switchPPT(\"baseInit.png\"," + 0 + "," + pptIndex + ")");

                   }
               }
               else if (final.Contains("blankBoard"))
               {
                   if (baseLiveClass.serviceType == 0)
                   {
                        EOBrowser.wrapEvalScript(baseLiveClass.baseWebControl.WebView, "window.switchPPT(\"\"," + 0 + "," + pptIndex + ")");
                   }
                   else
                   {
                        EOBrowser.wrapEvalScript(baseLiveClass.webMainControl.WebView, "window.switchPPT(\"\"," + 0 + "," + pptIndex + ")");

                   }

               }
           });

            baseLiveClass.baseWebControl.WebView.RegisterJSExtensionFunction("capture", (sender, e) =>
            {

                System.Drawing.Bitmap map = new System.Drawing.Bitmap(baseLiveClass.webMainControl.Width, baseLiveClass.webMainControl.Height);
                System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(map);
                System.Drawing.Point p = baseLiveClass.webMainControl.PointToScreen(new System.Drawing.Point(0, 0));
                // Records the main control's current screen position in the capture service
                // through update.
                baseLiveClass.captureScreenService.update(p);
                g.Dispose();
                map.Dispose();
            });

            baseLiveClass.baseWebControl.WebView.RegisterJSExtensionFunction("notifyRemote", (sender, e) =>
            {
                // Sends openscreen when a screen share has been opened or image capture is
                // running. The same handler is registered on both pages, so either page can
                // trigger it.
                if (baseLiveClass.shareFlag == 1 || !baseLiveClass.captureScreenService.stopFlag) {
                    baseLiveClass.iLiveSendMsg("openscreen", "", "");
                }

            });

            baseLiveClass.auxVdWebControl.WebView.RegisterJSExtensionFunction("notifyRemote", (sender, e) =>
            {
                if (baseLiveClass.shareFlag == 1 || !baseLiveClass.captureScreenService.stopFlag)
                {
                    baseLiveClass.iLiveSendMsg("openscreen", "", "");
                }

            });

            baseLiveClass.baseWebControl.WebView.RegisterJSExtensionFunction("addAimCamera", (sender, e) =>
            {
                // The rate limit applies before any state changes, so a rejected switch leaves
                // both panels and capture as they were.
                if (!checkOpTime()) {
                    return;
                }
                baseLiveClass.vdSwitchZJService.restoreVd();
                // Stopping capture also tells the base page to stop and sends closescreen before
                // the video panel is shown.
                baseLiveClass.captureScreenService.stop();
                baseLiveClass.parentWindow.webMainContent.Visibility = System.Windows.Visibility.Hidden;


                baseLiveClass.parentWindow.vdMainContent.Visibility = System.Windows.Visibility.Visible;
                LogUtil.LogOut(" auxVdWebControl ZJLoadInitComplete addAimCamera ");
                // The string values go through jsString. selfUserId, reloadFlag and definition are
                // inserted unquoted, so they must print as valid JS values.
                EOBrowser.wrapEvalScript(baseLiveClass.auxVdWebControl.WebView, "window.initService(" + jsString(baseLiveClass.appConfig.ZjysMcuHost) + ", " + jsString(baseLiveClass.zijingRoomId) + ", " + jsString(baseLiveClass.hostPin) + ", " + jsString(baseLiveClass.guestPin) + ", " + jsString(baseLiveClass.selfNickName) + "," + baseLiveClass.selfUserId + "," + baseLiveClass.reloadFlag + "," + jsString(baseLiveClass.currentRtmpName) + "," + baseLiveClass.definition + ")");

            });

            baseLiveClass.baseWebControl.WebView.RegisterJSExtensionFunction("openScreenShare", (sender, e) =>
            {
                if (!checkOpTime())
                {
                    return;
                }
                baseLiveClass.vdSwitchZJService.restoreVd();
                // shareFlag is raised before the class-status check and lowered again below when
                // the class has not started, so it stays 1 only after a share that went ahead.
                if (baseLiveClass.shareFlag == 0)
                {
                    baseLiveClass.shareFlag = 1;
                }

                if (baseLiveClass.classStatus == 0)
                {
                    // When the class has not started, teachers are told either that the class has
                    // not begun or that it is still initialising, depending on serviceClassStatus;
                    // other roles are told the lead teacher has not joined.
                    if (baseLiveClass.roleType == RoleType.smallTeacher || baseLiveClass.roleType == RoleType.largeTeacher|| baseLiveClass.roleType == RoleType.otoTeacher)
                    {
                        if (baseLiveClass.serviceClassStatus == 0)
                        {
                            MessageWindowOK msgWindow = new MessageWindowOK("课堂未开始，请点击上课按钮！");
                            msgWindow.ShowDialog();
                        }
                        else {
                            MessageWindowOK msgWindow = new MessageWindowOK("课堂初始化中，请稍等再操作！");
                            msgWindow.ShowDialog();

                        }
                    }
                    else
                    {
                        MessageWindowOK msgWindow = new MessageWindowOK("主讲老师未进入课堂，请等老师进入后再操作！");
                        msgWindow.ShowDialog();

                    }
                  

                    baseLiveClass.shareFlag = 0;
                    return;
                }
                System.Threading.Thread.Sleep(10);

                EOBrowser.wrapEvalScript(baseLiveClass.baseWebControl.WebView, "window.switchScreenShareOn()");
                System.Threading.Thread.Sleep(10);
                // Slide capture stops before the share starts, so the base page does not receive
                // captured frames and the shared screen at the same time.
                baseLiveClass.captureScreenService.stop();
                // For large and small class teachers, a camera view that is still visible is
                // closed and its page reloaded before that page joins to share, so the reload
                // does not end the share.
                if (baseLiveClass.roleType == RoleType.largeTeacher || baseLiveClass.roleType == RoleType.smallTeacher)
                {
                    if (baseLiveClass.parentWindow.vdMainContent.Visibility == System.Windows.Visibility.Visible)
                    {
                        baseLiveClass.parentWindow.vdMainContent.Visibility = System.Windows.Visibility.Hidden;
                        EOBrowser.wrapEvalScript(baseLiveClass.auxVdWebControl.WebView, "window.exitRoom()");
                        System.Threading.Thread.Sleep(10);
                        baseLiveClass.auxVdWebControl.WebView.Reload();
                        
                    }
                }
                // Waits for the reload and the page switch to settle before the auxVd page is
                // asked to share.
                System.Threading.Thread.Sleep(500);

                // One-to-one teachers call openScreenShareJS directly on the auxVd page. The other
                // roles go through initService with the same arguments as addAimCamera.
                if (baseLiveClass.roleType == RoleType.otoTeacher)
                {
                    System.Threading.Thread.Sleep(30);

                    EOBrowser.wrapEvalScript(baseLiveClass.auxVdWebControl.WebView, "window.openScreenShareJS()");
                  
                }
                else {
                    LogUtil.LogOut(" auxVdWebControl openShare ");
                    EOBrowser.wrapEvalScript(baseLiveClass.auxVdWebControl.WebView, "window.initService(" + jsString(baseLiveClass.appConfig.ZjysMcuHost) + ", " + jsString(baseLiveClass.zijingRoomId) + ", " + jsString(baseLiveClass.hostPin) + ", " + jsString(baseLiveClass.guestPin) + ", " + jsString(baseLiveClass.selfNickName) + "," + baseLiveClass.selfUserId + "," + baseLiveClass.reloadFlag + "," + jsString(baseLiveClass.currentRtmpName) + "," + baseLiveClass.definition + ")");
                }
                // The room manager is told a screen share is open after the page has been asked to
                // start it.
                baseLiveClass.roomManagerService.openScreen();
                
              
            });
           

        }

    }

  

}
