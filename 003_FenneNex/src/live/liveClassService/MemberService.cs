/*
 * Loads a live class's roster and class-time details from HTTP services and keeps the shared
 * roster collections on the LiveClass filled. It also drives two embedded web pages: a member list
 * split into online and offline users, and a sign-in sheet. getClassTime runs first: it restores
 * today's saved sign-in record and reads the teacher, start time and class status, and for class
 * roles it also sets the course id that the later roster requests put in their URLs. The roster is
 * loaded by getClassStudents and reloaded by updateAllLargeMemberList, and names are looked up
 * through transNickName. Sign-in state lives in signnickNameUserDic: studentSigned and timeoutSign
 * mark it, saveSignRecord writes it to a per-day file and readSignRecord loads it back. Page
 * updates are built as comma-joined strings and sent as script calls, mostly from background
 * tasks.
 */
using EO.WebBrowser.DOM;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection.Emit;
using System.Threading.Tasks;

namespace FenneNex.live.liveClassService
{
    /// <summary>
    /// Works entirely on the LiveClass passed in: it reads its config, role and ids, writes its
    /// roster and teacher fields, and calls scripts in its member and sign windows.
    /// </summary>
    public class MemberService
    {
        /// <summary>
        /// Shared state read and written by every method here; the roster lists on it are also read
        /// by updateSignList to build the sign sheet.
        /// </summary>
        LiveClass liveClass;
        /// <summary>
        /// Base address of the room member endpoint used to find who is online; taken from the
        /// config in the constructor.
        /// </summary>
        string serverUrl = "";
        /// <summary>
        /// Set to 1 by updateAllLargeMemberList's task for the length of a reload and back to 0
        /// after it. It is written on a background task and read by updateLargeMemberList without a
        /// lock.
        /// </summary>
        int lockAllGet = 0;
        // rosterLock guards nickNameList, nickNameUserDic and userIdList while a reload clears and
        // refills them; signLock guards the four sign lists and signnickNameUserDic. Both are taken
        // on the UI thread and on background tasks.
        object rosterLock = new object();
        object signLock = new object();
        /// <summary>
        /// Maps a user id string to "Signed" or "unSigned"; a user with no entry is still pending.
        /// It is loaded by readSignRecord, written by saveSignRecord, and both studentSigned and
        /// timeoutSign add to it.
        /// </summary>
        public Dictionary<string, string> signnickNameUserDic = new Dictionary<string, string>();
        /// <summary>
        /// The four sign lists are parallel: index i in each describes the same user. Status is 0
        /// for pending, 1 for signed and 2 for not signed; the online value is 1 when the user is
        /// in the room member list and 0 otherwise.
        /// </summary>
        List<int> signStatusList = new List<int>();
        List<int> signOnlineList = new List<int>();
        List<string> signNickNameList = new List<string>();
        List<string> signUserIdList = new List<string>();
        /// <summary>
        /// Stores the class and server base address, then removes sign-record files from earlier
        /// days in the working directory.
        /// </summary>
        public MemberService(LiveClass _liveClass)
        {
            this.liveClass = _liveClass;
            serverUrl = this.liveClass.appConfig.ZBfwUrl;

            try
            {
                // Year, month and day joined with underscores, with no zero padding. This is the
                // same prefix saveSignRecord and readSignRecord put in the file name, so today's
                // record is the one that matches.
                string today = DateTime.Now.Year + "_" + DateTime.Now.Month + "_" + DateTime.Now.Day;

                string path = System.Environment.CurrentDirectory;
                string[] files = Directory.GetFiles(path);
                foreach (string f in files)
                {
                    // A file is deleted only if it ends in signRec.txt and its full path does not
                    // contain today's string, so any record saved today is kept.
                    if (f.EndsWith("signRec.txt") && !f.Contains(today))
                    {
                        File.Delete(f);
                    }
                }

            }
            catch (Exception e1)
            {

            }
        }



