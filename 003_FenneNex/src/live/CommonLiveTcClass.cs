/*
 * Builds the shared video layout of a class window according to roleType. It creates the local
 * small player, the teacher main panel and the one-to-one student panel, each wrapped in a
 * container. It also adds a disabled full-screen placeholder, the main video host, and a close or
 * full-screen button. afterInitWebJs then binds web-page function names to RestoreMain, the
 * small-student aux service, preRetryAsync, missLogin and iLiveSendMsg. Everything is written into
 * the CommonLiveClass fields, panel dictionaries and parentWindow containers.
 */
using AForge.Video.DirectShow;
using System.Windows;
using System.Windows.Controls;
using System.Drawing;
using System;
using System.Windows.Threading;
using AForge.Video;

namespace FenneNex.live
{
    public class CommonLiveTcClass : CommonLiveDelegateClass
    {
        /// <summary>
        /// Owner whose roleType selects the layout; its vdSwitchService, vdPanelControl,
        /// parentWindow and nickNameList must be set before initCommonPanelLayout runs.
        /// </summary>
        private CommonLiveClass commonLiveClass;

        public CommonLiveTcClass(CommonLiveClass commonLiveClass) {
            this.commonLiveClass = commonLiveClass;
        }

        //初始化视频panel的布局
        public override void initCommonPanelLayout() {

            // The local small player is made for every role, and its double-click always goes to
            // vdSwitchService. Hover handlers are added only for smallStudent, largeTeacher and
            // smallTeacher.
            commonLiveClass.localSmallVideoPlayer = new AForge.Controls.VideoSourcePlayer();

            commonLiveClass.localSmallVideoPlayer.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(commonLiveClass.vdSwitchService.localVdPlayer_MouseDoubleClick);
            if (commonLiveClass.roleType == RoleType.smallStudent
               || commonLiveClass.roleType == RoleType.largeTeacher || commonLiveClass.roleType == RoleType.smallTeacher)
            {
                commonLiveClass.localSmallVideoPlayer.MouseEnter += new System.EventHandler(commonLiveClass.vdPanelControl.localSmallVideoPlayer_MouseEnter);
                commonLiveClass.localSmallVideoPlayer.MouseLeave += new System.EventHandler(commonLiveClass.vdPanelControl.localSmallVideoPlayer_MouseLeave);
            }

            // The grey 204 background matches the placeholder buttons below.
            commonLiveClass.localSmallVideoPlayer.BackColor = System.Drawing.Color.FromArgb(204, 204, 204);
            commonLiveClass.localSmallVideoPlayer.Location = new System.Drawing.Point(0, 0);
            commonLiveClass.localSmallVideoPlayer.BorderColor = System.Drawing.Color.Transparent;

            //普通学生和小班老师：为网络情况的vdpanel初始化包装容器
            if (commonLiveClass.roleType == RoleType.otoStudent || commonLiveClass.roleType == RoleType.smallStudent
                || commonLiveClass.roleType == RoleType.largeStudent || commonLiveClass.roleType == RoleType.largeTeacher
                || commonLiveClass.roleType == RoleType.largeAssistant || commonLiveClass.roleType == RoleType.otoTeacher)
            {
                // smallTeacher is the only role without this teacher panel. Both dictionaries get
                // the panel under "teacher_mainVd", the key studentExitRoom later looks up.
                // Dictionary.Add throws ArgumentException if the key is already present, so this
                // layout can be built only once per set of dictionaries.
                commonLiveClass.vdPanel1 = commonLiveClass.vdPanelControl.initVdPanel(0);
                commonLiveClass.panelUserIdDic.Add("teacher_mainVd", commonLiveClass.vdPanel1);
                commonLiveClass.userIdpanelDic.Add(commonLiveClass.vdPanel1, "teacher_mainVd");

                VdPanelContainer vdPanelContainer = null;
                // For these roles the container gets mode 0 and an empty user id; small students
                // and the large and one-to-one teachers instead get mode 1 with the room teacher's
                // user id.
                if (commonLiveClass.roleType == RoleType.largeStudent || commonLiveClass.roleType == RoleType.otoStudent || commonLiveClass.roleType == RoleType.largeAssistant)
                {
                    vdPanelContainer = VdPanelContainer.initContainerPanel(commonLiveClass, commonLiveClass.vdPanel1, commonLiveClass.roomTeacherNickName, 0, string.Empty, true, false, false);
                }
                else
                { 
                    // smallStudent, largeTeacher and otoTeacher are the roles in the outer check
                    // that reach this branch.
                    vdPanelContainer = VdPanelContainer.initContainerPanel(commonLiveClass, commonLiveClass.vdPanel1, commonLiveClass.roomTeacherNickName, 1, commonLiveClass.roomTeacherUserId, true, false, false);                
                }

                // The container is stored under the same key as the panel and placed in
                // VdContent1.
                commonLiveClass.vdPanelContainerUserIdDic.Add("teacher_mainVd", vdPanelContainer);
                commonLiveClass.vdPanelControl.addPanelToContont(vdPanelContainer, commonLiveClass.parentWindow.VdContent1);
            }

            //一对一课堂：为小班老师的vd、一对一学生的vd初始化包装容器
            if (commonLiveClass.roleType == RoleType.otoStudent || commonLiveClass.roleType == RoleType.otoTeacher)
            {
                // Only one-to-one classes get the student panel, placed in VdContent3. The caption
                // is nickNameList[0], so the list needs at least one entry.
                commonLiveClass.vdPanel2 = commonLiveClass.vdPanelControl.initVdPanel(0);
                commonLiveClass.panelUserIdDic.Add("student_mainVd", commonLiveClass.vdPanel2);
                commonLiveClass.userIdpanelDic.Add(commonLiveClass.vdPanel2, "student_mainVd"); 

                VdPanelContainer vdPanelContainer = null;
                // The one-to-one student gets mode 1 with its own selfUserId; the one-to-one
                // teacher gets mode 0 with an empty id.
                if (commonLiveClass.roleType == RoleType.otoStudent)
                {
                    vdPanelContainer = VdPanelContainer.initContainerPanel(commonLiveClass, commonLiveClass.vdPanel2, commonLiveClass.nickNameList[0], 1, commonLiveClass.selfUserId, true, false, false);
                }
                else
                {
                    vdPanelContainer = VdPanelContainer.initContainerPanel(commonLiveClass, commonLiveClass.vdPanel2, commonLiveClass.nickNameList[0], 0, string.Empty, true, false, false);
                }

                commonLiveClass.vdPanelContainerUserIdDic.Add("student_mainVd", vdPanelContainer);
                commonLiveClass.vdPanelControl.addPanelToContont(vdPanelContainer, commonLiveClass.parentWindow.VdContent3);
            }

            // The full-screen button is a disabled WinForms placeholder. It sits in a
            // WindowsFormsHost because vdMainContentFullScreenCtrl is a WPF container, and that
            // container starts hidden.
            System.Windows.Forms.Button fullButton = new System.Windows.Forms.Button();
            fullButton.Name = "fullbackMainButton";//和视频布局有区别
            fullButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            fullButton.FlatAppearance.BorderSize = 0;
            fullButton.BackColor = System.Drawing.Color.FromArgb(204, 204, 204);
            fullButton.Enabled = false;

            System.Windows.Forms.Integration.WindowsFormsHost formfull = new System.Windows.Forms.Integration.WindowsFormsHost();
            formfull.Child = fullButton;
            commonLiveClass.parentWindow.vdMainContentFullScreenCtrl.Children.Add(formfull);
            commonLiveClass.parentWindow.vdMainContentFullScreenCtrl.Visibility = System.Windows.Visibility.Hidden;

            //初始化老师主视频控制画面（老师老师大班课有比较大的区别）
            if (commonLiveClass.roleType != RoleType.largeTeacher)
            {
                // The main panel uses initVdPanel(1), the small panels initVdPanel(0). It is sized
                // from mainGridWidth and mainGridHeight, which
                // LargeStudentTcLiveClass.preInitPanel computes for large students.
                commonLiveClass.vdPanelMain = commonLiveClass.vdPanelControl.initVdPanel(1);
                commonLiveClass.vdPanelMain.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
                commonLiveClass.vdPanelMain.Size = new System.Drawing.Size(commonLiveClass.mainGridWidth, commonLiveClass.mainGridHeight);


                System.Windows.Forms.Integration.WindowsFormsHost vdformsHost = new System.Windows.Forms.Integration.WindowsFormsHost();
                vdformsHost.Child = commonLiveClass.vdPanelMain;
                commonLiveClass.parentWindow.vdMainContent.Width = commonLiveClass.mainGridWidth;
                commonLiveClass.parentWindow.vdMainContent.Height = commonLiveClass.mainGridHeight;

                commonLiveClass.parentWindow.vdMainContent.Children.Add(vdformsHost);

                //是小班老师或者一对一老师，默认关闭大画面
                if (commonLiveClass.roleType == RoleType.smallTeacher || commonLiveClass.roleType == RoleType.otoTeacher)
                {
                    commonLiveClass.parentWindow.vdMainContent.Visibility = Visibility.Hidden;
                }
                else
                {
                    commonLiveClass.parentWindow.vdMainContent.Visibility = Visibility.Visible;
                }
                // otoStudent first gets Visible from the else above and is hidden here. The main
                // view ends hidden for smallTeacher, otoTeacher and otoStudent, and visible for
                // smallStudent, largeStudent and largeAssistant.
                if (commonLiveClass.roleType == RoleType.otoStudent) {
                    commonLiveClass.parentWindow.vdMainContent.Visibility = Visibility.Hidden;
                }

                System.Windows.Forms.Button closeButton = new System.Windows.Forms.Button();
                closeButton.Name = "closeMainButton";
                closeButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
                closeButton.FlatAppearance.BorderSize = 0;

                // The image paths are built from the program folder. Image.FromFile throws if the
                // file is not found there.
                string startupPath = System.AppDomain.CurrentDomain.BaseDirectory;
                // This role list is repeated at the Click wiring below; both must match so each
                // icon gets its handler. Students and the assistant get the full-screen icon and
                // toggle; the others get the close icon and RestoreMain.
                if (commonLiveClass.roleType == RoleType.smallStudent
                    || commonLiveClass.roleType == RoleType.largeStudent
                    || commonLiveClass.roleType == RoleType.otoStudent
                    || commonLiveClass.roleType == RoleType.largeAssistant)
                {
                    closeButton.Image = System.Drawing.Image.FromFile(startupPath + "//view//image//icon-full-screen.png");
                    closeButton.BackColor = System.Drawing.Color.FromArgb(194, 194, 194);
                }
                else
                {
                    closeButton.Image = System.Drawing.Image.FromFile(startupPath + "//view//image//btn_close_x.png");
                    closeButton.BackColor = System.Drawing.Color.FromArgb(240, 240, 240);

                    closeButton.FlatAppearance.CheckedBackColor = System.Drawing.Color.Transparent;
                    closeButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
                    closeButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
                }

                closeButton.Location = new System.Drawing.Point(0, 0);
                // The 45×45 button fits inside the 50×50 vdMainContentClose host set below, which
                // starts hidden.
                closeButton.Size = new System.Drawing.Size(45, 45);

                if (commonLiveClass.roleType == RoleType.smallStudent
                || commonLiveClass.roleType == RoleType.largeStudent
                || commonLiveClass.roleType == RoleType.otoStudent
                || commonLiveClass.roleType == RoleType.largeAssistant)
                {
                    closeButton.Click += new System.EventHandler(this.fullScreenMainButton_Click);
                }
                else
                {
                    closeButton.Click += new System.EventHandler(this.closeMainButton_Click);
                }
                System.Windows.Forms.Integration.WindowsFormsHost closeformsHost = new System.Windows.Forms.Integration.WindowsFormsHost();
                closeformsHost.Child = closeButton;
                commonLiveClass.parentWindow.vdMainContentClose.Width = 50;
                commonLiveClass.parentWindow.vdMainContentClose.Height = 50;
                commonLiveClass.parentWindow.vdMainContentClose.Children.Add(closeformsHost);

                commonLiveClass.parentWindow.vdMainContentClose.Visibility = Visibility.Hidden;


            }
            else
            {

                // largeTeacher gets no vdPanelMain. Only the close button is built and
                // vdMainContent is sized and hidden.
                System.Windows.Forms.Button closeButton = new System.Windows.Forms.Button();
                closeButton.Name = "closeMainButton";
                closeButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
                closeButton.FlatAppearance.BorderSize = 0;

                string startupPath = System.AppDomain.CurrentDomain.BaseDirectory;
                closeButton.Image = System.Drawing.Image.FromFile(startupPath + "//view//image//btn_close_x.png");
                closeButton.BackColor = System.Drawing.Color.FromArgb(240, 240, 240);

                closeButton.FlatAppearance.CheckedBackColor = System.Drawing.Color.Transparent;
                closeButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
                closeButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;


                closeButton.Location = new System.Drawing.Point(0, 0);
                closeButton.Size = new System.Drawing.Size(45, 45);

                closeButton.Click += new System.EventHandler(this.closeMainButton_Click);

                System.Windows.Forms.Integration.WindowsFormsHost closeformsHost = new System.Windows.Forms.Integration.WindowsFormsHost();
                closeformsHost.Child = closeButton;
                commonLiveClass.parentWindow.vdMainContentClose.Width = 50;
                commonLiveClass.parentWindow.vdMainContentClose.Height = 50;
                commonLiveClass.parentWindow.vdMainContentClose.Children.Add(closeformsHost);

                commonLiveClass.parentWindow.vdMainContentClose.Visibility = Visibility.Hidden;


                commonLiveClass.parentWindow.vdMainContent.Width = commonLiveClass.mainGridWidth;
                commonLiveClass.parentWindow.vdMainContent.Height = commonLiveClass.mainGridHeight;  
                commonLiveClass.parentWindow.vdMainContent.Visibility = Visibility.Hidden ;  

            }
        }

