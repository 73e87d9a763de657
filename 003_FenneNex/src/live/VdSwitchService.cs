/*
 * Moves video panels, a local camera preview and web content on and off the main display area of a
 * live class window, and keeps the screen-share target in step. Double-clicks, JS calls from the
 * embedded web view and peer commands through onVdSwitchNotify update shared fields that record
 * which panel is shown and its home container, then notify peers with liveClass.iLiveSendMsg.
 * Camera swaps run in two halves: a handler records vdMainStatus and cameraSwitchType, usually
 * with operateStatus locked, and calls closeCamera; onBussinessSdkCallback types 14 and 13 read
 * that pair to reopen cameras, notify peers and unlock. nextOpenHwnd carries the next share window
 * to the type 12 callback and the checkOpenShare timer.
 */
using AForge.Controls;
using AForge.Video.DirectShow;
using EO.WebBrowser;
using System;
using System.Collections.Generic;
using System.Text;
using System.Timers;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.Integration;

using System.IO;
using System.Drawing;

namespace FenneNex.live
{
    public class VdSwitchService
    {
        /// <summary>
        /// Passed in by the constructor and never replaced; every panel, dictionary, role, flag,
        /// camera and web view used below is reached through it.
        /// </summary>
        private LiveClass liveClass;

        /// <summary>
        /// Polls every 100 ms with AutoReset on, and runs checkOpenShare on a thread-pool thread
        /// because no SynchronizingObject is set. It is created disabled. The type 12 callback
        /// turns it on; the type 11 callback with code 0, or checkOpenShare after a long run of
        /// frameless ticks, turns it off.
        /// </summary>
        public System.Timers.Timer checkOpenShareTimer;

        /// <summary>
        /// Throttles main-display switches to one per 2500 ms. It returns true and records the time
        /// only when the gap since the last accepted call is long enough, so refused calls do not
        /// push the window forward. Type 0, the default, also shows a blocking warning dialog; any
        /// other type refuses silently.
        /// </summary>
        private bool checkOpTime(int type = 0)
        {
            long preOpTime = DateTime.UtcNow.ToFileTimeUtc();
            // ToFileTimeUtc counts 100-nanosecond ticks, so dividing by 10000 gives milliseconds.
            // Example: after an accepted call at tick T, a call at T + 12,000,000 gives 1200 ms,
            // below 2500, and is refused; one at T + 30,000,000 gives 3000 ms and passes. While
            // preTime is 0 the first call always passes.
            long gapTime = (preOpTime - preTime) / 10000;

            if (gapTime < 2500)
            {
                if (type == 0)
                {
                    MessageWindowOK messageTips = new MessageWindowOK("频繁切换主屏区域，稍候！");
                    messageTips.ShowDialog();
                }

                return false;
            }
            else
            {
                preTime = preOpTime;
                return true;
            }
        }


        /// <summary>
        /// Tick count of the last call checkOpTime accepted; 0 until the first one.
        /// </summary>
        private long preTime = 0;

        /// <summary>
        /// openAuxCamera sets auxVd, the one-to-one teacher double-click handlers set teacherAuxVd
        /// or teacherMainVd, and the student-side peer commands set studentAuxVd; type 13 branches
        /// return it to init. Together with cameraSwitchType it selects the branch the type 14 and
        /// 13 callbacks take, and removePanelFromMainContent reads it to know what to undo.
        /// </summary>
        protected VdMainStatus vdMainStatus = VdMainStatus.init;

        /// <summary>
        /// Lock against overlapping switches: every double-click handler and openAuxCamera return
        /// at once while it is start. Handlers that finish synchronously set it back to close
        /// themselves; those that wait on a camera reopen leave it at start until a type 13 branch
        /// sets close.
        /// </summary>
        protected OperateStatus operateStatus = OperateStatus.init;

        /// <summary>
        /// Home container of currentMainVdPanel; the remove methods put the panel back into it and
        /// reset its status.
        /// </summary>
        protected VdPanelContainer currentVdPanelContainer = null;

        /// <summary>
        /// In the teacher and viewer paths this is the panel on the main display. In the one-to-one
        /// swap paths it can instead be the panel lodged in another panel's thumbnail slot while
        /// currentMainAimVdPanel is on the main display; the remove methods return both to their
        /// homes. The remove methods never clear it, so callers do.
        /// </summary>
        protected Panel currentMainVdPanel = null;

        protected VdPanelContainer currentMainAimVdParentContainer = null;

        /// <summary>
        /// Panel moved to the main display by a one-to-one swap, with its home container in the
        /// field above. It is non-null only while such a swap is in place; the remove and swap-back
        /// paths return it at thumbnail size and clear it.
        /// </summary>
        protected Panel currentMainAimVdPanel = null;

        public String dir = System.AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// Window handle the next screen share should capture. The type 12 callback and
        /// checkOpenShare act only while it is non-zero. Several handlers clear it before switching
        /// so the share is not reopened on an old window, and the type 11 callback with code 0
        /// clears it.
        /// </summary>
        public IntPtr nextOpenHwnd = IntPtr.Zero;
        /// <summary>
        /// Handle of webMainControl, captured when selectPpt switches to slides; checkOpenShare
        /// compares nextOpenHwnd with it to pick the relay that waits for the web content to load.
        /// </summary>
        protected IntPtr webMainControlHandle = IntPtr.Zero;
        /// <summary>
        /// Consecutive checkOpenShare ticks without camera frames; reset to 0 when frames arrive or
        /// when polling gives up.
        /// </summary>
        private int waitTimeCnt = 0;
        /// <summary>
        /// Records which swap step closeCamera was last called for. The type 14 and 13 branches
        /// match on it together with vdMainStatus, and several type 13 branches reset it to 0.
        /// </summary>
        private int cameraSwitchType = 0;

        /// <summary>
        /// The timer is configured but left disabled; nothing polls until a type 12 callback
        /// enables it.
        /// </summary>
        public VdSwitchService(LiveClass _liveClass)
        {
            this.liveClass = _liveClass;

            this.checkOpenShareTimer = new System.Timers.Timer(100);
            this.checkOpenShareTimer.Elapsed += checkOpenShare;
            this.checkOpenShareTimer.AutoReset = true;
        }

        /// <summary>
        /// Broadcasts a close status only when the auxiliary camera view is on the main display and
        /// its container reports cameraCloseStatus 1; peers handle it in the broadVdStatus branch
        /// of onVdSwitchNotify. The return value is always the empty string.
        /// </summary>
        public String getVdStatus()
        {
            if (this.currentVdPanelContainer != null)
            {
                if (vdMainStatus == VdMainStatus.auxVd && this.currentVdPanelContainer.cameraCloseStatus == 1)
                {
                    this.liveClass.iLiveSendMsg("broadVdStatus", "", "close");
                }
            }
            return "";
        }

        /// <summary>
        /// Each tick does nothing unless nextOpenHwnd is set. A web-control target asks the page to
        /// relay to relayOpenScreenShareWin. When the capture device exists its frame count
        /// decides: frames present reset the counter and relay to relayOpenScreenShare, which
        /// initPptWebJs maps to liveService.openScreenShare(nextOpenHwnd). Both checks run on every
        /// tick, so a relay can repeat every 100 ms until the type 11 callback or the type 12 frame
        /// path clears nextOpenHwnd.
        /// </summary>
        public void checkOpenShare(System.Object source, ElapsedEventArgs e)
        {
            if (nextOpenHwnd != IntPtr.Zero)
            {
                if (nextOpenHwnd == webMainControlHandle)
                {
                    EOBrowser.wrapEvalScript(this.liveClass.baseWebControl.WebView, "window.relayOpenScreenShareWin()");
                }

                if (this.liveClass.cam != null)
                {
                    int framesReceived = this.liveClass.cam.FramesReceived;
                    waitTimeCnt++;
                    LogUtil.LogOut("checkOpenShare cam.FramesReceived  " + framesReceived);
                    if (this.liveClass.cam != null && framesReceived > 0)
                    {
                        waitTimeCnt = 0;
                        EOBrowser.wrapEvalScript(this.liveClass.baseWebControl.WebView, "window.relayOpenScreenShare()");
                    }
                    // After 31 ticks in a row with no frames, about 3.1 s at 100 ms, polling stops
                    // and the failure is logged; nextOpenHwnd is left as it is.
                    if (waitTimeCnt > 30)
                    {
                        checkOpenShareTimer.Enabled = false;
                        LogUtil.LogOut("Error checkOpenShare cam.FramesReceived  " + framesReceived);
                        waitTimeCnt = 0;
                    }

                }
            }

        }

