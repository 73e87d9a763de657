/*
 * Builds and drives one tile of the live-class video grid: a WinForms panel that hosts a video
 * panel plus a name label, a two-part camera toggle, a microphone button and a placeholder
 * picture. The static initContainerPanel, reached directly or through the float and big wrappers,
 * lays the tile out and sets its starting camera state. After that, controls are found again by
 * their Name inside Controls, and each toggle's state lives in its Tag as "userId#enable" or
 * "userId#diable", with the tile type appended for camera buttons. Click handlers and the public
 * open/close helpers read and rewrite those tags, swap icons, and pass the change on to the
 * LiveClass services, the embedded web page or peer messages. The modify*Status methods switch the
 * placeholder picture and closeStatus as the tile moves between main, closed and normal display.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using FenneNex;
using EO.WebBrowser;
using System.Drawing.Imaging;
using AForge.Controls;

namespace FenneNex.live
{
    /// <summary>
    /// A tile keeps its toggle state in two places: the int fields below, which other code reads,
    /// and the button Tags, which the handlers parse. cameraBtn_Click and the private
    /// closeMicBtn_Click update both together, while closeMic and initMic change only the mic tag
    /// and icon.
    /// </summary>
    public class VdPanelContainer:Panel
    {
        /// <summary>
        /// Owning class window; it supplies the sizes, role, class status and services that the
        /// toggles call.
        /// </summary>
        private LiveClass liveClass;
        public int cameraCloseStatus;   //0:开启，1：关闭
        public int closeStatus = 0;//0正常，1关闭，2另一端选中
        public int remoteCloseStatus = -1;//0关闭，1开启
        /// <summary>
        /// Time of the last accepted camera toggle in FileTime ticks (100 ns). cameraBtn_Click
        /// compares against it to limit user clicks to one every three seconds.
        /// </summary>
        private long preTime = 0;
        /// <summary>
        /// Tile kind passed to initContainerPanel; the code's own labels give 0 teacher, 1 local
        /// student and 3 remote student. It decides which controls are built and, together with
        /// cameraCloseStatus, how modifyNormalStatus and modifyLocalPlayerStatus treat the
        /// placeholder.
        /// </summary>
        private int type = 0;
        public int cameraPlayerFlag = 0;
        public int micStatus = 0;//0开启，1关闭
        /// <summary>
        /// Name label of the floating layout only; modifyNormalStatus uses a non-null value here to
        /// recognise that layout.
        /// </summary>
        private Label nameLabelx = null;
        /// <summary>
        /// Mic button kept for the floating layout and for non-floating type 5 tiles; it is brought
        /// to front together with nameLabelx.
        /// </summary>
        private Button closeMicBtnx = null;
        /// <summary>
        /// User-name label in either layout, set by initContainerPanel; setNameLabelText writes to
        /// it.
        /// </summary>
        private Label gNameLabel = null;

        /// <summary>
        /// Only stores the owner and marks the camera open. It builds no child controls, so tiles
        /// that need the toggles must come from initContainerPanel or its wrappers.
        /// </summary>
        public VdPanelContainer(LiveClass _liveClassWindow)
        {
            this.liveClass = _liveClassWindow;
            cameraCloseStatus = 0;
        }

        //初始化scrollpanel
        public static VdPanelContainer initFloatContainerPanel(LiveClass _liveClassWindow, Panel panel, string vdUserName, int type = 0, string vdUserId = "")
        {
            // Floating tile: normal size, no bottom strip, and cameraOpenFlg passed as false.
            // Camera buttons (types 1, 2, 5) therefore start disabled and the placeholder shows
            // offline.png.
            return initContainerPanel(_liveClassWindow, panel, vdUserName, type, vdUserId, false, false, true);
        }

        //创建initBigContainerPanel
        public static VdPanelContainer initBigContainerPanel(LiveClass _liveClassWindow, Panel panel, string vdUserName, int type=0,string vdUserId="",bool cameraOpenFlg = true)
        {
            // Large tile with the bottom strip; the camera state follows cameraOpenFlg unless the
            // room number is 0.
            return initContainerPanel(_liveClassWindow,panel,vdUserName,type,vdUserId,cameraOpenFlg, true);
        }

        //创建VdPanel
        public static VdPanelContainer initContainerPanel(LiveClass _liveClassWindow, Panel panel, string vdUserName, int type=0, string vdUserId="",bool cameraOpenFlg=true, bool bigWidth=false, bool floatFlag=false)
        {
            // With no room number the camera is treated as off whatever the caller passed. This
            // selects the disabled icons and the closed/offline placeholder below.
            if (_liveClassWindow.currentRoomNum == 0)
            {
                cameraOpenFlg = false;
            }
            // Icons load from view/image under the application base directory. Image.FromFile
            // throws if a file is missing, which aborts building the tile.
            string appFilePath = System.AppDomain.CurrentDomain.BaseDirectory;

            VdPanelContainer panelContainer = new VdPanelContainer(_liveClassWindow);
            panelContainer.type = type;
            panelContainer.BorderStyle = BorderStyle.None;
            panelContainer.BackColor = Color.FromArgb(204, 204, 204);
            panelContainer.Location = new Point(0, 0);
            // Outer size is the big grid or the normal grid, replaced by the plain panel size when
            // floating, and finally scaled down by the window ratios.
            if (bigWidth)
            {
                panelContainer.Size = new Size(_liveClassWindow.vdPanelBigGridWidth, _liveClassWindow.vdPanelBigGridHeight);
            }
            else
            {
                panelContainer.Size = new Size(_liveClassWindow.vdPanelGridWidth, _liveClassWindow.vdPanelGridHeight);
            }
            if (floatFlag)
            {
                panelContainer.Size = new Size(_liveClassWindow.vdPanelWidth, _liveClassWindow.vdPanelHeight);
            }

            // Worked example: a 400x300 size with WidthRatio 1.25 and HeightRatio 1.5 becomes
            // 320x200; the int casts truncate any fraction.
            panelContainer.Size = new Size((int)(panelContainer.Size.Width / LiveClass.WidthRatio), (int)(panelContainer.Size.Height / LiveClass.HeightRatio));


            // t_width and t_height describe the video area, not the whole tile; all overlays below
            // are placed relative to them.
            int t_height = (int)(_liveClassWindow.vdPanelHeight / LiveClass.HeightRatio);
            int t_width = (int)(_liveClassWindow.vdPanelWidth / LiveClass.WidthRatio);
            if (bigWidth)
            {
                t_height = (int)(_liveClassWindow.vdPanelBigHeight / LiveClass.HeightRatio);
                t_width = (int)(_liveClassWindow.vdPanelBigWidth / LiveClass.WidthRatio);
            }
            if (!floatFlag)
            {
                // Adjusts t_height for non-floating tiles by 30/HeightRatio - 30. HeightRatio 1.25
                // gives 24 - 30 = -6 and ratio 1 gives 0. The bottom strip of labels and buttons
                // then starts at this adjusted height.
                t_height += (int)(30/LiveClass.HeightRatio - 30);
            }
            // Non-floating type 5 gets a transparent mic button in the top right corner, hidden
            // and with no click handler. It is still found by name, so the public mic helpers can
            // toggle it.
            if (type == 5 && !floatFlag)
            {
                Button closemicbtn = new Button();
                closemicbtn.Name = "closeMicBtn";
                closemicbtn.FlatStyle = FlatStyle.Flat;
                closemicbtn.FlatAppearance.BorderSize = 0;
                closemicbtn.Image = Image.FromFile(appFilePath + "//view//image//mic_en.png");
                closemicbtn.BackColor = Color.Transparent;
                closemicbtn.FlatAppearance.CheckedBackColor = Color.Transparent;
                closemicbtn.FlatAppearance.MouseDownBackColor = Color.Transparent;
                closemicbtn.FlatAppearance.MouseOverBackColor = Color.Transparent;
                closemicbtn.Location = new Point(t_width - 2 - 22, 7);
                closemicbtn.Size = new Size(20, 16);
                // Tag format read by every mic helper: user id, '#', then enable or diable.
                closemicbtn.Tag = vdUserId + "#enable";
                closemicbtn.BringToFront();
                panelContainer.Controls.Add(closemicbtn);
                panelContainer.closeMicBtnx = closemicbtn;
                closemicbtn.Visible = false;
            }

            // Floating layout overlays the name label and a working mic button on the bottom 20
            // pixels of the video area instead of adding a strip below it.
            if (floatFlag)
            {
                Label label = new Label();
                panelContainer.gNameLabel = label;
                label.BorderStyle = BorderStyle.None;
                label.BackColor = Color.FromArgb(240, 240, 240);
                label.Location = new Point(2, t_height - 20);
                label.ForeColor = Color.FromArgb(0, 0, 0);
                label.TextAlign = ContentAlignment.MiddleLeft;
                label.Size = new Size(t_width-4, 18);
                label.Text = vdUserName;
                panelContainer.Controls.Add(label);
                label.BringToFront();
                panelContainer.nameLabelx = label;

                Button closemicbtn = new Button();
                closemicbtn.Name = "closeMicBtn";
                closemicbtn.FlatStyle = FlatStyle.Flat;
                closemicbtn.FlatAppearance.BorderSize = 0;
                closemicbtn.Image = Image.FromFile(appFilePath + "//view//image//mic_en.png");
                closemicbtn.BackColor = Color.FromArgb(240, 240, 240);
                closemicbtn.FlatAppearance.CheckedBackColor = Color.FromArgb(240, 240, 240);
                closemicbtn.FlatAppearance.MouseDownBackColor = Color.FromArgb(240, 240, 240);
                closemicbtn.FlatAppearance.MouseOverBackColor = Color.FromArgb(240, 240, 240);
                // Example: with t_width 200 and t_height 150 the button sits at (175, 130), over
                // the right end of the name label.
                closemicbtn.Location = new Point(t_width - 25, t_height - 20);
                closemicbtn.Size = new Size(20, 16);
                closemicbtn.Click += new EventHandler(panelContainer.closeMicBtn_Click);
                closemicbtn.Tag = vdUserId + "#enable";
                panelContainer.Controls.Add(closemicbtn);
                closemicbtn.BringToFront();
                panelContainer.closeMicBtnx = closemicbtn;
            }

            
            // The supplied video panel is renamed mainVDPanel, and cameraBtn_Click finds it by
            // this name. A Tag of localSmallVideoPlayer on it marks it as the host of the local
            // small player.
            panel.Name = "mainVDPanel";
            panelContainer.Controls.Add(panel);

            // The camera toggle is built only for types 1, 2 and 5.
            switch (type)
            {
                case 1://localstudent
                case 2:
                case 5:
                    // Right edge minus 32 leaves room for the two button halves (17 + 13 px).
                    // Non-floating type 1 shifts another 30 left because its mic button is placed
                    // at t_width - 25.
                    int cameraBtnLefPoint = t_width - 2 - 30;
                    if ((type == 1 || type == 3) && !floatFlag)
                    {
                        cameraBtnLefPoint = cameraBtnLefPoint - 30;
                    }
                    int btnLabelWidth = 60;
                    if (System.Windows.SystemParameters.WorkArea.Width < 1600)
                    {
                        btnLabelWidth = 60;
                    }

                    // The label sits directly left of the buttons. Example: t_width 200 puts the
                    // buttons at 168 and the label from 108 to 168, or 138 and 78 to 138 for
                    // non-floating type 1.
                    Label jingTouLabel = new Label();
                    jingTouLabel.Name = "btnLabel";
                    jingTouLabel.BorderStyle = BorderStyle.None;
                    jingTouLabel.BackColor = Color.FromArgb(240, 240, 240);
                    jingTouLabel.Location = new Point(cameraBtnLefPoint - btnLabelWidth, t_height + 3);
                    jingTouLabel.ForeColor = Color.FromArgb(153, 153, 153);
                    jingTouLabel.TextAlign = ContentAlignment.MiddleLeft;
                    jingTouLabel.Size = new Size(btnLabelWidth, 25);
                    jingTouLabel.Text = "开启镜头";
                    // On work areas narrower than 1600 the camera label drops to a 7 pt font; the
                    // width is the WPF work area from System.Windows.SystemParameters.
                    if (System.Windows.SystemParameters.WorkArea.Width < 1600)
                    {
                        jingTouLabel.Font = new Font(jingTouLabel.Font.FontFamily, 7);
                    }
                    // The label text and cameraCloseStatus start from the open state and flip to
                    // closed for type 2 or when the camera is off.
                    panelContainer.cameraCloseStatus = 0;
                    if (type == 2 || !cameraOpenFlg)
                    {
                        jingTouLabel.Text = "关闭镜头";
                        panelContainer.cameraCloseStatus = 1;
                    }
                    panelContainer.Controls.Add(jingTouLabel);

                    // The camera toggle is two adjacent buttons showing the left and right halves
                    // of one icon. Both share the handler and carry the same Tag,
                    // "userId#enable#type" or "userId#diable#type", and cameraBtn_Click reads the
                    // state from this left half.
                    Button cameraBtn1 = new Button();
                    cameraBtn1.Name = "openCameraBtn";
                    cameraBtn1.FlatStyle = FlatStyle.Flat;
                    cameraBtn1.FlatAppearance.BorderSize = 0;
                    cameraBtn1.FlatAppearance.CheckedBackColor = Color.FromArgb(240, 240, 240);
                    cameraBtn1.FlatAppearance.MouseDownBackColor = Color.FromArgb(240, 240, 240);
                    cameraBtn1.FlatAppearance.MouseOverBackColor = Color.FromArgb(240, 240, 240);
                    cameraBtn1.Image = Image.FromFile(appFilePath + "//view//image//camera_en_l.png");
                    cameraBtn1.BackColor = Color.FromArgb(240, 240, 240);
                    cameraBtn1.Location = new Point(cameraBtnLefPoint, t_height + 5);
                    cameraBtn1.Size = new Size(17, 19);
                    panelContainer.Controls.Add(cameraBtn1);
                    cameraBtn1.Click += new EventHandler(panelContainer.cameraBtn_Click);

                    Button cameraBtn2 = new Button();
                    cameraBtn2.Name = "closeCameraBtn";
                    cameraBtn2.FlatStyle = FlatStyle.Flat;
                    cameraBtn2.FlatAppearance.BorderSize = 0;
                    cameraBtn2.FlatAppearance.CheckedBackColor = Color.FromArgb(240, 240, 240);
                    cameraBtn2.FlatAppearance.MouseDownBackColor = Color.FromArgb(240, 240, 240);
                    cameraBtn2.FlatAppearance.MouseOverBackColor = Color.FromArgb(240, 240, 240);
                    cameraBtn2.Image = Image.FromFile(appFilePath + "//view//image//camera_en_r.png");
                    cameraBtn2.BackColor = Color.FromArgb(240, 240, 240);
                    cameraBtn2.Location = new Point(cameraBtnLefPoint + 16, t_height + 5);
                    cameraBtn2.Size = new Size(13, 19);
                    cameraBtn2.Click += new EventHandler(panelContainer.cameraBtn_Click);
                    cameraBtn2.Tag = vdUserId + "#enable#" + type;
                    panelContainer.Controls.Add(cameraBtn2);
                    cameraBtn1.Tag = vdUserId + "#enable#" + type;
                    
                    // Type 2 always starts disabled, as does any tile whose camera is off.
                    if (type==2||!cameraOpenFlg)
                    {
                        cameraBtn2.Tag = vdUserId + "#diable#" + type;
                        cameraBtn1.Tag = vdUserId + "#diable#" + type;

                        cameraBtn1.Image = Image.FromFile(appFilePath + "//view//image//camera_dis_l.png");
                        cameraBtn2.Image = Image.FromFile(appFilePath + "//view//image//camera_dis_r.png");
                    }
                
                    break;
                default:
                    break;
            }

            // Non-floating types 1 and 3 get a clickable mic button at the right end of the bottom
            // strip. Type 3 gets no camera buttons, because the switch above covers only 1, 2 and
            // 5.
            if ((type == 1 || type == 3) && !floatFlag)
            {
                Button closemicbtn = new Button();
                closemicbtn.Name = "closeMicBtn";
                closemicbtn.FlatStyle = FlatStyle.Flat;
                closemicbtn.FlatAppearance.BorderSize = 0;
                closemicbtn.Image = Image.FromFile(appFilePath + "//view//image//mic_en.png");
                closemicbtn.BackColor = Color.FromArgb(240, 240, 240);
                closemicbtn.FlatAppearance.CheckedBackColor = Color.FromArgb(240, 240, 240);
                closemicbtn.FlatAppearance.MouseDownBackColor = Color.FromArgb(240, 240, 240);
                closemicbtn.FlatAppearance.MouseOverBackColor = Color.FromArgb(240, 240, 240);
                closemicbtn.Location = new Point(t_width - 5 - 20, t_height + 7);
                closemicbtn.Size = new Size(20, 16);
                closemicbtn.Click += new EventHandler(panelContainer.closeMicBtn_Click);
                closemicbtn.Tag = vdUserId + "#enable";
                panelContainer.Controls.Add(closemicbtn);
            }

            // Placeholder picture covering the video area. It is hidden by default and shown with
            // the mainvd, closevd or offline image by the switches below and by the modify*Status
            // methods. Bringing it to front lets it hide the video panel while visible.
            PictureBox imagePanel = new PictureBox();
            imagePanel.Name = "basePictureBox";
            imagePanel.Size = new Size(t_width, t_height);
            imagePanel.BorderStyle = BorderStyle.None;
            imagePanel.SizeMode = PictureBoxSizeMode.StretchImage;
            imagePanel.Image = Image.FromFile(appFilePath + "//view//image//mainvd.png");
            imagePanel.Visible = false;
            panelContainer.Controls.Add(imagePanel);
            imagePanel.BringToFront();

            // Non-floating name label fills the bottom strip from x=2. It is added after the
            // camera label and buttons, so in WinForms z-order those stay above it.
            if (!floatFlag)
            {
                Label label = new Label();
                panelContainer.gNameLabel = label;
                label.BorderStyle = BorderStyle.None;
                label.BackColor = Color.FromArgb(240, 240, 240);
                label.Location = new Point(2, t_height + 1);
                label.ForeColor = Color.FromArgb(0, 0, 0);
                label.TextAlign = ContentAlignment.MiddleLeft;
                label.Size = new Size(t_width - 4, 27);
                label.Text = vdUserName;
                panelContainer.Controls.Add(label);
            }
            
            // The floating overlays were added before the placeholder was brought to front, so
            // they are raised again to stay visible over it.
            if (floatFlag)
            {
                panelContainer.nameLabelx.BringToFront();
                panelContainer.closeMicBtnx.BringToFront();
            }

            // Two passes choose the placeholder, and the second runs last and wins. Types 2 and 4
            // show closevd, types 0, 3 and 5 show offline, and any tile with the camera off ends
            // on offline. Example: type 2 with the camera on keeps closevd, and type 1 with the
            // camera on keeps the hidden mainvd.
            switch (type)
            {
                case 2:
                case 4:
                    imagePanel.Image = Image.FromFile(appFilePath + "//view//image//closevd.png");
                    imagePanel.Visible = true;
                    break;
                default:
                    if (!cameraOpenFlg)
                    {
                        imagePanel.Image = Image.FromFile(appFilePath + "//view//image//closevd.png");
                        imagePanel.Visible = true;
                    }
                    break;
            }

            switch (type)
            {
                case 0://teacher
                case 3://remoteStudent
                case 5:
                    imagePanel.Image = Image.FromFile(appFilePath + "//view//image//offline.png");
                    imagePanel.Visible = true;
                    break;
                default:
                    if (!cameraOpenFlg)
                    {
                        imagePanel.Image = Image.FromFile(appFilePath + "//view//image//offline.png");
                        imagePanel.Visible = true;
                    }
                    break;
            }
            return panelContainer;
        }

        //自动打开camera
        public void openVdPanelContainerCamera()
        {
            // Scans Controls for the left camera half. Only types 1, 2 and 5 have one, so other
            // tiles return without doing anything.
            Button openCameraBtn = null;
            for (int i = 0; i < Controls.Count; i++)
            {
                if (Controls[i] is Button && Controls[i].Name == "openCameraBtn")
                {
                    openCameraBtn = (Button)Controls[i];
                }
            }
            if (openCameraBtn == null)
            {
                return;
            }
            string camerastatus = (string)openCameraBtn.Tag;
            string vdUserName = camerastatus.Split('#')[0];
            string status = camerastatus.Split('#')[1];
            string _type = camerastatus.Split('#')[2];
            // Calls the handler with null EventArgs, which skips the class-status check and the
            // three-second throttle. Only a disabled camera is switched on, so repeated calls do
            // nothing.
            if (status == "diable" && openCameraBtn != null)
            {
                this.cameraBtn_Click(openCameraBtn, null);
            }
        }

        //自动关闭camera
        public void closeCamera()
        {
            Button openCameraBtn = null;
            for (int i = 0; i < Controls.Count; i++)
            {
                if (Controls[i] is Button && Controls[i].Name == "openCameraBtn")
                {
                    openCameraBtn = (Button)Controls[i];
                }
            }
            if (openCameraBtn == null)
            {
                return;
            }
            string camerastatus = (string)openCameraBtn.Tag;
            string vdUserName = camerastatus.Split('#')[0];
            string status = camerastatus.Split('#')[1];
            string _type = camerastatus.Split('#')[2];
            // Mirror of openVdPanelContainerCamera: it turns the camera off only when the tag says
            // enable, and it also bypasses the user-click checks.
            if (status == "enable" && openCameraBtn != null)
            {
                this.cameraBtn_Click(openCameraBtn, null);
            }
        }

        //设置滚动条panel的名称
        public void setNameLabelText(string name)
        {
            // gNameLabel is set only on tiles built by initContainerPanel.
            gNameLabel.Text = name;
        }


        //设置摄像头开关按钮事件
        private void cameraBtn_Click(object sender, EventArgs e)
        {
            MessageWindowOK messageWindowOk = null;
            // A non-null EventArgs marks a real user click, and such clicks are refused while
            // classStatus is 0. Teachers are told to start the class when serviceClassStatus is 0,
            // or to wait while it initialises otherwise. Everyone else is told to wait for the
            // teacher.
            if (e != null && liveClass.classStatus == 0)
            {
                if (liveClass.roleType == RoleType.smallTeacher
                    || liveClass.roleType == RoleType.largeTeacher
                    || liveClass.roleType == RoleType.otoTeacher)
                {
                    if (liveClass.serviceClassStatus == 0)
                    {
                        messageWindowOk = new MessageWindowOK("课堂未开始，请点击上课按钮！");
                        messageWindowOk.ShowDialog();

                    }
                    else
                    {
                        messageWindowOk = new MessageWindowOK("课堂初始化中，请稍等再操作！");
                        messageWindowOk.ShowDialog();
                    }
                }
                else
                {
                    messageWindowOk = new MessageWindowOK("主讲老师未进入课堂，请等老师进入后再操作！");
                    messageWindowOk.ShowDialog();
                }
                return;
            }


            // FileTime ticks are 100 ns, so dividing by 10,000,000 gives whole seconds. Example:
            // 2.5 s since the last toggle is 25,000,000 ticks, diff is 2, and the click is
            // refused.
            long now = DateTime.UtcNow.ToFileTimeUtc();
            long diff = (now - preTime) / 10000000;
            if (e != null && diff < 3)
            {
                messageWindowOk = new MessageWindowOK("频繁操作开关摄像头，稍候！");
                messageWindowOk.ShowDialog();
                return;
            }
            // preTime is taken before the controls are checked. An attempt later refused in the
            // main-display case still restarts the three-second window.
            preTime = now;
            string appFilePath = System.AppDomain.CurrentDomain.BaseDirectory;
            Button openCameraBtn = null;
            Button closeCameraBtn = null;
            Label jingTouLabel = null;
            VideoSourcePlayer sdkPlayer = null;
            PictureBox pictureBox = null;
            Panel mainVDPanel = null;
            Panel mainVDSmallPanel = null;
            // sender is one of the two camera halves, so its Parent is this tile. The scan below
            // collects the sibling controls by name, keeping the last match of each.
            Button btn = (Button)sender;

            //获取panel下第一层控件
            for (int i = 0; i < btn.Parent.Controls.Count; i++)
            {
                if (btn.Parent.Controls[i] is Button && btn.Parent.Controls[i].Name== "openCameraBtn")
                {
                    openCameraBtn = (Button)(btn.Parent.Controls[i]);
                }
                if (btn.Parent.Controls[i] is Button && btn.Parent.Controls[i].Name == "closeCameraBtn")
                {
                    closeCameraBtn = (Button)(btn.Parent.Controls[i]);
                }
                if (btn.Parent.Controls[i] is Label && btn.Parent.Controls[i].Name == "btnLabel")
                {
                    jingTouLabel = (Label)(btn.Parent.Controls[i]);
                }
                if (btn.Parent.Controls[i] is PictureBox && btn.Parent.Controls[i].Name == "basePictureBox")
                {
                    pictureBox = (PictureBox)(btn.Parent.Controls[i]);
                }
                // A mainVDPanel tagged localSmallVideoPlayer is held aside as mainVDSmallPanel and
                // clears mainVDPanel. A largeSmallVdPanel becomes mainVDPanel and supplies
                // sdkPlayer when the local small player currently lives in it.
                if (btn.Parent.Controls[i] is Panel && btn.Parent.Controls[i].Name == "mainVDPanel" && ((String)btn.Parent.Controls[i].Tag) == "localSmallVideoPlayer")
                {
                    //localSmallVideoPlayer
                    mainVDSmallPanel= (Panel)(btn.Parent.Controls[i]);
                    mainVDPanel = null;
                }
                else if (btn.Parent.Controls[i] is Panel && btn.Parent.Controls[i].Name == "mainVDPanel")
                {
                    mainVDPanel = (Panel)(btn.Parent.Controls[i]);
                }

                if (btn.Parent.Controls[i] is Panel && btn.Parent.Controls[i].Name == "largeSmallVdPanel")
                {
                    mainVDPanel = (Panel)(btn.Parent.Controls[i]);
                    if (this.liveClass.localSmallVideoPlayer.Parent == mainVDPanel)
                    {
                        sdkPlayer = this.liveClass.localSmallVideoPlayer;
                    }
                }
            }
            // The type field, which initContainerPanel also wrote into the Tag, decides how the
            // small panel is used. Type 1 drives the local small player, and type 2 treats the
            // small panel as the video panel.
            if (mainVDSmallPanel != null && type==1) //1为本地学生小窗口
            {
                sdkPlayer = this.liveClass.localSmallVideoPlayer;
            }
            if (type == 2 && mainVDSmallPanel != null)
            {
                mainVDPanel = mainVDSmallPanel;
            }
            // The method goes on when a local player was found, even without a panel. With
            // neither, the camera is taken to be in the main display area and the user is asked to
            // move it first.
            if (mainVDPanel == null && sdkPlayer != null)
            {

            }
            else if (mainVDPanel == null)
            {
                messageWindowOk = new MessageWindowOK("当前摄像头处于主显示区，请先切换其他内容到主显示区，再操作关闭摄像头！");
                messageWindowOk.ShowDialog();
                return;
            }
            // Both halves carry the same tag, so the left one is read. Its parts are the user id,
            // enable or diable, and the tile type as text.
            string camerastatus = (string)openCameraBtn.Tag;
            string vdUserName = camerastatus.Split('#')[0];
            string status = camerastatus.Split('#')[1];
            string _type = camerastatus.Split('#')[2];
            // status is a local copy, so once this branch rewrites the tags the diable branch
            // below does not also run.
            if (status == "enable")
            {
                // Each replaced button or placeholder image is disposed once the new one is set.
                using (openCameraBtn.Image) openCameraBtn.Image = Image.FromFile(appFilePath + "//view//image//camera_dis_l.png");
                using (closeCameraBtn.Image) closeCameraBtn.Image = Image.FromFile(appFilePath + "//view//image//camera_dis_r.png");
                // The disabled icon pair is split 17 + 12 px with the right half at +16. The
                // enabled pair below is 12 + 17 px at +11, so the sizes and offset must change
                // together with the images.
                openCameraBtn.Size = new Size(17, 19);
                closeCameraBtn.Location = new Point(openCameraBtn.Location.X + 16 , openCameraBtn.Location.Y);
                closeCameraBtn.Size = new Size(12, 19);
                jingTouLabel.Text ="关闭镜头";
                cameraCloseStatus = 1;
                // sdkCameraOffOnStatus on the owner is set with the same values as
                // cameraCloseStatus: 1 closed, 0 open.
                liveClass.sdkCameraOffOnStatus = 1;
                openCameraBtn.Tag = vdUserName + "#diable#" + _type;
                closeCameraBtn.Tag = vdUserName + "#diable#" + _type;
                using (pictureBox.Image) pictureBox.Image = Image.FromFile(appFilePath + "//view//image//closevd.png");
                pictureBox.Visible = true;
                // Small-class students switch the camera through the embedded web page; other
                // roles go through the SDK or the local preview player.
                if (liveClass.roleType == RoleType.smallStudent)
                {
                    EOBrowser.wrapEvalScript(liveClass.baseWebControl.WebView, "window.closeCamera()");
                }
                else
                {
                    // With a local preview player, type 2 also closes the SDK camera. Teachers and
                    // types 1 and 5 stop the preview and grey the background, and then
                    // closeBigAuxVd is sent.
                    if (sdkPlayer != null)
                    {
                        if (_type == "2")
                        {
                            liveClass.liveService.closeCamera();
                        }
                        if (liveClass.roleType == RoleType.smallTeacher|| liveClass.roleType == RoleType.largeTeacher)
                        {
                            // SignalToStop only requests the stop; WaitForStop blocks the calling
                            // thread until the player's video source has stopped, and only then
                            // are the colours reset.
                            liveClass.localSmallVideoPlayer.SignalToStop();
                            liveClass.localSmallVideoPlayer.WaitForStop();
                            liveClass.localSmallVideoPlayer.Parent.BackColor = Color.FromArgb(204, 204, 204);
                            liveClass.localSmallVideoPlayer.BackColor = liveClass.localSmallVideoPlayer.Parent.BackColor;
                        }
                        else if (_type == "1" || _type == "5")
                        {
                            liveClass.localSmallVideoPlayer.SignalToStop();
                            liveClass.localSmallVideoPlayer.WaitForStop();
                            liveClass.localSmallVideoPlayer.Parent.BackColor = Color.FromArgb(204, 204, 204);
                            liveClass.localSmallVideoPlayer.BackColor = liveClass.localSmallVideoPlayer.Parent.BackColor;
                        }
                        liveClass.iLiveSendMsg("closeBigAuxVd", "", "");
                    }
                    else
                    {
                        // Without a preview player the video panel is hidden. Types 1 and 5 close
                        // the SDK camera, and type 2 asks the web page to close its camera.
                        mainVDPanel.Visible = false;
                        if (_type == "1" || _type == "5")
                        {
                            liveClass.liveService.closeCamera();
                        }
                        if (_type == "2")
                        {
                            EOBrowser.wrapEvalScript(liveClass.baseWebControl.WebView, "window.closeCamera()");
                        }
                    }
                }
            }
            // Reverse of the branch above: enabled icons, label and state, the placeholder hidden,
            // and the camera restarted by the matching route.
            if (status == "diable")
            {
                using (openCameraBtn.Image) openCameraBtn.Image = Image.FromFile(appFilePath + "//view//image//camera_en_l.png");
                using (closeCameraBtn.Image) closeCameraBtn.Image = Image.FromFile(appFilePath + "//view//image//camera_en_r.png");
                openCameraBtn.Size = new Size(12, 19);
                closeCameraBtn.Location = new Point(openCameraBtn.Location.X + 11, openCameraBtn.Location.Y);
                closeCameraBtn.Size = new Size(17, 19);
                jingTouLabel.Text = "开启镜头";
                cameraCloseStatus = 0;
                liveClass.sdkCameraOffOnStatus = 0;
                openCameraBtn.Tag = vdUserName + "#enable#" + _type;
                closeCameraBtn.Tag = vdUserName + "#enable#" + _type;
                pictureBox.Visible = false;
                if (liveClass.roleType == RoleType.smallStudent)
                {
                    EOBrowser.wrapEvalScript(liveClass.baseWebControl.WebView, "window.openCamera()");
                }
                else
                {
                    if (sdkPlayer != null)
                    {
                        if (_type == "2")
                        {
                            // Type 2 reopens the SDK main camera. Teachers and types 1 and 5
                            // restart the preview with a device moniker of '@device:pnp:' plus the
                            // main camera id, and then openBigAuxVd is sent.
                            liveClass.iLiveOpenCamera(liveClass.deviceService.mainCameraId, 0);
                        }
                        if (liveClass.roleType == RoleType.smallTeacher || liveClass.roleType == RoleType.largeTeacher)
                        {
                            string tempCameraId = "@device:pnp:" + liveClass.deviceService.mainCameraId;
                            liveClass.vdSwitchService.localPlayerStart(tempCameraId);
                        }
                        else if (_type == "1" || _type == "5")
                        {
                            string tempCameraId = "@device:pnp:" + liveClass.deviceService.mainCameraId;
                            liveClass.vdSwitchService.localPlayerStart(tempCameraId);
                        }
                        liveClass.iLiveSendMsg("openBigAuxVd", "", "");
                    }
                    else
                    {
                        // Without a preview player the video panel is shown again before the
                        // camera is reopened.
                        mainVDPanel.Visible = true;
                        
                        if (_type == "1" || _type == "5")
                        {
                            liveClass.iLiveOpenCamera(liveClass.deviceService.mainCameraId, 0);
                        }
                        if (_type == "2")
                        {
                            EOBrowser.wrapEvalScript(liveClass.baseWebControl.WebView, "window.openCamera()");
                        }

                    }
                }
                
            }
        }

        /// <summary>
        /// Public entry that switches the mic off only if it is on. It calls the private handler
        /// with null EventArgs, so the class-status check is skipped. It needs a closeMicBtn, which
        /// initContainerPanel adds for floating tiles and, otherwise, for types 1, 3 and 5.
        /// </summary>
        public void closeMicBtn_Click()
        {
            Button closemicbtn = null;
            for (int i = 0; i < Controls.Count; i++)
            {
                if (Controls[i] is Button && Controls[i].Name == "closeMicBtn")
                {
                    closemicbtn = (Button)Controls[i];
                }
            }
            string closemicstatus = (string)closemicbtn.Tag;
            string vdUserId = closemicstatus.Split('#')[0];
            string status = closemicstatus.Split('#')[1];
            if (status == "enable")
            {
                closeMicBtn_Click(closemicbtn, null);
            }
        }
        /// <summary>
        /// Counterpart that switches the mic on only if the tag says diable; the small-teacher
        /// one-speaker check in the handler still applies.
        /// </summary>
        public void openMicBtn_Click()
        {
            Button closemicbtn = null;
            for (int i = 0; i < Controls.Count; i++)
            {
                if (Controls[i] is Button && Controls[i].Name == "closeMicBtn")
                {
                    closemicbtn = (Button)Controls[i];
                }
            }
            string closemicstatus = (string)closemicbtn.Tag;
            string vdUserId = closemicstatus.Split('#')[0];
            string status = closemicstatus.Split('#')[1];
            if (status == "diable")
            {
                closeMicBtn_Click(closemicbtn, null);
            }
        }

        //设置关闭声音按钮事件
        private void closeMicBtn_Click(object sender, EventArgs e)
        {
            MessageWindowOK messageWindowOk = null;
            // Same user-click gate as cameraBtn_Click; calls from the public helpers pass null and
            // bypass it. The mic has no throttle.
            if (e != null && liveClass.classStatus == 0)
            {
                if( liveClass.roleType == RoleType.smallTeacher
                    || liveClass.roleType == RoleType.largeTeacher
                    || liveClass.roleType == RoleType.otoTeacher)
                {
                    if (liveClass.serviceClassStatus == 0)
                    {
                        messageWindowOk = new MessageWindowOK("课堂未开始，请点击上课按钮！");
                        messageWindowOk.ShowDialog();

                    }
                    else
                    {
                        messageWindowOk = new MessageWindowOK("课堂初始化中，请稍等再操作！");
                        messageWindowOk.ShowDialog();
                    }
                }
                else
                {
                    messageWindowOk = new MessageWindowOK("主讲老师未进入课堂，请等老师进入后再操作！");
                    messageWindowOk.ShowDialog();
                }
                return;
            }

            string appFilePath = System.AppDomain.CurrentDomain.BaseDirectory;
            Button btn = (Button)sender;
            string closemicstatus = (string)btn.Tag;
            string vdUserId = closemicstatus.Split('#')[0];
            string status = closemicstatus.Split('#')[1];
            // Turning a mic off changes the icon, tag and micStatus first. For the local user the
            // SDK mic closes and a small-class student tells the room teacher. For another user a
            // small teacher clears the active speaker and the mix-stream student list, and then
            // that user is told to close.
            if (status == "enable")
            {
                using (btn.Image) btn.Image = Image.FromFile(appFilePath + "//view//image//mic_dis.png");
                btn.Tag = vdUserId + "#diable";
                micStatus = 1;//关闭状态
                if (vdUserId == liveClass.selfUserId)
                {
                    liveClass.liveService.closeMic();
                    if (liveClass.roleType == RoleType.smallStudent)
                    {
                        liveClass.iLiveSendMsg(liveClass.roomTeacherUserId, "closeStudentMic", "", "");
                    }
                }
                else
                {
                    if (liveClass.roleType == RoleType.smallTeacher)
                    {
                        liveClass.smallActiveStudentId = "";
                        if (liveClass.mixStreamService.studentList.Count > 0)
                        {
                            liveClass.mixStreamService.studentList.Clear();
                        }
                    }
                    liveClass.iLiveSendMsg(vdUserId, "closeMic", "", "");
                }
            }
            if (status == "diable")
            {
                //如果其他同学已经打开麦克风，则提示，教师在关闭其他同学麦克风后再开启自己的麦克风。
                if (vdUserId != liveClass.selfUserId && liveClass.roleType== RoleType.smallTeacher)
                {
                    if(liveClass.smallActiveStudentId!="")
                    {
                        messageWindowOk = new MessageWindowOK("当前已经有人在发言，请关闭当前发言者后再选择新的发言者！");
                        messageWindowOk.ShowDialog();
                        return;
                    }
                }

                // Turning a mic on mirrors the off path. The local user opens the SDK mic with the
                // configured device id. For another user a small teacher records them as the
                // active speaker and adds them once to the mix-stream list before sending openMic.
                using (btn.Image) btn.Image = Image.FromFile(appFilePath + "//view//image//mic_en.png");
                btn.Tag = vdUserId + "#enable";
                micStatus = 0;//打开状态
                if (vdUserId == liveClass.selfUserId)
                {
                    liveClass.liveService.openMic(liveClass.deviceService.micId);
                    if (liveClass.roleType == RoleType.smallStudent)
                    {
                        liveClass.iLiveSendMsg(liveClass.roomTeacherUserId, "openStudentMic", "", "");
                    }
                }
                else
                {
                    if (liveClass.roleType == RoleType.smallTeacher)
                    {
                        liveClass.smallActiveStudentId = vdUserId;
                        if (!liveClass.mixStreamService.studentList.Contains(vdUserId.ToString()))
                        {
                            liveClass.mixStreamService.studentList.Add(vdUserId.ToString());
                        }
                    }
                    liveClass.iLiveSendMsg(vdUserId, "openMic", "", "");
                }
            }
        }

        /// <summary>
        /// Toggles only the mic button's icon and tag and reports the result to the main window's
        /// mainService: 0 after switching off, 1 after switching on. It does not call liveService
        /// or change micStatus, which uses the reverse values (0 open).
        /// </summary>
        public void closeMic()
        {
            string appFilePath = System.AppDomain.CurrentDomain.BaseDirectory;
            Button closemicbtn = null;
            for (int i = 0; i < Controls.Count; i++)
            {
                if (Controls[i] is Button && Controls[i].Name == "closeMicBtn")
                {
                    closemicbtn = (Button)Controls[i];
                }
            }
            string closemicstatus = (string)closemicbtn.Tag;
            string vdUserId = closemicstatus.Split('#')[0];
            string status = closemicstatus.Split('#')[1];
            if (status == "enable")
            {
                using (closemicbtn.Image) closemicbtn.Image = Image.FromFile(appFilePath + "//view//image//mic_dis.png");
                closemicbtn.Tag = vdUserId + "#diable";
                
                MainWindow mainview = (MainWindow)System.Windows.Application.Current.MainWindow;
                mainview.mainService.setMicStatus(0);
            }
            if (status == "diable")
            {
                using (closemicbtn.Image) closemicbtn.Image = Image.FromFile(appFilePath + "//view//image//mic_en.png");
                closemicbtn.Tag = vdUserId + "#enable";
                
                MainWindow mainview = (MainWindow)System.Windows.Application.Current.MainWindow;
                mainview.mainService.setMicStatus(1);
            }
        }
        /// <summary>
        /// Brings the mic to a target state: type 0 means on, any other value means off. It acts
        /// only when the tag differs, so repeated calls do nothing. Unlike closeMic it also opens
        /// or closes the SDK mic. The parameter hides the type field.
        /// </summary>
        public void initMic(int type)
        {
            string appFilePath = System.AppDomain.CurrentDomain.BaseDirectory;
            Button closemicbtn = null;
            for (int i = 0; i < Controls.Count; i++)
            {
                if (Controls[i] is Button && Controls[i].Name == "closeMicBtn")
                {
                    closemicbtn = (Button)Controls[i];
                }
            }
            string closemicstatus = (string)closemicbtn.Tag;
            string vdUserId = closemicstatus.Split('#')[0];
            string status = closemicstatus.Split('#')[1];
            if (type == 0)
            {
                if (status == "diable")
                {
                    using (closemicbtn.Image) closemicbtn.Image = Image.FromFile(appFilePath + "//view//image//mic_en.png");
                    closemicbtn.Tag = vdUserId + "#enable";

                    MainWindow mainview = (MainWindow)System.Windows.Application.Current.MainWindow;
                    mainview.mainService.setMicStatus(1);

                    liveClass.liveService.openMic(liveClass.deviceService.micId);
                }
            }
            else
            {
                if (status == "enable")
                {
                    using (closemicbtn.Image) closemicbtn.Image = Image.FromFile(appFilePath + "//view//image//mic_dis.png");
                    closemicbtn.Tag = vdUserId + "#diable";
                    MainWindow mainview = (MainWindow)System.Windows.Application.Current.MainWindow;
                    mainview.mainService.setMicStatus(0);
                    liveClass.liveService.closeMic();
                }
            }
        }

        //添加播放图像
        public void addPanelToContont(Control control, System.Windows.Controls.Grid grid)
        {
            // Wraps a WinForms control in a WindowsFormsHost so it can sit in a WPF Grid. The grid
            // is sized to the normal grid cell whatever size the control has.
            var host = new WindowsFormsHost();
            host.Child = control;
            grid.Width = liveClass.vdPanelGridWidth;
            grid.Height = liveClass.vdPanelGridHeight;
            grid.Children.Add(host);
        }

        /// <summary>
        /// Counter for initVdPanel names. It is kept per container instance, so names are unique
        /// only among panels made by the same container.
        /// </summary>
        private int panelCount = 0;
        //创建大家的equvdpanel
        public Panel initVdPanel(int type = 0)
        {
            Panel panel = new Panel();

            panel.BorderStyle = BorderStyle.None;
            panel.BackColor = Color.FromArgb(204, 204, 204);
            panel.Location = new Point(0, 0);
            panel.Size = new Size(liveClass.vdPanelWidth, liveClass.vdPanelHeight);
            // Names run "0", "1", "2" and so on; initContainerPanel renames any panel it receives
            // to mainVDPanel.
            panel.Name = string.Format("{0}", panelCount++);
            
            
            //school teacher and small teacher and large teacher can click
            if (type==0 && (liveClass.roleType == RoleType.largeTeacher || liveClass.roleType == RoleType.otoTeacher || liveClass.roleType == RoleType.smallTeacher))
            {
                panel.MouseDoubleClick += new MouseEventHandler(liveClass.vdSwitchService.vdPanel_MouseDoubleClick);
                panel.MouseEnter += new EventHandler(vdPanel_MouseEnter);
                panel.MouseLeave += new EventHandler(vdPanel_MouseLeave);
            }
            return panel;
        }

        //鼠标进入proutalk panel
        public void vdPanel_MouseEnter(object sender, EventArgs e)
        {
            Panel labelPanel = (Panel)(sender);
            // The cursor is Arrow when the panel is wider than both the big and the normal tile
            // width, and Hand otherwise. Example: with widths 200 and 300, an 800 px panel shows
            // Arrow and a 200 px panel shows Hand. The cursor is set on the owner's WPF parent
            // window.
            if (labelPanel != null && (labelPanel.Size.Width > liveClass.vdPanelBigWidth && labelPanel.Size.Width > liveClass.vdPanelWidth))
            {
                liveClass.parentWindow.Cursor = System.Windows.Input.Cursors.Arrow;
            }
            else
                liveClass.parentWindow.Cursor = System.Windows.Input.Cursors.Hand;
        }
        //鼠标离开proutalk panel
        public void vdPanel_MouseLeave(object sender, EventArgs e)
        {
            Panel labelPanel = (Panel)(sender);
            // Both branches restore the Arrow cursor, whatever the panel width.
            if (labelPanel != null && (labelPanel.Size.Width > liveClass.vdPanelBigWidth && labelPanel.Size.Width > liveClass.vdPanelWidth))
            {
                liveClass.parentWindow.Cursor = System.Windows.Input.Cursors.Arrow;
            }
            else
                liveClass.parentWindow.Cursor = System.Windows.Input.Cursors.Arrow;
        }
        //正常状态
        public void modifyMainStatus()
        {
            // Shows the mainvd placeholder over the video and marks the tile normal (closeStatus
            // 0); the replaced image is disposed.
            for (int i = 0; i < Controls.Count; i++)
            {
                Control t = Controls[i];
                if (t is PictureBox && t.Name == "basePictureBox")
                {
                    PictureBox t1 = (PictureBox)t;
                    using (t1.Image) t1.Image = Image.FromFile(System.AppDomain.CurrentDomain.BaseDirectory + "//view//image//mainvd.png");
                    t1.Visible = true;
                }
            }
            closeStatus = 0;
        }
        //关闭状态
        public void modifyCloseStatus()
        {
            // Shows the closevd placeholder and sets closeStatus 1; the previous image is
            // disposed.
            for (int i = 0; i < Controls.Count; i++)
            {
                Control t = Controls[i];
                if (t is PictureBox && t.Name == "basePictureBox")
                {
                    PictureBox t1 = (PictureBox)t;
                    using (t1.Image) t1.Image = Image.FromFile(System.AppDomain.CurrentDomain.BaseDirectory + "//view//image//closevd.png");
                    t1.Visible = true;
                }
            }
            closeStatus = 1;
        }
        //正常状态
        public void modifyNormalStatus()
        {
            // Type 1 or 2 tiles whose camera is closed keep the closed placeholder instead of
            // returning to live video. All others hide the placeholder and, in the floating
            // layout, raise the name label and mic button over the video again.
            if (cameraCloseStatus == 1 && (type == 1 || type == 2))
            {
                modifyCloseStatus();
            }
            else
            {
                
                for (int i = 0; i < Controls.Count; i++)
                {
                    Control t = Controls[i];
                    if (t is PictureBox && t.Name == "basePictureBox")
                    {
                        PictureBox t1 = (PictureBox)t;
                        t1.Visible = false;
                    }
                }
                if (nameLabelx != null)
                {
                    nameLabelx.BringToFront();
                    closeMicBtnx.BringToFront();
                }

                
                closeStatus = 0;
            }
        }

        /// <summary>
        /// Same rule as modifyNormalStatus, but for other tiles only closeStatus is reset and the
        /// placeholder is left as it is.
        /// </summary>
        public void modifyLocalPlayerStatus()
        {
            if (cameraCloseStatus == 1 && (type == 1 || type == 2))
            {
                modifyCloseStatus();
            }
            else
                closeStatus = 0;
        }
    }
}
