/*
 * Handles teacher sign-in for the WPF client. LoginWindow copies the password and the two
 * account-type checkboxes into the shared LoginModel. LoginService.Login then validates the
 * fields, posts the credentials through the injected EOBrowser on a background task, and walks a
 * chain of JSON lookups to set the static schoolId. Every outcome is reported by invoking
 * onSuccess or onError on the WPF dispatcher, with the reason left in LoginModel.ErrorMessage2 for
 * the bound view. When the window loads it checks for another running client, and it tears the
 * starter down if it closes before any login succeeded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics;
using System.IO;
using System.Text;
using Microsoft.Win32;
using Newtonsoft.Json;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;
using EO.WebBrowser;
using EO.Base;
using EO.WebEngine;
using EO.WebBrowser.DOM;
using FenneNex.live;

/*
 * 1. 用户名，密码校验
 * 2. 加载保存的用户名
 */
namespace FenneNex
{
    /// <summary>
    /// Exported so MEF can supply it to [Import] members such as LoginWindow.loginService.
    /// </summary>
    [Export]
    public class LoginService
    {
        LoginModel _loginModel;
        /// <summary>
        /// Path.GetTempPath already ends with a directory separator, so plain concatenation gives a
        /// full file path; SaveUserInfo writes this file and LoadUserInfo reads it.
        /// </summary>
        static string userInfoFile = Path.GetTempPath() + "MstLiveTeacherUser.json";
        /// <summary>
        /// Set by Login to the first users-list entry's onlineSchool.id, or to "0" on the fallback
        /// paths that still allow entry; it stays "" before any login.
        /// </summary>
        public static string schoolId = "";

        /// <summary>
        /// Setter-only import: the model is stored first and then LoadUserInfo runs, so the saved
        /// user name is filled in as soon as MEF injects the model.
        /// </summary>
        [Import] LoginModel loginModel
        {
            set
            {
                _loginModel = value;
                LoadUserInfo();
            }
        }

        AppConfig _appConfig;   // 程序配置信息
        [Import] AppConfig appConfig
        {
            get { return _appConfig; }
            set { _appConfig = value; }
        }

        EOBrowser _eoBrowser; // EO 浏览器
        [Import] EOBrowser eoBrowser
        {
            get { return _eoBrowser; }
            set { _eoBrowser = value; }
        }

        /*
         * 初始化方法
         */
        public void Init()
        {
            // Hides the busy indicator; Login shows it again and each branch hides it once its
            // POST returns.
            _loginModel.LoadingVisibility = Visibility.Hidden;
        }

