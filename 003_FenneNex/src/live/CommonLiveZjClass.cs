/*
 * Connects the live-class web pages to the desktop app. It registers named callbacks on the main
 * video web view and, when one exists, on the auxiliary video web view, and answers each by
 * running script in the page or by changing state on the shared CommonLiveClass instance. All
 * state it reads or writes (role, class status, prepareService, closeLevel, reloadFlag, service
 * type) lives on that instance, so afterInitWebJs must run after its web controls are created. The
 * usual path is: page load complete → host calls initService → service loaded → host calls
 * startCall → OnStartCallOK reported back. Disconnect, kick, error and message callbacks run
 * beside that path, and incoming messages are deduplicated and passed to the IM service.
 */
using EO.WebBrowser;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;

namespace FenneNex.live
{
    /// <summary>
    /// Supplies the delegate hooks for one live class. Every handler reaches the page and the app
    /// state through the CommonLiveClass given to the constructor.
    /// </summary>
    public class CommonLiveZjClass: CommonLiveDelegateClass
    {
        /// <summary>
        /// Shared live-class state. Every handler reads and writes through it. It stays null with
        /// the parameterless constructor, so afterInitWebJs needs the other constructor.
        /// </summary>
        CommonLiveClass commonLiveClass;
        /// <summary>
        /// Matched as a substring of the error text from the page. Any error containing it is shown
        /// to the user as FRONT_ERROR_MSG_LIMIT_REACH.
        /// </summary>
        const string BACK_ERROR_MSG_LIMIT_REACH = "呼叫失败: Participant limit reached";
        const string FRONT_ERROR_MSG_LIMIT_REACH = "因为并发量不足的原因，目前无法进入课堂，请联系管理员。邮箱service@support.example";
        /// <summary>
        /// Fallback text shown for every error that does not contain BACK_ERROR_MSG_LIMIT_REACH.
        /// </summary>
        const string FRONT_ERROR_MSG_COMMON = "您的设备可能没找到或者其他故障，麻烦您检查一下设备情况或者尝试重新进入课堂！";
        public CommonLiveZjClass(CommonLiveClass commonLiveClass)
        {
            this.commonLiveClass = commonLiveClass;
        }
        public CommonLiveZjClass()
        {
        }

        /// <summary>
        /// This variant needs no panel layout, so the hook is empty.
        /// </summary>
        public override void initCommonPanelLayout()
        {
        }

