/*
 * Implements the LiveService operations by forwarding each call to a native
 * ManageILiveSdk.iLiveNative instance created in the constructor. A few members add their own
 * logic: closeScreenShare can restore the main window layout first, openScreenShare ignores a null
 * window handle, and createRoom and joinRoom pass liveClass.definition along. The two SendMsg
 * overloads give each message a sequence number and send it several times. They retry at once on a
 * return value of 1, and start a background task that sends the same message again after one
 * second.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace FenneNex.live
{
    public class TecentLiveService : LiveService
    {
        public   ManageILiveSdk.iLiveNative liveService;
        LiveClass liveClass;
        /// <summary>
        /// Per-instance counter that makes sequence numbers differ between messages sent within the
        /// same server-time value.
        /// </summary>
        int index = 0;
        public TecentLiveService(LiveClass liveClass)
        {
            liveService = new ManageILiveSdk.iLiveNative(0);
            this.liveClass = liveClass;
            index = 0;
        }
        public override void closeCamera()
        {
            liveService.closeCamera();
        }

        public override void closeLiveClass()
        {
            liveService.closeLiveClass();
        }

        public override void closeMic()
        {
            liveService.closeMic();
        }

        public override void closePlayer()
        {
            liveService.closePlayer();
        }

        public override void closeRoom(int type)
        {
            liveService.closeRoom(type);
        }

        public override void closeScreenShare(int exitRoom = 0)
        {
            // With exitRoom set to 1, the window goes back to full work-area width at the left
            // edge, and the role-specific content, IM window, summary window and page share state
            // are restored. The native share is closed in either case.
            if (exitRoom == 1) {
                Application.Current.MainWindow.Width = SystemParameters.WorkArea.Width;
                Application.Current.MainWindow.Left = 0;
                liveClass.parentWindow.Margin = new Thickness(0, 0, 0, 0);
                if (liveClass.roleType == RoleType.smallTeacher)
                {
                    liveClass.parentWindow.VdContent7.Visibility = Visibility.Visible;
                    liveClass.parentWindow.webMainContent.Visibility = Visibility.Visible;
                }
                if (liveClass.roleType == RoleType.otoTeacher)
                {
                    liveClass.parentWindow.webMainContent.Visibility = Visibility.Visible;
                }
                liveClass.imWindow.Hide();
                liveClass.lessonSummaryWindow.Hide();
                EOBrowser.wrapEvalScript(this.liveClass.baseWebControl.WebView, "window.switchScreenShareOff()");
                liveClass.imService.showImFlag = false;
                liveClass.parentWindow.Width = SystemParameters.WorkArea.Width;
                // Leaves 50 pixels of the work-area height out of the parent window.
                liveClass.parentWindow.Height = SystemParameters.WorkArea.Height-50;
            }
            liveService.closeScreenShare();
        }

        public override void createRoom(int roomNum)
        {
            liveService.createRoom(roomNum, this.liveClass.definition);
        }

        public override string getCameraList()
        {
            return liveService.getCameraList();
        }

        public override string getMicList()
        {
            return liveService.getMicList();
        }

        public override string getPlayerList()
        {
            return liveService.getPlayerList();
        }

        public override string getVesion()
        {
            return liveService.getVesion();
        }

        public override void iLiveChangeRole(string szControlRole)
        {
            string json = "";
            // json is empty, so the role string reaches the SDK unchanged.
            liveService.iLiveChangeRole(szControlRole + json);
        }

        public override void initSDK(int appid, int accountType)
        {
            liveService.initSDK(appid, accountType);
        }

        public override void initVideo(int type, ValueType[] hwnds, string[] userIds)
        {
            liveService.initVideo(type, hwnds, userIds);
        }

        public override void joinRoom(int roomNum, int type)
        {
            liveService.joinRoom(roomNum, type, this.liveClass.definition);
        }

        public override void login(string userId, string userSig, string imuserSig)
        {
            liveService.login(userId, userSig, imuserSig);
        }

        public override void loginEx(string userId, string userSig, string imuserSig)
        {
            liveService.loginEx(userId, userSig, imuserSig);
        }

        public override void logout()
        {
            liveService.logout();
        }

        public override void modifyVideoUserId(string oldUserId, string newUserId)
        {
            liveService.modifyVideoUserId(oldUserId, newUserId);
        }

        public override void openCamera(string name)
        {
            liveService.openCamera(name);
        }

        public override void openMic(string name)
        {
            liveService.openMic(name);
        }

        public override void openPlayer(string name)
        {
            liveService.openPlayer(name);
        }

        public override void openScreenShare(IntPtr hwnd)
        {
            Console.WriteLine(" openScreenShare "+ hwnd);
            // A zero window handle returns without calling the SDK, after the log line.
            if (hwnd == IntPtr.Zero)
            {
                return;
            }
            liveService.openScreenShare(hwnd);
        }

        public override void openScreenShare(int x, int y, int top, int bottom)
        {
            liveService.openScreenShare(x, y, top, bottom);
        }

        public override void release()
        {
            liveService.release();
        }

        public override void SendMsg(string type, string nickName, string msg, string seqIdx)
        {
            int currentServerTime = this.liveClass.currentServerTime;
            string userId = this.liveClass.selfUserId;
            // The sequence number is selfUserId_serverTime_index, for example "u1_1000_0". Every
            // send of this message below reuses it.
            string seqNo = userId + "_" + currentServerTime + "_" + index;
            index++;

            LogUtil.LogOut(type+" "+nickName+" "+msg+" "+seqIdx+" SendMsgRecord1");
            int ret = liveService.SendMsg(type, nickName, msg, seqIdx, seqNo, 0);

            // This task always sends a second copy one second later, whatever the first result
            // was. It writes to the same ret variable, and the synchronous retries below also read
            // and write it.
            Task resend = new Task(delegate () {
                Thread.Sleep(1000);
                ret = liveService.SendMsg(type, nickName, msg, seqIdx, seqNo, 0);
            });
            resend.Start();

            // On a return of 1 the message is sent again after 10 ms, and if that also returns 1,
            // once more after 30 ms with the last argument set to 1.
            if (ret == 1)
            {
                Thread.Sleep(10);
                ret = liveService.SendMsg(type, nickName, msg, seqIdx, seqNo, 0);
                if (ret == 1)
                {
                    Thread.Sleep(30);
                    ret = liveService.SendMsg(type, nickName, msg, seqIdx, seqNo, 1);
                }
            }
        }

        public override void SendMsg(string dstUser, string type, string nickName, string msg, string seqIdx)
        {
            int currentServerTime = this.liveClass.currentServerTime;
            string userId = this.liveClass.selfUserId;
            string seqNo = userId + "_" + currentServerTime + "_" + index;
            index++;

            LogUtil.LogOut(dstUser+" "+type +" " + nickName + " " + msg + " " + seqIdx + " SendMsgRecord2");
            int ret = liveService.SendMsg(dstUser, type, nickName, msg, seqIdx, seqNo, 0);
            Task resend = new Task(delegate () {
                Thread.Sleep(1000);
                ret = liveService.SendMsg(dstUser, type, nickName, msg, seqIdx, seqNo, 0);
            });
            resend.Start();

            // This overload for a single destination makes only one synchronous retry on a return
            // of 1, after 10 ms, with the last argument set to 1.
            if (ret == 1)
            {
                Thread.Sleep(10);
                ret = liveService.SendMsg(dstUser, type, nickName, msg, seqIdx, seqNo, 1);
            }
        }

        public override void setTeacherUserId(string TeacherUserId)
        {
            liveService.setTeacherUserId(TeacherUserId);
        }

        public override void startDeviceTest()
        {
            liveService.startDeviceTest();
        }

        public override void stopDeviceTest()
        {
            liveService.stopDeviceTest();
        }
        public override void refreshAuxView(IntPtr hwnd) {
            liveService.refreshAuxView(hwnd);
        }
        public override void mixStream(int zbappId, int bizId) {
            liveService.mixStream(zbappId,bizId);
        }
    }
}
