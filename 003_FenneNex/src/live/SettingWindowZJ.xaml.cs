/*
 * Device settings window that, when the parent LiveClass has serviceType 0, hosts
 * main_setting.html in a WinForms web control beside three WPF lists for main camera, auxiliary
 * camera and microphone. The page drives it through registered JavaScript functions: loadComplete
 * triggers window.initWindow, initDevice refills the lists from '#'-separated strings, and
 * saveSetting makes the parent pages exit their room and reload. Every accepted list selection
 * writes a device id into parentPage.deviceService. The init*Id fields decide whether a choice is
 * refused as a device already in use. Closing only hides the window; Exit is needed to close it
 * for real.
 */
using EO.Wpf;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using EO.WinForm;
using EO.WebBrowser;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using System.Drawing;
using EO.WebBrowser.DOM;

namespace FenneNex.live
{
    /// <summary>
    /// Interaction logic for SettingWindowZJ.xaml
    /// </summary>
    public partial class SettingWindowZJ : Window
    {
        /// <summary>
        /// Set once the title bar has been bound in OnActivated.
        /// </summary>
        private Boolean setFlag = false;
        /// <summary>
        /// Only Exit sets this; until then OnClosing cancels every close and hides the window
        /// instead.
        /// </summary>
        private Boolean exitFlag = false;
        private List<DeviceItem> mainCameraListData = new List<DeviceItem>();
        public LiveClass parentPage;
        /// <summary>
        /// The init*Id fields hold the id that an add*Item call just selected. The selection
        /// handlers compare them with deviceService and clear them to "" on an accepted change.
        /// </summary>
        public string initMicId = "";
        public string initPlayerId = "";
        public string initMainCameraId;
        public string initAimCameraId;
        /// <summary>
        /// Both are created only when serviceType is 0.
        /// </summary>
        private EO.WinForm.WebControl baseWebControl;
        private EO.WebBrowser.WebView webView;
        public SettingWindowZJ(LiveClass _parentPage)
        {
            InitializeComponent();
            Window main = System.Windows.Application.Current.MainWindow;
            this.parentPage = _parentPage;
            this.Owner = main;
            // The web page, list bindings, buttons and JavaScript callbacks are all set up only in
            // this branch.
            if (_parentPage.serviceType == 0)
            {
                String path = System.AppDomain.CurrentDomain.BaseDirectory;
                this.baseWebControl = new EO.WinForm.WebControl();
                this.baseWebControl.Location = new System.Drawing.Point(-1, -3);
                this.baseWebControl.MinimumSize = new System.Drawing.Size(20, 20);
                this.baseWebControl.Name = "webBrowser1";
                this.baseWebControl.WebView = new EO.WebBrowser.WebView();
                EOBrowser.InitLiveEvent(this.baseWebControl.WebView, "", BrowserType.CLASSROOM);

                WindowsFormsHost host = new WindowsFormsHost();
                host.Child = this.baseWebControl;
                this.content2.Children.Add(host);
                this.webView = this.baseWebControl.WebView;
                // Loads main_setting.html from the view folder under the program's base directory.
                this.webView.Url = "file://" + path + "//view//main_setting.html";
                EOBrowser.InitLiveEvent(this.webView, "", BrowserType.CLASSROOM);
                // The lists hold DeviceItem objects: name is shown, and value, the device id,
                // becomes SelectedValue.
                this.mainCameraList.SelectedValuePath = "value";
                this.mainCameraList.DisplayMemberPath = "name";
                this.mainCameraList.SelectionChanged += mainCameraList_SelectionChanged;
                this.auxCameraList.SelectedValuePath = "value";
                this.auxCameraList.DisplayMemberPath = "name";
                this.auxCameraList.SelectionChanged += auxCameraList_SelectionChanged;
                this.micList.SelectedValuePath = "value";
                this.micList.DisplayMemberPath = "name";
                this.micList.SelectionChanged += micList_SelectionChanged;
                this.mainTest.Click += mainTest_Click;
                this.auxTest.Click += auxTest_Click;
                this.reinit.Click += reinit_Click;
                this.saveconfig.Click += saveconfig_Click;
                LogUtil.LogOut("SettingWindowZJ Init "+DateTime.Now);
                // Called by the page once it has loaded; answers by running window.initWindow in
                // it.
                webView.RegisterJSExtensionFunction("loadComplete", (object sender, EO.WebBrowser.JSExtInvokeArgs e) =>
                {
                    EOBrowser.wrapEvalScript(this.webView, "window.initWindow()");
                });


                // Receives two strings, cameras then microphones, each a run of id#name pairs with
                // one extra trailing character that is cut off before splitting. For
                // "c1#CamA#c2#CamB#" the parts are [c1, CamA, c2, CamB]. The main list gets CamA,
                // selected, and CamB; the aux list gets CamB, selected, then CamA. Each string
                // must be non-empty and hold whole pairs, or Substring or mainStr[i + 1] throws.
                webView.RegisterJSExtensionFunction("initDevice", (object sender, EO.WebBrowser.JSExtInvokeArgs e) =>
                {
                    // Empties the lists and ids first; selection handlers fired by the clearing
                    // see a null SelectedValue and return.
                    clear();
                    String mainArg = e.Arguments[0] as string;
                    String aux = e.Arguments[1] as string;

                    mainArg = mainArg.Substring(0, mainArg.Length - 1);
                    String[] mainStr = mainArg.Split('#');
                    if (mainStr.Length >= 2)
                    {
                        Boolean first = true;
                        this.initMainCameraId = mainStr[0];
                        parentPage.deviceService.mainCameraId = initMainCameraId;
                        for (int i = 0; i < mainStr.Length; i = i + 2)
                        {
                            addMainDeviceItem(mainStr[i + 1], mainStr[i], first);
                            first = false;
                        }
                        // With two or more cameras, the aux list starts at the second camera,
                        // which is selected by default and stored as aimCameraId. The first camera
                        // is appended last; the loop from i = 0 runs once.
                        if (mainStr.Length > 2)
                        {
                            first = true;
                            this.initAimCameraId = mainStr[2];
                            parentPage.deviceService.aimCameraId = mainStr[2];
                            for (int i = 2; i < mainStr.Length; i = i + 2)
                            {
                                addAuxDeviceItem(mainStr[i + 1], mainStr[i], first);
                                first = false;
                            }
                            for (int i = 0; i < 2; i = i + 2)
                            {
                                addAuxDeviceItem(mainStr[i + 1], mainStr[i], first);
                                first = false;
                            }
                        }
                        // With one camera, the aux list holds it unselected, so aimCameraId stays
                        // "" from clear().
                        if (mainStr.Length == 2)
                        {
                            first = false;
                            this.initAimCameraId = "";
                            for (int i = 0; i < 2; i = i + 2)
                            {
                                addAuxDeviceItem(mainStr[i + 1], mainStr[i], first);
                            }
                        }

                    }
                    // Microphones use the same id#name format; the first is selected and stored as
                    // micId. playerId is left "" by clear().
                    aux = aux.Substring(0, aux.Length - 1);
                    String[] micPlayer = aux.Split('#');
                    if (micPlayer.Length >= 2)
                    {
                        Boolean first = true;
                        this.initMicId = micPlayer[0];
                        parentPage.deviceService.micId = micPlayer[0];
                        for (int i = 0; i < micPlayer.Length; i = i + 2)
                        {
                            addMicItem(micPlayer[i + 1], micPlayer[i], first);
                            first = false;
                        }
                    }
                });
                // Sets reloadFlag and either classStatus or prepareService on the parent, then
                // runs exitRoom in its pages and reloads them.
                webView.RegisterJSExtensionFunction("saveSetting", (object sender, EO.WebBrowser.JSExtInvokeArgs e) =>
                {
                    // Runs off the UI thread, so vdMainContent's visibility is read here first. The
                    // one-second sleep gives exitRoom time to run in the pages before they reload.
                    bool mainShown = this.parentPage.parentWindow.vdMainContent.Visibility == Visibility.Visible;
                    Task task = new Task(() =>
                    {
                        // reloadFlag is 1 when otoAuxStatus is on, otherwise 0.
                        if (parentPage.vdSwitchZJService.otoAuxStatus)
                        {
                            parentPage.reloadFlag = 1;
                        }
                        else
                        {
                            parentPage.reloadFlag = 0;
                        }
                        // The three teacher roles stop screen capture and mark the class as
                        // reloading; every other role gets prepareService 4 instead.
                        if (parentPage.roleType == RoleType.largeTeacher || parentPage.roleType == RoleType.smallTeacher || parentPage.roleType == RoleType.otoTeacher)
                        {
                            parentPage.captureScreenService.stop();
                            parentPage.classStatus = ClassStatus.reload;

                        }
                        else
                        {

                            parentPage.prepareService = 4;
                        }


                        EOBrowser.wrapEvalScript(parentPage.baseWebControl.WebView, "window.exitRoom()");

                      
                        // The aux page is touched only when vdMainContent was visible and the aux
                        // control exists; the same test guards its reload below.
                        if (mainShown && this.parentPage.auxVdWebControl != null)
                        {
                            EOBrowser.wrapEvalScript(this.parentPage.auxVdWebControl.WebView, "window.exitRoom()");
                        }

                       

                        System.Threading.Thread.Sleep(1000);
                        // The reload comes after the pause, on the same page that was sent
                        // exitRoom.
                        parentPage.baseWebControl.WebView.Reload();

                        if (mainShown && this.parentPage.auxVdWebControl != null)
                        {
                            this.parentPage.auxVdWebControl.WebView.Reload();
                        }




                    });
                    task.Start();
                });
            }
            // Set whatever the serviceType.
            this.Tag = 5;
        }
        /// <summary>
        /// Unless Exit has run, closing is cancelled: the page is sent window.closeSetting and the
        /// window is hidden, so it can be shown again with its state.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (exitFlag == false)
            {
                EOBrowser.wrapEvalScript(this.webView, "window.closeSetting()");
                e.Cancel = true; // cancels closing of window 
                this.Hide();
            }
        }
        /// <summary>
        /// exitFlag must be set before Close, or OnClosing would cancel the close; the web view is
        /// closed after the window.
        /// </summary>
        public void Exit()
        {
            EOBrowser.wrapEvalScript(this.webView, "window.closeSetting()");
            exitFlag = true;
            this.Close();
            this.webView.Close(true);
        }
        /// <summary>
        /// Binds the title bar on the first activation where frame.Content is set; setFlag makes
        /// later activations skip it.
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
            if (setFlag != true)
            {
                var title = (SubWindowTitleBar)frame.Content;
                if (title != null)
                {
                    title.initwindows(this);
                    setFlag = true;
                }
            }
        }
        /// <summary>
        /// Refuses a pick that equals the current mainCameraId while initMainCameraId differs from
        /// it, showing an in-use message. Any other pick is stored and clears initMainCameraId.
        /// When addMainDeviceItem selects the first item, initMainCameraId equals that id, so the
        /// pick is accepted and initMainCameraId then becomes "".
        /// </summary>
        public void mainCameraList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            if (mainCameraList.SelectedValue == null)
            {
                return;
            }
            if (mainCameraList.SelectedValue.ToString() == this.parentPage.deviceService.mainCameraId && this.initMainCameraId != this.parentPage.deviceService.mainCameraId)
            {
                MessageWindowOK msgBox = new MessageWindowOK("该摄像头已经在使用！");
                msgBox.ShowDialog();
            }
            else
            {
                this.initMainCameraId = "";
                this.parentPage.deviceService.mainCameraId = mainCameraList.SelectedValue.ToString();
            }
   
        }

        /// <summary>
        /// Compares the aux pick with the main camera id. Example: after initDevice, main is c1,
        /// aux is c2 and initAimCameraId is "". Choosing c1 here matches mainCameraId while ""
        /// differs from aimCameraId c2, so the message shows and aimCameraId stays c2 while the
        /// list shows c1.
        /// </summary>
        public void auxCameraList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            if (auxCameraList.SelectedValue == null)
            {
                return;
            }
            if (auxCameraList.SelectedValue.ToString() == this.parentPage.deviceService.mainCameraId && this.initAimCameraId != this.parentPage.deviceService.aimCameraId)
            {
                MessageWindowOK msgBox = new MessageWindowOK("该摄像头已经在使用！");
                msgBox.ShowDialog();
            }
            else
            {
                this.initAimCameraId = "";
                this.parentPage.deviceService.aimCameraId = auxCameraList.SelectedValue.ToString();
            }

        }
        /// <summary>
        /// Same rule as the main camera list, applied to micId.
        /// </summary>
        public void micList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            if (micList.SelectedValue == null)
            {
                return;
            }
            if (micList.SelectedValue.ToString() == this.parentPage.deviceService.micId && this.initMicId != this.parentPage.deviceService.micId)
            {
                MessageWindowOK msgBox = new MessageWindowOK("该麦克风已经在使用！");
                msgBox.ShowDialog();
            }
            else
            {
                this.initMicId = "";
                this.parentPage.deviceService.micId = micList.SelectedValue.ToString();
            }

        }
        /// <summary>
        /// Asks the page to preview the current main camera, with the id placed between double
        /// quotes.
        /// </summary>
        public void mainTest_Click(Object sender, RoutedEventArgs e)
        {
            EOBrowser.wrapEvalScript(this.webView, "window.preMainView(\"" + this.parentPage.deviceService.mainCameraId+"\")");
        }
        public void auxTest_Click(Object sender, RoutedEventArgs e)
        {
            EOBrowser.wrapEvalScript(this.webView, "window.preAuxView(\"" + this.parentPage.deviceService.aimCameraId + "\")");
        }
        /// <summary>
        /// Runs the page's own window.reload function.
        /// </summary>
        public void reinit_Click(Object sender, RoutedEventArgs e)
        {
            EOBrowser.wrapEvalScript(this.webView, "window.reload()");
        }
        /// <summary>
        /// Hands saving over to the page's window.saveConfigWrap.
        /// </summary>
        public void saveconfig_Click(Object sender, RoutedEventArgs e)
        {
            EOBrowser.wrapEvalScript(this.webView, "window.saveConfigWrap()");
        }


        /// <summary>
        /// When selectd is true, the id is stored in initMainCameraId before the item is selected,
        /// so the SelectionChanged that follows accepts it. The aux and mic versions below follow
        /// the same order.
        /// </summary>
        private void addMainDeviceItem(string name, string value, Boolean selectd)
        {
            DeviceItem item = new DeviceItem();
            item.name = name;
            item.value = value;
            mainCameraList.Items.Add(item);
            if (selectd == true)
            {
                this.initMainCameraId = value;
                mainCameraList.SelectedItem = item;
            }
        }
        private void addAuxDeviceItem(string name, string value, Boolean selectd)
        {
            DeviceItem item = new DeviceItem();
            item.name = name;
            item.value = value;
            auxCameraList.Items.Add(item);
            if (selectd == true)
            {
                this.initAimCameraId = value;
                auxCameraList.SelectedItem = item;
            }
        }
        private void addMicItem(string name, string value, Boolean selectd)
        {
            DeviceItem item = new DeviceItem();
            item.name = name;
            item.value = value;
            micList.Items.Add(item);
            if (selectd == true)
            {
                this.initMicId = value;
                micList.SelectedItem = item;
            }
        }

        /// <summary>
        /// Lets the window be dragged by its frame while the left button is held.
        /// </summary>
        private void frame_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                DragMove();
        }

        /// <summary>
        /// Empties all three lists and resets all four device ids in deviceService to "", playerId
        /// included.
        /// </summary>
        public void clear()
        {
            mainCameraList.Items.Clear();
            auxCameraList.Items.Clear();
            micList.Items.Clear();
            parentPage.deviceService.mainCameraId = "";
            parentPage.deviceService.aimCameraId = "";
            parentPage.deviceService.micId = "";
            parentPage.deviceService.playerId = "";
        }

    }
}