        #region 主视图的全屏和关闭按钮

        /// <summary>
        /// fullscreen 0 opens full screen; any other value closes it.
        /// </summary>
        private void fullScreenMainButton_Click(object sender, EventArgs e)
        {
            if (commonLiveClass.fullscreen == 0)
            {
                commonLiveClass.openFullScreen();
            }
            else
            {
                commonLiveClass.closeFullScreen();
            }
        }

        /// <summary>
        /// Same result as the closeMainShare call from the web page.
        /// </summary>
        private void closeMainButton_Click(object sender, EventArgs e)
        {
            commonLiveClass.RestoreMain();
        }

        #endregion

        /// <summary>
        /// 注册共用js
        /// </summary>
        public override void afterInitWebJs() {
            // Each registration binds a name callable from the page's script to a handler;
            // arguments are read by position from e.Arguments.
            commonLiveClass.baseWebControl.WebView.RegisterJSExtensionFunction("closeMainShare", (object sender, EO.WebBrowser.JSExtInvokeArgs e) =>
            {
                commonLiveClass.RestoreMain();
            });

            //关闭辅助视频画面
            commonLiveClass.baseWebControl.WebView.RegisterJSExtensionFunction("closeSmallAuxVd", (object sender, EO.WebBrowser.JSExtInvokeArgs e) =>
            {
                // The "as string" cast yields null rather than throwing when the argument is not a
                // string.
                string studentId = e.Arguments[0] as string;
                commonLiveClass.smallStudentVdService.onCloseAuxVd(studentId);
            });

            //学生 老师，断线等出现状况，处理函数，异步调用
            commonLiveClass.baseWebControl.WebView.RegisterJSExtensionFunction("preRetryAsync", (object sender, EO.WebBrowser.JSExtInvokeArgs e) =>
            {
                // Convert.ToInt32 accepts a number or a numeric string, throws FormatException for
                // other strings and returns 0 for null.
                int step = Convert.ToInt32(e.Arguments[0]);
                commonLiveClass.preRetryAsync(step);
            });

            //学生老师回到登录页面
            commonLiveClass.baseWebControl.WebView.RegisterJSExtensionFunction("missLogin", (object sender, EO.WebBrowser.JSExtInvokeArgs e) =>
            {
                commonLiveClass.roomManagerService.missLogin();
            });

            commonLiveClass.baseWebControl.WebView.RegisterJSExtensionFunction("sendReplyMsg", (object sender, EO.WebBrowser.JSExtInvokeArgs e) =>
            {
                // Arguments come in the order group id, content, reply id, and are always sent
                // with the message type "comunictionReply".
                string groupId = e.Arguments[0] as string;
                string content = e.Arguments[1] as string;
                string repId = e.Arguments[2] as string;
                commonLiveClass.iLiveSendMsg(groupId, "comunictionReply", content, repId); 
            });
        }

    }
}