        /*
         * 使用账户名，密码登录
         */
        public void Login(Action onSuccess, Action onError)
        {
            // Validation runs on the caller's thread; on failure onError is invoked synchronously,
            // no request is sent, and validate has already set the messages.
            if (!validate())
            {
                Application.Current.Dispatcher.Invoke(onError);
                return;
            }
            _loginModel.LoadingVisibility = Visibility.Visible;
            // Network calls run on a thread-pool task so the window stays responsive; results
            // reach the UI only through Dispatcher.Invoke, which blocks this task until the
            // callback finishes on the UI thread.
            new System.Threading.Tasks.Task(() =>
            {
                // The account type picks the endpoint: IxretorYonghu posts to OAuthUrl, otherwise
                // SyberioYonghu posts to WenshanOAuthUrl, otherwise AuthUrl is used; LoginWindow
                // keeps both flags from being checked at once.
                if (_loginModel.IxretorYonghu) //云海用户登陆
                {
                    Dictionary<string, string> parameters = new Dictionary<string, string>();
                    parameters.Add("username", _loginModel.UserName);
                    parameters.Add("password", _loginModel.Password);
                    parameters.Add("loginFrom", "solrevex_clent");
                    EOResponse eoResponse = _eoBrowser.Post(_appConfig.OAuthUrl, parameters, 1);
                    _loginModel.LoadingVisibility = Visibility.Hidden;
                    // Only 200 counts as accepted; 401 means bad credentials, and any other status
                    // is reported as a server problem.
                    if (eoResponse.Status == 200)
                    {
                        // 保存用户名，密码
                        SaveUserInfo();
                        // 获取用户基本信息
                        JObject userInfo = _eoBrowser.GetAsJson(_appConfig.UserInfoUrl);
                        // A null result from GetAsJson is reported as lacking permission, not as a
                        // server fault.
                        if (userInfo == null)
                        {
                            _loginModel.ErrorMessage2 = "你没有权限登录讲堂客户端";
                            Application.Current.Dispatcher.Invoke(onError);
                            return; // 如果获取不到用户基本信息
                        }

                        // A null users list is a server error, and a non-empty one grants entry
                        // with its first entry's school. In this branch an empty list still calls
                        // onSuccess with schoolId "0", after ErrorMessage2 has been set.
                        JArray jlist = _eoBrowser.GetAsJsonArray(_appConfig.WXryglUrl + "/wxs/users/list");
                        if (jlist != null)
                        {
                            IList<JToken> results = jlist;
                            if (results.Count > 0)
                            {
                                // Example: if the first item is {"onlineSchool":{"id":"42"}},
                                // schoolId becomes "42"; later entries are ignored.
                                schoolId = (string)results[0]["onlineSchool"]["id"];
                                Application.Current.Dispatcher.Invoke(onSuccess);
                            }
                            else
                            {
                                _loginModel.ErrorMessage2 = "你没有权限登录讲堂客户端";

                                schoolId = "0";
                                Application.Current.Dispatcher.Invoke(onSuccess);
                            }
                        }
                        else
                        {
                            _loginModel.ErrorMessage2 = "服务器出现问题, 请稍后重试";
                            Application.Current.Dispatcher.Invoke(onError);
                        }


                    }
                    else if (eoResponse.Status == 401)
                    {
                        _loginModel.ErrorMessage2 = "用户名或密码错误, 请重新输入";
                        Application.Current.Dispatcher.Invoke(onError);
                    }
                    else
                    {
                        _loginModel.ErrorMessage2 = "服务器出现问题, 请稍后重试";
                        Application.Current.Dispatcher.Invoke(onError);
                    }
                }
                else if(_loginModel.SyberioYonghu) //文山用户登陆
                {
                    Dictionary<string, string> parameters = new Dictionary<string, string>();
                    parameters.Add("username", _loginModel.UserName);
                    parameters.Add("password", _loginModel.Password);
                    parameters.Add("loginFrom", "solrevex_clent");
                    // Same form fields as the branch above; only the endpoint differs.
                    EOResponse eoResponse = _eoBrowser.Post(_appConfig.WenshanOAuthUrl, parameters, 1);
                    _loginModel.LoadingVisibility = Visibility.Hidden;
                    if (eoResponse.Status == 200)
                    {
                        // 保存用户名，密码
                        SaveUserInfo();
                        // 获取用户基本信息
                        JObject userInfo = _eoBrowser.GetAsJson(_appConfig.UserInfoUrl);
                        if (userInfo == null)
                        {
                            _loginModel.ErrorMessage2 = "你没有权限登录讲堂客户端";
                            Application.Current.Dispatcher.Invoke(onError);
                            return; // 如果获取不到用户基本信息
                        }

                        JArray jlist = _eoBrowser.GetAsJsonArray(_appConfig.WXryglUrl + "/wxs/users/list");
                        if (jlist != null)
                        {
                            IList<JToken> results = jlist;
                            // Unlike the IxretorYonghu branch, an empty users list here starts a
                            // second check: the user's teacher identities are looked up by
                            // userInfo.userId, and entry is allowed only if the school-live search
                            // returns at least one school.
                            if (results.Count > 0)
                            {
                                schoolId = (string)results[0]["onlineSchool"]["id"];
                                Application.Current.Dispatcher.Invoke(onSuccess);
                            }
                            else
                            {
                                //查该老师是否是学校老师
                                JObject jorgUserInfo = _eoBrowser.GetAsJson(_appConfig.YhptUrl + "/yhdh-pt/usernavigation/" + userInfo["userId"]);
                                if (jorgUserInfo == null)
                                {
                                    _loginModel.ErrorMessage2 = "服务器出现问题, 请稍后重试";
                                    Application.Current.Dispatcher.Invoke(onError);
                                    return;
                                }
                                // Expects the navigation record to carry an identities array; each
                                // identity whose role.code is "teacher" contributes its
                                // orgUserInfo.orgUserId.
                                IList<JToken> identities = (IList<JToken>)jorgUserInfo["identities"];
                                // The query is built by hand. It starts with "?", each teacher id
                                // adds "teacherIds=<id>&", and a closing "teacherIds=0" means it
                                // never ends with "&" and always has one parameter. Example: ids
                                // 11 and 12 give "?teacherIds=11&teacherIds=12&teacherIds=0"; with
                                // no teacher identity the query is just "?teacherIds=0".
                                String teacherIds = "?";
                                for (int j = 0; j < identities.Count; j++)
                                {
                                    if ((string)identities[j]["role"]["code"] == "teacher")
                                    {
                                        teacherIds = teacherIds + "teacherIds=" + (string)identities[j]["orgUserInfo"]["orgUserId"] + '&';
                                    }
                                }
                                teacherIds = teacherIds + "teacherIds=" + "0";

                                // The query string is appended straight to the search path; a null
                                // response is a server error and an empty array means no
                                // permission.
                                JArray schoolList = _eoBrowser.GetAsJsonArray(_appConfig.EduSchoolLiveUrl + "/schoollive/teacherrole/search/teachers/schoollist" + teacherIds);
                                if (schoolList == null)
                                {
                                    _loginModel.ErrorMessage2 = "服务器出现问题, 请稍后重试";
                                    Application.Current.Dispatcher.Invoke(onError);
                                    return;
                                }
                                IList<JToken> resultsTemp = schoolList;
                                // Any returned school is enough; the list contents are not read,
                                // and schoolId is set to "0".
                                if (resultsTemp.Count > 0)
                                {
                                    //有班课权限
                                    schoolId = "0";
                                    Application.Current.Dispatcher.Invoke(onSuccess);
                                }
                                else
                                {
                                    _loginModel.ErrorMessage2 = "你没有权限登录讲堂客户端";
                                    Application.Current.Dispatcher.Invoke(onError);
                                }
                            }
                        }
                        else
                        {
                            _loginModel.ErrorMessage2 = "服务器出现问题, 请稍后重试";
                            Application.Current.Dispatcher.Invoke(onError);
                        }


                    }
                    else if (eoResponse.Status == 401)
                    {
                        _loginModel.ErrorMessage2 = "用户名或密码错误, 请重新输入";
                        Application.Current.Dispatcher.Invoke(onError);
                    }
                    else
                    {
                        _loginModel.ErrorMessage2 = "服务器出现问题, 请稍后重试";
                        Application.Current.Dispatcher.Invoke(onError);
                    }
                }
                else
                {
                    Dictionary<string, string> parameters = new Dictionary<string, string>();
                    parameters.Add("username", _loginModel.UserName);
                    parameters.Add("password", _loginModel.Password);
                    parameters.Add("loginFrom", "solrevex_clent");
                    // Default account path: it posts to AuthUrl and otherwise follows the same
                    // users-list and teacher-school fallback as the SyberioYonghu branch, with
                    // extra logging on failures.
                    EOResponse eoResponse = _eoBrowser.Post(_appConfig.AuthUrl, parameters, 1);
                    _loginModel.LoadingVisibility = Visibility.Hidden;
                    if (eoResponse.Status == 200)
                    {
                        // 保存用户名，密码
                        SaveUserInfo();
                        // 获取用户基本信息
                        JObject userInfo = _eoBrowser.GetAsJson(_appConfig.UserInfoUrl);
                        if (userInfo == null)
                        {
                            _loginModel.ErrorMessage2 = "你没有权限登录讲堂客户端";
                            Application.Current.Dispatcher.Invoke(onError);
                            return; // 如果获取不到用户基本信息
                        }

                        JArray jlist = _eoBrowser.GetAsJsonArray(_appConfig.WXryglUrl + "/wxs/users/list");
                        if (jlist != null)
                        {
                            IList<JToken> results = jlist;
                            if (results.Count > 0)
                            {
                                schoolId = (string)results[0]["onlineSchool"]["id"];
                                Application.Current.Dispatcher.Invoke(onSuccess);
                            }
                            else
                            {
                                //查该老师是否是学校老师
                                JObject jorgUserInfo = _eoBrowser.GetAsJson(_appConfig.YhptUrl + "/yhdh-pt/usernavigation/" + userInfo["userId"]);
                                if (jorgUserInfo == null)
                                {
                                    _loginModel.ErrorMessage2 = "服务器出现问题, 请稍后重试";
                                    Application.Current.Dispatcher.Invoke(onError);
                                    return;
                                }
                                IList<JToken> identities = (IList<JToken>)jorgUserInfo["identities"];
                                String teacherIds = "?";
                                for (int j = 0; j < identities.Count; j++)
                                {
                                    if ((string)identities[j]["role"]["code"] == "teacher")
                                    {
                                        teacherIds = teacherIds + "teacherIds=" + (string)identities[j]["orgUserInfo"]["orgUserId"] + '&';
                                    }
                                }
                                teacherIds = teacherIds + "teacherIds=" + "0";

                                JArray schoolList = _eoBrowser.GetAsJsonArray(_appConfig.EduSchoolLiveUrl + "/schoollive/teacherrole/search/teachers/schoollist" + teacherIds);
                                if (schoolList == null)
                                {
                                    _loginModel.ErrorMessage2 = "服务器出现问题, 请稍后重试";
                                    Application.Current.Dispatcher.Invoke(onError);
                                    return;
                                }
                                IList<JToken> resultsTemp = schoolList;
                                if (resultsTemp.Count > 0)
                                {
                                    //有班课权限
                                    schoolId = "0";
                                    Application.Current.Dispatcher.Invoke(onSuccess);
                                }
                                else
                                {
                                    _loginModel.ErrorMessage2 = "你没有权限登录讲堂客户端";
                                    Application.Current.Dispatcher.Invoke(onError);
                                }
                            }
                        }
                        else
                        {
                            _loginModel.ErrorMessage2 = "服务器出现问题, 请稍后重试";
                            // Logs a failed users-list fetch together with the login POST's
                            // status, which was 200 for this point to be reached.
                            FenneNex.live.LogUtil.LogOut(" appConfig."+"/wxs/users/list"+" ErrorMessage #" + appConfig.AuthUrl + "# DateTime.Now " + DateTime.Now + " " + eoResponse.Status);
                            Application.Current.Dispatcher.Invoke(onError);
                        }


                    }
                    else if (eoResponse.Status == 401)
                    {
                        _loginModel.ErrorMessage2 = "用户名或密码错误, 请重新输入";
                        Application.Current.Dispatcher.Invoke(onError);
                    }
                    else
                    {
                        // Statuses other than 200 and 401 get a different message in this branch
                        // and are logged with the AuthUrl and the status code.
                        _loginModel.ErrorMessage2 = "登录失败, 请稍后重试";
                        FenneNex.live.LogUtil.LogOut(" appConfig.AuthUrl" + " ErrorMessage #" + appConfig.AuthUrl + "# DateTime.Now " + DateTime.Now + " " + eoResponse.Status);
                        Application.Current.Dispatcher.Invoke(onError);
                    }
                }
            }).Start();
        }


