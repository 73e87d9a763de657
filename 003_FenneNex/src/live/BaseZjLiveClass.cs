/*
 * Drives the live-class lifecycle for one LiveClass through its web view. Constructor installs the
 * room, capture, video-switch and mix-stream services onto the shared LiveClass. preRetryAsync
 * turns end-of-class signals into a dialog and a return to the class list. destroy and
 * studentExitRoom tell the page to leave the room by injecting script. All state lives on the
 * LiveClass passed to the constructor, so Constructor must run before any other method reads those
 * services.
 */
using FenneNex.live.liveClassBean;
using EO.WebBrowser;
using Aliyun.OSS;
using Aliyun.OSS.Common;
using AForge;
using AForge.Controls;
using AForge.Video;
using AForge.Video.DirectShow;
using Newtonsoft.Json;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;
using System.Threading.Tasks;
using System.Security.Cryptography;
using System.Runtime.ConstrainedExecution;
using System.Windows.Threading;
using Newtonsoft.Json.Linq;
using Timer = System.Timers.Timer;
using Point = System.Windows.Point;
using MessageBox = System.Windows.MessageBox;
using Rectangle = System.Drawing.Rectangle;
using System.Windows.Markup;
using System.Windows.Media;
using Double = System.Double;
using Int32 = System.Int32;
using FenneNex.Properties;
using Size = System.Drawing.Size;

namespace FenneNex.live
{
    /// <summary>
    /// live的处理逻辑，作为webview的回调，受webview唯一驱动
    /// </summary>
    public class BaseZjLiveClass : BaseDelegateLiveClass
    {
        /// <summary>
        /// Shared class state; it stays null after the parameterless constructor, in which case
        /// only Init can run without dereferencing it.
        /// </summary>
        private LiveClass baseLiveClass;
        public BaseZjLiveClass(LiveClass baseLiveClass)
        {
            this.baseLiveClass = baseLiveClass;
        }

        public BaseZjLiveClass()
        {
        }

        public override void Constructor()
        {
            // All five services are given the same LiveClass, so they share its state.
            baseLiveClass.liveService = new ZjLiveService(baseLiveClass);
            baseLiveClass.roomManagerService = new RoomManagerZjService(baseLiveClass);
            baseLiveClass.captureScreenService = new CaptureScreenService(baseLiveClass);
            baseLiveClass.vdSwitchZJService = new VdSwitchZJService(baseLiveClass);
            baseLiveClass.mixStreamZJService = new MixStreamZJService(baseLiveClass);
        }

        public override void Init()
        {
        }