        /// <summary>
        /// Returns 1 when the server reports the class as ended, after a blocking dialog, and 0
        /// otherwise. A response other than 200 also returns 0 and leaves the LiveClass fields
        /// unchanged. The endpoint and JSON shape depend on the school-live flag and on the role.
        /// </summary>
        public int getClassTime()
        {
            if (this.liveClass.schoolLiveFlag == 1)
            {
                // The saved sign-in record is restored before the request, so the marks from
                // earlier in the day are back even if the class turns out to be over.
                readSignRecord();
                // School live reads a flat object with teacherId, teacherName, startTime and a
                // string status.
                EOResponse r = this.liveClass.eoBrowser.Get(this.liveClass.appConfig.EduSchoolLiveUrl + "/schoollive/classtime?id=" + this.liveClass.classTimeId);
                if (r.Status == 200)
                {
                    JObject jo = Newtonsoft.Json.Linq.JObject.Parse(r.Content);
                    int teacherId = (int)jo["teacherId"];
                    string teacherName = (string)jo["teacherName"];
                    // The server time is in milliseconds and fromTime keeps whole seconds; for
                    // example, 90500 becomes 90 through integer division.
                    this.liveClass.fromTime = (long)jo["startTime"] / 1000;
                    string st = (string)jo["status"];
                    // INIT maps to service status 0 and DOING to 1. Teacher roles also push the
                    // status to the main window's service, so its controls match before the class
                    // data is stored.
                    if (st == "INIT")
                    {
                        if (this.liveClass.roleType == RoleType.smallTeacher || this.liveClass.roleType == RoleType.largeTeacher)
                        {
                            MainWindow ma = (MainWindow)System.Windows.Application.Current.MainWindow;
                            ma.mainService.setClassStatus(0);
                        }
                        this.liveClass.serviceClassStatus = 0;
                    }
                    else if (st == "DOING")
                    {
                        if (this.liveClass.roleType == RoleType.smallTeacher || this.liveClass.roleType == RoleType.largeTeacher)
                        {
                            MainWindow ma = (MainWindow)System.Windows.Application.Current.MainWindow;
                            ma.mainService.setClassStatus(1);
                        }
                        this.liveClass.serviceClassStatus = 1;
                    }
                    else
                    {
                        // Any other status counts as ended: closeLevel is set to 5, the time is
                        // logged and a modal dialog blocks until it is closed. The method then
                        // returns 1 without storing the teacher fields.
                        this.liveClass.closeLevel = 5;
                        LogUtil.LogOut(" getClassTime  " + DateTime.Now);
                        string s_ = "当前课次已经结束！";
                        if (this.liveClass.schoolLiveFlag == 1)
                            s_ = "当前课程已经结束！";
                        MessageWindowOK ms = new MessageWindowOK(s_);
                        ms.ShowDialog();
                        return 1;
                    }
                    // The teacher id is kept as a string because the roster and member lookups
                    // compare ids as strings.
                    this.liveClass.roomTeacherUserId = teacherId + "";
                    this.liveClass.liveService.setTeacherUserId(this.liveClass.roomTeacherUserId);

                    this.liveClass.roomTeacherNickName = teacherName;

                    // In school live only the large-class teacher takes the teacher's name as its
                    // own display name.
                    if (this.liveClass.roleType == RoleType.largeTeacher)
                    {
                        this.liveClass.selfNickName = teacherName;
                    }
                }

                return 0;
            }
            else
            {
                // The six small and large class roles use the class-time endpoint; any other role
                // falls through to the one-on-one endpoint in the else branch.
                if (this.liveClass.roleType == RoleType.smallStudent || this.liveClass.roleType == RoleType.smallAssistant || this.liveClass.roleType == RoleType.smallTeacher
                    || this.liveClass.roleType == RoleType.largeAssistant || this.liveClass.roleType == RoleType.largeTeacher || this.liveClass.roleType == RoleType.largeStudent)
                {

                    readSignRecord();
                    // A non-200 reply skips the whole block, so courseId keeps its earlier value
                    // and the roster URLs built from it use that value.
                    EOResponse r = this.liveClass.eoBrowser.Get(this.liveClass.appConfig.ZBKCIUrl + "/wxs/" + this.liveClass.schoolId + "/live/classtimes/" + this.liveClass.classTimeId);
                    if (r.Status == 200)
                    {
                        JObject jo = Newtonsoft.Json.Linq.JObject.Parse(r.Content);
                        int teacherId = (int)jo["teacher"]["id"];
                        string teacherName = (string)jo["teacher"]["name"];
                        // When the teacher record has no name, the account string is used as the
                        // display name.
                        if (teacherName == null)
                        {
                            teacherName = (string)jo["teacher"]["account"];
                        }
                        // This becomes liveClass.courseId further down, which is the livecourseid
                        // in every roster request made by getClassStudents,
                        // updateAllLargeMemberList and updateSignList.
                        int liveCourseId = (int)jo["liveCourse"]["id"];
                        this.liveClass.fromTime = (long)jo["fromTime"] / 1000;
                        // Code 1 maps to service status 0 and code 2 to status 1; any other code
                        // is handled as an ended class.
                        int st = (int)jo["liveClassTimeStatus"]["code"];//1:未开始 2:已开始 3:已结束
                        if (st == 1)
                        {
                            if (this.liveClass.roleType == RoleType.smallTeacher || this.liveClass.roleType == RoleType.largeTeacher)
                            {
                                MainWindow ma = (MainWindow)System.Windows.Application.Current.MainWindow;
                                ma.mainService.setClassStatus(0);
                            }
                            this.liveClass.serviceClassStatus = 0;
                        }
                        else if (st == 2)
                        {
                            if (this.liveClass.roleType == RoleType.smallTeacher || this.liveClass.roleType == RoleType.largeTeacher)
                            {
                                MainWindow ma = (MainWindow)System.Windows.Application.Current.MainWindow;
                                ma.mainService.setClassStatus(1);
                            }
                            this.liveClass.serviceClassStatus = 1;
                        }
                        else
                        {
                            this.liveClass.closeLevel = 5;
                            LogUtil.LogOut(" getClassTime  " + DateTime.Now);
                            string s_ = "当前课次已经结束！";
                            if (this.liveClass.schoolLiveFlag == 1)
                                s_ = "当前课程已经结束！";
                            MessageWindowOK ms = new MessageWindowOK(s_);
                            ms.ShowDialog();
                            return 1;
                        }
                        this.liveClass.roomTeacherUserId = teacherId + "";
                        this.liveClass.liveService.setTeacherUserId(this.liveClass.roomTeacherUserId);

                        this.liveClass.roomTeacherNickName = teacherName;

                        this.liveClass.courseId = liveCourseId;
                        // Both teacher roles take the teacher's name here, unlike the school-live
                        // branch, where only the large teacher does.
                        if (this.liveClass.roleType == RoleType.smallTeacher || this.liveClass.roleType == RoleType.largeTeacher)
                        {
                            this.liveClass.selfNickName = teacherName;
                        }

                        // The assistant id is optional. A missing or non-castable id is ignored
                        // and roomAssistantUserId keeps its earlier value. The member and sign
                        // refreshes use it to leave the assistant out of the online lists.
                        if (jo["assistantTeacher"] != null)
                        {
                            try
                            {
                                this.liveClass.roomAssistantUserId = (string)jo["assistantTeacher"]["id"];
                            }
                            catch (Exception e1)
                            {

                            }
                        }
                        // Assistant roles take the assistant's name as their own display name;
                        // this read is outside the try block.
                        if (this.liveClass.roleType == RoleType.smallAssistant || this.liveClass.roleType == RoleType.largeAssistant)
                        {
                            string assistantName = (string)jo["assistantTeacher"]["name"];
                            this.liveClass.selfNickName = assistantName;
                        }

                    }
                    else
                    {

                    }
                }
                else
                {
                    // One-on-one class time: one teacher and one student, with the status code
                    // read from status.code.
                    EOResponse r = this.liveClass.eoBrowser.Get(this.liveClass.appConfig.YvyUrl + "/wxs/" + this.liveClass.schoolId + "/onevone/classtimes/" + this.liveClass.classTimeId);

                    if (r.Status == 200)
                    {
                        JObject jo = Newtonsoft.Json.Linq.JObject.Parse(r.Content);
                        int teacherId = (int)jo["oneVOneTeacher"]["id"];
                        string teacherName = (string)jo["oneVOneTeacher"]["name"];
                        this.liveClass.fromTime = (long)jo["fromTime"] / 1000;
                        int st = (int)jo["status"]["code"];//1:未开始 2:已开始 3:已结束



                        // Only the one-on-one teacher pushes the status to the main window; the
                        // service status is set for both sides.
                        if (st == 1)
                        {
                            if (this.liveClass.roleType == RoleType.otoTeacher)
                            {
                                MainWindow ma = (MainWindow)System.Windows.Application.Current.MainWindow;
                                ma.mainService.setClassStatus(0);
                            }
                            this.liveClass.serviceClassStatus = 0;
                        }
                        else if (st == 2)
                        {
                            if (this.liveClass.roleType == RoleType.otoTeacher)
                            {
                                MainWindow ma = (MainWindow)System.Windows.Application.Current.MainWindow;
                                ma.mainService.setClassStatus(1);
                            }
                            this.liveClass.serviceClassStatus = 1;
                        }
                        else
                        {
                            this.liveClass.closeLevel = 5;
                            LogUtil.LogOut(" getClassTime  " + DateTime.Now);
                            string s_ = "当前课次已经结束！";
                            if (this.liveClass.schoolLiveFlag == 1)
                                s_ = "当前课程已经结束！";
                            MessageWindowOK ms = new MessageWindowOK(s_);
                            ms.ShowDialog();
                            return 1;
                        }

                        this.liveClass.roomTeacherUserId = teacherId + "";

                        this.liveClass.roomTeacherNickName = teacherName;


                        // The student's name is added to the shared name list. The remote user is
                        // the other party: a teacher with student id 7 and teacher id 3 gets "7",
                        // and the student side gets "3".
                        int studentId = (int)jo["oneVOneStudent"]["userId"];
                        string studentName = (string)jo["oneVOneStudent"]["name"];
                        this.liveClass.nickNameList.Add(studentName);
                        this.liveClass.ovoRemoteUserId = (this.liveClass.roleType == RoleType.otoTeacher ? studentId : teacherId) + "";


                        if (this.liveClass.roleType == RoleType.otoTeacher)
                        {
                            this.liveClass.selfNickName = teacherName;
                        }


                    }
                    else
                    {

                    }
                }

                // Reached after a successful read or after a failed request; either way the caller
                // treats the class as not ended.
                return 0;
            }
        }
        /// <summary>
        /// Fills nickNameList, nickNameUserDic and userIdList for the current role. School live
        /// reads one list; small classes read one page of six and pad it; large classes page
        /// through the whole course. It does not take rosterLock itself.
        /// </summary>
        public void getClassStudents()
        {
            if (this.liveClass.schoolLiveFlag == 1)
            {
                this.liveClass.nickNameList.Clear();
                this.liveClass.nickNameUserDic.Clear();
                this.liveClass.userIdList.Clear();
                // The school-live endpoint returns a bare JSON array of students with name and
                // studentId.
                JArray jo = this.liveClass.eoBrowser.GetAsJsonArray(this.liveClass.appConfig.EduSchoolLiveUrl + "/schoollive/classtime/search/studentlist?classtimeId=" + this.liveClass.classTimeId);

                bool ISDOUBLE = false;
                foreach (JToken j in jo)
                {
                    string name_ = (string)j["name"];
                    long student_ = (long)j["studentId"];
                    // A student id already in the dictionary is skipped, so a student listed twice
                    // is added once. All three collections were cleared above, so a repeated call
                    // rebuilds them together and they stay aligned.
                    if (this.liveClass.nickNameUserDic.ContainsKey(student_ + ""))
                    {

                    }
                    else
                    {
                        this.liveClass.nickNameList.Add(name_);
                        this.liveClass.nickNameUserDic.Add(student_ + "", name_);
                        this.liveClass.userIdList.Add(student_ + "");
                    }

                }
            }
            else
            {
                // Small-class roles ask for page 0 with six entries, which is the size of a small
                // room.
                if (this.liveClass.roleType == RoleType.smallStudent || this.liveClass.roleType == RoleType.smallAssistant || this.liveClass.roleType == RoleType.smallTeacher)
                {
                    EOResponse r = this.liveClass.eoBrowser.Get(this.liveClass.appConfig.ZbxsUrl + "/wxs/" + this.liveClass.schoolId + "/live/allstudents?livecourseid=" + this.liveClass.courseId + "&pagenum=0" + "&pagesize=6");
                    if (r.Status == 200)
                    {
                        // Only the dictionary is cleared in this branch; the two lists are
                        // appended to.
                        this.liveClass.nickNameUserDic.Clear();
                        JObject jo = Newtonsoft.Json.Linq.JObject.Parse(r.Content);
                        IList<JToken> jAry = (IList<JToken>)jo["content"];

                        for (int i = 0; i < jAry.Count; i++)
                        {
                            string name_ = (string)jAry[i]["name"];
                            long student_ = (long)jAry[i]["userId"];

                            this.liveClass.nickNameList.Add(name_);

                            if (this.liveClass.nickNameUserDic.ContainsKey(student_ + ""))
                            {
                            }
                            else
                            {
                                this.liveClass.nickNameUserDic.Add(student_ + "", name_);
                                this.liveClass.userIdList.Add(student_ + "");
                            }

                        }

                        // Pads the roster to six seats with placeholder students whose ids are
                        // two-digit indexes. For example, four real students add ids "04" and
                        // "05", each named with the placeholder text.
                        for (int i = this.liveClass.userIdList.Count; i < 6; i++)
                        {
                            this.liveClass.nickNameList.Add("学生");
                            this.liveClass.nickNameUserDic.Add(string.Format("{0:00}", i), "学生");
                            this.liveClass.userIdList.Add(string.Format("{0:00}", i));
                        }


                    }
                    else
                    {

                    }
                    // Runs when nothing was added, for example after a failed request. It fills
                    // six placeholder seats with eight-digit ids from 10000000 to 10000005, so the
                    // ids cannot clash with the two-digit padding ids.
                    if (this.liveClass.nickNameList.Count == 0)
                    {
                        for (int i = 0; i < 6; i++)
                        {
                            this.liveClass.nickNameList.Add("学生");
                            this.liveClass.nickNameUserDic.Add((10000000 + i) + "", "学生");
                            this.liveClass.userIdList.Add((10000000 + i) + "");
                        }
                    }
                }
                // Large classes page through the course at 100 per page, up to 100 pages, so at
                // most 10,000 students. An empty page ends the loop, and a non-200 page is skipped
                // and the next page is tried. An id already seen is skipped so the three
                // collections stay aligned.
                if (this.liveClass.roleType == RoleType.largeTeacher || this.liveClass.roleType == RoleType.largeAssistant)
                {
                    this.liveClass.nickNameList.Clear();
                    this.liveClass.nickNameUserDic.Clear();
                    this.liveClass.userIdList.Clear();
                    for (int j = 0; j < 100; j++)
                    {
                        int page_ = j;
                        EOResponse r = this.liveClass.eoBrowser.Get(this.liveClass.appConfig.ZbxsUrl + "/wxs/" + this.liveClass.schoolId + "/live/allstudents?livecourseid=" + this.liveClass.courseId + "&pagenum=" + page_ + "&pagesize=100");
                        if (r.Status == 200)
                        {
                            JObject jo = Newtonsoft.Json.Linq.JObject.Parse(r.Content);
                            IList<JToken> jAry = (IList<JToken>)jo["content"];
                            if (jAry.Count == 0)
                            {
                                break;
                            }
                            for (int i = 0; i < jAry.Count; i++)
                            {
                                string name_ = (string)jAry[i]["name"];
                                long student_ = (long)jAry[i]["userId"];
                                if (this.liveClass.nickNameUserDic.ContainsKey(student_ + ""))
                                {

                                }
                                else
                                {
                                    this.liveClass.nickNameList.Add(name_);

                                    this.liveClass.nickNameUserDic.Add(student_ + "", name_);
                                    this.liveClass.userIdList.Add(student_ + "");
                                }
                            }
                        }

                    }

                }
            }
        }
        /// <summary>
        /// Returns the roster name for an id, or the id itself when the roster has no entry.
        /// Callers compare the result with the id to test whether a user is on the roster.
        /// </summary>
        public string transNickName(string userId)
        {
            lock (rosterLock)
            {
                if (this.liveClass.nickNameUserDic.ContainsKey(userId))
                {
                    return this.liveClass.nickNameUserDic[userId];
                }
                else
                    return userId;
            }
        }
        /// <summary>
        /// Sends the whole roster to the member page as all members, without any online split.
        /// </summary>
        public void showAllMember()
        {
            List<string> aList = new List<string>();
            List<string> sList = new List<string>();
            // The ids are copied under the lock, so a reload on another thread cannot change the
            // list while it is read. Names are looked up afterwards, one at a time.
            lock (rosterLock)
            {
                foreach (string id in this.liveClass.userIdList)
                {
                    sList.Add(id);
                }
            }

            for (int i = 0; i < sList.Count; i++)
            {
                // Each lookup takes rosterLock again. An id removed by a reload after the copy
                // comes back as the id itself.
                string nickName_ = transNickName(sList[i]);

                aList.Add(nickName_);
            }
            string sa_ = string.Join(",", aList.ToArray());
            string ss_ = string.Join(",", sList.ToArray());

            // JsonConvert.ToString turns each joined string into a quoted, escaped JavaScript
            // string literal, so quotes in names do not break the script. The page receives names
            // and ids as two parallel comma-separated strings.
            EOBrowser.wrapEvalScript(this.liveClass.memberWindow.webViewOuter, "window.addMemberAll(" + JsonConvert.ToString(sa_) + "," + JsonConvert.ToString(ss_) + ")");

        }
        /// <summary>
        /// Splits the roster into online and offline users and sends both halves to the member
        /// page. It runs only while the member window is visible, and the network work runs on a
        /// background task.
        /// </summary>
        public void updateLargeMemberList()
        {
            if (this.liveClass.memberWindow.Visibility == System.Windows.Visibility.Visible)
            {
                // A full roster reload sets lockAllGet to 1 while it runs. This refresh is skipped
                // during that time because the roster collections are being cleared and rebuilt. A
                // reload that starts just after this check waits on rosterLock for the copy below.
                if (lockAllGet == 1)
                    return;
                // offUserIdList starts as a copy of the full roster, and each user found online is
                // moved out of it, so whatever remains at the end is offline.
                List<string> avtiveNickNameList = new List<string>();
                List<string> avtiveUserIdList = new List<string>();
                List<string> offNickNameList = new List<string>();
                List<string> offUserIdList = new List<string>();
                lock (rosterLock)
                {
                    foreach (string id in this.liveClass.userIdList)
                    {
                        offUserIdList.Add(id);
                    }
                }

                Task task = new Task(() =>
                {
                    // Reads the room member list at 50 per page, up to 200 pages (10,000 members).
                    // It stops at a "[]" body or an empty array; a non-200 page is skipped and the
                    // next page is tried.
                    for (int j = 0; j < 200; j++)
                    {
                        int page_ = j;
                        EOResponse r = this.liveClass.eoBrowser.Get(this.serverUrl + "/mstliveclassroom/room/member/" + this.liveClass.currentRoomNum + "?pageNum=" + page_ + "&pageSize=50");
                        if (r.Status == 200)
                        {
                            if (r.Content != "[]")
                            {
                                JArray jAry = Newtonsoft.Json.Linq.JArray.Parse(r.Content);
                                if (jAry.Count == 0)
                                    break;
                                for (int i = 0; i < jAry.Count; i++)
                                {
                                    long userId = (long)jAry[i]["userId"];
                                    string userId_ = userId + "";
                                    int role = (int)jAry[i]["role"];
                                    string status_ = (string)jAry[i]["status"];

                                    // A member counts only if its role is not 1, its status is
                                    // "Online" and it is not the room assistant.
                                    if (role != 1 && status_ == "Online")
                                    {
                                        if (this.liveClass.roomAssistantUserId != userId_)
                                        {
                                            string nickName_ = transNickName(userId_);
                                            // Only members on the roster are listed; transNickName
                                            // returns the id unchanged for strangers, and they are
                                            // dropped.
                                            if (nickName_ != userId_)
                                            {
                                                // A user already collected, for example one repeated
                                                // across pages, is not added a second time.
                                                bool isdou = false;
                                                for (int kk = 0; kk < avtiveUserIdList.Count; kk++)
                                                {
                                                    if (avtiveUserIdList[kk] == userId_)
                                                    {
                                                        isdou = true;
                                                    }
                                                }
                                                if (!isdou)
                                                {
                                                    avtiveNickNameList.Add(transNickName(userId_));
                                                    avtiveUserIdList.Add(userId_);
                                                    // Remove takes out only the first matching id, which
                                                    // is enough because ids in the roster copy are
                                                    // distinct after a reload.
                                                    offUserIdList.Remove(userId_);
                                                }
                                            }
                                        }
                                    }

                                }

                            }
                            else
                            {
                                break;
                            }
                        }

                    }

                    string sa_ = string.Join(",", avtiveNickNameList.ToArray());
                    string ss_ = string.Join(",", avtiveUserIdList.ToArray());

                    // The online call is made first, then the remaining roster is sent through
                    // addMemberAll as the offline set.
                    EOBrowser.wrapEvalScript(this.liveClass.memberWindow.webViewOuter, "window.addMemberOnline(" + JsonConvert.ToString(sa_) + "," + JsonConvert.ToString(ss_) + ")");
                    for (int i = 0; i < offUserIdList.Count; i++)
                    {
                        string nickName_ = transNickName(offUserIdList[i]);
                        offNickNameList.Add(nickName_);
                    }
                    sa_ = string.Join(",", offNickNameList.ToArray());
                    ss_ = string.Join(",", offUserIdList.ToArray());
                    EOBrowser.wrapEvalScript(this.liveClass.memberWindow.webViewOuter, "window.addMemberAll(" + JsonConvert.ToString(sa_) + "," + JsonConvert.ToString(ss_) + ")");
                });
                task.Start();
            }
        }
        /// <summary>
        /// Reloads the large-class roster on a background task. It runs while the member window is
        /// visible, and always when timerCount is 0, which allows a first load while the window is
        /// hidden.
        /// </summary>
        public void updateAllLargeMemberList(int timerCount)
        {
            if (this.liveClass.memberWindow.Visibility == System.Windows.Visibility.Visible || timerCount == 0)
            {
                Task task = new Task(() =>
                {
                    // The flag is raised before waiting on rosterLock, so updateLargeMemberList
                    // stops starting new refreshes as soon as a reload is queued.
                    lockAllGet = 1;
                    // School live has no reload here, so the flag is only raised and lowered.
                    if (this.liveClass.schoolLiveFlag == 1)
                    {

                    }
                    else
                    {
                        lock (rosterLock)
                        {
                            this.liveClass.nickNameList.Clear();
                            this.liveClass.nickNameUserDic.Clear();
                            this.liveClass.userIdList.Clear();
                            // Same paging as getClassStudents: up to 100 pages of 100, stopping at
                            // an empty page and skipping ids already added.
                            for (int j = 0; j < 100; j++)
                            {
                                int page_ = j;
                                EOResponse r = this.liveClass.eoBrowser.Get(this.liveClass.appConfig.ZbxsUrl + "/wxs/" + this.liveClass.schoolId + "/live/allstudents?livecourseid=" + this.liveClass.courseId + "&pagenum=" + page_ + "&pagesize=100");
                                if (r.Status == 200)
                                {
                                    JObject jo = Newtonsoft.Json.Linq.JObject.Parse(r.Content);
                                    IList<JToken> jAry = (IList<JToken>)jo["content"];
                                    if (jAry.Count == 0)
                                    {
                                        break;
                                    }
                                    for (int i = 0; i < jAry.Count; i++)
                                    {
                                        string name_ = (string)jAry[i]["name"];
                                        long student_ = (long)jAry[i]["userId"];
                                        if (this.liveClass.nickNameUserDic.ContainsKey(student_ + ""))
                                        {

                                        }
                                        else
                                        {
                                            this.liveClass.nickNameList.Add(name_);
                                            this.liveClass.nickNameUserDic.Add(student_ + "", name_);
                                            this.liveClass.userIdList.Add(student_ + "");
                                        }
                                    }
                                }

                            }
                        }
                    }

                    // The flag is lowered only after the lock is released and the roster is
                    // complete.
                    lockAllGet = 0;
                });
                task.Start();
            }
        }