        /// <summary>
        /// Prepares a screen share started from the UI. It refuses while classStatus is 0, picking
        /// the message by role and serviceClassStatus, and also refuses when throttled. Otherwise a
        /// video panel on the main display is sent home and peers are told with mainwindowVdClose,
        /// then the current share is closed and the web page is told to switch sharing on.
        /// </summary>
        public void openScreenShare()
        {

            if (this.liveClass.classStatus == 0)
            {
                if (this.liveClass.roleType == RoleType.smallTeacher || this.liveClass.roleType == RoleType.largeTeacher || this.liveClass.roleType == RoleType.otoTeacher)
                {
                    if (this.liveClass.serviceClassStatus == 0)
                    {
                        MessageWindowOK messageTips = new MessageWindowOK("课堂未开始，请点击上课按钮！");
                        messageTips.ShowDialog();
                    }
                    else
                    {
                        MessageWindowOK messageTips = new MessageWindowOK("课堂初始化中，请稍等再操作！");
                        messageTips.ShowDialog();
                    }

                }
                else
                {
                    MessageWindowOK messageTips = new MessageWindowOK("主讲老师未进入课堂，请等老师进入后再操作！");
                    messageTips.ShowDialog();
                }
                // Each refusal resets shareFlag to 0, so the type 12 start and end branches, which
                // test it for 1 and 2, do not act on a request that never started.
                this.liveClass.shareFlag = 0;
                return;
            }

            // A throttled call shows the frequent-switch warning; if the auxiliary camera ID is
            // also empty, a second dialog about the device follows.
            if (!checkOpTime())
            {
                this.liveClass.shareFlag = 0;
                if (this.liveClass.deviceService.aimCameraId == "")
                {
                    MessageWindowOK messageTips = new MessageWindowOK("辅助摄像头未发现，请检查一下设备，可以通过设置画面的重置设备操作取得最新的设备！");
                    messageTips.ShowDialog();
                }
                return;
            }

            // The teardown runs only for the three teacher roles. removePanelFromMainContent must
            // run while currentMainVdPanel is still set, because it uses that field to put the
            // panel back, and the user ID for the peer message is read before the field is
            // cleared. webMainContent is shown last, since the remove step can hide it.
            if (this.liveClass.parentWindow.vdMainContent.Visibility == Visibility.Visible && this.currentMainVdPanel != null)
            {
                if (this.liveClass.roleType == RoleType.smallTeacher || this.liveClass.roleType == RoleType.largeTeacher)
                {
                    removePanelFromMainContent();
                    this.liveClass.parentWindow.vdMainContent.Children.Clear();
                    this.liveClass.parentWindow.vdMainContent.Visibility = Visibility.Hidden;
                    closeMainContentButton();
                    this.liveClass.parentWindow.webMainContent.Visibility = Visibility.Visible;
                    String targetUserIdMainVd = this.liveClass.userIdpanelDic[this.currentMainVdPanel];
                    this.liveClass.iLiveSendMsg("mainwindowVdClose", "", targetUserIdMainVd);
                    this.currentMainVdPanel = null;
                }
                if (this.liveClass.roleType == RoleType.otoTeacher)
                {
                    removePanelFromMainContent();
                    this.liveClass.parentWindow.vdMainContent.Children.Clear();
                    this.liveClass.parentWindow.vdMainContent.Visibility = Visibility.Hidden;
                    closeMainContentButton();
                    this.liveClass.parentWindow.webMainContent.Visibility = Visibility.Visible;
                    String targetUserIdMainVd = this.liveClass.userIdpanelDic[this.currentMainVdPanel];
                    this.liveClass.iLiveSendMsg("mainwindowVdClose", "", targetUserIdMainVd);
                    this.currentMainVdPanel = null;
                }
            }

            this.liveClass.liveService.closeScreenShare();
            EOBrowser.wrapEvalScript(this.liveClass.baseWebControl.WebView, "window.switchScreenShareOn()");
        }
        /// <summary>
        /// Puts the teacher's auxiliary camera on the main display. After the class, silent
        /// throttle, device and lock checks, it drops any share target, returns the current main
        /// panel, parks largeSmallVdPanel in the chosen panel's container and shows that panel on
        /// the main display. It ends by recording auxVd with cameraSwitchType 3 and closing the
        /// camera; the type 14 branch for that pair opens the auxiliary camera and the local
        /// preview, and the type 13 branch sends mainAuxVdOpenNew and releases the lock.
        /// </summary>
        public void openAuxCamera()
        {
            if (this.liveClass.classStatus == 0)
            {
                if (this.liveClass.roleType == RoleType.smallTeacher || this.liveClass.roleType == RoleType.largeTeacher || this.liveClass.roleType == RoleType.otoTeacher)
                {
                    if (this.liveClass.serviceClassStatus == 0)
                    {
                        MessageWindowOK messageTips = new MessageWindowOK("课堂未开始，请点击上课按钮！");
                        messageTips.ShowDialog();
                    }
                    else
                    {
                        MessageWindowOK messageTips = new MessageWindowOK("课堂初始化中，请稍等再操作！");
                        messageTips.ShowDialog();
                    }

                }
                else
                {
                    MessageWindowOK messageTips = new MessageWindowOK("主讲老师未进入课堂，请等老师进入后再操作！");
                    messageTips.ShowDialog();
                }
                return;
            }

            // Type 1 makes a throttled call return without the warning dialog.
            if (!checkOpTime(1))
            {
                return;
            }

            if (this.liveClass.deviceService.aimCameraId == "")
            {
                MessageWindowOK messageTips = new MessageWindowOK("辅助摄像头未发现，请检查一下设备！");
                messageTips.ShowDialog();
            }
            else
            {
                // 锁定操作
                if (this.operateStatus == OperateStatus.start)
                {
                    return;
                }

                // Clearing the target before closing the share keeps the type 12 callback and
                // checkOpenShare from reopening it on the old window; the type 14 step for this
                // swap later points it at the local preview.
                nextOpenHwnd = IntPtr.Zero;
                this.liveClass.liveService.closeScreenShare();
                EOBrowser.wrapEvalScript(this.liveClass.baseWebControl.WebView, "window.clearActiveBorder();");

                // Taken here and released only in the type 13 branch for auxVd with
                // cameraSwitchType 3; until then every switch handler returns at once.
                this.operateStatus = OperateStatus.start;
                removePanelFromMainContent();
                Panel toPanel = null;
                // The large teacher uses vdPanel1 with the preview at normal thumbnail size and
                // the small teacher vdPanel7 with the big size; toPanel is assigned only for these
                // two roles.
                if (this.liveClass.roleType == RoleType.largeTeacher)
                {
                    toPanel = this.liveClass.vdPanel1;
                    this.liveClass.localSmallVideoPlayer.Width = this.liveClass.vdPanelWidth;
                    this.liveClass.localSmallVideoPlayer.Height = this.liveClass.vdPanelHeight;
                }
                else if (this.liveClass.roleType == RoleType.smallTeacher)
                {
                    toPanel = this.liveClass.vdPanel7;
                    this.liveClass.localSmallVideoPlayer.Width = this.liveClass.vdPanelBigWidth;
                    this.liveClass.localSmallVideoPlayer.Height = this.liveClass.vdPanelBigHeight;
                }

                this.currentVdPanelContainer = (VdPanelContainer)toPanel.Parent;
                this.currentMainVdPanel = toPanel;
                this.currentVdPanelContainer.Controls.Add(this.liveClass.largeSmallVdPanel);
                this.currentVdPanelContainer.modifyLocalPlayerStatus();

                addPanelToMainContent(toPanel);
                this.vdMainStatus = VdMainStatus.auxVd;
                cameraSwitchType = 3;
                this.liveClass.liveService.closeCamera();
            }
        }

        /// <summary>
        /// Registers three native functions the web page can call. The two relays open the share on
        /// whatever nextOpenHwnd holds when they run, and the Win variant does so only once
        /// webMainContent has loaded. selectPpt switches the main display back to web content when
        /// a video is there and tells webMainControl which slides to show.
        /// </summary>
        public void initPptWebJs()
        {
            //增加客户端调用内置ppt
            this.liveClass.baseWebControl.WebView.RegisterJSExtensionFunction(
                    "relayOpenScreenShare",
                    new JSExtInvokeHandler(delegate (object sender, JSExtInvokeArgs e)
                    {
                        this.liveClass.liveService.openScreenShare(nextOpenHwnd);
                    }));

            this.liveClass.baseWebControl.WebView.RegisterJSExtensionFunction(
                 "relayOpenScreenShareWin",
                 new JSExtInvokeHandler(delegate (object sender, JSExtInvokeArgs e)
                 {
                     if (this.liveClass.parentWindow.webMainContent.IsLoaded)
                     {
                         this.liveClass.liveService.openScreenShare(nextOpenHwnd);
                     }

                 }));

            this.liveClass.baseWebControl.WebView.RegisterJSExtensionFunction(
                "selectPpt",
                new JSExtInvokeHandler(delegate (object sender, JSExtInvokeArgs e)
                {
                    LogUtil.LogOut(" selectPptStart  T " + DateTime.Now + " " + DateTime.Now.Millisecond);
                    // Argument 0 is the path of the first slide image; cutting the file name off
                    // leaves the slide folder. Argument 1 is optional and defaults to 0.
                    string target = e.Arguments[0] as string;
                    int eoWeb = 0;
                    if (e.Arguments.Length > 1)
                    {
                        eoWeb = Convert.ToInt32(e.Arguments[1]);
                    }


                    // Example: a target of C:\lesson\幻灯片1.JPG becomes C:\lesson\, the folder
                    // Directory.GetFiles scans below. Paths naming baseInit.png or blankBoard keep
                    // their text and select the special cases further down.
                    string fileDir = target.Replace("幻灯片1.JPG", "");
                    fileDir = fileDir.Trim();

                    if (this.liveClass.parentWindow.vdMainContent.Visibility == Visibility.Visible && this.currentMainVdPanel != null)
                    {
                        // Selecting the baseInit background skips the throttle, so it is never
                        // refused for coming too soon; any other selection made while a video is
                        // on the main display must pass checkOpTime with its warning.
                        if (!fileDir.Contains("baseInit.png") && !checkOpTime(0))
                        {
                            return;
                        }

                        if (this.liveClass.roleType == RoleType.smallTeacher || this.liveClass.roleType == RoleType.largeTeacher)
                        {
                            // The web control's handle becomes the next share target before the
                            // share is closed, so the type 12 callback and checkOpenShare reopen
                            // the share on the slide view. The rest matches the teardown in
                            // openScreenShare.
                            this.webMainControlHandle = this.liveClass.webMainControl.Handle;
                            this.nextOpenHwnd = this.webMainControlHandle;
                            this.liveClass.liveService.closeScreenShare();
                            removePanelFromMainContent();
                            this.liveClass.parentWindow.vdMainContent.Children.Clear();
                            this.liveClass.parentWindow.vdMainContent.Visibility = Visibility.Hidden;
                            closeMainContentButton();
                            this.liveClass.parentWindow.webMainContent.Visibility = Visibility.Visible;
                            String targetUserIdMainVd = this.liveClass.userIdpanelDic[this.currentMainVdPanel];
                            this.liveClass.iLiveSendMsg("mainwindowVdClose", "", targetUserIdMainVd);
                            this.currentMainVdPanel = null;
                        }
                        if (this.liveClass.roleType == RoleType.otoTeacher)
                        {
                            this.webMainControlHandle = this.liveClass.webMainControl.Handle;
                            this.nextOpenHwnd = this.webMainControlHandle;
                            this.liveClass.liveService.closeScreenShare();
                            removePanelFromMainContent();
                            this.liveClass.parentWindow.vdMainContent.Children.Clear();
                            this.liveClass.parentWindow.vdMainContent.Visibility = Visibility.Hidden;
                            closeMainContentButton();
                            this.liveClass.parentWindow.webMainContent.Visibility = Visibility.Visible;
                            String targetUserIdMainVd = this.liveClass.userIdpanelDic[this.currentMainVdPanel];
                            this.liveClass.iLiveSendMsg("mainwindowVdClose", "", targetUserIdMainVd);
                            this.currentMainVdPanel = null;
                        }
                    }

                    // 空白背景
                    if (fileDir.Contains("baseInit.png"))
                    {
                        EOBrowser.wrapEvalScript(this.liveClass.baseWebControl.WebView, "window.clearActiveBorder();");

                        EOBrowser.wrapEvalScript(this.liveClass.webMainControl.WebView, "window.switchPPT(\"baseInit.png\"," + 0 + "," + eoWeb + ")");
                    }
                    else if (fileDir.Contains("blankBoard"))
                    {
                        EOBrowser.wrapEvalScript(this.liveClass.webMainControl.WebView, "window.switchPPT(\"\"," + 0 + "," + eoWeb + ")");
                    }
                    else
                    {

                        // 读取ppt原图
                        string[] filePaths = Directory.GetFiles(fileDir);
                        // Counts entries whose path contains the slide file prefix. Example: a
                        // folder holding 幻灯片1.JPG to 幻灯片12.JPG and one notes file gives 12, passed
                        // to switchPPT with the folder.
                        int slideCount = 0;
                        for (int i = 0; i < filePaths.Length; i++)
                        {
                            if (filePaths[i].Contains("幻灯片"))
                            {
                                slideCount++;
                            }
                        }

                        // Arguments are path, slide count, then eoWeb as given by the caller; the
                        // baseInit and blankBoard cases pass a count of 0.
                        EOBrowser.wrapEvalScript(this.liveClass.webMainControl.WebView, "window.switchPPT(\"" + fileDir + "\"," + slideCount + "," + eoWeb + ")");
                    }
                }));
        }

        /// <summary>
        /// Moves a thumbnail video panel to the main display for teacher roles and tells peers with
        /// mainwindowNormalOpen. A null MouseEventArgs marks a call from
        /// localVdPlayer_MouseDoubleClick, which skips the size check and throttle; otherwise the
        /// share flag, size, throttle and lock are checked in that order.
        /// </summary>
        public void vdPanel_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (this.liveClass.shareFlag != 0)
            {
                MessageWindowOK messageTips = new MessageWindowOK("请先关闭屏幕共享，再切换视频到主显示区！");
                messageTips.ShowDialog();
                return;
            }