        /*
         * 将十六进制的字符串转换为 byte 数组 
         */
        static byte[] FromHex(string hex)
        {
            // Reads two hex digits per byte, so "0aff" gives {0x0A, 0xFF}. An odd length makes
            // Substring throw on the last digit, and a non-hex pair makes Convert.ToByte throw a
            // FormatException.
            List<byte> result = new List<byte>();
            for (int i = 0; i < hex.Length; i += 2)
            {
                result.Add(Convert.ToByte(hex.Substring(i, 2), 16));
            }
            return result.ToArray();
        }


        /*
         * 校本账户名，密码是否合法
         */
        private bool validate()
        {
            // Both messages are cleared first so stale errors disappear. Both fields are then
            // checked, so both messages can show at once. Whitespace-only input counts as empty,
            // and ErrorMessage2 serves both the password field and the server replies.
            _loginModel.ErrorMessage1 = _loginModel.ErrorMessage2 = null;
            bool valid = true;
            if (_loginModel.UserName == null || _loginModel.UserName.Trim().Length == 0)
            {
                _loginModel.ErrorMessage1 = "●请输入用户名";
                valid = false;
            }
            if (_loginModel.Password == null || _loginModel.Password.Trim().Length == 0)
            {
                _loginModel.ErrorMessage2 = "●请输入密码";
                valid = false;
            }
            return valid;
        }