        /// <summary>
        /// Rebuilds the sign sheet: the student list, who is online, and each student's sign
        /// status. It then sends all three to the sign page on a background task, and only while
        /// the sign window is visible.
        /// </summary>
        public void updateSignList()
        {
            if (this.liveClass.signWindow.Visibility == System.Windows.Visibility.Visible)
            {
                Task task = new Task(() =>
                {
                    string sa_, ss_, os_;
                    // The new lists are assigned and filled under signLock, so studentSigned,
                    // timeoutSign, clearSignDic and another refresh never work on lists that are
                    // still filling. The page is called after the lock is released.
                    lock (signLock)
                    {
                        signStatusList = new List<int>();
                        signOnlineList = new List<int>();
                        signNickNameList = new List<string>();
                        signUserIdList = new List<string>();

                        // School live copies the shared roster by index, so nickNameList and
                        // userIdList must be the same length; every entry starts offline and
                        // pending.
                        if (this.liveClass.schoolLiveFlag == 1)
                        {
                            for (int i = 0; i < this.liveClass.nickNameList.Count; i++)
                            {
                                string nickName_ = this.liveClass.nickNameList[i];
                                string userId_ = this.liveClass.userIdList[i];
                                signNickNameList.Add(nickName_);
                                signUserIdList.Add(userId_);
                                signOnlineList.Add(0);
                                signStatusList.Add(0);
                            }
                        }
                        else
                        {
                            // Other classes fetch the course list again, up to 100 pages of 100.
                            // Ids are not de-duplicated here, so a repeated user has more than one
                            // index.
                            for (int j = 0; j < 100; j++)
                            {
                                int page_ = j;
                                EOResponse r = this.liveClass.eoBrowser.Get(this.liveClass.appConfig.ZbxsUrl + "/wxs/" + this.liveClass.schoolId + "/live/allstudents?livecourseid=" + this.liveClass.courseId + "&pagenum=" + page_ + "&pagesize=100");
                                if (r.Status == 200)
                                {
                                    JObject jo = Newtonsoft.Json.Linq.JObject.Parse(r.Content);
                                    IList<JToken> jAry = (IList<JToken>)jo["content"];
                                    if (jAry.Count == 0)
                                    {
                                        break;
                                    }
                                    for (int i = 0; i < jAry.Count; i++)
                                    {
                                        string name_ = (string)jAry[i]["name"];
                                        long student_ = (long)jAry[i]["userId"];
                                        signNickNameList.Add(name_);
                                        signUserIdList.Add(student_ + "");
                                        signOnlineList.Add(0);
                                        signStatusList.Add(0);
                                    }
                                }

                            }
                        }
                        // Same member paging and filter as updateLargeMemberList. Each index
                        // holding an online user's id is set to 1, including repeated ones.
                        for (int j = 0; j < 200; j++)
                        {
                            int page_ = j;
                            EOResponse r = this.liveClass.eoBrowser.Get(this.serverUrl + "/mstliveclassroom/room/member/" + this.liveClass.currentRoomNum + "?pageNum=" + page_ + "&pageSize=50");
                            if (r.Status == 200)
                            {
                                if (r.Content != "[]")
                                {
                                    JArray jAry = Newtonsoft.Json.Linq.JArray.Parse(r.Content);
                                    if (jAry.Count == 0)
                                        break;
                                    for (int i = 0; i < jAry.Count; i++)
                                    {
                                        long userId = (long)jAry[i]["userId"];
                                        string userId_ = userId + "";
                                        int role = (int)jAry[i]["role"];
                                        string status_ = (string)jAry[i]["status"];

                                        if (role != 1 && status_ == "Online")
                                        {
                                            if (this.liveClass.roomAssistantUserId != userId_)
                                            {
                                                for (int ij = 0; ij < signUserIdList.Count; ij++)
                                                {
                                                    if (signUserIdList[ij] == userId_)
                                                    {
                                                        signOnlineList[ij] = 1;
                                                    }
                                                }
                                            }
                                        }

                                    }

                                }
                                else
                                {
                                    break;
                                }
                            }

                        }


                        // Status comes from the sign dictionary: "Signed" gives 1, "unSigned"
                        // gives 2, and no entry keeps 0. For example, a dictionary holding
                        // {"12":"Signed"} with roster ids 12 and 15 gives the status string "1,0".
                        for (int i = 0; i < signUserIdList.Count; i++)
                        {
                            if (signnickNameUserDic.ContainsKey(signUserIdList[i]) && signnickNameUserDic[signUserIdList[i]] == "Signed")
                            {

                                signStatusList[i] = 1;
                            }
                            if (signnickNameUserDic.ContainsKey(signUserIdList[i]) && signnickNameUserDic[signUserIdList[i]] == "unSigned")
                            {
                                signStatusList[i] = 2;
                            }
                        }

                        sa_ = string.Join(",", signNickNameList.ToArray());
                        ss_ = string.Join(",", signOnlineList.ToArray());
                        os_ = string.Join(",", signStatusList.ToArray());
                    }
                    // The page gets names, online flags and statuses as three parallel
                    // comma-separated strings in roster order.
                    EOBrowser.wrapEvalScript(this.liveClass.signWindow.webViewOuter, "window.initMemberOnline(" + JsonConvert.ToString(sa_) + "," + JsonConvert.ToString(ss_) + "," + JsonConvert.ToString(os_) + ")");
                });
                task.Start();
            }
        }