        /// <summary>
        /// Each step code acts only if closeLevel is below that step's level (10 → 101, 5 → 100, 9
        /// → 99), and it raises closeLevel to that level, so a signal is handled once and any lower
        /// signal is ignored afterwards. For example, after step 5 sets 100, step 10 still runs
        /// (100 &lt; 101) but step 9 returns. Other step values do nothing.
        /// </summary>
        public override void preRetryAsync(int step)
        {
            if (step == 10)
            {
                if (baseLiveClass.closeLevel < 101)
                {
                    baseLiveClass.closeLevel = 101;   //已经下课了
                }
                else
                {
                    return;
                }

                string message = "当前课次已经结束！";
                if (baseLiveClass.schoolLiveFlag == 1)
                {
                    message = "当前课程已经结束！";
                }

                MessageWindowOK messageWindow = new MessageWindowOK(message);
                // ShowDialog blocks until the user closes the dialog, so screen sharing is stopped
                // and the page changes only after acknowledgement.
                var result = messageWindow.ShowDialog().Value;

                if (baseLiveClass.shareFlag == 1)
                {
                    baseLiveClass.CloseScreenShare((int)OpScreenShareType.STUDENTACTIVECLOSE);
                }
                MainWindow mainWindow = (MainWindow)System.Windows.Application.Current.MainWindow;
                mainWindow.mainService.GotoClassListPage((int)OpLiveType.CLASSLIST);
            }
            else if (step == 5)
            {
                if (baseLiveClass.closeLevel < 100)
                {
                    baseLiveClass.closeLevel = 100;  //停课一击
                }
                else
                {
                    return;
                }

                MessageWindowOK messageWindow = new MessageWindowOK("课程共享内容存在不当内容，管理员做出停课管制，当前课堂强制结束！");
                var result = messageWindow.ShowDialog().Value;

                if (baseLiveClass.shareFlag == 1)
                {
                    baseLiveClass.CloseScreenShare((int)OpScreenShareType.STUDENTACTIVECLOSE);
                }
                MainWindow mainWindow = (MainWindow)System.Windows.Application.Current.MainWindow;
                mainWindow.mainService.GotoClassListPage((int)OpLiveType.CLASSLIST);
            }
            else if (step == 9)
            {
                if (baseLiveClass.closeLevel < 99)
                {
                    baseLiveClass.closeLevel = 99;  //服务key无效
                }
                else
                {
                    return;
                }

                MessageWindowOK messageWindow = new MessageWindowOK("服务出现问题，请您退出课堂，重新进入！");
                var result = messageWindow.ShowDialog().Value;
                if (baseLiveClass.shareFlag == 1)
                {
                    baseLiveClass.CloseScreenShare((int)OpScreenShareType.STUDENTACTIVECLOSE);
                }
                MainWindow mainWindow = (MainWindow)System.Windows.Application.Current.MainWindow;
                // Unlike the other two steps, an invalid service key returns with
                // OpLiveType.NORMAL rather than CLASSLIST.
                mainWindow.mainService.GotoClassListPage((int)OpLiveType.NORMAL);
            }
        }

        public override void destroy(int type = 0)
        {
            baseLiveClass.captureScreenService.stop();
            // Teacher roles leave through a different page function than students.
            if (baseLiveClass.roleType == RoleType.largeTeacher || baseLiveClass.roleType == RoleType.smallTeacher || baseLiveClass.roleType == RoleType.otoTeacher)
            {
                EOBrowser.wrapEvalScript(baseLiveClass.baseWebControl.WebView, "window.teacherExitRoom()");
            }
            else
            {
                EOBrowser.wrapEvalScript(baseLiveClass.baseWebControl.WebView, "window.exitRoom()");
            }

            if(baseLiveClass.auxVdWebControl != null)
            {
                EOBrowser.wrapEvalScript(baseLiveClass.auxVdWebControl.WebView, "window.exitRoom()");
            }
         
            baseLiveClass.mixStreamZJService.destroy();

            LogUtil.LogOut("BaseZjLiveClass  close!!!");

            // Closing the web views is deferred by one second on a background task, so the exit
            // scripts just sent can run their cleanup in the page first.
            Task task = new Task(() => //稍微带啊时间是为了onCleanUp
            {
                Thread.Sleep(1000);
                baseLiveClass.baseWebControl.WebView.Close(true);
                LogUtil.LogOut("baseLiveClass.baseWebControl.WebView.Close  close!!!");
                if (baseLiveClass.auxVdWebControl != null)
                {
                    baseLiveClass.auxVdWebControl.WebView.Close(true);
                }
            });
            task.Start();
        }

        public override void studentExitRoom()
        {
            EOBrowser.wrapEvalScript(baseLiveClass.baseWebControl.WebView, "window.exitRoom()");

            // Here the auxiliary view is only exited for one-to-one students.
            if (baseLiveClass.auxVdWebControl != null && baseLiveClass.roleType == RoleType.otoStudent)
            {
                EOBrowser.wrapEvalScript(baseLiveClass.auxVdWebControl.WebView, "window.exitRoom()");
            }
            // Blocks the calling thread for three seconds so the exit scripts can finish before
            // the pages reload.
            System.Threading.Thread.Sleep(3000);

            if (baseLiveClass.auxVdWebControl != null && baseLiveClass.roleType == RoleType.otoStudent)
            {
                baseLiveClass.auxVdWebControl.WebView.Reload();
            }

            baseLiveClass.baseWebControl.WebView.Reload();

        }
    }
}
