/*
 * A WPF window owned by the application's main window shows the local main_mike.html page in an
 * embedded web view. Closing only hides it until Exit sets the exit flag. Exit then closes the
 * window and the web view. On the first activation that finds a SubWindowTitleBar in the frame,
 * the window passes itself to it. Left-button drags on the frame move the window.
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
    /// Interaction logic for MikeWindow.xaml
    /// </summary>
    public partial class MikeWindow : Window
    {
        public EO.Wpf.WebView webViewOuter;
        private Boolean setFlag = false;
        private Boolean exitFlag = false;
        public MikeWindow()
        {
            InitializeComponent();
            Window mainWindow = System.Windows.Application.Current.MainWindow;
            this.Owner = mainWindow;
            String path = System.AppDomain.CurrentDomain.BaseDirectory;
            this.webView.Url = "file://"+path+ "//view//main_mike.html";
            webViewOuter = webView;
            this.Tag = 3;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            if (exitFlag == false)
            {
                // The close is cancelled and the window is hidden, so a later Show reuses the
                // loaded page.
                e.Cancel = true;
                Hide();
            }
        }

        public void Exit()
        {
            this.exitFlag = true;
            // Closing must come after setting exitFlag, or OnClosing would cancel it and only hide
            // the window.
            this.Close();
            this.webView.Close(true);
        }

        protected override void OnActivated(EventArgs e)
        {
            if (setFlag == false)
            {
                // If the frame's content is not a SubWindowTitleBar, this cast throws.
                SubWindowTitleBar titlebarUi = (SubWindowTitleBar)this.frame.Content;
                if (titlebarUi != null)
                {
                    titlebarUi.initwindows(this);
                    setFlag = true;
                }
            }
        }

        private void frame_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                this.DragMove();
        }
    }
}