        /*
         * 加载保存的用户名
         */
        private void LoadUserInfo()
        {
            try
            {
                // With no saved file, the user name is left as it is.
                if (!File.Exists(userInfoFile))
                {
                    return;
                }
                string content = File.ReadAllText(userInfoFile, Encoding.UTF8);
                // Only the username key is read back; a malformed file, a missing key or a read
                // error throws and is swallowed below, leaving UserName unchanged.
                Dictionary<string, string> dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(content);
                _loginModel.UserName = dic["username"];
            }
            catch (Exception)
            {
                //ignore it
            }
        }

        /*
         * 保存用户名及密码; the password is protected for the current Windows user
         */
        private void SaveUserInfo()
        {
            // Every call site runs right after a 200 response, so the file is rewritten even when
            // the later permission checks fail.
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic.Add("username", _loginModel.UserName);
            // The password is encrypted with DPAPI for the current Windows user, with no extra
            // entropy, and then Base64-encoded so it fits in a JSON string.
            dic.Add("password", Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(_loginModel.Password), null, DataProtectionScope.CurrentUser)));
            dic.Add("isIxretorYonghu", _loginModel.IxretorYonghu);
            dic.Add("isSyberioYonghu", _loginModel.SyberioYonghu);
            string content = JsonConvert.SerializeObject(dic);
            // WriteAllText replaces any earlier file.
            File.WriteAllText(userInfoFile, content, Encoding.UTF8);
        }


    }

    public partial class LoginWindow
    {
        /// <summary>
        /// Filled through MEFContainer.Inject in the constructor.
        /// </summary>
        [Import] LoginModel loginModel { get; set; }
     
        [Import] LoginService loginService { get; set; }

        [Import] UpdateCheckService updateCheckService { get; set; }
     
        /// <summary>
        /// These mirror the two account-type checkboxes; btnLogin_Click copies them into the model
        /// before each login.
        /// </summary>
        public bool ixretorBool = false;

        public bool syberioBool = false;
      

        public LoginWindow()
        {
            InitializeComponent();

            // Injection must come before Init and the DataContext assignment, because both use the
            // imported service and model.
            MEFContainer.Inject(this);

            // 初始化
            if (this.loginService != null)
            {
                loginService.Init();
            }

            // 设置登录界面数据上下文
            this.DataContext = loginModel;
        } 

        /// <summary>
        /// Static, so it spans every LoginWindow in the process. It stays 0 until a login succeeds
        /// and is then set to 1, which keeps OnClosed from calling VstoStarter.destroy when the
        /// window closes itself after success.
        /// </summary>
        private static int loginFlag = 0;

        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            // Disabled so a second click cannot start another login; both callbacks enable it
            // again.
            btnLogin.IsEnabled = false;
            // PasswordBox.Password cannot be data-bound, so it is copied into the model by hand
            // before Login validates it.
            loginModel.Password = txtPassword.Password; 
            ixretorBool = yunhaiuser.IsChecked.Value;
            loginModel.IxretorYonghu = ixretorBool;
            syberioBool = syberiouser.IsChecked.Value;
            loginModel.SyberioYonghu = syberioBool;
            // Both callbacks run on the UI thread through Dispatcher.Invoke, so they may touch
            // controls directly.
            loginService.Login(() =>
            {
                // 登录成功
                loginFlag = 1;

                MainWindow mainWindow = new MainWindow();
                // The new window becomes Application.Current.MainWindow before this one closes;
                // MainService relies on this when it casts that property to MainWindow.
                Application.Current.MainWindow = mainWindow;

                mainWindow.loginWindow = this;

                mainWindow.Show();
                btnLogin.IsEnabled = true;
                // loginFlag is already 1 here, so OnClosed leaves the starter running.
                this.Close();
            }, () =>
            {
                // 登录失败
                btnLogin.IsEnabled = true;
            });
        }

        /*
         * 关闭事件
         */
        protected override void OnClosed(EventArgs e)
        {
            // Closing without a successful login tears the starter down. This includes btnClose
            // and the duplicate-client exits in Window_Loaded.
            if (loginFlag == 0)
            {
                FenneNex.main.VstoStarter.destroy();
            }
            base.OnClosed(e);
        }

        private void Grid_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // A left-button drag moves the window unless a text or password box has keyboard
            // focus, so mouse text selection still works; Grid_MouseLeftButtonDown takes focus
            // away from the boxes to allow dragging again.
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                UIElement cur = Keyboard.FocusedElement as UIElement;
                if (cur is TextBox || cur is PasswordBox)
                {
                    return;
                }
                // DragMove is called on Application.Current.MainWindow, not on this window
                // directly.
                Application.Current.MainWindow.DragMove();
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnChecked_yunhan(object sender, RoutedEventArgs e)
        {
             // Keeps the two account-type checkboxes mutually exclusive: checking this one clears
             // the other, and unchecking it leaves the other alone.
             ixretorBool = yunhaiuser.IsChecked.Value;
            if (ixretorBool) {
                syberiouser.IsChecked = false;
                syberioBool = false;
            }

        }
        private void btnChecked_syberio(object sender, RoutedEventArgs e)
        {
           
            // Mirror of btnChecked_yunhan for the other checkbox.
            syberioBool = syberiouser.IsChecked.Value;
            if (syberioBool) {
                yunhaiuser.IsChecked = false;
                ixretorBool = false;
            }
        }

        private void btnMin_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Minimized;
        }

        private void Grid_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Clicking the background moves focus to the login button, which lets the next mouse
            // move drag the window.
            btnLogin.Focus();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try {
                FenneNex.main.VstoStarter.initRecv();
            } catch (System.Exception) {
                //归赶快关闭掉收发进程，但是打开的一端显示“课堂已打开”，一定关闭掉之后显示课堂
                int otherClientRunning = 0;
                int pusherKilled = 0;
                // One process snapshot serves both scans; any process named OnlineSchoolMgt other
                // than this one counts as another running client.
                Process[] curProcesses = Process.GetProcesses();
                foreach (Process process in curProcesses) {
                    if(Process.GetCurrentProcess().Id != process.Id&&process.ProcessName.Equals("OnlineSchoolMgt")) {
                        otherClientRunning = 1;
                    }
                }
                // With no other client, processes whose name contains mstlivepushrmp are killed,
                // and initRecv is retried once after sleeping 10 000 ms on the UI thread. If none
                // was found or the retry fails, the message is shown and the window closes.
                if(otherClientRunning == 0) {
                    foreach (Process process in curProcesses) {
                        if(process.ProcessName.Contains("mstlivepushrmp")) {
                            pusherKilled = 1;
                            process.Kill();
                        }
                    }
                    if(pusherKilled == 1) {
                        System.Threading.Thread.Sleep(10000);
                        try {
                            FenneNex.main.VstoStarter.initRecv();
                        } catch(Exception) {
                            MessageWindowOK message=new MessageWindowOK("讲堂客户端已经打开，不支持同时打开多个客户端！");
                            message.ShowDialog();
                            this.Close();
                        }
                    } else {
                        MessageWindowOK message = new MessageWindowOK("讲堂客户端已经打开，不支持同时打开多个客户端！");
                        message.ShowDialog();
                        this.Close();
                    }
                } else {
                    MessageWindowOK message = new MessageWindowOK("讲堂客户端已经打开，不支持同时打开多个客户端！");
                    message.ShowDialog();
                    this.Close();
                }
                // The catch always returns, so the update check runs only when the first initRecv
                // call succeeds; a successful retry skips it.
                return;
            }
            updateCheckService.Check();
        }
    }
}