            // Panels shrinking back are divided by WidthRatio, so multiplying returns them to
            // layout units, and a width above both thumbnail widths means the panel is already on
            // the main display. Example: with WidthRatio 1.25, vdPanelWidth 320 and
            // vdPanelBigWidth 480, a 256-wide thumbnail gives 320 and is accepted; a 1024-wide
            // main panel gives 1280 and is ignored.
            int ww = ((Panel)sender).Width;
            ww = (int)(ww * LiveClass.WidthRatio);

            if (e != null && ww > this.liveClass.vdPanelBigWidth && ww > this.liveClass.vdPanelWidth)
            {
                return;
            }

            // The delegated call comes straight after localVdPlayer_MouseDoubleClick's own
            // accepted checkOpTime, which set preTime; a second check would see a gap near 0 ms
            // and refuse, so it is skipped.
            if (e != null && !checkOpTime())
            {
                return;
            }
            // 锁定操作
            if (this.operateStatus == OperateStatus.start)
            {
                return;
            }

            if (this.liveClass.roleType == RoleType.largeTeacher || this.liveClass.roleType == RoleType.smallTeacher)
            {
                this.operateStatus = OperateStatus.start;
                removePanelFromMainContent();

                Panel toPanel = (Panel)sender;
                this.currentVdPanelContainer = (VdPanelContainer)toPanel.Parent;
                this.currentVdPanelContainer.modifyMainStatus();
                this.currentMainVdPanel = toPanel;
                addPanelToMainContent(toPanel);
                this.nextOpenHwnd = IntPtr.Zero;
                this.liveClass.liveService.closeScreenShare();

                // The receiving mainwindowNormalOpen branch looks the panel up again with
                // panelUserIdDic[msg], so this user ID names the panel now shown.
                String userId = this.liveClass.userIdpanelDic[toPanel];
                this.liveClass.iLiveSendMsg("mainwindowNormalOpen", "", userId);
                // Released at once, since no camera reopen is pending on this path.
                this.operateStatus = OperateStatus.close;
                LogUtil.LogOut("  mainwindowNormalOpen ");
            }

            if (this.liveClass.roleType == RoleType.otoTeacher)
            {
                this.operateStatus = OperateStatus.start;
                removePanelFromMainContent();

                Panel toPanel = (Panel)sender;
                this.currentVdPanelContainer = (VdPanelContainer)toPanel.Parent;
                this.currentVdPanelContainer.modifyMainStatus();
                this.currentMainVdPanel = toPanel;
                addPanelToMainContent(toPanel);
                this.nextOpenHwnd = IntPtr.Zero;
                this.liveClass.liveService.closeScreenShare();

                String userId = this.liveClass.userIdpanelDic[toPanel];
                this.liveClass.iLiveSendMsg("mainwindowNormalOpen", "", userId);
                this.operateStatus = OperateStatus.close;
                LogUtil.LogOut("  mainwindowNormalOpen ");
            }
        }

        /// <summary>
        /// Shows a WinForms panel inside the WPF main display area at main grid size. Children are
        /// cleared first so the area holds a single host. Making the panel the host's child moves
        /// it out of its thumbnail container, which is why the remove methods add it back to its
        /// home container.
        /// </summary>
        protected void addPanelToMainContent(Panel vdPanel)
        {
            vdPanel.Size = new System.Drawing.Size(this.liveClass.mainGridWidth, this.liveClass.mainGridHeight);
            this.liveClass.parentWindow.vdMainContent.Children.Clear();

            WindowsFormsHost host = new WindowsFormsHost();
            host.Child = vdPanel;
            this.liveClass.parentWindow.vdMainContent.Width = this.liveClass.mainGridWidth;
            this.liveClass.parentWindow.vdMainContent.Height = this.liveClass.mainGridHeight;
            this.liveClass.parentWindow.vdMainContent.Visibility = Visibility.Visible;

            this.liveClass.parentWindow.vdMainContent.Children.Add(host);

            openMainContentButton();
        }

        /// <summary>
        /// The close button is shown for large, normal and small teachers, but delayStart(2) runs
        /// only for large and small teachers; closeMainContentButton mirrors this with Hidden and
        /// delayStart(3).
        /// </summary>
        private void openMainContentButton()
        {
            if (this.liveClass.roleType == RoleType.largeTeacher
                || this.liveClass.roleType == RoleType.normalTeacher
                || this.liveClass.roleType == RoleType.smallTeacher)
            {
                this.liveClass.parentWindow.vdMainContentClose.Visibility = Visibility.Visible;
            }

            if (this.liveClass.roleType == RoleType.largeTeacher
                 || this.liveClass.roleType == RoleType.smallTeacher)
            {
                this.liveClass.mixStreamService.delayStart(2);

            }

        }

        private void closeMainContentButton()
        {
            if (this.liveClass.roleType == RoleType.largeTeacher
                || this.liveClass.roleType == RoleType.normalTeacher
                || this.liveClass.roleType == RoleType.smallTeacher)
            {
                this.liveClass.parentWindow.vdMainContentClose.Visibility = Visibility.Hidden;
            }

            if (this.liveClass.roleType == RoleType.largeTeacher
                || this.liveClass.roleType == RoleType.smallTeacher)
            {
                this.liveClass.mixStreamService.delayStart(3);
            }
        }

        /// <summary>
        /// Returns whatever the teacher side has on the main display to its thumbnail slot. For
        /// large and small teachers it first ends an auxiliary camera view, hides the web content
        /// and puts currentMainVdPanel back. For the one-to-one teacher it also undoes a local swap
        /// or returns a remote swap.
        /// </summary>
        protected void removePanelFromMainContent()
        {
            if (this.liveClass.roleType == RoleType.largeTeacher || this.liveClass.roleType == RoleType.smallTeacher)
            {
                // Ending the auxiliary view stops the preview and waits for its capture thread
                // before hiding it and removing largeSmallVdPanel from the preview's grandparent
                // control. cameraSwitchType 4 makes the type 14 branch reopen the main camera and
                // the type 13 branch reset vdMainStatus to init.
                if (vdMainStatus == VdMainStatus.auxVd)
                {
                    this.liveClass.localSmallVideoPlayer.SignalToStop();
                    this.liveClass.localSmallVideoPlayer.WaitForStop();
                    this.liveClass.localSmallVideoPlayer.Visible = false;
                    this.liveClass.localSmallVideoPlayer.Parent.Parent.Controls.Remove(this.liveClass.largeSmallVdPanel);

                    vdMainStatus = VdMainStatus.auxVd;
                    cameraSwitchType = 4;
                    this.liveClass.liveService.closeCamera();
                }

                if (this.liveClass.parentWindow.webMainContent != null)
                {
                    EOBrowser.wrapEvalScript(this.liveClass.baseWebControl.WebView, "window.clearActiveBorder();");
                    this.liveClass.parentWindow.webMainContent.Visibility = Visibility.Hidden;
                }


                // The panel is first set to thumbnail size in layout units, vdPanel7 taking the
                // big size for the small teacher, then divided by the scale ratios. Example:
                // vdPanelWidth 320 with WidthRatio 1.25 gives 256, which the double-click check
                // multiplies back to 320.
                if (this.currentMainVdPanel != null)
                {
                    this.currentMainVdPanel.Size = new System.Drawing.Size(this.liveClass.vdPanelWidth, this.liveClass.vdPanelHeight);
                    if (this.liveClass.roleType == RoleType.smallTeacher && this.currentMainVdPanel.Handle == this.liveClass.vdPanel7.Handle)
                    {
                        this.currentMainVdPanel.Size = new System.Drawing.Size(this.liveClass.vdPanelBigWidth, this.liveClass.vdPanelBigHeight);
                    }
                    this.currentMainVdPanel.Size = new System.Drawing.Size((int)(this.currentMainVdPanel.Size.Width / LiveClass.WidthRatio), (int)(this.currentMainVdPanel.Size.Height / LiveClass.HeightRatio));
                    this.currentVdPanelContainer.Controls.Add(this.currentMainVdPanel);

                    this.currentVdPanelContainer.modifyNormalStatus();
                }
            }

            // The one-to-one path clears remoteSwitchFlag so the next remote double-click starts a
            // fresh swap. Visible web content means a slide share target was active, so the target
            // is dropped and the share closed.
            if (this.liveClass.roleType == RoleType.otoTeacher)
            {
                this.remoteSwitchFlag = false;
                if (this.liveClass.parentWindow.webMainContent != null && this.liveClass.parentWindow.webMainContent.Visibility == Visibility.Visible)
                {
                    EOBrowser.wrapEvalScript(this.liveClass.baseWebControl.WebView, "window.clearActiveBorder();");
                    this.liveClass.parentWindow.webMainContent.Visibility = Visibility.Hidden;
                    this.nextOpenHwnd = IntPtr.Zero;
                    this.liveClass.liveService.closeScreenShare();
                }

                //主讲的小视频放到主屏上
                if (this.vdMainStatus == VdMainStatus.teacherAuxVd)
                {
                    // A local swap is in place: the preview is stopped and greyed, the panel on
                    // the main display goes home, and cameraSwitchType 2 makes the type 14 branch
                    // reopen the main camera with the auxiliary preview and the type 13 branch
                    // release the lock and reset to init.
                    var vdPlayer = this.liveClass.localSmallVideoPlayer;
                    var fromPanel = (Panel)vdPlayer.Parent;
                    vdPlayer.SignalToStop();
                    vdPlayer.WaitForStop();
                    vdPlayer.Parent.BackColor = Color.FromArgb(204, 204, 204);
                    vdPlayer.BackColor = vdPlayer.Parent.BackColor;

                    this.currentMainAimVdPanel.Size = new System.Drawing.Size(this.liveClass.vdPanelWidth, this.liveClass.vdPanelHeight);
                    this.currentMainAimVdPanel.Size = new System.Drawing.Size((int)(this.currentMainAimVdPanel.Size.Width / LiveClass.WidthRatio), (int)(this.currentMainAimVdPanel.Size.Height / LiveClass.HeightRatio));
                    this.currentMainAimVdParentContainer.Controls.Add(this.currentMainAimVdPanel);

                    this.currentMainAimVdPanel = null;

                    this.vdMainStatus = VdMainStatus.teacherAuxVd;
                    this.cameraSwitchType = 2;
                    this.liveClass.liveService.closeCamera();

                }
                else
                {
                    // Otherwise any remote swap is returned and ovoRemoteVdSwitchTime is stamped
                    // with currentServerTime, as the remote double-click handler does.
                    if (this.currentMainAimVdPanel != null)
                    {
                        this.currentMainAimVdPanel.Size = new System.Drawing.Size(this.liveClass.vdPanelWidth, this.liveClass.vdPanelHeight);
                        this.currentMainAimVdPanel.Size = new System.Drawing.Size((int)(this.currentMainAimVdPanel.Size.Width / LiveClass.WidthRatio), (int)(this.currentMainAimVdPanel.Size.Height / LiveClass.HeightRatio));
                        this.currentMainAimVdParentContainer.Controls.Add(this.currentMainAimVdPanel);
                        this.liveClass.ovoRemoteVdSwitchTime = this.liveClass.currentServerTime;
                        this.currentMainAimVdPanel = null;
                    }
                }

                // The panel lodged in the other slot, or shown directly, returns last to its own
                // container in normal status.
                if (this.currentMainVdPanel != null)
                {
                    this.currentMainVdPanel.Size = new System.Drawing.Size(this.liveClass.vdPanelWidth, this.liveClass.vdPanelHeight);
                    this.currentMainVdPanel.Size = new System.Drawing.Size((int)(this.currentMainVdPanel.Size.Width / LiveClass.WidthRatio), (int)(this.currentMainVdPanel.Size.Height / LiveClass.HeightRatio));
                    this.currentVdPanelContainer.Controls.Add(this.currentMainVdPanel);
                    this.currentVdPanelContainer.modifyNormalStatus();
                }

            }
        }

