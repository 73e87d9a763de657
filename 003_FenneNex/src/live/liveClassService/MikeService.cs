/*
 * Turns mic-queue notifications into user role changes, microphone on/off calls and script calls
 * on the class page and the mike window. type 0 carries clearAllMike, openMike and disableMike;
 * any other type carries mikeStatus, micStatus, closeMike, grabMike, selectMike and clearMike. A
 * Creator's userType never changes here. Other users move between Watcher and Joiner, with
 * iLiveChangeRole set to Guest or LiveGuest to match. All the objects touched are reached through
 * the LiveClass given to the constructor.
 */
using EO.Wpf;
using Newtonsoft.Json;
using System;
using System.Text;

namespace FenneNex.live.liveClassService
{
    public class MikeService
    {
        private LiveClass liveClass;
        /// <summary>
        /// Becomes 1 on the first mikeStatus message, after which later mikeStatus messages are
        /// ignored.
        /// </summary>
        public int mikestatusInit = 0;
        public MikeService(LiveClass _liveClass)
        {
            this.liveClass = _liveClass;
            mikestatusInit = 0;
        }
        /// <summary>
        /// cmdType is compared with each name in turn. The other StringBuilders carry the sending
        /// user id, a nick name and a payload whose meaning depends on the command.
        /// </summary>
        public void onMikeNotify(int type, StringBuilder sender, StringBuilder cmdType, StringBuilder nickName, StringBuilder msg)
        {
            String js = null;
            if (type == 0)
            {
                // Non-Creators get controlEnableDisable(0). A Joiner also becomes a Watcher with
                // its mic closed, and every non-Creator ends with role Guest.
                if (cmdType.ToString() == "clearAllMike")
                {
                    if (this.liveClass.userType != LiveClass.UserType.Creator)
                    {
                        js = "window.controlEnableDisable(0);";
                        EOBrowser.wrapEvalScript(this.liveClass.baseWebControl.WebView, js);
                        if (this.liveClass.userType == LiveClass.UserType.Joiner)
                        {
                            this.liveClass.userType = LiveClass.UserType.Watcher;
                            this.liveClass.liveService.closeMic();
                            this.liveClass.liveService.iLiveChangeRole("Guest");
                        }
                        this.liveClass.liveService.iLiveChangeRole("Guest");
                    }
                }
                // For non-Creators this only updates the page; roles and mic stay as they are.
                if (cmdType.ToString() == "openMike")
                {
                    if (this.liveClass.userType != LiveClass.UserType.Creator)
                    {
                        js = "window.controlEnableDisable(0);";
                        EOBrowser.wrapEvalScript(this.liveClass.baseWebControl.WebView, js);
                    }
                }
                // Like clearAllMike but with controlEnableDisable(3), and only a Joiner's role is
                // changed.
                if (cmdType.ToString() == "disableMike")
                {
                    if (this.liveClass.userType != LiveClass.UserType.Creator)
                    {
                        js = "window.controlEnableDisable(3);";
                        EOBrowser.wrapEvalScript(this.liveClass.baseWebControl.WebView, js);
                        if (this.liveClass.userType == LiveClass.UserType.Joiner)
                        {
                            this.liveClass.userType = LiveClass.UserType.Watcher;
                            this.liveClass.liveService.closeMic();
                            this.liveClass.liveService.iLiveChangeRole("Guest");
                        }
                    }
                }
            }
            else
            {

                // msg must hold an integer, or int.Parse throws. A value of 0 sends
                // controlEnableDisable(0), and any other value sends 3.
                if (cmdType.ToString() == "mikeStatus")
                {
                    if (mikestatusInit == 1)
                    {

                        return;
                    }
                    mikestatusInit = 1;
                    int mikeStatus = int.Parse(msg.ToString());
                    if (mikeStatus == 0)
                    {
                        js = "window.controlEnableDisable(0);";
                        EOBrowser.wrapEvalScript(this.liveClass.baseWebControl.WebView, js);
                    }
                    else
                    {
                        js = "window.controlEnableDisable(3);";
                        EOBrowser.wrapEvalScript(this.liveClass.baseWebControl.WebView, js);
                    }
                }
                // For serviceType 0, the main window's mainService gets 0 or 1, with any non-zero
                // value becoming 1. Otherwise the raw value goes to this user's own panel, which
                // must exist in vdPanelContainerUserIdDic under selfUserId or the lookup throws.
                if (cmdType.ToString() == "micStatus")
                {
                    if (this.liveClass.serviceType == 0)
                    {
                        int micStatus = int.Parse(msg.ToString());
                        if (micStatus == 0)
                        {
                            MainWindow mainWindow = (MainWindow)System.Windows.Application.Current.MainWindow;
                            mainWindow.mainService.setMicStatus(0);
                        }
                        else
                        {
                            MainWindow mainWindow = (MainWindow)System.Windows.Application.Current.MainWindow;
                            mainWindow.mainService.setMicStatus(1);
                        }
                    }else
                    {
                        int micStatus = int.Parse(msg.ToString());
                        if (micStatus == 0)
                        {
                            VdPanelContainer vdpanel = this.liveClass.vdPanelContainerUserIdDic[this.liveClass.selfUserId];
                            vdpanel.initMic(micStatus);

                        }
                        else
                        {
                            VdPanelContainer vdpanel = this.liveClass.vdPanelContainerUserIdDic[this.liveClass.selfUserId];
                            vdpanel.initMic(micStatus);

                        }
                    }

                }
                // Tells the mike window to remove the sender; the id is JSON-escaped into a string
                // literal.
                if (cmdType.ToString() == "closeMike")
                {
                    LogUtil.LogOut(sender.ToString() + " closeMike  " + nickName.ToString());
                    EOBrowser.wrapEvalScript(this.liveClass.mikeWindow.webViewOuter, "window.cancelAMike(" + JsonConvert.ToString(sender.ToString()) + ")");
                }
                // Only a Creator lists a new request: addMiker gets the nick name and the sender
                // id.
                if (cmdType.ToString() == "grabMike")
                {
                    if (this.liveClass.userType == LiveClass.UserType.Creator)
                    {
                        LogUtil.LogOut(sender.ToString() + " grabMike  " + nickName.ToString());
                        EOBrowser.wrapEvalScript(this.liveClass.mikeWindow.webViewOuter, "window.addMiker(" + JsonConvert.ToString(nickName.ToString()) + "," + JsonConvert.ToString(sender.ToString()) + ")");
                    }
                }
                // A non-Creator picked from the queue opens its mic with deviceService.micId, or
                // "" when there is no deviceService. It then becomes a Joiner with role LiveGuest,
                // and the page gets controlEnableDisable(2).
                if (cmdType.ToString() == "selectMike")
                {
                    if (this.liveClass.userType != LiveClass.UserType.Creator)
                    {
                        if (this.liveClass.deviceService != null)
                        {
                            this.liveClass.liveService.openMic(this.liveClass.deviceService.micId);
                        }
                        else
                        {
                            this.liveClass.liveService.openMic("");
                        }
                        this.liveClass.userType = LiveClass.UserType.Joiner;
                        this.liveClass.liveService.iLiveChangeRole("LiveGuest");


                        js = "window.controlEnableDisable(2);";
                        EOBrowser.wrapEvalScript(this.liveClass.baseWebControl.WebView, js);
                    }
                }
                if (cmdType.ToString() == "closeMike")
                {
                    LogUtil.LogOut(sender.ToString() + " closeMike  " + nickName.ToString());
                    EOBrowser.wrapEvalScript(this.liveClass.mikeWindow.webViewOuter, "window.cancelAMike(" + JsonConvert.ToString(sender.ToString()) + ")");
                }
                // A Joiner drops back to Watcher with its mic closed and role Guest; a Watcher
                // only gets controlEnableDisable(0).
                if (cmdType.ToString() == "clearMike")
                {
                    if (this.liveClass.userType != LiveClass.UserType.Creator)
                    {
                        if (this.liveClass.userType == LiveClass.UserType.Joiner)
                        {
                            this.liveClass.userType = LiveClass.UserType.Watcher;
                            this.liveClass.liveService.closeMic();
                            this.liveClass.liveService.iLiveChangeRole("Guest");
                        }
                        js = "window.controlEnableDisable(0);";
                        EOBrowser.wrapEvalScript(this.liveClass.baseWebControl.WebView, js);
                    }
                }
            }
        }
    }
}