        //自警云
        HashSet<String> imSeqNoSet = new HashSet<string>();
        Dictionary<string, string> userDic = new Dictionary<string, string>();
        static JSExtInvokeHandler du;
        /// <summary>
        /// Registers every page callback by name. Each registration holds only from this call
        /// onward. The aux handlers exist only if auxVdWebControl was non-null when this ran, so an
        /// aux view created later gets none of them.
        /// </summary>
        public override void afterInitWebJs()
        {

             //自警初始化成功 
            commonLiveClass.baseWebControl.WebView.RegisterJSExtensionFunction("ZJLoadInitComplete", delegate (object senderJs, JSExtInvokeArgs e)
            {

                // For school live classes the page logs in to IM first. selfUserId and imAppId are
                // inserted without quotes, so the page receives them as numeric literals. Only the
                // signature is quoted.
                if (commonLiveClass.schoolLiveFlag == 1)
                {
                    EOBrowser.wrapEvalScript(commonLiveClass.baseWebControl.WebView, "window.webimLogin(" + commonLiveClass.selfUserId + "," + commonLiveClass.imAppId + ",\""+ commonLiveClass.imuserSig +"\")");
                }
            
                // Teacher roles start the media service as soon as the page reports it has loaded.
                // This branch also runs after a teacher-side reload, because callDisconnected
                // reloads the page.
                if (commonLiveClass.roleType == RoleType.largeTeacher || commonLiveClass.roleType == RoleType.smallTeacher || commonLiveClass.roleType == RoleType.otoTeacher)
                    {
                        LogUtil.LogOut("ZJLoadInitComplete initConfig ");
                        Thread.Sleep(30);
                        // selfNickName goes through JsonConvert.ToString, so it reaches the script
                        // as a quoted, escaped string literal. reloadFlag is 1 when the aux stream
                        // was on at the last disconnect, as set in callDisconnected. The other
                        // values are concatenated as they are.
                        EOBrowser.wrapEvalScript(commonLiveClass.baseWebControl.WebView, "window.initService(\""
                          + commonLiveClass.appConfig.ZjysMcuHost + "\", \""
                          + commonLiveClass.zijingRoomId + "\", \""
                          + commonLiveClass.hostPin + "\", \""
                          + commonLiveClass.guestPin + "\", "
                          + JsonConvert.ToString(commonLiveClass.selfNickName) + ","
                          + commonLiveClass.selfUserId + ","
                          + commonLiveClass.reloadFlag + ",\""
                          + commonLiveClass.currentRtmpName + "\","
                          + commonLiveClass.definition + ")");
                    }
                    else
                    {
                        // Non-teacher roles start the service here only when prepareService is 4.
                        // In that case they also join the room and reset the value to 0. Otherwise
                        // they record 3 and start nothing.
                        if (commonLiveClass.prepareService == 4)
                        {
                            LogUtil.LogOut("ZJLoadInitComplete initConfig prepareService = 4");
                            Thread.Sleep(30);
                            EOBrowser.wrapEvalScript(commonLiveClass.baseWebControl.WebView, "window.initService(\""
                            + commonLiveClass.appConfig.ZjysMcuHost + "\", \""
                            + commonLiveClass.zijingRoomId + "\", \""
                            + commonLiveClass.hostPin + "\", \""
                            + commonLiveClass.guestPin + "\", "
                            + JsonConvert.ToString(commonLiveClass.selfNickName) + ","
                            + commonLiveClass.selfUserId + ","
                            + commonLiveClass.reloadFlag + ",\""
                            + commonLiveClass.currentRtmpName + "\","
                            + commonLiveClass.definition + ")");
                            // A one-to-one student's aux view is initialised right after the main
                            // view, with the same arguments.
                            if (commonLiveClass.auxVdWebControl != null && commonLiveClass.roleType == RoleType.otoStudent)
                            {
                                LogUtil.LogOut(" auxVdWebControl ZJLoadInitComplete initConfig ");
                                EOBrowser.wrapEvalScript(commonLiveClass.auxVdWebControl.WebView, "window.initService(\""
                            + commonLiveClass.appConfig.ZjysMcuHost + "\", \""
                            + commonLiveClass.zijingRoomId + "\", \""
                            + commonLiveClass.hostPin + "\", \""
                            + commonLiveClass.guestPin + "\", "
                            + JsonConvert.ToString(commonLiveClass.selfNickName) + ","
                            + commonLiveClass.selfUserId + ","
                            + commonLiveClass.reloadFlag + ",\""
                            + commonLiveClass.currentRtmpName + "\","
                            + commonLiveClass.definition + ")");

                            }
                            // Joins the room only after initService has been sent. Resetting
                            // prepareService to 0 afterwards lets a later aux page load for a
                            // one-to-one student pass the check in the aux load handler.
                            commonLiveClass.liveService.joinRoom(commonLiveClass.currentRoomNum, 1);
                            commonLiveClass.prepareService = 0;
                        }
                    else
                    {
                        LogUtil.LogOut("ZJLoadInitComplete  commonLiveClass.prepareService =3");
                        // For a one-to-one student, a non-zero value makes the aux load handler
                        // return without initialising the aux view.
                        commonLiveClass.prepareService = 3;
                    }
                }
                

                Thread.Sleep(10);
                // Sends the main content area's position and size to the page. For example, a
                // margin of 10,20 with a size of 800×600 produces
                // window.initVdLayout(10,20,800,600). The identical call below repeats it after
                // another 10 ms.
                EOBrowser.wrapEvalScript(commonLiveClass.baseWebControl.WebView, "window.initVdLayout(" + commonLiveClass.parentWindow.webMainContent.Margin.Left + ","
                + commonLiveClass.parentWindow.webMainContent.Margin.Top + ","
                + commonLiveClass.parentWindow.webMainContent.Width + ","
                + commonLiveClass.parentWindow.webMainContent.Height + ")");

                Thread.Sleep(10);
                EOBrowser.wrapEvalScript(commonLiveClass.baseWebControl.WebView, "window.initVdLayout(" + commonLiveClass.parentWindow.webMainContent.Margin.Left + ","
                + commonLiveClass.parentWindow.webMainContent.Margin.Top + ","
                + commonLiveClass.parentWindow.webMainContent.Width + ","
                + commonLiveClass.parentWindow.webMainContent.Height + ")");

            });
            //aux
            if (commonLiveClass.auxVdWebControl != null)
            {
                // Aux page load. A one-to-one teacher always initialises the aux view. Other roles
                // either return or initialise only when the aux area is already visible.
                commonLiveClass.auxVdWebControl.WebView.RegisterJSExtensionFunction("ZJLoadInitComplete", delegate (object senderJs, JSExtInvokeArgs e)
                {

                    if (commonLiveClass.roleType == RoleType.otoTeacher)
                    {
                        LogUtil.LogOut(" auxVdWebControl ZJLoadInitComplete initConfig ");
                        EOBrowser.wrapEvalScript(commonLiveClass.auxVdWebControl.WebView, "window.initService(\""
                        + commonLiveClass.appConfig.ZjysMcuHost + "\", \""
                        + commonLiveClass.zijingRoomId + "\", \""
                        + commonLiveClass.hostPin + "\", \""
                        + commonLiveClass.guestPin + "\", "
                        + JsonConvert.ToString(commonLiveClass.selfNickName) + ","
                        + commonLiveClass.selfUserId + ","
                        + commonLiveClass.reloadFlag + ",\""
                        + commonLiveClass.currentRtmpName + "\","
                        + commonLiveClass.definition + ")");
                    }
                    else
                    {
                        // A one-to-one student with a non-zero prepareService returns here. That
                        // student's aux view is initialised from the main handler's
                        // prepareService-4 path instead.
                        if (commonLiveClass.roleType == RoleType.otoStudent && commonLiveClass.prepareService != 0)
                            return;
                        // Visibility is used as the sign that aux video was active. After an aux
                        // disconnect the area stays visible, so the reloaded page is initialised
                        // again. After closeAuxWindow the area is hidden before the reload, so
                        // initialisation is skipped.
                        if (commonLiveClass.parentWindow.vdMainContent.Visibility == Visibility.Visible)
                        {
                            LogUtil.LogOut(" auxVdWebControl ZJLoadInitComplete initConfig  refresh");
                            EOBrowser.wrapEvalScript(commonLiveClass.auxVdWebControl.WebView, "window.initService(\""
                        + commonLiveClass.appConfig.ZjysMcuHost + "\", \""
                        + commonLiveClass.zijingRoomId + "\", \""
                        + commonLiveClass.hostPin + "\", \""
                        + commonLiveClass.guestPin + "\", "
                        + JsonConvert.ToString(commonLiveClass.selfNickName) + ","
                        + commonLiveClass.selfUserId + ","
                        + commonLiveClass.reloadFlag + ",\""
                        + commonLiveClass.currentRtmpName + "\","
                        + commonLiveClass.definition + ")");

                        }
                    }
                });
            }

 




            //姿势初始化成功
            commonLiveClass.baseWebControl.WebView.RegisterJSExtensionFunction("ZJSeveiceLoadComplete", delegate (object senderJs, JSExtInvokeArgs e)
            {
                LogUtil.LogOut("ZJSeveiceLoadComplete " + commonLiveClass.classStatus);
                // Marks the service as loaded. This replaces 3 or 0, so any later aux page load
                // for a one-to-one student returns early until the value is reset to 0.
                commonLiveClass.prepareService = 1;

                // Teachers start the call here only when reconnecting. That status is set in
                // callDisconnected before the page reload.
                if (commonLiveClass.roleType == RoleType.largeTeacher || commonLiveClass.roleType == RoleType.smallTeacher || commonLiveClass.roleType == RoleType.otoTeacher)//课堂发起端，上课不推流
                {
                        if (commonLiveClass.classStatus == ClassStatus.reload)//断线重连
                        {
                            EOBrowser.wrapEvalScript(commonLiveClass.baseWebControl.WebView, "window.startCall(\"" + commonLiveClass.deviceService.mainCameraId + "\",\""
                            + commonLiveClass.deviceService.micId + "\")");
                        }
                }
                else
                {
                        // Students start publishing with the main camera and microphone when the
                        // class status is 1 or reload.
                        if (commonLiveClass.classStatus == 1)//老师上课会被置为confirm状态，推流
                    {
                        EOBrowser.wrapEvalScript(commonLiveClass.baseWebControl.WebView, "window.startCall(\"" + commonLiveClass.deviceService.mainCameraId + "\",\"" + commonLiveClass.deviceService.micId + "\")");
                    }
                    if (commonLiveClass.classStatus == ClassStatus.reload)//断线重连
                    {
                        EOBrowser.wrapEvalScript(commonLiveClass.baseWebControl.WebView, "window.startCall(\"" + commonLiveClass.deviceService.mainCameraId + "\",\""
                        + commonLiveClass.deviceService.micId + "\")");
                    }
                }
                
            });



            //姿势aux初始化成功
            if (commonLiveClass.auxVdWebControl != null)
            {
                // Aux service loaded. When screen sharing is on, the aux page shares the screen.
                // Otherwise it calls with the aim camera and an empty microphone id.
                commonLiveClass.auxVdWebControl.WebView.RegisterJSExtensionFunction("ZJSeveiceLoadComplete", delegate (object senderJs, JSExtInvokeArgs e)
                {
                    LogUtil.LogOut("Aux ZJSeveiceLoadComplete ");
                    if (commonLiveClass.shareFlag == 1)
                    {
                        EOBrowser.wrapEvalScript(commonLiveClass.auxVdWebControl.WebView, "window.openScreenShareJS()");
                    }
                    else
                        EOBrowser.wrapEvalScript(commonLiveClass.auxVdWebControl.WebView, "window.startCall(\"" + commonLiveClass.deviceService.aimCameraId + "\",\"\")");

                });
            }

            ///注册JS回调
            ///被踢
            commonLiveClass.baseWebControl.WebView.RegisterJSExtensionFunction("kick", delegate (object senderJs, JSExtInvokeArgs e)
            {
                LogUtil.LogOut("kick " + DateTime.Now);
                // closeLevel acts as a one-way latch. A kick runs only while the level is below 80
                // and then raises it to 80. A second kick, or any close that already set 80 or
                // more, returns here. A student disconnect sets only 70, so a later kick still
                // gets through.
                if (commonLiveClass.closeLevel < 80)
                {
                    commonLiveClass.closeLevel = 80;
                }
                else
                    return;
                // ShowDialog is modal, so navigation waits until the user confirms.
                MessageWindowOK w = new MessageWindowOK("您的账号在其他客户端进入直播课堂，请退出直播。");
                bool dialogResult = (bool)w.ShowDialog();
                MainWindow MainWindow = (MainWindow)System.Windows.Application.Current.MainWindow;

                // School live classes return to the list page given by OpLiveType.CLASSLIST. Other
                // classes first stop an active screen share and then go to page 2.
                if (commonLiveClass.schoolLiveFlag == 1)
                {
                    MainWindow.mainService.GotoClassListPage((int)OpLiveType.CLASSLIST);
                }
                else
                {
                    if (commonLiveClass.shareFlag == 1)
                    {
                        commonLiveClass.CloseScreenShare(0);
                    }
                    MainWindow.mainService.GotoClassListPage(2);
                }
            });
            //断线
            commonLiveClass.baseWebControl.WebView.RegisterJSExtensionFunction("callDisconnected", delegate (object senderJs, JSExtInvokeArgs e)
            {
                string s = e.Arguments[0] as string;
                LogUtil.LogOut("callDisconnectedHandler " + s + DateTime.Now);
                // Records whether the aux stream was active. The next initService then passes 1 or
                // 0 to the page as reloadFlag.
                commonLiveClass.reloadFlag = commonLiveClass.vdSwitchZJService.otoAuxStatus ? 1 : 0;

                // Teacher path: stop screen capture, mark the status reload and prepareService 4,
                // wait a second, then reload the page. The load handler then calls initService,
                // and the service-loaded handler sees reload and calls startCall again.
                if (commonLiveClass.roleType == RoleType.largeTeacher || commonLiveClass.roleType == RoleType.smallTeacher || commonLiveClass.roleType == RoleType.otoTeacher)
                {
                    commonLiveClass.captureScreenService.stop();
                    commonLiveClass.classStatus = ClassStatus.reload;
                    commonLiveClass.prepareService = 4;
                    Thread.Sleep(1000);
                    commonLiveClass.baseWebControl.WebView.Reload();
                }
                else
                {
                    // Students handle only the first disconnect. The level rises to 70, so a later
                    // disconnect returns here, while a kick (threshold 80) still runs.
                    if (commonLiveClass.closeLevel < 70)
                    {
                        commonLiveClass.closeLevel = 70;
                    }
                    else
                        return;

                    // Asks the server for the room's current service type. If it differs from the
                    // cached serviceType, the class has moved and preRetry(9) reconnects.
                    // Otherwise the user is told to wait.
                    int newServiceType = RoomManagerService.getServiceType(commonLiveClass.eoBrowser,
                            commonLiveClass.currentRoomNum + "", commonLiveClass.appConfig.ZBfwUrl);
                    if (newServiceType != commonLiveClass.serviceType)//课堂已被改变
                        {
                        commonLiveClass.preRetry(9);

                    }
                    else//课堂状态没有改变
                        {
                        MessageWindowOK w = new MessageWindowOK("主讲教师临时掉线，如果主讲教师上线，稍后继续上课！也可能您临时掉线，稍后会自动帮您继续上课");
                        w.ShowDialog();
                        // After the dialog, a student in service type 0 leaves the room and the
                        // class status is reset to 0.
                        if (commonLiveClass.serviceType == 0)
                        {
                            commonLiveClass.studentExitRoom();
                            commonLiveClass.classStatus = 0;
                        }
                    }
                }

            });
            //断线 aux
            if (commonLiveClass.auxVdWebControl != null)
            {
                commonLiveClass.auxVdWebControl.WebView.RegisterJSExtensionFunction("callDisconnected", delegate (object senderJs, JSExtInvokeArgs e)
                {
                    // Aux disconnect only reloads the aux page after one second. The aux load
                    // handler then decides from role and visibility whether to initialise it
                    // again.
                    string s = e.Arguments[0] as string;
                    LogUtil.LogOut("Axu callDisconnectedHandler " + s + DateTime.Now);
                    Thread.Sleep(1000);
                    commonLiveClass.auxVdWebControl.WebView.Reload();
                });
                // Called when the aux camera cannot be found. Screen capture restarts, the aux
                // area is hidden, the aux page leaves its room, and the user is asked to check the
                // device.
                commonLiveClass.auxVdWebControl.WebView.RegisterJSExtensionFunction("callbackAuxNotExist", delegate (object senderJs, JSExtInvokeArgs e)
                {
                    // 重新拉起阿里流
                    commonLiveClass.captureScreenService.start(1);
                    commonLiveClass.parentWindow.vdMainContent.Visibility = Visibility.Hidden;
                    EOBrowser.wrapEvalScript(commonLiveClass.auxVdWebControl.WebView, "window.exitRoom()");
                    Thread.Sleep(10);
                    MessageWindowOK w = new MessageWindowOK("辅助摄像头未发现，请检查一下设备，可以通过设置画面的重置设备操作取得最新的设备！");
                    bool dialogResult = (bool)w.ShowDialog();
                });
            }
            //错误信息回调给前端
            commonLiveClass.baseWebControl.WebView.RegisterJSExtensionFunction("callError", delegate (object senderJs, JSExtInvokeArgs e)
            {
                // Each main-view error is written to the local log and posted to the server before
                // anything is shown, so suppressed errors are still recorded.
                string result = e.Arguments[0] as string;
                LogUtil.LogOut("callError " + result + DateTime.Now);
                //记录错误信息
                logErrorInDB(result);
                // A large-class assistant does not see errors whose text mentions both the browser
                // and a device. Other roles, and all other errors, get the dialog.
                if (result.Contains("浏览器") && result.Contains("设备"))
                {
                    if (commonLiveClass.roleType == RoleType.largeAssistant)
                    {//大班助教屏蔽错误信息
                        return;
                    }
                }

                // The raw error text is never shown. It is mapped to one of two fixed messages.
                MessageWindowOK w = new MessageWindowOK(getMsgForFrontShow(result));
                w.ShowDialog();
            });
            //错误信息回调给前端
            if (commonLiveClass.auxVdWebControl != null)
            {
                // Aux errors are logged and shown the same way, but without the assistant
                // exception.
                commonLiveClass.auxVdWebControl.WebView.RegisterJSExtensionFunction("callError", delegate (object senderJs, JSExtInvokeArgs e)
                {
                    string result = e.Arguments[0] as string;
                    LogUtil.LogOut("callError aux " + result + DateTime.Now);
                    //记录错误信息
                    logErrorInDB(result);
                    MessageWindowOK w = new MessageWindowOK(getMsgForFrontShow(result));
                    w.ShowDialog();
                });
            }
            // recvMsg gets one tab-separated string. The fields are: 0 pin or control word, 1
            // recipient id or ALL, 2 sender id, 3 role, 4 Base64 content, 5 real sender id, 6
            // integer sequence number, 7 IM sequence number used for deduplication.
            commonLiveClass.baseWebControl.WebView.RegisterJSExtensionFunction("recvMsg", delegate (object senderJs, JSExtInvokeArgs e)
            {

                    // Messages that arrive once the class is at or past destroy are dropped.
                    if (commonLiveClass.classStatus >= LiveClass.ClassStatus.destroy)
                        return;

                    String textMsg = (String)e.Arguments[0];
                    String userId = (String)e.Arguments[1];
                    double userSeqNo = Convert.ToDouble(e.Arguments[2]);
                    String[] textMsgArr = textMsg.Split(new[] { "\t" }, StringSplitOptions.None);
                    StringBuilder recvUserPin = new StringBuilder(textMsgArr[0]);
                    StringBuilder recvUserId = new StringBuilder(textMsgArr[1]);//消息接收者 to
                    StringBuilder sendUserId = new StringBuilder(textMsgArr[2]);//消息发送者 from
                    StringBuilder Role = new StringBuilder(textMsgArr[3]);
                    string decodeBase64 = "";
                    // Content that is not valid Base64 is swallowed and passed on as an empty
                    // string. The message is still delivered.
                    try
                    {
                        byte[] textMsgCxtArr = Convert.FromBase64String(textMsgArr[4]);
                        decodeBase64 = Encoding.UTF8.GetString(textMsgCxtArr);
                    }
                    catch (Exception)
                    {
                    }
                    StringBuilder textMsgCxt = new StringBuilder(decodeBase64);//消息内容
                    StringBuilder fromUserIdReal = new StringBuilder(textMsgArr[5]);
                    // int.Parse throws on a non-numeric field 6, and then the rest of this handler
                    // does not run.
                    int textMsgSeqNo = int.Parse(textMsgArr[6]);
                    var imSeqNo = textMsgArr[7];
                    // imSeqNoSet is shared with recvMsgTc. A message with the same IM sequence
                    // number is handled only once across both callbacks, even if delivered twice.
                    if (imSeqNoSet.Contains(imSeqNo))
                    {
                        return;
                    }
                    imSeqNoSet.Add(imSeqNo);

                    // Duplicate-login handshake, checked before the self-sender filter so copies
                    // of the same account see each other. A probe "whoisSameUser" from this user
                    // id gets the reply "IamSameUser". That reply gets "kickYou". A "kickYou" from
                    // this id runs window.kick() in the page.
                    if (recvUserPin.ToString() == "whoisSameUser")
                    {
                        if (textMsgArr[2] == commonLiveClass.selfUserId)
                        {
                            commonLiveClass.iLiveSendMsg(commonLiveClass.selfUserId, "IamSameUser", "", "");
                            return;
                        }
                    }
                    if (textMsgArr[0] == "IamSameUser")
                    {
                        if (textMsgArr[2] == commonLiveClass.selfUserId)
                        {
                            commonLiveClass.iLiveSendMsg(commonLiveClass.selfUserId, "kickYou", "", "");
                            return;
                        }
                    }
                    if (textMsgArr[0] == "kickYou")
                    {
                        if (textMsgArr[2] == commonLiveClass.selfUserId)
                        {
                            commonLiveClass.baseWebControl.WebView.EvalScript("window.kick()");
                            return;
                        }
                    }

                    // Routing: recipient ALL gives a broadcast (p2p 0). A recipient equal to this
                    // user gives a private message (p2p 1). Messages for anyone else are dropped.
                    int p2p = 1;
                    if (textMsgArr[1] == "ALL")
                    {
                        p2p = 0;
                    }
                    else
                    {
                        if (textMsgArr[1] == commonLiveClass.selfUserId)
                        {
                            p2p = 1;
                        }
                        else
                        {
                            return;
                        }
                    }
                    // The client's own messages are not passed on, so it does not process what it
                    // sent.
                    if (textMsgArr[2] == commonLiveClass.selfUserId)
                    {
                        return;
                    }
                    // Fields are wrapped in new StringBuilder objects and passed in the order
                    // sender, pin, role, content, real sender, sequence number.
                    commonLiveClass.imService.onImMsgCallback(p2p, sendUserId, recvUserPin, Role, textMsgCxt, fromUserIdReal, textMsgSeqNo);

                
            });



            //imServiceModify

            commonLiveClass.baseWebControl.WebView.RegisterJSExtensionFunction("recvMsgTc", delegate (object senderJs, JSExtInvokeArgs e)
            {

                // recvMsgTc gets the fields as separate arguments: 0 p2p flag, 1 pin, 2 role, 3
                // real sender, 4 Base64 content, 5 sequence number, 7 IM sequence number, 8
                // sender. No recipient or self-sender filter is applied here.
                if (commonLiveClass.classStatus >= LiveClass.ClassStatus.destroy)
                    return;
                var imSeqNo = (string)e.Arguments[7];
                if (imSeqNoSet.Contains(imSeqNo))
                {
                    return;
                }
                imSeqNoSet.Add(imSeqNo);
                string decodeBase64 = "";
                try
                {
                    byte[] textMsgCxtArr = Convert.FromBase64String((string)e.Arguments[4]);
                    decodeBase64 = Encoding.UTF8.GetString(textMsgCxtArr);
                }
                catch (Exception)
                {
                }
                // The arguments are reordered to match recvMsg's call, so onImMsgCallback receives
                // both paths in the same order.
                commonLiveClass.imService.onImMsgCallback(Convert.ToInt32(e.Arguments[0]),
                    new StringBuilder((string)e.Arguments[8]),
                    new StringBuilder((string)e.Arguments[1]),
                    new StringBuilder((string)e.Arguments[2]),
                    new StringBuilder(decodeBase64),
                    new StringBuilder((string)e.Arguments[3]),
                    Convert.ToInt32(e.Arguments[5]));

            });

            // Lets the page's kicked event lead into the page's own kick function.
            JSExtInvokeHandler dp = delegate(object senderJs, JSExtInvokeArgs e)
            {
                commonLiveClass.baseWebControl.WebView.EvalScript("window.kick()");
            };
            commonLiveClass.baseWebControl.WebView.RegisterJSExtensionFunction("kickedEventCall", dp);

            // After IM login the page asks to join the group named by the live class id.
            commonLiveClass.baseWebControl.WebView.RegisterJSExtensionFunction("tcImLoginCallBack", delegate (object senderJs, JSExtInvokeArgs e)
            {
                commonLiveClass.baseWebControl.WebView.EvalScript("window.applyJoinGroup(" + commonLiveClass.liveClassId + ")");

            });
            commonLiveClass.baseWebControl.WebView.RegisterJSExtensionFunction("createImGroupUsingPOST", delegate (object senderJs, JSExtInvokeArgs e)
            {
                // Asks the server to create the IM group for this class. Only status 201 leads to
                // the join request. Any other status does nothing.
                EOResponse resultStr = commonLiveClass.eoBrowser.Post(commonLiveClass.appConfig.ZBfwUrl + "/mstliveclassroom/imgroup/" + commonLiveClass.liveClassId, null, 0);
                if (resultStr.Status == 201)
                {
                    commonLiveClass.baseWebControl.WebView.EvalScript("window.applyJoinGroup(" + commonLiveClass.liveClassId + ")");
                }
            });


            //结束投屏
            if (commonLiveClass.auxVdWebControl != null)
            {
                // Ends aux projection only while the aux area is visible. Screen capture restarts,
                // the area is hidden, and the page is reset. The aux page is then reloaded, and
                // because the area is now hidden, the aux load handler does not initialise it
                // again.
                commonLiveClass.auxVdWebControl.WebView.RegisterJSExtensionFunction("closeAuxWindow", (sender, e) =>
                {
                    if (commonLiveClass.parentWindow.vdMainContent.Visibility == Visibility.Visible)
                    {
                        commonLiveClass.captureScreenService.start(1);
                        commonLiveClass.parentWindow.vdMainContent.Visibility = Visibility.Hidden;
                        // For roles other than 0 and one-to-one student, the active border is
                        // cleared and the slide is reset to baseInit.png. Service type 0 does this
                        // in the base view, and other types in webMainControl.
                        if (commonLiveClass.roleType != 0 && commonLiveClass.roleType != RoleType.otoStudent)
                        {
                            EOBrowser.wrapEvalScript(commonLiveClass.baseWebControl.WebView, "window.clearActiveBorder();");
                            Thread.Sleep(10);
                            if (commonLiveClass.serviceType == 0)
                                EOBrowser.wrapEvalScript(commonLiveClass.baseWebControl.WebView, "window.switchPPT(\"baseInit.png\"," + 0 + "," + 0 + ")");
                            else
                                EOBrowser.wrapEvalScript(commonLiveClass.webMainControl.WebView, "window.switchPPT(\"baseInit.png\"," + 0 + "," + 0 + ")");
                        }
                        Thread.Sleep(10);
                        commonLiveClass.auxVdWebControl.WebView.Reload();
                    }
                });
            }
            commonLiveClass.baseWebControl.WebView.RegisterJSExtensionFunction("preRetryAsync", (sender, e) =>
            {
                // The page chooses the retry level, and it is passed through unchanged.
                int level = Convert.ToInt32(e.Arguments[0]);
                commonLiveClass.preRetryAsync(level);
            });

            commonLiveClass.baseWebControl.WebView.RegisterJSExtensionFunction("OnStartCallOK", (sender, e) =>
            {
                // Reports a successful call start to the room manager. The second argument is 3
                // for teacher roles and 4 for all others.
                if (commonLiveClass.roleType == RoleType.largeTeacher || commonLiveClass.roleType == RoleType.smallTeacher || commonLiveClass.roleType == RoleType.otoTeacher)
                    commonLiveClass.roomManagerService.onSdkCallback(0, 3);
                else
                    commonLiveClass.roomManagerService.onSdkCallback(0, 4);
            });
            if (commonLiveClass.auxVdWebControl != null)
            {
                commonLiveClass.auxVdWebControl.WebView.RegisterJSExtensionFunction("OnStartCallOK", (sender, e) =>
                {
                    LogUtil.LogOut("auxVdWebControl OnStartCallOK " + DateTime.Now);
                    // Showing the aux area here is what makes later aux reloads initialise again,
                    // and what lets closeAuxWindow act.
                    commonLiveClass.parentWindow.vdMainContent.Visibility = Visibility.Visible;
                });
            }

            // Shows page-supplied text as is, unlike callError, which maps text to fixed messages.
            commonLiveClass.baseWebControl.WebView.RegisterJSExtensionFunction("showMessageBoxWin", (sender, e) =>
            {
                string result = e.Arguments[0] as string;
                MessageWindowOK w = new MessageWindowOK(result);
                w.ShowDialog();
            });


            // The view-switch service registers its own callbacks after these.
            commonLiveClass.vdSwitchZJService.initWebJs();

        }

