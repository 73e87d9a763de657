/*
 * Handles the lesson summary messages for a class. The service stores one web view and a REST URL
 * built from the class id and class size. It registers page functions that load, add and delete
 * summaries over HTTP, and it reacts to relayed room messages. setLessonSummaryWebView must run
 * before initWebJs, because initWebJs registers most functions on that stored view. Network calls
 * run on background tasks and push their results back into the page through
 * window.refreshLessonSummaryMsg. unreadCount and showLessonSummaryFlag track how many summaries
 * arrived while the panel was closed.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using FenneNex.live.liveClass;
using EO.WebBrowser;
using System.Windows.Controls;

namespace FenneNex.live.liveClass
{
    public class LessonSummaryService
    {
        private LiveClass liveClass;
        /// <summary>
        /// 0 means large class, 1 small class and 2 one-to-one; the value becomes the last segment
        /// of url.
        /// </summary>
        private int classType = 0;
        private string url = "";
        private EO.WebBrowser.WebView currentWebView=null;
        /// <summary>
        /// The number of summaries received since the page last reported show or hide; it is pushed
        /// to the page through window.getLessonSummaryCount.
        /// </summary>
        public int unreadCount = 0;
        /// <summary>
        /// Mirrors the last show or hide report from the page.
        /// </summary>
        private Boolean showLessonSummaryFlag = false;
        private int showMode = 0;//显示的容器 0 默认（大班课学生，老师） 1 5x1

        public LessonSummaryService(LiveClass _liveClass)
        {
            this.liveClass = _liveClass;
        }
        public void setLessonSummaryWebView(EO.WebBrowser.WebView _currentWebView)
        {
            // Only the first view is kept, but later calls still recompute classType and url;
            // setLessonSummaryWebViewEx replaces the view.
            if (currentWebView == null)
            {
                currentWebView = _currentWebView;
            }
            if (liveClass.roleType == RoleType.largeTeacher || liveClass.roleType == RoleType.largeAssistant || liveClass.roleType == RoleType.largeStudent)
            {
                classType = 0;
            }
            if (liveClass.roleType == RoleType.smallTeacher || liveClass.roleType == RoleType.smallAssistant || liveClass.roleType == RoleType.smallStudent)
            {
                classType = 1;
            }
            if (liveClass.roleType == RoleType.otoTeacher || liveClass.roleType == RoleType.otoStudent)
            {
                classType = 2;
            }

            // For example, liveClassId 1001 with a small-class role gives
            // ZBfwUrl/liveLessonSummary/lessonSummary/1001/1. A role that matches none of the
            // three sets keeps the earlier classType, which starts at 0.
            url = liveClass.appConfig.ZBfwUrl + "/liveLessonSummary/lessonSummary/" + liveClass.liveClassId + "/" + classType;
        }
        public void setLessonSummaryWebViewEx(EO.WebBrowser.WebView _currentWebView)
        {
            currentWebView = _currentWebView;
        }
        public void initWebJs()
        {
            #region   小班课中学生或助教有不同
            // With showMode 1, an incoming summary is counted against lessonSummaryWindow's
            // visibility instead of showLessonSummaryFlag; see onLessonSummuryNotify.
            if (liveClass.roleType == RoleType.smallAssistant || liveClass.roleType == RoleType.smallStudent)
            {
                showMode = 1;
            }
            #endregion

            // This function is registered on the base control's view rather than on
            // currentWebView. Both 1 (shown) and 0 (hidden) reset the unread count.
            this.liveClass.baseWebControl.WebView.RegisterJSExtensionFunction("showLessonSummary", delegate(object sender, JSExtInvokeArgs e)
            {
                // A non-string argument becomes null and matches neither case, so nothing changes.
                string showFlag = e.Arguments[0] as string;
               if(showFlag =="1")
               {
                 unreadCount =0;
                 showLessonSummaryFlag = true;
               }
               if (showFlag == "0")
               {
                 unreadCount = 0;
                 showLessonSummaryFlag = false;
               }
            });
            currentWebView.RegisterJSExtensionFunction("initLessonSummary", delegate(object sender, JSExtInvokeArgs e)
            {
                // Teachers and assistants get 0 and all other roles get 1; the list is then loaded
                // in the background.
                if (liveClass.roleType == RoleType.largeTeacher || liveClass.roleType == RoleType.smallTeacher || liveClass.roleType == RoleType.otoTeacher || liveClass.roleType == RoleType.largeAssistant || liveClass.roleType==RoleType.smallAssistant)
                {
                    EOBrowser.wrapEvalScript(currentWebView, "window.initLessonSummaryDicuss(0)");
                }
                else
                {
                    EOBrowser.wrapEvalScript(currentWebView, "window.initLessonSummaryDicuss(1)");
                }

                // Task.Start runs the request on the thread pool, so the handler returns before
                // the GET finishes; a non-200 answer leaves the page's list as it was.
                System.Threading.Tasks.Task task = new System.Threading.Tasks.Task(delegate {
                    EOResponse res = liveClass.eoBrowser.Get(url);
                    if (res.Status == 200)
                    {
                        // JsonConvert.ToString turns the whole response body into a quoted
                        // JavaScript string literal, so the page receives the raw text.
                        string js = JsonConvert.ToString(res.Content);
                        EOBrowser.wrapEvalScript(currentWebView, "window.refreshLessonSummaryMsg(" + js + ")");
                    }
                });
                task.Start();

                
            });
            currentWebView.RegisterJSExtensionFunction("delSummary", delegate(object sender, JSExtInvokeArgs e)
            {
                string delId = e.Arguments[0] as string;
                System.Threading.Tasks.Task task = new System.Threading.Tasks.Task(delegate {
                    // The delete is a POST to url/<id> with no body; 200 and 201 count as success.
                    EOResponse res = liveClass.eoBrowser.Post(url + "/" + delId, null, 0);
                    if (res.Status == 200 || res.Status == 201)
                    {
                        // 发送删除信令 
                        liveClass.iLiveSendMsg("ClearLessonSummury", "", "");
                        // The clear message is sent to the room before this status check, so other
                        // clients refresh even when status is not 0; this client reloads its list
                        // only on status 0.
                        JObject retObj = JObject.Parse(res.Content);

                        int status = (int)retObj["status"];
                        if (status == 0)
                        {
                            EOResponse res1 = liveClass.eoBrowser.Get(url);
                            if (res1.Status == 200)
                            {
                                string js = JsonConvert.ToString(res1.Content);
                                EOBrowser.wrapEvalScript(currentWebView, "window.refreshLessonSummaryMsg(" + js + ")");
                            }
                        }
                    }
                });
                task.Start();
            });
            currentWebView.RegisterJSExtensionFunction("currentRole", delegate(object sender, JSExtInvokeArgs e)
            {
                
                // Same staff set as initLessonSummary but with opposite values: staff get 1 here
                // and everyone else gets 0.
                if (liveClass.roleType ==RoleType.largeAssistant||liveClass.roleType==RoleType.largeTeacher||liveClass.roleType==RoleType.smallAssistant||liveClass.roleType==RoleType.smallTeacher||liveClass.roleType==RoleType.otoTeacher)
                {
                    string js = "window.currentRoleCall(" + 1 + ");";
                    EOBrowser.wrapEvalScript(currentWebView, js);
                }
                else
                {
                    string js = "window.currentRoleCall(" + 0 + ");";
                    EOBrowser.wrapEvalScript(currentWebView, js);
                }
            });
            currentWebView.RegisterJSExtensionFunction("sendLessonSummary", delegate(object sender, JSExtInvokeArgs e)
            {
                string msg = e.Arguments[0] as string;
                System.Threading.Tasks.Task task = new System.Threading.Tasks.Task(delegate {
                    // The body looks like {"content": msg, "userId": 42, "userName": nickname}.
                    // int.Parse throws inside the task if currentUserId is not numeric, and then
                    // nothing is posted.
                    Dictionary<string, object> data = new Dictionary<string, object>();
                    data.Add("content", msg);
                    data.Add("userId", int.Parse(RoomManagerService.currentUserId));
                    data.Add("userName", liveClass.selfNickName);

                    string postStr = JObject.FromObject(data).ToString(); //把 JSON 代码转换为字符串  

                    EOResponse res = liveClass.eoBrowser.PostHeader(url, postStr);
                    if (res.Status == 200 || res.Status == 201)
                    {
                        JObject retObj = JObject.Parse(res.Content);

                        int status = (int)retObj["status"];
                        if (status == 0)
                        {
                            // The new summary is relayed to the room only after the server accepts
                            // it with status 0; the list is then reloaded.
                            liveClass.iLiveSendMsg("lessonSummury", "", msg);//新增课堂总结也发送本地消息
                            EOResponse res1 = liveClass.eoBrowser.Get(url);
                            if (res1.Status == 200)
                            {
                                string js = JsonConvert.ToString(res1.Content);
                                EOBrowser.wrapEvalScript(currentWebView, "window.refreshLessonSummaryMsg(" + js + ")");
                            }
                        }
                    }
                });
                task.Start();
            });
        }



        /// <summary>
        /// Handles relayed room messages. Only type 0 is examined, and within it only lessonSummury
        /// and ClearLessonSummury. A new summary raises the unread count if the panel is closed and
        /// always reloads the list; a clear only reloads the list.
        /// </summary>
        public void onLessonSummuryNotify(int type, StringBuilder sender, StringBuilder cmdType, StringBuilder nickName, StringBuilder msg)
        {
            if (type == 0)//透传信令
            {
                if (cmdType.ToString() == "lessonSummury")
                {
                    //如果有窗口 取到窗口，如果没有看是否窗口显示
                    if (liveClass.roleType == RoleType.smallTeacher || liveClass.roleType == RoleType.otoTeacher)
                    {
                        // For small-class and 1v1 teachers, shareFlag 1 counts against
                        // lessonSummaryWindow and updates the main view, while shareFlag 0 counts
                        // against showLessonSummaryFlag and updates the current IM view; any other
                        // shareFlag value counts nothing.
                        if (liveClass.shareFlag == 1)
                        {
                            if (liveClass.lessonSummaryWindow.Visibility != System.Windows.Visibility.Visible)
                            {
                                // For example, two summaries arriving while the window is hidden
                                // push 1 and then 2; the count restarts only when the page reports
                                // show or hide.
                                unreadCount++;
                                EOBrowser.wrapEvalScript(liveClass.baseWebControl.WebView, "window.getLessonSummaryCount(" + unreadCount + ")");
                            }

                        }
                        if (liveClass.shareFlag == 0)
                        {
                            if (showLessonSummaryFlag == false)
                            {
                                unreadCount++;
                                EOBrowser.wrapEvalScript(liveClass.currentImWebView, "window.getLessonSummaryCount(" + unreadCount + ")");
                            }

                        }
                    }
                    else
                    {
                        // For other roles, showMode 0 tests showLessonSummaryFlag and updates
                        // currentWebView, while showMode 1 (small-class student or assistant)
                        // tests lessonSummaryWindow and updates the main view.
                        if (showMode == 0)
                        {
                            if (showLessonSummaryFlag == false)
                            {
                                unreadCount++;
                                EOBrowser.wrapEvalScript(currentWebView, "window.getLessonSummaryCount(" + unreadCount + ")");
                            }
                        }
                        if (showMode == 1)
                        {
                            if (liveClass.lessonSummaryWindow.Visibility != System.Windows.Visibility.Visible)
                            {
                                unreadCount++;
                                EOBrowser.wrapEvalScript(liveClass.baseWebControl.WebView, "window.getLessonSummaryCount(" + unreadCount + ")");
                            }

                        }
                    }
                    // The list is reloaded for every received summary, whether or not it was
                    // counted.
                    System.Threading.Tasks.Task task = new System.Threading.Tasks.Task(delegate
                    {
                        EOResponse res = liveClass.eoBrowser.Get(url);
                        if (res.Status == 200)
                        {
                            string js = JsonConvert.ToString(res.Content);
                            EOBrowser.wrapEvalScript(currentWebView, "window.refreshLessonSummaryMsg(" + js + ")");
                        }
                    });
                    task.Start();

                }
                // A clear reloads the list for every role and leaves unreadCount unchanged.
                if (cmdType.ToString() == "ClearLessonSummury")
                {
                    //适用于所有用户 直接请求刷新
                    System.Threading.Tasks.Task task = new System.Threading.Tasks.Task(delegate
                    {
                        EOResponse res = liveClass.eoBrowser.Get(url);
                        if (res.Status == 200)
                        {
                            string js = JsonConvert.ToString(res.Content);
                            EOBrowser.wrapEvalScript(currentWebView, "window.refreshLessonSummaryMsg(" + js + ")");
                        }
                    });
                    task.Start();


                }
            }
        }
    }
 } 
