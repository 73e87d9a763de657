/*
 * Shows a local HTML page in a web view, inside a window owned by the main window, and exposes
 * that view as webViewOuter. Closing only hides the window so it can be shown again with its page
 * intact. Only Exit sets exitFlag, lets the close go through and then closes the web view.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FenneNex.live {
    /// <summary>
    /// lessonSummaryWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LessonSummaryWindow : Window {
        public EO.Wpf.WebView webViewOuter;
        private bool setFlag = false;
        private bool exitFlag = false;
        public LessonSummaryWindow() {
            InitializeComponent();
            Window parent = Application.Current.MainWindow;
            this.Owner = parent;

            // The page path is built from the program folder.
            string t = System.AppDomain.CurrentDomain.BaseDirectory;
            this.webView.Url = "file://" + t + "//view//main_lessonSummary.html?type=2";
            this.webViewOuter = this.webView;
            this.Tag = 2;

        }
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e) {
            if (!this.exitFlag) {
                // Without exitFlag the close is cancelled and the window is hidden, so every close
                // except the one from Exit keeps this instance alive.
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
            // The title bar is wired once; if frame has no content yet, setFlag stays false and a
            // later activation tries again.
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
