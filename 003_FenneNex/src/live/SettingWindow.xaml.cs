/*
 * Runs a device settings window for a live class. The add methods fill the camera, microphone and
 * speaker lists from outside, and an accepted pick in any list is written straight into
 * parentPage.deviceService. A pick equal to an id the service already holds is refused with a
 * message, except for the item an add method preselected. Two test buttons open the chosen camera
 * through AForge's DirectShow classes and preview it in a 180 by 135 WinForms player hosted in the
 * window; each button allows at most one test per three seconds. Closing stops the preview and
 * hides the window until Exit is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using AForge.Video;
using AForge.Video.DirectShow;
using System.Threading;

namespace FenneNex.live {
    /// <summary>
    /// settingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SettingWindow : Window {
        public EO.Wpf.WebView webViewOuter;
        /// <summary>
        /// WinForms preview player, created only when serviceType is not 0 and null otherwise,
        /// which the close paths check.
        /// </summary>
        AForge.Controls.VideoSourcePlayer localSmallVideoPlayer;
        /// <summary>
        /// Camera opened by the most recent test; each test replaces it with a new device object.
        /// </summary>
        VideoCaptureDevice cam;
        FilterInfoCollection useWebcams;

        public LiveClass parentPage;

        /// <summary>
        /// The four init ids are set by the add methods just before they preselect an item and
        /// cleared by the matching handler once a pick is accepted. While one equals the service's
        /// current id, picking that id passes the in-use check.
        /// </summary>
        public string initMainCameraId;
        public string initMicId = "";
        public string initAimCameraId;
        public string initPlayerId = "";
        private List<DeviceItem> mainCameraListData = new List<DeviceItem>();

        private bool setFlag = false;
        private bool exitFlag = false;

        /// <summary>
        /// Times of the last accepted main and aux tests, in FILETIME ticks; the starting value 0
        /// lets the first test of each through.
        /// </summary>
        private long mainTestTime = 0;
        private long auxTestTime = 0;
        public SettingWindow(LiveClass _parentPage) {
            InitializeComponent();            
            Window parent = Application.Current.MainWindow;
            parentPage = _parentPage;
            this.Owner = parent;

            // With serviceType 0, no list handlers, test buttons or preview player are set up. The
            // test handlers, wired only in the other branch, use the player created in that same
            // branch.
            if (_parentPage.serviceType == 0) {                
            }
            else
            {
                this.content2.Visibility = Visibility.Hidden;
                // The lists bind to DeviceItem, showing name and returning value as SelectedValue.
                this.mainCameraList.SelectedValuePath = "value";
                this.mainCameraList.DisplayMemberPath = "name";
                this.mainCameraList.SelectionChanged += new SelectionChangedEventHandler(mainCameraList_SelectionChanged);

                this.auxCameraList.SelectedValuePath = "value";
                this.auxCameraList.DisplayMemberPath = "name";
                this.auxCameraList.SelectionChanged += new SelectionChangedEventHandler(auxCameraList_SelectionChanged);

                this.micList.SelectedValuePath = "value";
                this.micList.DisplayMemberPath = "name";
                this.micList.SelectionChanged += new SelectionChangedEventHandler(micList_SelectionChanged);

                this.playerList.SelectedValuePath = "value";
                this.playerList.DisplayMemberPath = "name";
                this.playerList.SelectionChanged += new SelectionChangedEventHandler(playerList_SelectionChanged);

                this.mainTest.Click += new RoutedEventHandler(mainTest_Click);
                this.auxTest.Click += new RoutedEventHandler(auxTest_Click);
                this.reinit.Click += new RoutedEventHandler(reinit_Click);

                localSmallVideoPlayer = new AForge.Controls.VideoSourcePlayer();
                // WindowsFormsHost lets the WinForms player sit inside the WPF display panel,
                // which is sized to the 180 by 135 preview box that the tests fit frames into.
                System.Windows.Forms.Integration.WindowsFormsHost host = new System.Windows.Forms.Integration.WindowsFormsHost();
                host.Child = localSmallVideoPlayer;
                this.display.Width = 180;
                this.display.Height = 135;
                this.display.Children.Add(host);                
            }
            this.Tag = 5;
        }

        private bool checkOpTime(int type) {
            // ToFileTimeUtc counts 100-nanosecond ticks, so dividing the difference by 10000 gives
            // milliseconds. Example: clicks 1.2 s apart give 12,000,000 ticks, which is 1200 ms,
            // below 3000, so the test is refused.
            long preTime = DateTime.UtcNow.ToFileTimeUtc();


            long optime;
            if (type == 0) {

                optime = (preTime - mainTestTime) / 10000;
                System.Console.WriteLine("checkOpTime1 " + preTime + "  " + optime+ "  " + DateTime.UtcNow);
                if (optime < 3000) {
                    MessageWindowOK thismsg = new MessageWindowOK("最好不要频繁测试设备，稍候！");
                    thismsg.ShowDialog();
                    return false;
                }
                // The time is stored only on success, so a refused click does not restart the
                // three-second wait.
                mainTestTime = preTime;
            }
            else {
                // Any type other than 0 uses the aux timer.
                optime = (preTime - auxTestTime) / 10000;
                System.Console.WriteLine("checkOpTime2 " + preTime + "  " + optime + "  " + DateTime.UtcNow);
                if (optime < 3000) {
                    MessageWindowOK thismsg = new MessageWindowOK("最好不要频繁测试设备，稍候！");
                    thismsg.ShowDialog();
                    return false;
                }
                auxTestTime = preTime;
            }
            return true;
        }
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e) {
            if (!this.exitFlag) {
                // The preview is stopped before hiding, so the camera does not keep running behind
                // a hidden window.
                if (null != localSmallVideoPlayer) {
                    localSmallVideoPlayer.Stop();
                }
                e.Cancel = true;
                this.Hide();
            }
        }
        /// <summary>
        /// The preview is stopped and exitFlag is set before Close, so OnClosing lets this close
        /// proceed.
        /// </summary>
        public void Exit() {
            if (null != localSmallVideoPlayer) {
                localSmallVideoPlayer.Stop();
            }
            this.exitFlag = true;
            this.Close();
        }


        protected override void OnActivated(EventArgs e) {            
            // Same once-only title bar wiring as the other sub-windows; it retries until frame
            // holds content.
            if (!setFlag) {
                SubWindowTitleBar titlebar = (SubWindowTitleBar)frame.Content;
                if (titlebar != null) {
                    titlebar.initwindows(this);
                    setFlag = true;
                }
            }
        }

        public void mainCameraList_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (mainCameraList.SelectedValue == null) return;
            // The pick is refused when it equals the main camera id already in use, unless that id
            // is the one an add method preselected.
            if (mainCameraList.SelectedValue.ToString() == parentPage.deviceService.mainCameraId && initMainCameraId != parentPage.deviceService.mainCameraId) {
               
                MessageWindowOK thismsg = new MessageWindowOK("该摄像头已经在使用！");
                thismsg.ShowDialog();
                return;
            }
            // Clearing the init id means the exemption covers only the first accepted pick after
            // an add.
            this.initMainCameraId = "";
            parentPage.deviceService.mainCameraId = mainCameraList.SelectedValue.ToString();
        }
        public void auxCameraList_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (auxCameraList.SelectedValue == null) return;
            // The aux value is checked against the main camera id with an "@device:pnp:" prefix,
            // so the camera serving as main is refused. The exemption here compares the aim ids
            // instead.
            if (this.auxCameraList.SelectedValue.ToString() == "@device:pnp:" + parentPage.deviceService.mainCameraId && initAimCameraId != parentPage.deviceService.aimCameraId) {
                
                MessageWindowOK thismsg = new MessageWindowOK("该摄像头已经在使用！");
                thismsg.ShowDialog();
                return;
            }
            this.initAimCameraId = "";
            parentPage.deviceService.aimCameraId = auxCameraList.SelectedValue.ToString();
        }
        public void micList_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (micList.SelectedValue == null) return;
            // Same refusal and exemption rule as the cameras, applied to the microphone id.
            if (micList.SelectedValue.ToString() == parentPage.deviceService.micId && initMicId != parentPage.deviceService.micId) {
                
                MessageWindowOK thismsg = new MessageWindowOK("该麦克风已经在使用！");
                thismsg.ShowDialog();
                return;
            }
            this.initMicId = "";
            parentPage.deviceService.micId = micList.SelectedValue.ToString();
        }
        public void playerList_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (playerList.SelectedValue == null) return;
            // Same rule for the speaker id.
            if (playerList.SelectedValue.ToString() == parentPage.deviceService.playerId && initPlayerId != parentPage.deviceService.playerId) {
                
                MessageWindowOK thismsg = new MessageWindowOK("该扩音器已经在使用！");
                thismsg.ShowDialog();
                return;
            }
            this.initPlayerId = "";
            parentPage.deviceService.playerId = playerList.SelectedValue.ToString();
        }
        public void mainTest_Click(object sender, RoutedEventArgs e) {
            if (!this.checkOpTime(0)) return;
            // The running preview is stopped and given 100 ms on the UI thread before the devices
            // are enumerated again.
            localSmallVideoPlayer.Stop();
            Thread.Sleep(100);
            useWebcams = new FilterInfoCollection(FilterCategory.VideoInputDevice);
            string monikerString = null;

            if (useWebcams.Count > 0 && this.mainCameraList.SelectedValue != null) {
                // The loop does not stop at a match, so when several monikers contain the selected
                // value, the last one is used.
                for (int i = 0; i < useWebcams.Count; i++) {
                    if (useWebcams[i].MonikerString.Contains(this.mainCameraList.SelectedValue.ToString())) {
                        monikerString = useWebcams[i].MonikerString;
                    }
                }

                cam = new VideoCaptureDevice(monikerString);
                VideoCapabilities[] caps = cam.VideoCapabilities;
                // A device that reports no capabilities cannot be sized, so the test ends with a
                // message.
                if (caps.Length == 0) {
                    MessageWindowOK thismsg = new MessageWindowOK("该设备打开有问题！");
                    thismsg.ShowDialog();
                    return;
                }
                // Keeps the smallest frame area. Only sizes under 3686400 pixels can replace index
                // 0, so if none is smaller, the first capability is used.
                int bestCapIndex = 3686400;
                int capIndex = 0;
                for (int j = 0; j < caps.Length; ++j) {
                    VideoCapabilities tcap = caps[j];
                    if (tcap.FrameSize.Width * tcap.FrameSize.Height < bestCapIndex) {
                        bestCapIndex = tcap.FrameSize.Width * tcap.FrameSize.Height;
                        capIndex = j;
                    }
                }

                double capWitdh = caps[capIndex].FrameSize.Width;
                double capHeight = caps[capIndex].FrameSize.Height;
                double capXYDiv = capWitdh / capHeight;

                int playWidth = 180;
                int playHeight = 135;
                int playMaxWidth = 180;
                int playMaxHeight = 135;

                // Fits the frame into the 180 by 135 box and keeps its ratio. A 1280x720 frame has
                // ratio 1.78; 135 times that is 240, over 180, so height becomes 180/1.78 = 101
                // and the top offset is (135-101)/2 = 17. A frame taller than 4:3 shrinks the
                // width instead, and a 4:3 frame changes neither.
                if (playMaxHeight * capXYDiv > playMaxWidth) {
                    playHeight = (int)(playMaxWidth / capXYDiv);
                }
                if (playMaxHeight * capXYDiv < playMaxWidth) {
                    playWidth = (int)(playMaxHeight * capXYDiv);
                }
                localSmallVideoPlayer.Size = new System.Drawing.Size(playWidth, playHeight);
                // Only the vertical offset centres the picture; a narrowed frame stays at the left
                // edge.
                localSmallVideoPlayer.Location = new System.Drawing.Point(0, (playMaxHeight - playHeight) / 2);

                localSmallVideoPlayer.VideoSource = cam;
                cam.NewFrame += new NewFrameEventHandler(videoSource_NewFrame);
                localSmallVideoPlayer.Start();
                cam.VideoSourceError += new VideoSourceErrorEventHandler(cam_VideoSourceError);
            }
        }
        private void videoSource_NewFrame(object sender, AForge.Video.NewFrameEventArgs eventArgs) {
        }
        public void cam_VideoSourceError(object sender, AForge.Video.VideoSourceErrorEventArgs eventArgs) {
        }

        public void reinit_Click(object sender, RoutedEventArgs e) {
            // Re-initialisation is left entirely to the device service.
            this.parentPage.deviceService.reInit();
        }
        public void auxTest_Click(object sender, RoutedEventArgs e) {
            if (!this.checkOpTime(1)) return;
            localSmallVideoPlayer.Stop();
            Thread.Sleep(100);
            useWebcams = new FilterInfoCollection(FilterCategory.VideoInputDevice);
            string monikerString = null;

            if (useWebcams.Count > 0 && auxCameraList.SelectedValue != null) {
                for (int i = 0; i < useWebcams.Count; i++) {
                    if (useWebcams[i].MonikerString.Contains(auxCameraList.SelectedValue.ToString())) {
                        monikerString = useWebcams[i].MonikerString;
                    }
                }
                cam = new VideoCaptureDevice(monikerString);
                VideoCapabilities[] caps = cam.VideoCapabilities;
                if (caps.Length == 0) {
                    MessageWindowOK thismsg = new MessageWindowOK("该设备打开有问题！");
                    thismsg.ShowDialog();
                    return;
                }
                // Unlike the main test, this keeps the largest frame area.
                int bestCapIndex = 0;
                int capIndex = 0;
                // Starting the best area at 0 means any non-zero size can be picked.
                for (int j = 0; j < caps.Length; ++j) {
                    VideoCapabilities tcap = caps[j];
                    if (tcap.FrameSize.Width * tcap.FrameSize.Height > bestCapIndex) {//辅摄像头调试时选择最大分辨率
                        bestCapIndex = tcap.FrameSize.Width * tcap.FrameSize.Height;
                        capIndex = j;
                    }
                }

                double capWitdh = caps[capIndex].FrameSize.Width;
                double capHeight = caps[capIndex].FrameSize.Height;
                double capXYDiv = capWitdh / capHeight;

                int playWidth = 180;
                int playHeight = 135;
                int playMaxWidth = 180;
                int playMaxHeight = 135;

                if (playMaxHeight * capXYDiv > playMaxWidth) {
                    playHeight = (int)(playMaxWidth / capXYDiv);
                }
                if (playMaxHeight * capXYDiv < playMaxWidth) {
                    playWidth = (int)(playMaxHeight * capXYDiv);
                }
                localSmallVideoPlayer.Size = new System.Drawing.Size(playWidth, playHeight);
                localSmallVideoPlayer.Location = new System.Drawing.Point(0, (playMaxHeight - playHeight) / 2);

                // Unlike the main test, no frame or error handlers are attached to this device.
                localSmallVideoPlayer.VideoSource = cam;
                localSmallVideoPlayer.Start();
            }
        }
        /// <summary>
        /// The item is added before it is selected. The init id is recorded first so the
        /// selection handler allows it.
        /// </summary>
        public void addMainDeviceItem(string name,string value,bool selectd) {
            DeviceItem mc = new DeviceItem();
            mc.name = name;
            mc.value = value;
            mainCameraList.Items.Add(mc);
            if (selectd) {
                this.initMainCameraId = value;
                mainCameraList.SelectedItem = mc;
            }
        }

        /// <summary>
        /// Same add-then-preselect order as addMainDeviceItem, recording the aim id.
        /// </summary>
        public void addAuxDeviceItem(string name, string value, bool selectd) {
            DeviceItem mc = new DeviceItem();
            mc.name = name;
            mc.value = value;
            this.auxCameraList.Items.Add(mc);
            if (selectd) {
                this.initAimCameraId = value;
                this.auxCameraList.SelectedItem = mc;
            }
        }
        /// <summary>
        /// Same pattern for microphones here and for speakers below.
        /// </summary>
        public void addMicItem(string name, string value, bool selectd) {
            DeviceItem mc = new DeviceItem();
            mc.name = name;
            mc.value = value;
            micList.Items.Add(mc);
            if (selectd) {
                initMicId = value;
                micList.SelectedItem = mc;
            }
        }

        public void addPlayerItem(string name, string value, bool selectd) {
            DeviceItem mc = new DeviceItem();
            mc.name = name;
            mc.value = value;
            playerList.Items.Add(mc);
            if (selectd) {
                this.initPlayerId = value;
                playerList.SelectedItem = mc;
            }
        }

        private void frame_MouseMove(object sender, MouseEventArgs e) {
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }

        public void clear() {
            // Clearing the items drops the selection, and each handler returns on a null
            // SelectedValue, so the service ids are blanked here directly. The init ids are left
            // as they are.
            this.mainCameraList.Items.Clear();
            this.auxCameraList.Items.Clear();            
            this.playerList.Items.Clear();
            this.micList.Items.Clear();
            this.parentPage.deviceService.mainCameraId = "";
            this.parentPage.deviceService.aimCameraId = "";
            this.parentPage.deviceService.micId = "";
            this.parentPage.deviceService.playerId = "";
        }
        
    }

}