        /// <summary>
        /// Matches by substring, so for example "Error: 呼叫失败: Participant limit reached (max 50)"
        /// maps to the limit message. Any other text maps to the common message.
        /// </summary>
        private string getMsgForFrontShow(string errorMsg)
        {
            if(errorMsg.Contains(BACK_ERROR_MSG_LIMIT_REACH))
            {
                return FRONT_ERROR_MSG_LIMIT_REACH;
            }
            return FRONT_ERROR_MSG_COMMON;
        }

        /// <summary>
        /// Posts a JSON record with message, roomId and userId to the log endpoint under
        /// ZjysHyglUrl. userId is parsed with Int64.Parse, so a non-numeric selfUserId throws
        /// FormatException before anything is sent.
        /// </summary>
        private void logErrorInDB(string errorReason)
        {
            Dictionary<string, object> errorRecord = new Dictionary<string, object>();
            errorRecord.Add("message", errorReason);
            errorRecord.Add("roomId", commonLiveClass.zijingRoomId);
            errorRecord.Add("userId", Int64.Parse(commonLiveClass.selfUserId));
            var recordJson = JObject.FromObject(errorRecord).ToString();
            var postResult = commonLiveClass.eoBrowser.PostHeader(commonLiveClass.appConfig.ZjysHyglUrl + "/log", recordJson);
        }
    }
}
