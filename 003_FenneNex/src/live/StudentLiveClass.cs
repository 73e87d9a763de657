/*
 * Student-side classroom. Init points the main web view at the page for the user's role, runs the
 * delegate's after-panel hook, prepares a one-second polling timer and parses the room number. The
 * timer drives classStartCheck, which waits until the main live stream is online. It then fetches
 * conference data when none is stored, switches to playback if the room's service type differs,
 * and otherwise either passes conference settings to the page or joins the live room. classStatus,
 * prepareService, classStartCheckTimerMutex and classStartCheckTimerOK are the state this check
 * reads and writes.
 */
using EO.WebBrowser;
using FenneNex.live.liveClass;
using System;
using System.Threading;
using EO.WinForm;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Timers;

namespace FenneNex.live
{
    public class StudentLiveClass:CommonLiveClass
    {
        private StudentDelegateLiveClass  delegateClass; 
        /// <summary>
        /// Holds the raw FILETIME, in 100-nanosecond ticks, of the last joinRoom attempt; the
        /// starting value 0 makes the first elapsed-time check exceed 30 seconds.
        /// </summary>
        private long preJoinRoomTime = 0L;
        
        public StudentLiveClass(int serviceType)
            : base(serviceType)
        {
            // The delegate is created after the base constructor, so it is not available to
            // anything that constructor runs.
            delegateClass = LiveClassFactory.createStudentDelegateLiveClass(this, serviceType);
        }

        public override void Init()
        {
            base.Init();

            String dir = System.AppDomain.CurrentDomain.BaseDirectory;
            // currentRole in the page URL is the numeric enum value of roleType.
            int currRole = Convert.ToInt32(roleType);
         
            #region 30x1V1
            // The three role blocks are checked independently. A roleType that matches none of
            // them leaves the URL unset. smallAssistant and largeAssistant load the student pages.
            if (roleType == RoleType.otoStudent)
            {
                // For example, with serviceType 1 the 1v1 student page opens as
                // main_1v1Stu.html?servicetype=1&currentRole=<role number>, inside the view folder
                // of the application directory.
                baseWebControl.WebView.Url = "file://" + dir + "//view//main_1v1Stu.html?servicetype=" + serviceType + "&currentRole=" + currRole;
            }
            #endregion
            #region 20小班课
            if (roleType == RoleType.smallStudent || roleType == RoleType.smallAssistant)
            {
                baseWebControl.WebView.Url = "file://" + dir + "//view//main_smallStu.html?servicetype=" + serviceType + "&currentRole=" + currRole;          
            }
            #endregion
            #region 大班课
            if (roleType == RoleType.largeStudent||roleType == RoleType.largeAssistant)
            {             
                baseWebControl.WebView.Url = "file://" + dir + "//view//main_largeStu.html?servicetype=" + serviceType + "&currentRole=" + currRole;
            }
            #endregion
            this.delegateClass.afterInitPanel();

            // The timer is only created and wired here. The System.Timers.Timer constructor leaves
            // it disabled; once enabled, it ticks every 1000 ms, and AutoReset keeps it repeating
            // until classStartCheck turns it off.
            classStartCheckTimer = new System.Timers.Timer(1000);
            classStartCheckTimer.Elapsed += new ElapsedEventHandler(classStartCheck);
            classStartCheckTimer.AutoReset = true;//设置是执行一次（false）还是一直执行(true)

            // int.Parse throws FormatException if liveClassId is not a whole number, so Init fails
            // at this last step.
            currentRoomNum=int.Parse(liveClassId);
      
        }

        public override void InitPanel()
        {
            base.InitPanel();
        }

        public override void InitWebJs()
        {
            // The lesson summary service keeps only the first view it is given, and
            // currentImWebView is set only when it is still null, so a view set earlier wins; both
            // are set before base.InitWebJs runs.
            this.lessonSummaryService.setLessonSummaryWebView(this.baseWebControl.WebView);

            if (currentImWebView==null)
            {
                currentImWebView = this.baseWebControl.WebView;
            }
            base.InitWebJs();
        }