        /// <summary>
        /// Viewer-side counterpart of removePanelFromMainContent, used by the peer command branches
        /// and restoreInit. It returns currentMainVdPanel to its container and, for the one-to-one
        /// student, also returns the swapped panel and stops the local preview; it does not clear
        /// currentMainVdPanel either.
        /// </summary>
        private void removeViewerPanelFromMainContent()
        {
            //ppt执行尺寸还原
            if (this.liveClass.roleType == RoleType.largeAssistant
                || this.liveClass.roleType == RoleType.largeStudent
                || this.liveClass.roleType == RoleType.smallAssistant
                || this.liveClass.roleType == RoleType.smallStudent)
            {

                if (this.currentMainVdPanel != null)
                {
                    //在大屏幕上小屏显示的特殊处理
                    if ((this.liveClass.roleType == RoleType.smallAssistant || this.liveClass.roleType == RoleType.smallStudent) && this.currentMainVdPanel.Handle == this.liveClass.vdPanel1.Handle)
                    {
                        //在大屏幕上小屏显示特殊态
                        this.currentMainVdPanel.Size = new System.Drawing.Size(this.liveClass.vdPanelBigWidth, this.liveClass.vdPanelBigHeight);
                    }
                    else
                    {
                        this.currentMainVdPanel.Size = new System.Drawing.Size(this.liveClass.vdPanelWidth, this.liveClass.vdPanelHeight);
                    }

                    this.currentMainVdPanel.Size = new System.Drawing.Size((int)(this.currentMainVdPanel.Size.Width / LiveClass.WidthRatio), (int)(this.currentMainVdPanel.Size.Height / LiveClass.HeightRatio));
                    this.currentVdPanelContainer.Controls.Add(this.currentMainVdPanel);
                    // A container whose closeStatus is not 0 keeps its status; the openBigAuxVd
                    // branch sets it back to 0.
                    if (this.currentVdPanelContainer.closeStatus == 0)
                    {
                        this.currentVdPanelContainer.modifyNormalStatus();
                    }
                }
            }

            if (this.liveClass.roleType == RoleType.otoStudent)
            {
                if (this.currentMainVdPanel != null)
                {
                    this.currentMainVdPanel.Size = new System.Drawing.Size(this.liveClass.vdPanelWidth, this.liveClass.vdPanelHeight);
                    this.currentMainVdPanel.Size = new System.Drawing.Size((int)(this.currentMainVdPanel.Size.Width / LiveClass.WidthRatio), (int)(this.currentMainVdPanel.Size.Height / LiveClass.HeightRatio));
                    this.currentVdPanelContainer.Controls.Add(this.currentMainVdPanel);
                    this.currentVdPanelContainer.modifyNormalStatus();

                    //副讲的小视频放到主屏上
                    if (this.vdMainStatus == VdMainStatus.studentAuxVd)
                    {
                        // The aim panel is returned only when one is recorded. The local preview
                        // then stops and cameraSwitchType 2 makes the type 14 branch reopen the
                        // main camera, only while vdPanel2's container has cameraCloseStatus 0,
                        // and start the auxiliary preview; the type 13 branch then resets to init.
                        if (this.currentMainAimVdPanel != null)
                        {
                            this.currentMainAimVdPanel.Size = new System.Drawing.Size(this.liveClass.vdPanelWidth, this.liveClass.vdPanelHeight);
                            this.currentMainAimVdPanel.Size = new System.Drawing.Size((int)(this.currentMainAimVdPanel.Size.Width / LiveClass.WidthRatio), (int)(this.currentMainAimVdPanel.Size.Height / LiveClass.HeightRatio));
                            this.currentMainAimVdParentContainer.Controls.Add(this.currentMainAimVdPanel);
                            this.currentMainAimVdParentContainer.modifyNormalStatus();
                            this.currentMainAimVdPanel = null;
                        }

                        // 重新打开自己本地关闭的视频
                        this.vdMainStatus = VdMainStatus.studentAuxVd;
                        this.liveClass.localSmallVideoPlayer.SignalToStop();
                        this.liveClass.localSmallVideoPlayer.WaitForStop();
                        this.liveClass.localSmallVideoPlayer.Parent.BackColor = Color.FromArgb(204, 204, 204);
                        this.liveClass.localSmallVideoPlayer.BackColor = this.liveClass.localSmallVideoPlayer.Parent.BackColor;
                        cameraSwitchType = 2;
                        this.liveClass.liveService.closeCamera();
                    }
                    else
                    {
                        //主讲的小视频放到主屏上
                        if (this.currentMainAimVdPanel != null)
                        {
                            this.currentMainAimVdPanel.Size = new System.Drawing.Size(this.liveClass.vdPanelWidth, this.liveClass.vdPanelHeight);
                            this.currentMainAimVdPanel.Size = new System.Drawing.Size((int)(this.currentMainAimVdPanel.Size.Width / LiveClass.WidthRatio), (int)(this.currentMainAimVdPanel.Size.Height / LiveClass.HeightRatio));
                            this.currentMainAimVdParentContainer.Controls.Add(this.currentMainAimVdPanel);
                            this.currentMainAimVdPanel = null;
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Handles a double-click on the local camera preview, with the same guards as
        /// vdPanel_MouseDoubleClick but using the preview's own width. Large and small teachers
        /// showing the auxiliary view hand the same panel to vdPanel_MouseDoubleClick, which ends
        /// that view and shows the panel as a plain video. The one-to-one teacher either swaps its
        /// local video with vdPanel1 or, if that swap is in place, swaps back.
        /// </summary>
        public void localVdPlayer_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (this.liveClass.shareFlag != 0)
            {
                MessageWindowOK messageTips = new MessageWindowOK("请先关闭屏幕共享，再切换视频到主显示区！");
                messageTips.ShowDialog();
                return;
            }

            int ww = this.liveClass.localSmallVideoPlayer.Width;
            ww = (int)(ww * LiveClass.WidthRatio);
            if (ww > this.liveClass.vdPanelBigWidth && ww > this.liveClass.vdPanelWidth)
            {
                return;
            }

            if (!checkOpTime())
            {
                return;
            }
            // 锁定操作
            if (this.operateStatus == OperateStatus.start)
            {
                return;
            }

            if (this.liveClass.roleType == RoleType.largeTeacher || this.liveClass.roleType == RoleType.smallTeacher)
            {
                if (this.vdMainStatus == VdMainStatus.auxVd)
                {
                    Panel toPanel = null;
                    if (this.liveClass.roleType == RoleType.largeTeacher)
                    {
                        toPanel = this.liveClass.vdPanel1;
                    }
                    else if (this.liveClass.roleType == RoleType.smallTeacher)
                    {
                        toPanel = this.liveClass.vdPanel7;
                    }
                    vdPanel_MouseDoubleClick(toPanel, null);
                }
            }
            // 1v1老师设置
            if (this.liveClass.roleType == RoleType.otoTeacher)
            {
                this.remoteSwitchFlag = false;
                // Swap back: the preview stops, vdPanel1, already on the main display, becomes the
                // plain main panel and the lodged panel returns home. cameraSwitchType 5 drives
                // the type 14 branch to reopen the main camera with the auxiliary preview and the
                // type 13 branch to send mainwindowNormalOpen for vdPanel1, release the lock and
                // reset to init.
                if (this.vdMainStatus == VdMainStatus.teacherAuxVd)
                {
                    this.operateStatus = OperateStatus.start;
                    var vdPlayer = this.liveClass.localSmallVideoPlayer;
                    var fromPanel = (Panel)vdPlayer.Parent;
                    vdPlayer.SignalToStop();
                    vdPlayer.WaitForStop();
                    vdPlayer.Parent.BackColor = Color.FromArgb(204, 204, 204);
                    vdPlayer.BackColor = vdPlayer.Parent.BackColor;

                    this.currentMainAimVdParentContainer.modifyMainStatus();

                    if (this.currentMainVdPanel != null)
                    {
                        this.currentMainVdPanel.Size = new System.Drawing.Size(this.liveClass.vdPanelWidth, this.liveClass.vdPanelHeight);
                        this.currentMainVdPanel.Size = new System.Drawing.Size((int)(this.currentMainVdPanel.Size.Width / LiveClass.WidthRatio), (int)(this.currentMainVdPanel.Size.Height / LiveClass.HeightRatio));
                        this.currentVdPanelContainer.Controls.Add(this.currentMainVdPanel);
                        this.currentVdPanelContainer.modifyNormalStatus();
                    }

                    this.currentMainVdPanel = this.currentMainAimVdPanel;
                    this.currentVdPanelContainer = this.currentMainAimVdParentContainer;
                    this.currentMainAimVdPanel = null;

                    this.vdMainStatus = VdMainStatus.teacherMainVd;
                    this.cameraSwitchType = 5;
                    this.liveClass.liveService.closeCamera();

                }
                else
                {
                    // New swap: any main panel goes home, the preview's panel takes vdPanel1's
                    // thumbnail slot, and vdPanel1 goes to the main display; the pair is recorded
                    // so later paths can undo it. cameraSwitchType 1 makes the type 14 branch open
                    // the auxiliary camera on the SDK with a main camera preview, and the type 13
                    // branch send mainOvoLocalVdOpenNew and release the lock.
                    this.operateStatus = OperateStatus.start;
                    removePanelFromMainContent();

                    //自己副屏上的效果放到主屏上
                    var vdPlayer = (VideoSourcePlayer)sender;
                    var fromPanel = (Panel)vdPlayer.Parent;
                    this.currentVdPanelContainer = (VdPanelContainer)fromPanel.Parent;
                    this.currentVdPanelContainer.modifyMainStatus();
                    this.currentMainVdPanel = fromPanel;
                    vdPlayer.SignalToStop();
                    vdPlayer.WaitForStop();
                    vdPlayer.Parent.BackColor = Color.FromArgb(204, 204, 204);
                    vdPlayer.BackColor = vdPlayer.Parent.BackColor;
                    this.currentMainAimVdPanel = this.liveClass.vdPanel1;
                    this.currentMainAimVdParentContainer = (VdPanelContainer)(this.liveClass.vdPanel1.Parent);
                    this.currentMainAimVdParentContainer.Controls.Add(fromPanel);

                    addPanelToMainContent(this.liveClass.vdPanel1);

                    this.vdMainStatus = VdMainStatus.teacherAuxVd;
                    this.cameraSwitchType = 1;
                    this.liveClass.liveService.closeCamera();
                }
            }
        }

        /// <summary>
        /// Swaps the remote picture with vdPanel2 on the one-to-one teacher side. The first
        /// double-click lodges the picture's panel in vdPanel2's slot, shows vdPanel2 on the main
        /// display, sends mainwindowRemoteVdOpen and sets remoteSwitchFlag. A second one, with the
        /// flag still set, makes vdPanel2 the plain main panel, returns the lodged panel and sends
        /// mainwindowRemoteVdSwitch.
        /// </summary>
        public void ovoRemotePictureBox_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (this.liveClass.shareFlag != 0)
            {
                MessageWindowOK messageTips = new MessageWindowOK("请先关闭屏幕共享，再切换视频到主显示区！");
                messageTips.ShowDialog();
                return;
            }

            int ww = ((PictureBox)sender).Width;
            ww = (int)(ww * LiveClass.WidthRatio);
            if (ww > this.liveClass.vdPanelBigWidth && ww > this.liveClass.vdPanelWidth)
            {
                return;
            }
            if (!checkOpTime())
            {
                return;
            }
            // 锁定操作
            if (this.operateStatus == OperateStatus.start)
            {
                return;
            }
            if (this.liveClass.roleType == RoleType.otoTeacher)
            {
                this.operateStatus = OperateStatus.start;
                if (this.remoteSwitchFlag)
                {
                    this.currentMainAimVdParentContainer.modifyMainStatus();

                    if (this.currentMainVdPanel != null)
                    {
                        this.currentMainVdPanel.Size = new System.Drawing.Size(this.liveClass.vdPanelWidth, this.liveClass.vdPanelHeight);
                        this.currentMainVdPanel.Size = new System.Drawing.Size((int)(this.currentMainVdPanel.Size.Width / LiveClass.WidthRatio), (int)(this.currentMainVdPanel.Size.Height / LiveClass.HeightRatio));
                        this.currentVdPanelContainer.Controls.Add(this.currentMainVdPanel);
                        this.currentVdPanelContainer.modifyNormalStatus();
                    }

                    this.currentMainVdPanel = this.currentMainAimVdPanel;
                    this.currentVdPanelContainer = this.currentMainAimVdParentContainer;
                    this.currentMainAimVdPanel = null;

                    this.liveClass.iLiveSendMsg("mainwindowRemoteVdSwitch", "", "");
                    this.liveClass.ovoRemoteVdSwitchTime = this.liveClass.currentServerTime;
                    this.operateStatus = OperateStatus.close;
                    this.remoteSwitchFlag = false;
                }
                else
                {
                    // A local swap still in place is undone inline rather than through
                    // removePanelFromMainContent, with cameraSwitchType 6; its type 14 branch
                    // reopens the main camera and auxiliary preview and its type 13 branch
                    // releases the lock.
                    bool localSwapUndone = this.vdMainStatus == VdMainStatus.teacherAuxVd;
                    if (localSwapUndone)
                    {
                        var vdPlayer = this.liveClass.localSmallVideoPlayer;
                        var fromPanel = (Panel)vdPlayer.Parent;
                        vdPlayer.SignalToStop();
                        vdPlayer.WaitForStop();
                        vdPlayer.Parent.BackColor = Color.FromArgb(204, 204, 204);
                        vdPlayer.BackColor = vdPlayer.Parent.BackColor;

                        this.currentMainAimVdPanel.Size = new System.Drawing.Size(this.liveClass.vdPanelWidth, this.liveClass.vdPanelHeight);
                        this.currentMainAimVdPanel.Size = new System.Drawing.Size((int)(this.currentMainAimVdPanel.Size.Width / LiveClass.WidthRatio), (int)(this.currentMainAimVdPanel.Size.Height / LiveClass.HeightRatio));
                        this.currentMainAimVdParentContainer.Controls.Add(this.currentMainAimVdPanel);
                        this.currentMainAimVdParentContainer.modifyNormalStatus();

                        if (this.currentMainVdPanel != null)
                        {
                            this.currentMainVdPanel.Size = new System.Drawing.Size(this.liveClass.vdPanelWidth, this.liveClass.vdPanelHeight);
                            this.currentMainVdPanel.Size = new System.Drawing.Size((int)(this.currentMainVdPanel.Size.Width / LiveClass.WidthRatio), (int)(this.currentMainVdPanel.Size.Height / LiveClass.HeightRatio));
                            this.currentVdPanelContainer.Controls.Add(this.currentMainVdPanel);
                            this.currentVdPanelContainer.modifyNormalStatus();
                        }

                        this.vdMainStatus = VdMainStatus.teacherMainVd;
                        this.cameraSwitchType = 6;
                        this.liveClass.liveService.closeCamera();

                    }
                    else
                    {
                        removePanelFromMainContent();
                    }

                    var vdPlayer1 = (PictureBox)sender;
                    var fromPanel1 = (Panel)vdPlayer1.Parent;
                    this.currentVdPanelContainer = (VdPanelContainer)fromPanel1.Parent;
                    this.currentVdPanelContainer.modifyMainStatus();
                    this.currentMainVdPanel = fromPanel1;
                    this.currentMainAimVdPanel = this.liveClass.vdPanel2;
                    this.currentMainAimVdParentContainer = (VdPanelContainer)(this.liveClass.vdPanel2.Parent);
                    this.currentMainAimVdParentContainer.Controls.Add(fromPanel1);


                    addPanelToMainContent(this.liveClass.vdPanel2);

                    this.liveClass.ovoRemoteVdSwitchTime = this.liveClass.currentServerTime;
                    this.liveClass.iLiveSendMsg("mainwindowRemoteVdOpen", "", "");
                    this.remoteSwitchFlag = true;
                    // When a local swap was undone, the lock stays at start until that camera
                    // reopen reaches the type 13 branch; otherwise nothing is pending and it is
                    // released here.
                    if (!localSwapUndone)
                    {
                        this.operateStatus = OperateStatus.close;
                    }
                }
            }
        }

        /// <summary>
        /// Opens a DirectShow capture device as liveClass.cam and plays it in
        /// localSmallVideoPlayer, letterboxed and centred in the thumbnail slot. It picks the
        /// smallest resolution, fits that aspect ratio inside the slot, applies the scale ratios,
        /// waits three seconds and starts the player, turning the background black.
        /// </summary>
        public void localPlayerStart(String deviceId)
        {
            this.liveClass.cam = new VideoCaptureDevice(deviceId);

            VideoCapabilities[] snapshotResolutions = this.liveClass.cam.VideoCapabilities;

            int snapshotMinValue = 3686400;
            int snapshotMinIndex = 0;

            // Keeps the capability with the smallest pixel area below the starting bound; if none
            // is below it, index 0 is used. Example: 1920x1080 (2,073,600), 640x480 (307,200) and
            // 1280x720 (921,600) select 640x480, an aspect ratio of about 1.333.
            for (int i = 0; i < snapshotResolutions.Length; i++)
            {
                VideoCapabilities videoCapabilitie = snapshotResolutions[i];
                if (videoCapabilitie.FrameSize.Width * videoCapabilitie.FrameSize.Height < snapshotMinValue)
                {
                    snapshotMinValue = videoCapabilitie.FrameSize.Width * videoCapabilitie.FrameSize.Height;
                    snapshotMinIndex = i;
                }
            }

            double frameW = snapshotResolutions[snapshotMinIndex].FrameSize.Width;

            double frameH = snapshotResolutions[snapshotMinIndex].FrameSize.Height;

            double aspectRatio = frameW / frameH;

            int localVdMaxW = this.liveClass.vdPanelWidth;
            int localVdMaxH = this.liveClass.vdPanelHeight;
            if (this.liveClass.roleType == RoleType.smallTeacher)
            {
                localVdMaxW = this.liveClass.vdPanelBigWidth;
                localVdMaxH = this.liveClass.vdPanelBigHeight;
            }

            int localVdW = localVdMaxW;

            int localVdH = localVdMaxH;

            // Fits the slot while keeping the aspect ratio: a wider source shortens the height, a
            // taller one narrows the width, an exact match keeps both. Example: a 320x180 slot
            // with 1.333 gives 180 x 1.333 = 240, below 320, so the width becomes 240 and the
            // height stays 180.
            if (localVdMaxH * aspectRatio > localVdMaxW)
            {
                localVdH = (int)(localVdMaxW / aspectRatio);

            }

            if (localVdMaxH * aspectRatio < localVdMaxW)
            {
                localVdW = (int)(localVdMaxH * aspectRatio);
            }

            this.liveClass.localSmallVideoPlayer.Visible = true;
            this.liveClass.localSmallVideoPlayer.Size = new System.Drawing.Size(localVdW, localVdH);
            this.liveClass.localSmallVideoPlayer.Size = new System.Drawing.Size((int)(this.liveClass.localSmallVideoPlayer.Size.Width / LiveClass.WidthRatio), (int)(this.liveClass.localSmallVideoPlayer.Size.Height / LiveClass.HeightRatio));
            // The offset uses layout sizes from before the ratio division; for the example above
            // it is ((320 - 240) / 2, 0) = (40, 0).
            this.liveClass.localSmallVideoPlayer.Location = new System.Drawing.Point((localVdMaxW - localVdW) / 2, (localVdMaxH - localVdH) / 2);

            this.liveClass.localSmallVideoPlayer.VideoSource = this.liveClass.cam;
            // Blocks the calling thread for three seconds between assigning the source and
            // starting playback, including the SDK callback that calls this method.
            System.Threading.Thread.Sleep(3000);
            this.liveClass.localSmallVideoPlayer.Start();
            this.liveClass.localSmallVideoPlayer.Parent.BackColor = Color.FromArgb(0, 0, 0);
            this.liveClass.localSmallVideoPlayer.BackColor = this.liveClass.localSmallVideoPlayer.Parent.BackColor;

        }

        /// <summary>
        /// Set by the first remote double-click on the one-to-one teacher side so the next one
        /// switches instead of opening; cleared by that switch, by the one-to-one remove path and
        /// by the local preview double-click.
        /// </summary>
        private bool remoteSwitchFlag = false;
        /// <summary>
        /// Entry point for SDK result callbacks, dispatched on type with code as the result. Types
        /// 14 and 13 continue the camera swaps the handlers began, choosing a branch by the
        /// vdMainStatus and cameraSwitchType pair; type 12 reopens sharing and resizes the window
        /// as liveClass.shareFlag asks; type 11 ends share polling; type 15 reports failures.
        /// Several branches block with Thread.Sleep or a modal dialog.
        /// </summary>
        public void onBussinessSdkCallback(int code, int type)
        {
            // 麦克
            if (type == 15)
            {
                // Codes 0 and 8024 pass without a message; any other code shows the failure
                // dialog.
                if (code == 0 || code == 8024)
                {
                    return;
                }

                MessageWindowOK messageTips = new MessageWindowOK("麦克打开失败，请检查一下设备。可以尝试重新插拔一下麦克，在设置画面重置设备后再打开麦克即可！");
                messageTips.ShowDialog();

                return;
            }

            // 屏幕共享
            if (type == 12)
            {
                // With a target pending, polling starts after a one-second pause. A web-control
                // target is shared at once; a preview target is shared only when the capture
                // device already reports frames, after which the target is cleared so later ticks
                // do nothing. Otherwise checkOpenShare keeps waiting for frames.
                if (this.nextOpenHwnd != IntPtr.Zero)
                {
                    System.Threading.Thread.Sleep(1000);
                    checkOpenShareTimer.Enabled = true;

                    if (nextOpenHwnd == this.liveClass.webMainControl.Handle)
                    {
                        this.liveClass.liveService.openScreenShare(nextOpenHwnd);
                    }
                    else if (this.liveClass.cam != null)
                    {
                        int framesReceived = this.liveClass.cam.FramesReceived;
                        if (this.liveClass.cam != null && framesReceived > 0)
                        {
                            this.liveClass.liveService.openScreenShare(nextOpenHwnd);
                            nextOpenHwnd = IntPtr.Zero;
                        }

                    }
                }

                //共享打开
                if (this.liveClass.shareFlag == 1)
                {
                    // Share started: the main window shrinks to a strip at the right of the work
                    // area. Example: a 1920-wide work area gives the small teacher 0.16 x 1920 =
                    // 307.2 at Left 1612.8, the one-to-one teacher 326.4 at 1593.6 and the large
                    // teacher 384 at 1536.
                    if (this.liveClass.roleType == RoleType.smallTeacher)
                    {
                        System.Windows.Application.Current.MainWindow.Width = ((int)SystemParameters.WorkArea.Width * 0.16);
                        System.Windows.Application.Current.MainWindow.Left = ((int)SystemParameters.WorkArea.Width * 0.84);
                        this.liveClass.parentWindow.Margin = new Thickness(0, 0, 0, 0);
                        this.liveClass.parentWindow.VdContent7.Visibility = Visibility.Hidden;
                        this.liveClass.parentWindow.webMainContent.Visibility = Visibility.Hidden;
                    }
                    if (this.liveClass.roleType == RoleType.otoTeacher)
                    {
                        System.Windows.Application.Current.MainWindow.Width = ((int)SystemParameters.WorkArea.Width * 0.17);
                        System.Windows.Application.Current.MainWindow.Left = ((int)SystemParameters.WorkArea.Width * 0.83);
                        this.liveClass.parentWindow.Margin = new Thickness(0, 0, 0, 0);
                        this.liveClass.parentWindow.webMainContent.Visibility = Visibility.Hidden;
                    }
                    if (this.liveClass.roleType == RoleType.largeTeacher)
                    {
                        System.Windows.Application.Current.MainWindow.Width = ((int)SystemParameters.WorkArea.Width * 0.2);
                        System.Windows.Application.Current.MainWindow.Left = ((int)SystemParameters.WorkArea.Width * 0.8);

                        // The large teacher shifts parentWindow left by 80% of the work area width
                        // with a 20% right margin instead of hiding panels as the other two roles
                        // do.
                        this.liveClass.parentWindow.Margin = new Thickness(-(int)SystemParameters.WorkArea.Width * 0.8, 0, (int)SystemParameters.WorkArea.Width * 0.2, 0);
                    }

                    this.liveClass.parentWindow.Width = SystemParameters.WorkArea.Width;
                    this.liveClass.parentWindow.Height = (SystemParameters.WorkArea.Height - 50);

                    // 设置分享区域,默认为桌面区域,为了为了兼容150%，200%的场景
                    var mw = System.Windows.Application.Current.MainWindow;
                    // TransformFromDevice maps device pixels to device-independent units, so M11
                    // and M22 are the inverse of the display scale. PrimaryScreenWidth is in those
                    // units and dividing by M11 gives physical pixels. Example: at 150%, M11 is
                    // 0.667 and a 1280-unit screen gives a share width of 1920.
                    var source = PresentationSource.FromVisual(mw);
                    var m = source.CompositionTarget.TransformFromDevice;
                    double zoomWidth = m.M11;
                    double zoomHeight = m.M22;
                    double sWidth = SystemParameters.PrimaryScreenWidth / zoomWidth;
                    double sHeight = SystemParameters.PrimaryScreenHeight / zoomHeight;
                    this.liveClass.liveService.openScreenShare(0, 0, (int)sWidth, (int)sHeight);
                    LogUtil.LogOut(zoomWidth + " " + zoomHeight + " openScreenShare" + SystemParameters.PrimaryScreenWidth + " " + SystemParameters.PrimaryScreenHeight);

                    MainWindow mainWindow = (MainWindow)System.Windows.Application.Current.MainWindow;
                    mainWindow.mainService.openScreeShareWindowTitle();

                    // Small and one-to-one teachers rebind the lesson summary to
                    // lessonSummaryWindow.webViewOuter while sharing; the view is set before the
                    // reload and initWebJs follows it. The share-off branch rebinds to
                    // baseWebControl in the same order.
                    if (this.liveClass.roleType == RoleType.smallTeacher || this.liveClass.roleType == RoleType.otoTeacher)
                    {
                        this.liveClass.lessonSummaryService.setLessonSummaryWebViewEx(this.liveClass.lessonSummaryWindow.webViewOuter);
                        this.liveClass.lessonSummaryWindow.webViewOuter.Reload();
                        this.liveClass.lessonSummaryService.initWebJs();
                    }
                }

                //共享关闭
                if (this.liveClass.shareFlag == 2)
                {
                    // Share ended: restore the full-width window and the panels this role hid,
                    // hide the side windows, tell the page sharing is off and restore the main
                    // layout.
                    System.Windows.Application.Current.MainWindow.Width = SystemParameters.WorkArea.Width;
                    System.Windows.Application.Current.MainWindow.Left = 0;
                    this.liveClass.parentWindow.Margin = new Thickness(0, 0, 0, 0);

                    //小班课后续处理
                    if (this.liveClass.roleType == RoleType.smallTeacher)
                    {
                        this.liveClass.parentWindow.VdContent7.Visibility = Visibility.Visible;
                        this.liveClass.parentWindow.webMainContent.Visibility = Visibility.Visible;
                    }
                    if (this.liveClass.roleType == RoleType.otoTeacher)
                    {
                        this.liveClass.parentWindow.webMainContent.Visibility = Visibility.Visible;
                    }

                    this.liveClass.imWindow.Hide();
                    this.liveClass.lessonSummaryWindow.Hide();
                    EOBrowser.wrapEvalScript(this.liveClass.baseWebControl.WebView, "window.switchScreenShareOff()");

                    this.liveClass.imService.showImFlag = false;
                    this.liveClass.RestoreMain();
                    this.liveClass.parentWindow.Width = SystemParameters.WorkArea.Width;
                    this.liveClass.parentWindow.Height = (SystemParameters.WorkArea.Height - 50);

                    // Resetting shareFlag to 0 makes later type 12 callbacks skip both the start
                    // and end branches until it is set again; the share then reopens on
                    // webMainControl's handle.
                    this.liveClass.shareFlag = 0;

                    this.liveClass.lessonSummaryService.setLessonSummaryWebViewEx(this.liveClass.baseWebControl.WebView);
                    this.liveClass.lessonSummaryWindow.webViewOuter.Reload();
                    this.liveClass.lessonSummaryService.initWebJs();

                    this.liveClass.liveService.openScreenShare(this.liveClass.webMainControl.Handle);
                }
            }

            // 停止屏幕共享
            if (type == 11)
            {
                // A stop with code 0 drops the pending target and stops polling; any other code
                // leaves both as they are.
                if (code == 0)
                {
                    this.nextOpenHwnd = IntPtr.Zero;
                    checkOpenShareTimer.Enabled = false;
                }
            }

            // 打开摄像头
            if (type == 14)
            {
                // With no swap recorded, only the mix stream service is updated here; the type 13
                // init branch sets mainCameraStatus from the result code instead.
                if (vdMainStatus == VdMainStatus.init)
                {
                    this.liveClass.mixStreamService.mainCameraStatus = false;
                    this.liveClass.mixStreamService.delayStart(4);
                    Console.WriteLine("CloseCamera 1!!!!!!!!!!! VdMainStatus.init");

                }


                // The SDK call gets the device ID with the @device:pnp: prefix removed, while
                // localPlayerStart gets it with the prefix, added to mainCameraId here. Example:
                // an aimCameraId of @device:pnp:X reaches iLiveOpenCamera as X. In this pair the
                // auxiliary camera goes to the SDK with second argument 1, and the main camera
                // preview starts only if the aim panel's container has cameraCloseStatus 0.
                if (vdMainStatus == VdMainStatus.studentAuxVd && cameraSwitchType == 1)
                {
                    String aimCameraId = this.liveClass.deviceService.aimCameraId.Replace("@device:pnp:", "");
                    this.liveClass.iLiveOpenCamera(aimCameraId, 1);
                    if (this.currentMainAimVdParentContainer.cameraCloseStatus == 0)
                    {
                        aimCameraId = "@device:pnp:" + this.liveClass.deviceService.mainCameraId;
                        this.localPlayerStart(aimCameraId);
                    }
                }

                if (vdMainStatus == VdMainStatus.studentAuxVd && cameraSwitchType == 3)
                {
                    String mainCameraId = this.liveClass.deviceService.mainCameraId.Replace("@device:pnp:", "");
                    this.liveClass.iLiveOpenCamera(mainCameraId, 0);
                    var aimCameraId = this.liveClass.deviceService.aimCameraId;
                    this.localPlayerStart(aimCameraId);
                }

                if (vdMainStatus == VdMainStatus.studentAuxVd && cameraSwitchType == 2)
                {
                    String mainCameraId = this.liveClass.deviceService.mainCameraId.Replace("@device:pnp:", "");
                    VdPanelContainer vdPanelContainer = (VdPanelContainer)this.liveClass.vdPanel2.Parent;
                    // The main camera is reopened on the SDK only if vdPanel2's container has
                    // cameraCloseStatus 0; the auxiliary preview starts either way.
                    if (vdPanelContainer.cameraCloseStatus == 0)
                    {
                        this.liveClass.iLiveOpenCamera(mainCameraId, 0);
                    }

                    var aimCameraId = this.liveClass.deviceService.aimCameraId;
                    this.localPlayerStart(aimCameraId);
                }

                // One-to-one teacher swap in place: the auxiliary camera goes to the SDK and the
                // main camera to the local preview. The swap-back pairs below reverse this, main
                // camera to the SDK and auxiliary camera to the preview.
                if (vdMainStatus == VdMainStatus.teacherAuxVd && cameraSwitchType == 1)
                {
                    String aimCameraId = this.liveClass.deviceService.aimCameraId.Replace("@device:pnp:", "");
                    this.liveClass.iLiveOpenCamera(aimCameraId, 0);
                    aimCameraId = "@device:pnp:" + this.liveClass.deviceService.mainCameraId;
                    this.localPlayerStart(aimCameraId);
                }
                if (vdMainStatus == VdMainStatus.teacherAuxVd && cameraSwitchType == 2)
                {
                    String mainCameraId = this.liveClass.deviceService.mainCameraId.Replace("@device:pnp:", "");
                    this.liveClass.iLiveOpenCamera(mainCameraId, 0);
                    var aimCameraId = this.liveClass.deviceService.aimCameraId;
                    this.localPlayerStart(aimCameraId);
                }


                if (vdMainStatus == VdMainStatus.teacherMainVd && cameraSwitchType == 5)
                {
                    String mainCameraId = this.liveClass.deviceService.mainCameraId.Replace("@device:pnp:", "");
                    this.liveClass.iLiveOpenCamera(mainCameraId, 0);
                    var aimCameraId = this.liveClass.deviceService.aimCameraId;
                    this.localPlayerStart(aimCameraId);
                }
                if (vdMainStatus == VdMainStatus.teacherMainVd && cameraSwitchType == 6)
                {
                    String mainCameraId = this.liveClass.deviceService.mainCameraId.Replace("@device:pnp:", "");
                    this.liveClass.iLiveOpenCamera(mainCameraId, 0);
                    var aimCameraId = this.liveClass.deviceService.aimCameraId;
                    this.localPlayerStart(aimCameraId);
                }



                // 主摄像头开启 且为交换辅助摄像头到主屏位置
                if (vdMainStatus == VdMainStatus.auxVd && cameraSwitchType == 3)
                {
                    // Teacher auxiliary view: the auxiliary camera goes to the SDK with second
                    // argument 1. The main camera preview starts only if the teacher's own
                    // container, looked up by role, has cameraCloseStatus 0; other roles start it
                    // without a check. Pointing nextOpenHwnd at the preview and closing the share
                    // lets the type 12 branch and checkOpenShare share the preview once frames
                    // arrive.
                    String aimCameraId = this.liveClass.deviceService.aimCameraId.Replace("@device:pnp:", "");
                    this.liveClass.iLiveOpenCamera(aimCameraId, 1);

                    if (this.liveClass.roleType == RoleType.largeTeacher)
                    {
                        VdPanelContainer vdPanelContainer = this.liveClass.vdPanelContainerUserIdDic["teacher_mainVd"];
                        if (vdPanelContainer.cameraCloseStatus == 0)
                        {
                            aimCameraId = "@device:pnp:" + this.liveClass.deviceService.mainCameraId;
                            this.localPlayerStart(aimCameraId);
                        }

                    }
                    else if (this.liveClass.roleType == RoleType.smallTeacher)
                    {
                        VdPanelContainer vdPanelContainer = this.liveClass.vdPanelContainerUserIdDic[this.liveClass.roomTeacherUserId];
                        if (vdPanelContainer.cameraCloseStatus == 0)
                        {
                            aimCameraId = "@device:pnp:" + this.liveClass.deviceService.mainCameraId;
                            this.localPlayerStart(aimCameraId);
                        }
                    }
                    else
                    {
                        aimCameraId = "@device:pnp:" + this.liveClass.deviceService.mainCameraId;
                        this.localPlayerStart(aimCameraId);
                    }

                    if (vdMainStatus == VdMainStatus.init)
                    {
                        this.liveClass.mixStreamService.mainCameraStatus = false;
                        this.liveClass.mixStreamService.delayStart(4);
                    }

                    // 显示共享桌面
                    this.nextOpenHwnd = this.liveClass.localSmallVideoPlayer.Handle;
                    this.liveClass.liveService.closeScreenShare();

                }

                if (vdMainStatus == VdMainStatus.auxVd && cameraSwitchType == 4)
                {
                    // Ending the auxiliary view only reopens the main camera, with the ID passed
                    // as stored; the type 13 branch then resets to init.
                    String mainCameraId = this.liveClass.deviceService.mainCameraId;
                    this.liveClass.iLiveOpenCamera(mainCameraId, 0);
                }
            }


            // Second half of each camera swap. Outside the init case the code is not tested: the
            // branches notify peers, release operateStatus and reset vdMainStatus or
            // cameraSwitchType so the same pair does not match again.
            if (type == 13)
            {

                if (vdMainStatus == VdMainStatus.init)
                {
                    // For the plain camera, a non-zero code shows the failure dialog and sets
                    // mainCameraStatus false before delayStart(4); code 0 sets it true.
                    if (code != 0)
                    {
                        MessageWindowOK messageTips = new MessageWindowOK("摄像头打开失败，请检查一下设备。可以尝试重新插拔一下摄像头，在设置画面重置设备后再打开摄像头即可！");
                        messageTips.ShowDialog();

                        this.liveClass.mixStreamService.mainCameraStatus = false;
                        this.liveClass.mixStreamService.delayStart(4);
                        return;
                    }


                    this.liveClass.mixStreamService.mainCameraStatus = true;
                    this.liveClass.mixStreamService.delayStart(4);
                }


                // studentAuxVd with type 1 stays in place and only logs; mainwindowRemoteVdSwitch
                // or removeViewerPanelFromMainContent changes the pair later.
                if (vdMainStatus == VdMainStatus.studentAuxVd && cameraSwitchType == 1)
                {
                    LogUtil.LogOut(" vdMainStatus == VdMainStatus open");
                }

                if (vdMainStatus == VdMainStatus.studentAuxVd && cameraSwitchType == 2)
                {
                    LogUtil.LogOut(" vdMainStatus == VdMainStatus close ");
                    cameraSwitchType = 0;
                    vdMainStatus = VdMainStatus.init;
                }
                if (vdMainStatus == VdMainStatus.studentAuxVd && cameraSwitchType == 3)
                {
                    LogUtil.LogOut(" vdMainStatus == VdMainStatus sssss ");
                    cameraSwitchType = 0;
                    vdMainStatus = VdMainStatus.init;
                }

                // Peers get vdPanel1's user ID with mainOvoLocalVdOpenNew and repeat the swap with
                // teacher_auxVd and teacher_mainVd. vdMainStatus stays teacherAuxVd so later
                // handlers know to undo the swap.
                if (vdMainStatus == VdMainStatus.teacherAuxVd && cameraSwitchType == 1)
                {
                    String targetUserIdMainVd = this.liveClass.userIdpanelDic[this.liveClass.vdPanel1];
                    LogUtil.LogOut(targetUserIdMainVd + " mainOvoLocalVdOpenNew ");
                    this.liveClass.iLiveSendMsg("mainOvoLocalVdOpenNew", "", targetUserIdMainVd);
                    this.operateStatus = OperateStatus.close;
                }

                if (vdMainStatus == VdMainStatus.teacherAuxVd && cameraSwitchType == 2)
                {
                    String targetUserIdMainVd = this.liveClass.userIdpanelDic[this.liveClass.vdPanel1];
                    this.operateStatus = OperateStatus.close;
                    vdMainStatus = VdMainStatus.init;
                }

                if (vdMainStatus == VdMainStatus.teacherMainVd && cameraSwitchType == 5)
                {
                    String targetUserIdMainVd = this.liveClass.userIdpanelDic[this.liveClass.vdPanel1];

                    this.liveClass.iLiveSendMsg("mainwindowNormalOpen", "", targetUserIdMainVd);
                    this.operateStatus = OperateStatus.close;
                    vdMainStatus = VdMainStatus.init;
                }

                if (vdMainStatus == VdMainStatus.teacherMainVd && cameraSwitchType == 6)
                {
                    this.operateStatus = OperateStatus.close;
                    vdMainStatus = VdMainStatus.init;
                }

                // 主摄像头开启 且为交换辅助摄像头到主屏位置
                if (vdMainStatus == VdMainStatus.auxVd && cameraSwitchType == 3)
                {
                    // 通知到其他人
                    LogUtil.LogOut(this.currentMainVdPanel + " mainAuxVdOpenNew ");
                    // The panel shown by openAuxCamera supplies the user ID sent with
                    // mainAuxVdOpenNew; vdMainStatus stays auxVd so removePanelFromMainContent
                    // knows to end the view.
                    String targetUserIdMainVd = this.liveClass.userIdpanelDic[this.currentMainVdPanel];
                    this.liveClass.iLiveSendMsg("mainAuxVdOpenNew", "", targetUserIdMainVd);
                    this.operateStatus = OperateStatus.close;
                    cameraSwitchType = 0;
                }

                if (vdMainStatus == VdMainStatus.auxVd && cameraSwitchType == 4)
                {
                    cameraSwitchType = 0;
                    vdMainStatus = VdMainStatus.init;
                }


            }


        }

        /// <summary>
        /// Applies peer commands of message type 0 or 1, dispatched on the command name in cmdType
        /// with msg as its argument. Most branches move the local panels to mirror the sender: show
        /// a user's panel, put vdPanelMain back, or repeat the one-to-one swaps, using the same
        /// shared fields as the local handlers.
        /// </summary>
        public void onVdSwitchNotify(int type, StringBuilder sender, StringBuilder cmdType, StringBuilder nickName, StringBuilder msg)
        {
            if (type == 0 || type == 1)
            {
                if (cmdType.ToString() == "closeBigAuxVd")
                {
                    // Container key by role: roomTeacherUserId by default, teacher_mainVd for
                    // large-class viewers and the one-to-one student, student_mainVd for the
                    // one-to-one teacher. openBigAuxVd repeats the same mapping.
                    String targetVdPlayerContainerUserId = this.liveClass.roomTeacherUserId;
                    if (this.liveClass.roleType == RoleType.largeStudent || this.liveClass.roleType == RoleType.largeAssistant)
                    {
                        targetVdPlayerContainerUserId = "teacher_mainVd";
                    }
                    if (this.liveClass.roleType == RoleType.otoStudent)
                    {
                        targetVdPlayerContainerUserId = "teacher_mainVd";
                    }
                    if (this.liveClass.roleType == RoleType.otoTeacher)
                    {
                        targetVdPlayerContainerUserId = "student_mainVd";
                    }

                    var vdPanelContainer = this.liveClass.vdPanelContainerUserIdDic[targetVdPlayerContainerUserId];

                    vdPanelContainer.modifyCloseStatus();
                }
                if (cmdType.ToString() == "openBigAuxVd")
                {
                    String targetVdPlayerContainerUserId = this.liveClass.roomTeacherUserId;
                    if (this.liveClass.roleType == RoleType.largeStudent || this.liveClass.roleType == RoleType.largeAssistant)
                    {
                        targetVdPlayerContainerUserId = "teacher_mainVd";
                    }
                    if (this.liveClass.roleType == RoleType.otoStudent)
                    {
                        targetVdPlayerContainerUserId = "teacher_mainVd";
                    }
                    if (this.liveClass.roleType == RoleType.otoTeacher)
                    {
                        targetVdPlayerContainerUserId = "student_mainVd";
                    }

                    var vdPanelContainer = this.liveClass.vdPanelContainerUserIdDic[targetVdPlayerContainerUserId];
                    vdPanelContainer.modifyNormalStatus();
                    vdPanelContainer.closeStatus = 0;

                    // Whether the main-size teacher video is shown depends on the container
                    // currently on the main display, not on the one just reopened. Before any
                    // panel has been moved there, vdPanelMain itself is on the main display and
                    // is shown.
                    if (this.currentVdPanelContainer == null || this.currentVdPanelContainer.closeStatus == 0)
                    {
                        this.liveClass.vdPanelMain.Visible = true;
                        if (this.liveClass.vdPanelMain.Width >= this.liveClass.mainGridWidth)
                        {
                            this.liveClass.showFullScreenBtn();
                        }
                    }
                    else
                    {
                        this.liveClass.vdPanelMain.Visible = false;
                        this.liveClass.hideFullScreenBtn();
                    }
                }
                // Only a close value acts: the teacher's container is closed and vdPanelMain and
                // the full-screen button are hidden. Here the one-to-one roles are not remapped
                // and keep roomTeacherUserId.
                if (cmdType.ToString() == "broadVdStatus")
                {
                    var msgValue = msg.ToString();
                    String targetVdPlayerContainerUserId = this.liveClass.roomTeacherUserId;
                    if (this.liveClass.roleType == RoleType.largeStudent || this.liveClass.roleType == RoleType.largeAssistant)
                    {
                        targetVdPlayerContainerUserId = "teacher_mainVd";
                    }
                    var vdPanelContainer = this.liveClass.vdPanelContainerUserIdDic[targetVdPlayerContainerUserId];
                    if (msgValue == "close")
                    {
                        vdPanelContainer.modifyCloseStatus();
                        this.liveClass.vdPanelMain.Visible = false;
                        this.liveClass.hideFullScreenBtn();
                    }
                }

                // Shows the panel for the user ID in msg on the main display, after closing full
                // screen and returning any current panel. vdPanelMain shrinks to thumbnail size,
                // big for small-class viewers, and takes that panel's place in its container,
                // visible only if the container is not closed; its full-screen button is hidden
                // since it is no longer main size.
                if (cmdType.ToString() == "mainAuxVdOpenNew")
                {
                    if (this.liveClass.fullscreen == 1)
                    {
                        this.liveClass.closeFullScreen();
                    }
                    if (this.currentMainVdPanel != null)
                    {
                        removeViewerPanelFromMainContent();
                        this.currentMainVdPanel = null;
                    }
                    Panel toPanel = this.liveClass.panelUserIdDic[msg.ToString()];
                    this.currentVdPanelContainer = (VdPanelContainer)toPanel.Parent;
                    this.currentMainVdPanel = toPanel;
                    addPanelToMainContent(toPanel);
                    if (this.currentVdPanelContainer.closeStatus == 0)
                    {
                        this.liveClass.vdPanelMain.Visible = true;
                    }
                    else
                    {
                        this.liveClass.vdPanelMain.Visible = false;
                    }

                    if (this.liveClass.roleType == RoleType.smallStudent || this.liveClass.roleType == RoleType.smallAssistant)
                    {
                        this.liveClass.vdPanelMain.Size = new System.Drawing.Size(this.liveClass.vdPanelBigWidth, this.liveClass.vdPanelBigHeight);
                    }
                    else
                    {
                        this.liveClass.vdPanelMain.Size = new System.Drawing.Size(this.liveClass.vdPanelWidth, this.liveClass.vdPanelHeight);
                    }

                    this.liveClass.vdPanelMain.Size = new System.Drawing.Size((int)(this.liveClass.vdPanelMain.Size.Width / LiveClass.WidthRatio), (int)(this.liveClass.vdPanelMain.Size.Height / LiveClass.HeightRatio));

                    this.liveClass.hideFullScreenBtn();
                    this.currentVdPanelContainer.Controls.Add(this.liveClass.vdPanelMain);
                }
                // Shows the panel for the user ID in msg on the main display in main status, after
                // returning any current panel and closing full screen.
                if (cmdType.ToString() == "mainwindowNormalOpen")
                {

                    if (this.currentMainVdPanel != null)
                    {
                        // A width at or below either thumbnail width means vdPanelMain is at
                        // thumbnail size, so it is hidden before the old panel returns.
                        if (this.liveClass.vdPanelMain.Size.Width <= this.liveClass.vdPanelBigWidth || this.liveClass.vdPanelMain.Size.Width <= this.liveClass.vdPanelWidth)
                        {
                            this.liveClass.vdPanelMain.Visible = false;
                        }
                        removeViewerPanelFromMainContent();
                        this.currentMainVdPanel = null;

                    }
                    if (this.liveClass.fullscreen == 1)
                    {
                        this.liveClass.closeFullScreen();
                    }
                    this.liveClass.hideFullScreenBtn();
                    Panel toPanel = this.liveClass.panelUserIdDic[msg.ToString()];
                    this.currentVdPanelContainer = (VdPanelContainer)toPanel.Parent;
                    this.currentMainVdPanel = toPanel;
                    this.currentVdPanelContainer.modifyMainStatus();
                    addPanelToMainContent(toPanel);
                }

                // Returns the current panel and puts vdPanelMain back on the main display, showing
                // it if it was at thumbnail width; nothing happens when no panel is shown.
                if (cmdType.ToString() == "mainwindowVdClose")
                {

                    if (this.currentMainVdPanel != null)
                    {
                        if (this.liveClass.vdPanelMain.Size.Width <= this.liveClass.vdPanelBigWidth || this.liveClass.vdPanelMain.Size.Width <= this.liveClass.vdPanelWidth)
                        {
                            this.liveClass.vdPanelMain.Visible = true;
                        }

                        if (this.liveClass.fullscreen == 1)
                        {
                            this.liveClass.closeFullScreen();
                        }
                        this.liveClass.showFullScreenBtn();
                        removeViewerPanelFromMainContent();
                        this.currentMainVdPanel = null;

                        // 垫底
                        addPanelToMainContent(this.liveClass.vdPanelMain);
                    }
                }

                // 1v1主讲自己本地的视频切换到主屏
                if (cmdType.ToString() == "mainOvoLocalVdOpenNew")
                {
                    if (this.currentMainVdPanel != null)
                    {
                        removeViewerPanelFromMainContent();
                        this.currentMainVdPanel = null;
                    }

                    // Needs teacher_auxVd and teacher_mainVd entries in panelUserIdDic; the
                    // auxiliary panel becomes currentMainVdPanel with its home container, and the
                    // main panel becomes the aim panel.
                    Panel teacherAuxVdPanel = this.liveClass.panelUserIdDic["teacher_auxVd"];
                    this.currentVdPanelContainer = (VdPanelContainer)teacherAuxVdPanel.Parent;
                    this.currentVdPanelContainer.modifyMainStatus();
                    this.currentMainVdPanel = teacherAuxVdPanel;


                    Panel teacherMainVdPanel = this.liveClass.panelUserIdDic["teacher_mainVd"];
                    this.currentMainAimVdPanel = teacherMainVdPanel;
                    this.currentMainAimVdParentContainer = (VdPanelContainer)teacherMainVdPanel.Parent;

                    // The teacher's auxiliary panel takes the main panel's thumbnail slot while
                    // the main panel is on the main display. The pair is recorded so
                    // removeViewerPanelFromMainContent can swap them back.
                    teacherMainVdPanel.Parent.Controls.Add(teacherAuxVdPanel);
                    addPanelToMainContent(teacherMainVdPanel);
                }

                // 1v1学生为自己切换到自己本地视频
                if (cmdType.ToString() == "mainwindowRemoteVdOpen")
                {

                    if (this.currentMainVdPanel != null)
                    {
                        removeViewerPanelFromMainContent();
                        this.currentMainVdPanel = null;
                    }

                    // Student-side mirror of the teacher's remote swap: student_auxVd is lodged in
                    // student_mainVd's slot, and student_mainVd is made visible and shown on the
                    // main display.
                    Panel studentAuxVdPanel = this.liveClass.panelUserIdDic["student_auxVd"];
                    this.currentVdPanelContainer = (VdPanelContainer)studentAuxVdPanel.Parent;
                    this.currentVdPanelContainer.modifyMainStatus();
                    this.currentMainVdPanel = studentAuxVdPanel;


                    Panel studentMainVdPanel = this.liveClass.panelUserIdDic["student_mainVd"];
                    this.currentMainAimVdPanel = studentMainVdPanel;
                    this.currentMainAimVdParentContainer = (VdPanelContainer)studentMainVdPanel.Parent;
                    studentMainVdPanel.Parent.Controls.Add(studentAuxVdPanel);
                    studentMainVdPanel.Visible = true;

                    addPanelToMainContent(studentMainVdPanel);


                    // 打开自己的小屏幕
                    this.vdMainStatus = VdMainStatus.studentAuxVd;
                    // The preview is stopped and greyed and cameraSwitchType 1 is set, so the type
                    // 14 branch opens the auxiliary camera on the SDK with argument 1 and, if the
                    // aim panel's container has cameraCloseStatus 0, a main camera preview; the
                    // type 13 branch only logs.
                    this.liveClass.localSmallVideoPlayer.SignalToStop();
                    this.liveClass.localSmallVideoPlayer.WaitForStop();
                    this.liveClass.localSmallVideoPlayer.Parent.BackColor = Color.FromArgb(204, 204, 204);
                    this.liveClass.localSmallVideoPlayer.BackColor = this.liveClass.localSmallVideoPlayer.Parent.BackColor;
                    cameraSwitchType = 1;
                    this.liveClass.liveService.closeCamera();
                }
                // 1v1，学生连续启用视频交换（原来用户始终不关闭）
                if (cmdType.ToString() == "mainwindowRemoteVdSwitch")
                {
                    // Relies on the fields left by mainwindowRemoteVdOpen: currentVdPanelContainer
                    // is student_auxVd's home and the aim fields name student_mainVd. The
                    // auxiliary panel goes home, student_mainVd becomes the plain main panel, and
                    // cameraSwitchType 3 makes the type 14 branch reopen the main camera with the
                    // auxiliary preview and the type 13 branch reset to init.
                    Panel studentAuxVdPanel = this.liveClass.panelUserIdDic["student_auxVd"];
                    this.currentVdPanelContainer.Controls.Add(studentAuxVdPanel);
                    this.currentVdPanelContainer.modifyNormalStatus();

                    // 关闭自己的小屏幕
                    this.liveClass.localSmallVideoPlayer.SignalToStop();
                    this.liveClass.localSmallVideoPlayer.WaitForStop();
                    this.liveClass.localSmallVideoPlayer.Parent.BackColor = Color.FromArgb(204, 204, 204);
                    this.liveClass.localSmallVideoPlayer.BackColor = this.liveClass.localSmallVideoPlayer.Parent.BackColor;

                    this.currentMainAimVdParentContainer.modifyMainStatus();
                    this.currentMainVdPanel = this.currentMainAimVdPanel;
                    this.currentVdPanelContainer = this.currentMainAimVdParentContainer;
                    this.currentMainAimVdPanel = null;

                    this.vdMainStatus = VdMainStatus.studentAuxVd;
                    this.liveClass.localSmallVideoPlayer.Parent.BackColor = Color.FromArgb(204, 204, 204);
                    this.liveClass.localSmallVideoPlayer.BackColor = this.liveClass.localSmallVideoPlayer.Parent.BackColor;

                    cameraSwitchType = 3;
                    this.liveClass.liveService.closeCamera();

                }
            }
        }

        /// <summary>
        /// Puts vdPanelMain back on the main display after returning any current panel, like the
        /// mainwindowVdClose branch but without its null check or full-screen close.
        /// </summary>
        public void restoreInit()
        {

            // vdPanelMain is shown only when its width is at or below both thumbnail widths, where
            // the mainwindowVdClose branch accepts either.
            if (this.liveClass.vdPanelMain.Size.Width <= this.liveClass.vdPanelBigWidth && this.liveClass.vdPanelMain.Size.Width <= this.liveClass.vdPanelWidth)
            {
                this.liveClass.vdPanelMain.Visible = true;
            }

            this.liveClass.showFullScreenBtn();
            removeViewerPanelFromMainContent();
            this.currentMainVdPanel = null;


            // 垫底
            addPanelToMainContent(this.liveClass.vdPanelMain);
        }

    }





}
