/*
 * Manages a live classroom's room lifecycle by calling an HTTP room-management service through an
 * EOBrowser. The base URL is held in the static serverUrl. The abstract base class sends GET, POST
 * and PUT requests, most of them on Tasks that are started and never awaited. It writes what comes
 * back (room number, server times in seconds, definition, countdown and force-stop flags) into the
 * shared LiveClass object. RoomManagerZjService maps numeric SDK callback types to its join,
 * create-room, screen-share and post-join steps. For a teacher, businessLogin leads to
 * onLoginSuccess, which logs the live service in and calls businessCreateRoom when a room number
 * is already set. The static fields are shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json.Linq;
using EO.WebBrowser;
using System.Threading.Tasks;
using System.Timers;

namespace FenneNex.live
{
    /**
     * 业务处理service
     * 创建房间，老师上报摄像头、msgId
     * 进入房间，学生上报摄像头,msgId
     * */
    public abstract class RoomManagerService
    {
        /// <summary>
        /// Every instance method reads this object. An instance built with the parameterless
        /// constructor needs it assigned before any of those methods are called.
        /// </summary>
        public LiveClass liveClass = null;
      
        //房间创建者 userId
        public static string currentUserId = "";
        //用户昵称,房管使用
        public static string currentNickName = "";
        //服务器时间
        public static int serviceTime = 0;

        //视频清晰度 1：标清 2：高清
        public static int definition = 0;
        /// <summary>
        /// Progress marker: loginSuccess sets 1, and both the create-room and the second join step
        /// set 2.
        /// </summary>
        public int step = 0;
        /// <summary>
        /// Static, so constructing any instance overwrites the URL that every other instance's
        /// requests use.
        /// </summary>
        public static string serverUrl = "";
        public static int loginFlag = 0;
        public RoomManagerService()
        {
           
        }

        /// <summary>
        /// Copies the configured ZBfwUrl into the shared serverUrl. getServiceType does not use it
        /// and takes its own base URL as an argument.
        /// </summary>
        public RoomManagerService(LiveClass _liveClassWindow)
        { 
            liveClass = _liveClassWindow;
            serverUrl = liveClass.appConfig.ZBfwUrl;
        }
        /**
         * 打开直播视窗
         * */
        public abstract void openScreen();

        /**
         * 房间创建成功
         * */
        public abstract void onBusinessCreateRoomSuccess(int roomnum, int existflag);

        /**
         * 获取房间的业务类型
         * */
        public static int getServiceType(EOBrowser eoBrowser, string roomId, string serviceUrl)
        {
            // Synchronous request that blocks the calling thread. For roomId "123" the URL is
            // serviceUrl + "/mstliveclassroom/room/mng/123".
            EOResponse response = eoBrowser.Get(serviceUrl + "/mstliveclassroom/room/mng/" + roomId);
            if (response.Status == 200)
            {
                JObject jo = JObject.Parse(response.Content);
                // A status of "None" means no room exists. A missing status converts to null,
                // which is not "None", so that response takes the success path.
                if ((string)jo["status"] != "None")
                {
                    if (jo["serviceType"] == null)
                    {
                        // -1 is the single sentinel for a missing serviceType, a non-200 reply, or
                        // a "None" status.
                        return -1;
                    }
                    int serviceType = (int)jo["serviceType"];
                    // Side effects on the static fields happen only on this path; on the -1 paths
                    // definition and serviceTime keep their old values.
                    definition = (int)jo["definition"];
                    // Milliseconds are divided by 1000 before the int cast so the value fits in an
                    // int. For example, 1700000000123 ms becomes 1700000000 s.
                    serviceTime = (int)(((long)jo["currentTime"]) / 1000);
                    return serviceType;
                }
            }
            return -1;
        }

        public static void registUser(EOBrowser eoBrowser, string userId)
        {
        }

        /// <summary>
        /// Stores into the statics, so a later call replaces the identity for every instance.
        /// </summary>
        public static void setNickName(string userId, string nickName)
        {
            currentUserId = userId;
            currentNickName = nickName;
        }

        /**
         * 获取服务配置
         * */
        public void getServiceConfig(EOBrowser eoBrowser)
        {
            // Synchronous GET on the calling thread. The else branch opens a window and reads
            // Application.Current.MainWindow, so this method has to run on the WPF UI thread.
            EOResponse response = eoBrowser.Get(serverUrl + "/mstliveclassroom/serverconfig");
            if (response.Status == 200)
            {
                JObject jo = JObject.Parse(response.Content);
                // Each field is read as a string; a key that is absent yields null.
                string appId = (string)jo["appId"];
                string bizid = (string)jo["bizid"];
                string liveAppId = (string)jo["liveAppId"];
                string sig = (string)jo["sig"];
                string accessKeyId = (string)jo["accessKeyId"];
                string accessKeySecret = (string)jo["accessKeySecret"];
                string domain = (string)jo["domain"];
                liveClass.appId = appId;
                // The IM app id is the same value as appId.
                liveClass.imAppId = appId;
                liveClass.bizid = bizid;
                // long.Parse throws if liveAppId is missing or not numeric, so every field
                // assigned before this line is already set when it throws and the ones after it
                // are not.
                liveClass.liveAppId = long.Parse(liveAppId);
                liveClass.sig = sig;
                liveClass.accessKeyId = accessKeyId;
                liveClass.accessKeySecret = accessKeySecret;
                liveClass.domain = domain;
            }
            else
            {
                // ShowDialog blocks until the user closes the message. Only then does the class
                // get exited through the main window's service.
                MessageWindowOK messageWindow = new MessageWindowOK("可能因为网络或者服务器原因，无法进入课堂。稍后请尝试重新进入！");
                messageWindow.ShowDialog();
                MainWindow mainWindow = (MainWindow)System.Windows.Application.Current.MainWindow;
                mainWindow.mainService.ExitClass();
            }
        }

        /**
         * 业务创建房间
         * */
       public void businessCreateRoom()
       {   
           // The request runs on a thread-pool task and the method returns at once.
           // onBusinessCreateRoomSuccess and the script call below therefore run off the UI
           // thread. An exception inside the task stays in the task and is never rethrown to the
           // caller.
           Task task = new Task(() =>
           {
                //通知加入房间
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                // liveClassId has to be numeric. The body then looks like
                // {"roomId":123,"schoolId":...,"teacherId":...}.
                parameters.Add("roomId", long.Parse(liveClass.liveClassId));
                parameters.Add("schoolId", liveClass.schoolId);
                parameters.Add("serviceType", liveClass.serviceType);
                parameters.Add("courseId", liveClass.courseId);
                parameters.Add("teacherId", liveClass.selfUserId);
                String param = JObject.FromObject(parameters).ToString();
                EOResponse response = liveClass.eoBrowser.Post(serverUrl + "/mstliveclassroom/room/mng", param);
                // Both 200 and 201 count as success; any other status goes to
                // onBusinessCreateRoomnError.
                if (response.Status == 200 || response.Status == 201)
                {
                    JObject jo = JObject.Parse(response.Content);
                    int status = 0;
                    if (status == 0)
                    {
                        //房间id
                        int roomId = (int)jo["roomId"];
                        
                        // Server time is converted from milliseconds to seconds, matching the unit
                        // the heartbeat stores in currentServerTime.
                        int serverTime = (int)(((long)jo["currentTime"]) / 1000);
                        liveClass.definition = (int)jo["definition"];
                        // The room number is stored before the callback, because the heartbeat,
                        // member and device requests all build their URLs from currentRoomNum.
                        liveClass.currentRoomNum = roomId;
                        onBusinessCreateRoomSuccess(roomId, 1);
                        // Only the three teacher roles seed the class clocks and start the on-page
                        // timing display.
                        if (liveClass.roleType == RoleType.largeTeacher || liveClass.roleType == RoleType.smallTeacher || liveClass.roleType == RoleType.otoTeacher)
                        {
                            // Filled only while zero, so a later create-room call keeps the first
                            // recorded start.
                            if (liveClass.firstStartClassTime == 0)
                            {
                                liveClass.firstStartClassTime = serverTime;
                            }
                            if (liveClass.startClassTime == 0)
                            {
                                liveClass.startClassTime = serverTime;
                            }
                            liveClass.currentServerTime = serverTime;
                            // The IM clock is seeded from server time only if nothing has set it
                            // yet.
                            if (liveClass.imService.currentImTime == 0)
                            {
                                liveClass.imService.currentImTime = liveClass.currentServerTime;
                            }
                            if (liveClass.mixStreamService != null)
                            {
                                liveClass.mixStreamService.cancelHistory();
                            }
                            // Called after the clocks are set so the page timer starts from
                            // populated values.
                            EOBrowser.wrapEvalScript(liveClass.baseWebControl.WebView, "window.showTiming()");
                        }
                    }
                    else {
                        onBusinessCreateRoomnError();
                    }
                }
                else
                {
                    onBusinessCreateRoomnError();
                }
            });

            task.Start();             
        }
       /// <summary>
       /// exceptService may be null, so recovery is attempted only when it exists; the failure is
       /// logged either way.
       /// </summary>
       public void onBusinessCreateRoomnError()
       {
           if (liveClass.exceptService != null)
           {
               liveClass.exceptService.process("BusinessCreateRoomn");
           }
           LogUtil.LogOut("房间创建失败失败！");
       }
        /**
         * 关闭房间
         * */
       public void businessCreatorQuitRoom(int roomId)
       {
           // Sends a PUT with no body for the given room. The response is not inspected, so
           // failures are silent.
           Task task = new Task(() =>
           {
               //通知退出房间
           
               EOResponse response = liveClass.eoBrowser.Put(serverUrl + "/mstliveclassroom/room/mng/" + roomId,null,0);
           });

           task.Start();
       }

       /*
        * 退出房间
        * */
       public void businessWatcherOrJoinerQuitRoom()
       {
           // The same member endpoint with operate=0 is used by businessReportRoomMemid on entry;
           // operate=1 here reports leaving. The role is 4 when this user is the room assistant,
           // otherwise the numeric userType.
           Task task = new Task(() =>
           {
               //通知退出房间
               
               EOResponse response = liveClass.eoBrowser.Put(serverUrl + "/mstliveclassroom/room/member?roomId=" + liveClass.currentRoomNum + "&userId=" + liveClass.selfUserId
                   + "&role=" + (liveClass.roomAssistantUserId == liveClass.selfUserId ? 4 : liveClass.userType) + "&operate=1",null,0);
              
               if (response.Status == 200 || response.Status == 201)
               {
                   JObject jo = JObject.Parse(response.Content);
                   int status = (int)jo["status"];
               }

           });

           task.Start();
       }
       /**
        * 进行心跳
        * */
       public void businessHeartbeat()
       {
          
           // Each call starts its own task, so calls made faster than the server answers can run
           // concurrently and update LiveClass in any order.
           Task task = new Task(() =>
           {
                    //会议室id
                    EOResponse response = liveClass.eoBrowser.Put(serverUrl + "/mstliveclassroom//heartbeat/" + liveClass.currentRoomNum + "/" + liveClass.selfUserId + "?role=" + (liveClass.roomAssistantUserId == liveClass.selfUserId ? 4 : liveClass.userType), null, 0);
                    if (response.Status == 200)
                    {
                        JObject jo = JObject.Parse(response.Content);

                        // Every successful heartbeat refreshes server time in seconds. The IM
                        // clock and first start time are seeded from it only when still zero.
                        liveClass.currentServerTime = (int)(((long)jo["currentTime"]) / 1000);
                        if (liveClass.imService.currentImTime == 0)
                        {
                            liveClass.imService.currentImTime = liveClass.currentServerTime;
                        }
                        if (liveClass.firstStartClassTime == 0)
                        {
                            liveClass.firstStartClassTime = liveClass.currentServerTime;
                        }
                        string status = (string)jo["status"];
                        if (status == "CountDown")
                        {
                            // The page timer is started only on the first CountDown reply, when
                            // countDownStatus moves from 0 to 1. Later CountDown replies just
                            // refresh leftTime.
                            bool hasCoundDown = false;
                            if (liveClass.countDownStatus == 0)
                            {
                                hasCoundDown = true;
                            }
                            liveClass.countDownStatus = 1;
                            liveClass.leftTime = (int)jo["leftTime"];
                            if (hasCoundDown == true)
                            {
                                EOBrowser.wrapEvalScript(liveClass.baseWebControl.WebView, "window.showTiming()");

                            }
                        }
                        if (status == "ForceStop")
                        {
                            // This flag is never cleared here. Once it is set, every later
                            // successful heartbeat calls preRetry(5), whatever the status says.
                            liveClass.forceStopStatus = 1;
                        }
                        if (liveClass.forceStopStatus == 1)
                        {
                            liveClass.preRetry(5);
                        }
                        // A Closed room stops both timers before preRetry(10), and skips the
                        // serviceType and recording checks in the else branch.
                        if (status == "Closed")
                        {
                            //关闭房间
                            liveClass.heartbeatTimer.Enabled = false;
                            liveClass.classTimer.Enabled = false;
                            liveClass.preRetry(10);
                        }
                        else
                        {

                            // ForceStop and CountDown replies also reach this branch, so a
                            // serviceType that differs from liveClass.serviceType triggers
                            // preRetry(9) in those cases too.
                            int serviceType = (int)jo["serviceType"];

                            if (serviceType != liveClass.serviceType)
                            {
                                liveClass.preRetry(9);

                            }
                            // The recording status goes to whichever mix-stream services exist,
                            // and only for large and small teachers.
                            int recordingStatus = (int)jo["recordingStatus"];
                            if (liveClass.mixStreamService != null && (liveClass.roleType == RoleType.largeTeacher || liveClass.roleType == RoleType.smallTeacher))
                            {
                                liveClass.mixStreamService.checkCutoff(recordingStatus);
                            }
                            if (liveClass.mixStreamZJService != null && (liveClass.roleType == RoleType.largeTeacher || liveClass.roleType == RoleType.smallTeacher))
                            {
                                liveClass.mixStreamZJService.checkCutoff(recordingStatus);
                            }

                        }
                    }

           });

           task.Start();
       }

       /**
        * 报告成员进入房间
        * */
       public void businessReportRoomMemid()
       {
           // Reports that this user entered the room. A non-200 reply or a body status other than
           // 0 both go to onReportRoomMemidError.
           Task task = new Task(() =>
           {
               //进入房间
              
              
               EOResponse response = liveClass.eoBrowser.Put(serverUrl + "/mstliveclassroom/room/member?roomId=" + liveClass.currentRoomNum + "&userId=" + liveClass.selfUserId
                   + "&role=" + (liveClass.roomAssistantUserId == liveClass.selfUserId ? 4 : liveClass.userType) + "&operate=0",null,0);
             
               if (response.Status == 200)
               {
                   JObject jo = JObject.Parse(response.Content);
                   int status = (int)jo["status"];
                   if (status != 0)
                   {

                       onReportRoomMemidError();
                   }
               }
               else
               {
                   onReportRoomMemidError();
               }

           });

           task.Start();
       }
       /**
        * 报告房间设备
        * */
       public void businessReportRoom()
       {
           // On 200 this chains to businessReportRoomMemid, so the device report always comes
           // before the member report; that call starts a second task.
           Task task = new Task(() =>
           {
               //上报设备
               EOResponse response = liveClass.eoBrowser.Put(serverUrl + "/mstliveclassroom//room/device/" + liveClass.currentRoomNum  + "/2",null,0);
               if (response.Status == 200)
               {
                   businessReportRoomMemid();
               }
               else
               {
                   onBusinessReportRoomError();
               }

           });

           task.Start();
       }

       /// <summary>
       /// Handlers for the report failures. exceptService is checked for null, as in onLoginError.
       /// </summary>
       void onReportRoomMemidError()
       {
           if (liveClass.exceptService != null)
           {
               // The key passed to exceptService tells it which step failed. The log text is
               // shared with onBusinessReportRoomError.
               liveClass.exceptService.process("BusinessReportRoomMemid");
           }
           LogUtil.LogOut("登录失败！");
       }

       void onBusinessReportRoomError()
       {
           if (liveClass.exceptService != null)
           {
               liveClass.exceptService.process("BusinessReportRoom");
           }
           LogUtil.LogOut("登录失败！");
       }
       /**
        * 报告登录
        */
       public void businessLogin(Dictionary<string, string> parameters)
       {
           // Only 201 counts as success. The returned "result" is used as both the live and the IM
           // signature, and the token passed on is an empty string.
           Task task = new Task(() =>
           {
               //发送请求

               EOResponse loginResponse = liveClass.eoBrowser.Post(serverUrl + "/mstliveclassroom//account/userlivesig/" + liveClass.selfUserId ,null,0);
               if (loginResponse.Status == 201)
               {
                   JObject jo = JObject.Parse(loginResponse.Content);
                   string userSig = (string)jo["result"];
                   String imuserSig = userSig;
                   liveClass.imuserSig = imuserSig;
                   onLoginSuccess(userSig, imuserSig,"");

               }
               else
               {
                   onLoginError();
               }
           });

           task.Start();
       }

       /**
        * 跳过登录，直接回调
        */
       public void missLogin()
       {
               // Reuses the SDK callback path with code 0 and type 23.
               // RoomManagerZjService.onSdkCallback has branches only for types 1 to 4.
               onSdkCallback(0, 23);
       }

       /**
        * 登录成功
        * */
       public abstract void onLoginSuccess(string userSig,string imUserSig,string token);
       void onLoginError()
       {
           // exceptService is null for the web conference (serviceType 0), so it is checked as in
           // the other error handlers.
           if (liveClass.exceptService != null)
           {
               // Key that tells exceptService which step failed.
               liveClass.exceptService.process("BussinessLogin");
           }
          

           LogUtil.LogOut("登录失败BussinessLogin！");
       }

       /**
        * onSDK回调
        * */
       public abstract void onSdkCallback(int code, int type );
       /*
        * 获取上课时间
        * */
       public long getClassStartTime()
       {
           // The room query runs on a task that sets firstStartClassTime, and the method returns 0
           // straight away, so callers do not assign its result.
           Task taskApply = new Task(() =>
           {
               //查询房间
               EOResponse response = liveClass.eoBrowser.Get(serverUrl + "/mstliveclassroom//room/mng/" + liveClass.liveClassId);
               // The body is read before the status check; it is parsed only on 200.
               string content = response.Content;
               if (response.Status == 200)
               {
                   JObject jo = JObject.Parse(content);

                   // Unlike the zero-only checks elsewhere, this overwrites firstStartClassTime
                   // unconditionally: 0 when no room exists, otherwise the room's createTime in
                   // seconds.
                   if ((string)jo["status"] == "None")
                   {
                       liveClass.firstStartClassTime = 0;
                   }
                   else
                   {
                      
                       long createTime = (long)jo["createTime"] / 1000;
                       liveClass.firstStartClassTime = (int)createTime;
                      
                   }


               }
               // Runs whatever the HTTP result was. BeginInvoke queues missLogin on the UI
               // dispatcher without waiting, so the task can finish before missLogin runs.
               if (liveClass.serviceType == LiveType.NativeService)
               {
                   LogUtil.LogOut("liveClass.liveService.login Teacher " + DateTime.Now);
                   
                   //直播设备登录事件
                   System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Threading.ThreadStart(delegate
                   {
                       liveClass.roomManagerService.missLogin();


                   }));
               }

           });

           taskApply.Start();
           

           return 0;
       }
       /*
       * 确认直播是否开启 seller 直播开启  student 包含判断上课老师是否启动
       * */
       public Boolean isMainLiveOnline()
       {
           // Synchronous. It returns true only when the room exists, was updated within 10 seconds
           // of server time, and either the role is not small student or small assistant, or a
           // role-1 member is listed.
           EOResponse response = liveClass.eoBrowser.Get(serverUrl + "/mstliveclassroom//room/mng/" + liveClass.liveClassId);
           string content = response.Content;
           if (response.Status == 200)
           {
               JObject jo = JObject.Parse(content);

               if ((string)jo["status"] == "None")
               {

                   return false;
               }
               else
               {
                   long createTime = (long)jo["lastUpdateTime"];
                   long nowTime = (long)jo["currentTime"];
                   // Absolute difference in milliseconds. For example, lastUpdateTime 1000 and
                   // currentTime 12001 differ by 11001, which is over 10000, so the result is
                   // false.
                   if (Math.Abs(createTime - nowTime) > 10000)
                   {
                       return false;
                   }
                   if (liveClass.roleType == RoleType.smallStudent || liveClass.roleType == RoleType.smallAssistant)
                   {
                       // Only the first page of 50 members is checked, so a role-1 member beyond
                       // that page is not found.
                       EOResponse memberResponse = liveClass.eoBrowser.Get(serverUrl + "/mstliveclassroom/room/member/" + liveClass.currentRoomNum + "?pageNum=0" + "&pageSize=50");
                       // An empty member list is detected by comparing the raw text with "[]".
                       if (memberResponse.Status == 200 && memberResponse.Content != "[]")
                       {
                           
                           IList<JToken> _itemsI = JArray.Parse(memberResponse.Content);
                           
                           for (int memberI = 0; memberI < _itemsI.Count; memberI++)
                           {
                               
                               long userId = (long)_itemsI[memberI]["userId"];
                               string status = (string)_itemsI[memberI]["status"];
                               int role = (int)_itemsI[memberI]["role"];
                               // The first role-1 member ends the search with true; members after
                               // it are not examined.
                               if (role == 1)
                               {
                                   if (liveClass.roleType == RoleType.smallStudent || liveClass.roleType == RoleType.smallAssistant)
                                   {
                                       if (liveClass.serviceType == LiveType.NativeService)
                                       {
                                           // The video panel is rekeyed from the old teacher id to
                                           // the new one. The indexer throws if the old
                                           // roomTeacherUserId has no panel entry.
                                           liveClass.liveService.setTeacherUserId(userId + "");
                                           System.Windows.Forms.Panel panelSml = liveClass.panelUserIdDic[liveClass.roomTeacherUserId];
                                           liveClass.panelUserIdDic.Remove(liveClass.roomTeacherUserId);
                                           liveClass.roomTeacherUserId = userId + "";
                                           liveClass.panelUserIdDic[liveClass.roomTeacherUserId] = panelSml;
                                       }
                                   }
                                   return true;
                               }
                           }
                       }
                   }
                   else
                   {
                       return true;
                   }



               }


           }
           // Reached on a non-200 reply, or when no role-1 member was found for small students and
           // assistants.
           return false;
       }
    }

    /**
     * 中军业务相关操作
     */
    public class RoomManagerZjService :RoomManagerService
    {
        public RoomManagerZjService(LiveClass _liveClassWindow)
            : base(_liveClassWindow)
        {

        }
        /*
         * 登录直播类
         * */
        public override void onLoginSuccess(string userSig, string imUserSig, string token)
        {
            liveClass.szUserToken = token;
            //设置讲师上课时间
            if (liveClass.roleType == RoleType.largeTeacher | liveClass.roleType == RoleType.smallTeacher | liveClass.roleType == RoleType.otoTeacher)
            {
                // getClassStartTime returns 0 right away and its query sets the start time itself,
                // so the result is not assigned over a time the query may already have set.
                liveClass.roomManagerService.getClassStartTime();
              
            }

            // loginSuccess runs right after this call returns; nothing here waits for a login
            // callback.
            liveClass.liveService.login(liveClass.selfUserId, userSig, imUserSig);

            loginSuccess();
        }

        /**
         * 登录成功
         * */
        void loginSuccess()
        {
            liveClass.classStatus = 0;
            // The role check that follows decides who drives the next step. Students and
            // assistants hand off to classStartCheckTimer, while teachers create the room
            // directly.
            step = 1;
            if (liveClass.serviceClassStatus == 1)
            {

                // int.Parse throws if liveClassId is not numeric. The numeric id then becomes the
                // room number that the teacher check below relies on.
                liveClass.currentRoomNum = int.Parse(liveClass.liveClassId);
            }
            if (liveClass.roleType == RoleType.smallStudent || liveClass.roleType == RoleType.smallAssistant || liveClass.roleType == RoleType.largeStudent || liveClass.roleType == RoleType.largeAssistant || liveClass.roleType == RoleType.otoStudent)
            {
              
                LogUtil.LogOut("   liveClass.classStartCheckTimer.Enabled = true ");
                liveClass.classStartCheckTimer.Enabled = true;
                liveClass.classStartCheckTimerMutex = false;
            }
            else
            {
                // A teacher with no room number does not create a room here.
                if (liveClass.currentRoomNum != 0)
                {
                    businessCreateRoom();
                }
            }

           


        }

        /**
       * 房间创建成功
       * */
        public override void onBusinessCreateRoomSuccess(int roomnum, int existflag)
        {
          
                //如果设置前台启动
                if (liveClass.prepareService == 1)
                {
                    // Camera start is scripted in the page only when prepareService is 1;
                    // otherwise the class is marked for reload.
                    EOBrowser.wrapEvalScript(liveClass.baseWebControl.WebView, "window.startCall(\"" + liveClass.deviceService.aimCameraId + "\",\"\")");
                    // otoTeacher and otoStudent also start the camera in the auxiliary view.
                    if (liveClass.roleType == RoleType.otoTeacher || liveClass.roleType == RoleType.otoStudent)
                    {
                        EOBrowser.wrapEvalScript(liveClass.auxVdWebControl.WebView, "window.startCall(\"" + liveClass.deviceService.aimCameraId + "\",\"\")");
                    }
                }
                else
                {
                    liveClass.classStatus = ClassStatus.reload;
                }
        }

        /// <summary>
        /// Parameterless overload reached through SDK callback type 3. It moves the class to status
        /// 1 and starts the reporting and timers.
        /// </summary>
        public void onBusinessCreateRoomSuccess()
        {
            LogUtil.LogOut("onBusinessCreateRoomSuccess " + DateTime.Now);
            step = 2;
            
                liveClass.classStatus = 1;

                if (liveClass.roleType != RoleType.otoTeacher)
                {
                    // With classStatus 1 the script is window.setLiveClass("1");.
                    string script = "window.setLiveClass(\"" + liveClass.classStatus + "\");";
                    EOBrowser.wrapEvalScript(liveClass.baseWebControl.WebView, script);
                }
            
            
            // businessReportRoom returns as soon as its task is started, so the timers are enabled
            // without waiting for the device or member reports.
            businessReportRoom();
            liveClass.heartbeatTimer.Enabled = true;
            liveClass.classTimer.Enabled = true;
            //是否是同一个用户
            liveClass.iLiveSendMsg("whoisSameUser", "", "");
            // Only the room creator announces the teacher nickname and sends ImDisableStatus "0"
            // to students.
            if (liveClass.userType == LiveClass.UserType.Creator)
            {

                liveClass.iLiveSendMsg("roomTeacherId", liveClass.roomTeacherNickName, "");
                
                //打开后将在学员端关闭dim
                liveClass.iLiveSendMsg("ImDisableStatus", "", "0");
            }
            if (liveClass.roleType == RoleType.otoTeacher)
            {
                liveClass.iLiveSendMsg("AskAuxStatus", "", "");
            }
            liveClass.captureScreenService.start(1);
            // Screen capture and the push stream start last, after the room messages are sent.
            liveClass.mixStreamZJService.startPushStream();
        }

        /**
         * 打开直播视窗
         * */
        public override void openScreen()
        {
            // shareFlag 1 enters screen-share layout, 2 leaves it and is reset to 0 at the end,
            // and 0 leaves the layout untouched.
            if (liveClass.shareFlag == 1)
            {
                if (liveClass.roleType == RoleType.smallTeacher)
                {
                    // The cast applies to Width before the multiply. For a 1920-pixel work area
                    // the window is 307.2 wide at left 1612.8.
                    System.Windows.Application.Current.MainWindow.Width = (int)System.Windows.SystemParameters.WorkArea.Width * 0.16;
                    System.Windows.Application.Current.MainWindow.Left = (int)System.Windows.SystemParameters.WorkArea.Width * 0.84;
                    liveClass.parentWindow.Margin = new Thickness(0, 0, 0, 0);
                    liveClass.parentWindow.VdContent7.Visibility = Visibility.Hidden;
                    liveClass.parentWindow.webMainContent.Visibility = Visibility.Hidden;
                }
                if (liveClass.roleType == RoleType.otoTeacher)
                {
                    System.Windows.Application.Current.MainWindow.Width = (int)System.Windows.SystemParameters.WorkArea.Width * 0.17;
                    System.Windows.Application.Current.MainWindow.Left = (int)System.Windows.SystemParameters.WorkArea.Width * 0.83;
                    liveClass.parentWindow.Margin = new Thickness(0, 0, 0, 0);
                    liveClass.parentWindow.webMainContent.Visibility = Visibility.Hidden;
                    string script = "window.enableScreenShareMode()";
                    EOBrowser.wrapEvalScript(liveClass.auxVdWebControl.WebView, script);
            
                }
                if (liveClass.roleType == RoleType.largeTeacher)
                {
                    System.Windows.Application.Current.MainWindow.Width = (int)System.Windows.SystemParameters.WorkArea.Width * 0.2;
                    System.Windows.Application.Current.MainWindow.Left = (int)System.Windows.SystemParameters.WorkArea.Width * 0.8;
                    // For a 1920-pixel work area the margin is -1536 on the left and 384 on the
                    // right. Combined with the full width set below, this shifts parentWindow left
                    // by 80% of the screen.
                    liveClass.parentWindow.Margin = new Thickness(-(int)System.Windows.SystemParameters.WorkArea.Width * 0.8, 0, (int)System.Windows.SystemParameters.WorkArea.Width * 0.2, 0);
                   
                }
                liveClass.parentWindow.Width = System.Windows.SystemParameters.WorkArea.Width;
                // parentWindow keeps the full work-area width, and its height is 50 less than the
                // work area.
                liveClass.parentWindow.Height = System.Windows.SystemParameters.WorkArea.Height - 50;
                MainWindow mainWindow = (MainWindow)System.Windows.Application.Current.MainWindow;
                mainWindow.Topmost = false;
                mainWindow.mainService.openScreeShareWindowTitle();

                if (liveClass.roleType == RoleType.smallTeacher || liveClass.roleType == RoleType.otoTeacher)
                {
                    // During sharing the lesson summary is bound to the outer window's web view.
                    // The teardown branch rebinds it to baseWebControl.
                    liveClass.lessonSummaryService.setLessonSummaryWebViewEx(liveClass.lessonSummaryWindow.webViewOuter);
                    liveClass.lessonSummaryWindow.webViewOuter.Reload();
                    liveClass.lessonSummaryService.initWebJs();
                }
            }
            if (liveClass.shareFlag == 2)
            {
                string script = "window.switchScreenShareOff()";
                EOBrowser.wrapEvalScript(liveClass.baseWebControl.WebView, script);
                // The Thread.Sleep calls block the calling thread between scripted steps. Teardown
                // sleeps 240 ms in total for non-oto roles and 170 ms for otoTeacher.
                System.Threading.Thread.Sleep(10);
                //执行关闭过程
                System.Windows.Application.Current.MainWindow.Width = System.Windows.SystemParameters.WorkArea.Width;
                System.Windows.Application.Current.MainWindow.Left = 0;
                liveClass.parentWindow.Margin = new Thickness(0, 0, 0, 0);
                if (liveClass.roleType == RoleType.smallTeacher)
                {
                    liveClass.parentWindow.VdContent7.Visibility = Visibility.Visible;
                }
                if (liveClass.roleType == RoleType.otoTeacher)
                {
                    script = "window.disableScreenShareMode()";
                    EOBrowser.wrapEvalScript(liveClass.auxVdWebControl.WebView, script);
                }
                // Hides the IM and summary windows and clears showImFlag before restoring the main
                // layout.
                liveClass.imWindow.Hide();
                liveClass.lessonSummaryWindow.Hide();
                liveClass.imService.showImFlag = false;
                liveClass.RestoreMain();
                
                liveClass.parentWindow.Width = System.Windows.SystemParameters.WorkArea.Width;
                liveClass.parentWindow.Height = System.Windows.SystemParameters.WorkArea.Height - 50;
                if (liveClass.roleType == RoleType.otoTeacher)
                {
                    System.Threading.Thread.Sleep(30);
                    script = "window.closeScreenShareJS()";
                    EOBrowser.wrapEvalScript(liveClass.auxVdWebControl.WebView, script);
                }
                else
                {
                  
                    // Roles other than otoTeacher leave the room in the auxiliary view and then
                    // reload it.
                    script = "window.exitRoom()";
                    EOBrowser.wrapEvalScript(liveClass.auxVdWebControl.WebView, script);
                    System.Threading.Thread.Sleep(100);
                    liveClass.auxVdWebControl.WebView.Reload();
                }
                System.Threading.Thread.Sleep(30);

                // Other clients are told the screen closed before screen capture is restarted.
                liveClass.iLiveSendMsg("closescreen", "", "");
                System.Threading.Thread.Sleep(100);
                liveClass.captureScreenService.start(1);

                // Resetting to 0 makes a repeated call do nothing until shareFlag is set again.
                liveClass.shareFlag = 0;

                liveClass.lessonSummaryService.setLessonSummaryWebViewEx(liveClass.baseWebControl.WebView);
                liveClass.lessonSummaryWindow.webViewOuter.Reload();
                liveClass.lessonSummaryService.initWebJs();

            }

        }

        /**
         * 学员开始加入房间成功
         * */
        public void onBusinessJoinRoomSuccess()
        {

            //如果设置前台启动
            LogUtil.LogOut("onBusinessJoinRoomSuccess " + liveClass.prepareService);
            // Same camera-start rule as the create-room callback: script startCall when
            // prepareService is 1, otherwise mark the class for reload.
            if (liveClass.prepareService == 1)
            {
                
                LogUtil.LogOut("onBusinessJoinRoomSuccess " + liveClass.prepareService);
                EOBrowser.wrapEvalScript(liveClass.baseWebControl.WebView, "window.startCall(\"" + liveClass.deviceService.aimCameraId + "\",\"\")");
                if (liveClass.roleType == RoleType.otoTeacher || liveClass.roleType == RoleType.otoStudent)
                {
                    EOBrowser.wrapEvalScript(liveClass.auxVdWebControl.WebView, "window.startCall(\"" + liveClass.deviceService.aimCameraId + "\",\"\")");
                }
            }
            else
            {
                LogUtil.LogOut("onBusinessJoinRoomSuccess liveClass.classStatus " + liveClass.prepareService);
                liveClass.classStatus = ClassStatus.reload;
            }
        }

        /**
        * 通知学员加如直播案例
        * */
        void onBusinessJoinRoomSuccessEx()
        {
            LogUtil.LogOut("onBusinessJoinRoomSuccessEx " + DateTime.Now);
            // Second join step, reached through SDK callback type 4. It reports membership, starts
            // both timers with timerCount reset to 0, and sets classStatus to 1.
            step = 2;
            if (liveClass.roleType == RoleType.smallStudent)
            {
                liveClass.iLiveSendMsg("studentGotoRoom", liveClass.selfNickName, "");
            }

            businessReportRoomMemid();
            liveClass.heartbeatTimer.Enabled = true;
            liveClass.classTimer.Enabled = true;
            liveClass.timerCount = 0;
            liveClass.classStatus = 1;
            if(liveClass.roleType != RoleType.otoStudent)
            {
                string script = "window.setLiveClass(\"" + liveClass.classStatus + "\");";
                EOBrowser.wrapEvalScript(liveClass.baseWebControl.WebView, script);
            }

            // A one-to-one student on the native service opens the mic and camera. The panel keyed
            // "student_mainVd" must exist and its parent must be a VdPanelContainer.
            if (liveClass.roleType == RoleType.otoStudent && liveClass.serviceType == LiveType.NativeService)
            {
                liveClass.liveService.openMic(liveClass.deviceService.micId);
                
                System.Windows.Forms.Panel panelSml = liveClass.panelUserIdDic["student_mainVd"]; //一对一学员窗口
                VdPanelContainer vdPanelContainer = (VdPanelContainer)panelSml.Parent;
                vdPanelContainer.openVdPanelContainerCamera();
                liveClass.userType = LiveClass.UserType.Joiner;
                liveClass.liveService.iLiveChangeRole("LiveGuest");
            }

           


            if (liveClass.roleType == RoleType.otoStudent)
            {
                liveClass.userType = LiveClass.UserType.Joiner;
            }
            // The small student's own panel is looked up by selfUserId, so that entry has to exist
            // before this step.
            if (liveClass.roleType == RoleType.smallStudent && liveClass.serviceType == LiveType.NativeService)
            {
                System.Windows.Forms.Panel panelSml = liveClass.panelUserIdDic[liveClass.selfUserId];
                VdPanelContainer vdPanelContainer = (VdPanelContainer)panelSml.Parent;
                vdPanelContainer.openVdPanelContainerCamera();
                liveClass.liveService.iLiveChangeRole("Guest");
            }

            liveClass.iLiveSendMsg("whoisSameUser", "", "");
            if (liveClass.roleType == RoleType.smallStudent)
            {
                // userType is set to Watcher before the Watcher/Joiner check below, so a small
                // student also asks for the teacher and assistant ids.
                liveClass.userType = LiveClass.UserType.Watcher;
            }
            if (liveClass.roleType == RoleType.smallStudent)
            {

                liveClass.iLiveSendMsg("studentGotoRoom", liveClass.selfNickName, "");
            }
            if (liveClass.userType == LiveClass.UserType.Watcher || liveClass.userType == LiveClass.UserType.Joiner)
            {
                liveClass.iLiveSendMsg("whoisroomTeacherId", "", "");
                liveClass.iLiveSendMsg("whoisroomAssistantTeacherId", "", "");
            }
            if (liveClass.roleType == RoleType.otoStudent)
            {
                liveClass.iLiveSendMsg("reportMe", "", "");
            }

            if (liveClass.roleType == RoleType.largeAssistant || liveClass.roleType == RoleType.smallAssistant)
            {
                liveClass.iLiveSendMsg("IamAssistant", "", "");
            }
            if (liveClass.roleType == RoleType.largeAssistant || liveClass.roleType == RoleType.smallAssistant || liveClass.roleType == RoleType.smallStudent || liveClass.roleType == RoleType.largeStudent)
            {

                // Students and assistants reset the IM clock and send index so their message
                // counting starts again for this room.
                liveClass.imService.currentImTime = 0;
                liveClass.imService.sendMsgIdx = 0;
            }
            if (liveClass.roleType == RoleType.smallStudent)
            {

                liveClass.iLiveSendMsg("RefreshSmallStudentCamera", "", "");
            }
            // These four-argument sends go to roomTeacherUserId. The one-to-one student asks for
            // the oto video switch and everyone else asks for the main switch, and each also asks
            // the teacher to open the screen.
            if (liveClass.userType == LiveClass.UserType.Watcher || liveClass.userType == LiveClass.UserType.Joiner)
            {
                if (liveClass.roleType == RoleType.otoStudent)
                {
                    liveClass.iLiveSendMsg(liveClass.roomTeacherUserId, "askZjVdSwitchOtoVd", "", "");
                }
                else
                {
                    liveClass.iLiveSendMsg(liveClass.roomTeacherUserId, "askZjVdSwitchMain", "", "");
                }
                liveClass.iLiveSendMsg(liveClass.roomTeacherUserId, "askZjOpenScreen", "", "");
            }
        }

        /// <summary>
        /// Each type runs one handler: 1 is join, 2 is openScreen, 3 is create-room success and 4
        /// is the second join step. Any other value does nothing.
        /// </summary>
        public override void onSdkCallback(int code, int type)
        {
            if (type == 1)
            {
                onBusinessJoinRoomSuccess();
            }
            if (type == 2)
            {
                openScreen();
            }
            if (type == 3)
            {
                onBusinessCreateRoomSuccess();
            }
            if (type == 4)
            {
                onBusinessJoinRoomSuccessEx();
            }

        }
    }
}