        /// <summary>
        /// Runs on a thread-pool thread at each timer tick. The Enabled test skips ticks that
        /// arrive after the timer has been turned off.
        /// </summary>
        public void classStartCheck(object source, System.Timers.ElapsedEventArgs e)
        {
            if (classStartCheckTimer.Enabled)
            {
                bool checkFlag= roomManagerService.isMainLiveOnline();

                LogUtil.LogOut("liveService.joinRoom isMainLiveOnline " + checkFlag + " " + DateTime.UtcNow.ToFileTimeUtc()/10000 + "  " + System.DateTime.Now);
                if (checkFlag)//上课开始判断
                {
                    // The timer is stopped and classStatus set to 2 before any network call, so
                    // the next tick does not start the slow requests below a second time.
                    classStartCheckTimer.Enabled = false;
                    classStatus = 2;
                    // classStartCheckTimerMutex is set only inside the conference lookup. Once
                    // that lookup has run, this whole block is skipped on later calls.
                    if(!this.classStartCheckTimerMutex)
                    {
                        #region 紫晶云视频
                        if (this.serviceType == 0 && zijingRoomId == "")
                        {
                             classStartCheckTimerMutex = true;

                             // Only the one-to-one roles map to OnevOne; the large-class roles and
                             // every other role, such as smallStudent, send Live.
                             String classType = "Live";
                             if (roleType == RoleType.largeTeacher || roleType == RoleType.largeStudent || roleType == RoleType.largeAssistant)
                             {
                                 classType = "Live";
                             }
                             else if(roleType == RoleType.otoTeacher  || roleType == RoleType.otoStudent)
                             {
                                 classType = "OnevOne";
                             }
                            
                              
                             EOResponse response = eoBrowser.Get(appConfig.ZjysHyglUrl + "/rooms?classtimeId=" + classTimeId + "&courseType=" + classType);
                             // A non-200 answer leaves zijingRoomId and guestPin unchanged; a 200
                             // body without conferenceInfo throws when it is indexed.
                             if (response.Status == 200)
                             {
                                 JObject responseJobj = JObject.Parse(response.Content);
                                 zijingRoomId = (string)responseJobj["conferenceInfo"]["sipkey"];
                                 guestPin = (string)responseJobj["conferenceInfo"]["guestPin"];
                             }
                        }
                        #endregion
                        #region 回看判断 如果房间类型不一致  进入回看状态 
                        // On a mismatch, control goes to preRetry(9) and the method returns before
                        // the server time and definition are copied or any join happens.
                        int checkServiceType = RoomManagerService.getServiceType(this.eoBrowser, (currentRoomNum) + "", appConfig.ZBfwUrl);
                        if(checkServiceType!=this.serviceType)
                        {
                            //回看状态 设置
                            classStatus = 0;
                            preRetry(9);
                            return;
                        }
                        #endregion
                        //时间设置  服务间的时差
                        currentServerTime = RoomManagerService.serviceTime;
                        //设置clearity
                        this.definition = RoomManagerService.definition;
                         //是否加载URL
                        reloadFlag = 0;
                        // With serviceType 0, classStatus goes back to 0 right after being set to
                        // 2. The page is initialized only when prepareService is 3; any other
                        // value is replaced with 4 and nothing is sent to the page.
                        if (this.serviceType == 0)
                        {
                            classStatus = 0;
                            if (this.prepareService == 3)
                            {
                                LogUtil.LogOut("ZJLoadInitComplete initConfig ");

                                // The nickname goes through JsonConvert.ToString so that quotes in
                                // it stay valid inside the script; the other values are
                                // concatenated as they are.
                                EOBrowser.wrapEvalScript(baseWebControl.WebView, "window.initService(\"" + appConfig.ZjysMcuHost + "\", \"" + zijingRoomId + "\", \"" + hostPin + "\", \"" + guestPin + "\", " + JsonConvert.ToString(selfNickName) + "," + selfUserId + "," + this.reloadFlag + ",\""+this.currentRtmpName+"\"," + this.definition + ")");
                                // The auxiliary video view gets the same call only for a 1v1
                                // student, and only when that view exists.
                                if (auxVdWebControl != null &&  roleType == RoleType.otoStudent)
                                {
                                    LogUtil.LogOut(" auxVdWebControl ZJLoadInitComplete initConfig ");
                                    EOBrowser.wrapEvalScript(auxVdWebControl.WebView, "window.initService(\"" + appConfig.ZjysMcuHost + "\", \"" + zijingRoomId + "\", \"" + hostPin + "\", \"" + guestPin + "\", " + JsonConvert.ToString(selfNickName) + "," + selfUserId + "," + this.reloadFlag + ",\"" + this.currentRtmpName + "\"," + this.definition + ")");
                                }

                                if (classStartCheckTimer.Interval == 20000)
                                {
                                    liveService.joinRoom(currentRoomNum, 1);
                                }
                                else
                                {
                                    liveService.joinRoom(currentRoomNum, 1);
                                }
                            }
                            else
                            {
                                LogUtil.LogOut("ZJLoadInitComplete this.prepareService=4 ");
                                this.prepareService=4;
                            }
                            classStartCheckTimer.Enabled = false;
                        }
                        else
                        {
                            LogUtil.LogOut("liveService.joinRoom PreStart " + classStartCheckTimerOK + "  " + System.DateTime.Now);

                            // ToFileTimeUtc counts 100-nanosecond ticks, so dividing by 10000
                            // gives milliseconds. For example, a 45 s gap is 450,000,000 ticks, or
                            // 45000 ms; that is over 30000, so classStartCheckTimerOK is reset to
                            // 0.
                            long currentTime = DateTime.UtcNow.ToFileTimeUtc();
                            long timeSpan= (currentTime - preJoinRoomTime)/10000;

                            if (timeSpan > 30000)
                            {
                                this.classStartCheckTimerOK = 0;
                            }
                           
                            // State 0 joins and moves to 1, state 2 joins and stays 2, and state 1
                            // skips joining until 30 s have passed since the last attempt. For
                            // example, on the first tick preJoinRoomTime is 0, so the state resets
                            // to 0, the client joins, and the state is left at 1.
                            if (classStartCheckTimerOK == 0 || classStartCheckTimerOK == 2)
                            {
                                if (classStartCheckTimerOK == 0)
                                {
                                    classStartCheckTimerOK = 1;
                                }

                                LogUtil.LogOut("liveService.joinRoom  Start " + classStartCheckTimerOK + "  " + System.DateTime.Now);
                                // The attempt time is stored before the call, so a joinRoom that
                                // blocks is still timed from when it started.
                                preJoinRoomTime = currentTime;
                                liveService.joinRoom(currentRoomNum, 1);
                                LogUtil.LogOut("liveService.joinRoom OK " + classStartCheckTimerOK + "  " + System.DateTime.Now);
                            }

                        }

                    }
                }
            }
        }
 
  




    }
}
