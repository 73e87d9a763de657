/*
 * Hosts the local member page in a web view, in a window owned by the main window and reachable
 * through webViewOuter. A user close only hides it. Exit is the one path that lets Close go
 * through and then shuts down the web view.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FenneNex.live {
    /// <summary>
    /// MemberWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MemberWindow : Window {
        public EO.Wpf.WebView webViewOuter;
        private bool setFlag = false;
        private bool exitFlag = false;
        public MemberWindow() {
            InitializeComponent();
            Window parent = Application.Current.MainWindow;
            this.Owner = parent;
            
            // The page path is built from the program folder.
            string t = System.AppDomain.CurrentDomain.BaseDirectory;
            this.webView.Url = "file://" + t + "//view//main_member.html";
            this.webViewOuter = this.webView;
            this.Tag = 4;

        }
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e) {
            // Cancelling here keeps the window and its loaded page for reuse when it is shown
            // again.
            if (!this.exitFlag) {
                e.Cancel = true;
                this.Hide();
            }
        }
        public void Exit() {
            this.exitFlag = true;
            this.Close();
            this.webView.Close(true);
        }
        protected override void OnActivated(EventArgs e) {            
            // setFlag is set only once the frame holds a title bar, so initwindows runs at most
            // once and is retried on later activations until then.
            if (!setFlag) {
                SubWindowTitleBar titlebar = (SubWindowTitleBar)frame.Content;
                if (titlebar != null) {
                    titlebar.initwindows(this);
                    setFlag = true;
                }
            }
        }

        private void frame_MouseMove(object sender, MouseEventArgs e) {
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
            }
    }
}
