/*
 * A WPF window owned by the application's main window shows a local HTML page in an embedded web
 * view, passing type=2 and the role number in the query string. Closing it only hides it until
 * Exit sets the exit flag. Exit then closes both the window and the web view. On its first
 * activation with a title bar in its frame, it hands itself to that title bar. Dragging the frame
 * with the left button moves the window.
 */
using FenneNex.live;
using EO.WebBrowser;
using System;
using System.Windows;
using System.ComponentModel;
using FenneNex;

namespace FenneNex.live
{
    /// <summary>
    /// Interaction logic for IMWindow.xaml
    /// </summary>
    public partial class IMWindow : Window
    {
        public EO.Wpf.WebView webViewOuter;
        /// <summary>
        /// Stays false until a SubWindowTitleBar is found, so OnActivated tries again on each
        /// activation until then.
        /// </summary>
        private Boolean setFlag = false;
        private Boolean exitFlag = false;
        public IMWindow(LiveClass liveClass)
        {
            InitializeComponent();
            Window mainWindow = System.Windows.Application.Current.MainWindow;
            this.Owner = mainWindow;
            String path = System.AppDomain.CurrentDomain.BaseDirectory;
            int roleNum = Convert.ToInt32(liveClass.roleType);
            // Example: a role number of 1 ends the address with main_im.html?type=2&currentRole=1.
            this.webView.Url = "file://"+path+ "//view//main_im.html?type=2&currentRole="+ roleNum;
            webViewOuter = webView;
            this.Tag = 1;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            if (exitFlag == false)
            {
                // Cancelling keeps the window object and its page alive, so the same instance can
                // be shown again.
                e.Cancel = true;
                Hide();
            }
        }

        public void Exit()
        {
            this.exitFlag = true;
            // exitFlag is already true, so OnClosing lets this close go through.
            this.Close();
            this.webView.Close(true);
        }

        protected override void OnActivated(EventArgs e)
        {
            if (setFlag == false)
            {
                SubWindowTitleBar titlebarUi = (SubWindowTitleBar)this.frame.Content;
                if (titlebarUi != null)
                {
                    titlebarUi.initwindows(this);
                    setFlag = true;
                }
            }
        }

        /// <summary>
        /// Holding the left button over the frame drags the window.
        /// </summary>
        private void frame_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                this.DragMove();
        }
    }
}