        /// <summary>
        /// Records a sign-in for one user and updates the sign page. It adds a "Signed" entry to
        /// the dictionary and sets status 1 at every index holding the id.
        /// </summary>
        public void studentSigned(string userId)
        {
            lock (signLock)
            {
                signnickNameUserDic.Add(userId + "", "Signed");
                bool found = false;
                for (int i = 0; i < signUserIdList.Count; i++)
                {
                    if (signUserIdList[i] == userId)
                    {
                        signStatusList[i] = 1;
                        found = true;
                    }
                }
                // When the user is not on the current sheet, the whole sheet is rebuilt. That
                // refresh runs on a task that takes signLock, so it starts only after this method
                // releases the lock, and it is skipped while the sign window is hidden.
                if (!found)
                {
                    updateSignList();
                }
                else
                {
                    string os_ = string.Join(",", signStatusList.ToArray());
                    // Only the status string is sent. It holds digits and commas alone, so plain
                    // double quotes are enough here without escaping.
                    EOBrowser.wrapEvalScript(this.liveClass.signWindow.webViewOuter, "window.updateMemberOnline(\"" + os_ + "\")");
                }
            }
        }
        /// <summary>
        /// Closes a sign-in round: every user still pending gets status 2 and an "unSigned" entry,
        /// and the page and the day's record file are then updated.
        /// </summary>
        public void timeoutSign()
        {
            lock (signLock)
            {
                for (int i = 0; i < signUserIdList.Count; i++)
                {
                    if (signStatusList[i] == 0)
                    {
                        signStatusList[i] = 2;
                        // A user listed twice is pending at both indexes, so the entry is set, not
                        // added, and the second index writes the same value again.
                        signnickNameUserDic[signUserIdList[i] + ""] = "unSigned";
                    }

                }
                string os_ = string.Join(",", signStatusList.ToArray());
                EOBrowser.wrapEvalScript(this.liveClass.signWindow.webViewOuter, "window.updateMemberOnline(\"" + os_ + "\")");
                // Saving runs while signLock is held, so the file reflects the same dictionary the
                // page was just sent.
                saveSignRecord();
            }
        }
        /// <summary>
        /// Starts a new round by setting every status back to pending and emptying the dictionary.
        /// Neither the page nor the record file is updated here; the next save writes an empty
        /// object.
        /// </summary>
        public void clearSignDic()
        {
            lock (signLock)
            {
                for (int i = 0; i < signStatusList.Count; i++)
                {
                    signStatusList[i] = 0;
                }
                signnickNameUserDic.Clear();
            }
        }
        /// <summary>
        /// Writes the sign dictionary as a JSON object, such as {"12":"Signed","15":"unSigned"}, to
        /// today's record file for this class time.
        /// </summary>
        public void saveSignRecord()
        {
            FileStream fs = null;
            StreamWriter sw = null;
            string signJson = JObject.FromObject(signnickNameUserDic).ToString();
            string today = DateTime.Now.Year + "_" + DateTime.Now.Month + "_" + DateTime.Now.Day;
            // A relative name such as Y_M_D-<classTimeId>signRec.txt resolves against the current
            // directory, which is the directory the constructor cleans.
            string path = today + "-" + this.liveClass.classTimeId + "signRec.txt";
            // An existing file is truncated so a shorter record leaves no trailing text from the
            // last save; otherwise the file is created.
            if (File.Exists(path))
            {
                fs = new FileStream(path, FileMode.Truncate, FileAccess.Write);
            }
            else
            {
                fs = new FileStream(path, FileMode.OpenOrCreate, FileAccess.Write);
            }
            sw = new StreamWriter(fs);
            sw.BaseStream.Seek(0, SeekOrigin.Begin);
            sw.Write(signJson);

            sw.Flush();
            sw.Close();
            fs.Close();
        }
        /// <summary>
        /// Loads today's record for this class time into the sign dictionary. A missing file or an
        /// empty file leaves the dictionary as it was.
        /// </summary>
        public void readSignRecord()
        {
            FileStream fs = null;
            StreamReader sr = null;
            string today = DateTime.Now.Year + "_" + DateTime.Now.Month + "_" + DateTime.Now.Day;
            string path = today + "-" + this.liveClass.classTimeId + "signRec.txt";
            if (File.Exists(path))
            {
                fs = new FileStream(path, FileMode.Open, FileAccess.Read);
                sr = new StreamReader(fs);
                string line = sr.ReadToEnd();
                if (line != "")
                {
                    JObject jo = Newtonsoft.Json.Linq.JObject.Parse(line);
                    foreach (KeyValuePair<string, JToken> kv in jo)
                    {
                        // Entries are added, not set, so the dictionary must not already hold
                        // these ids, because Dictionary.Add throws on an existing key. Each value
                        // is read back as the string "Signed" or "unSigned".
                        signnickNameUserDic.Add(kv.Key, kv.Value.Value<string>());
                    }
                }
                sr.Close();
                fs.Close();
            }
        }
    }
}
