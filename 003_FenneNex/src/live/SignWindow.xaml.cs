/*
 * Sign window that loads main_sign.html from the view folder under the program's base directory
 * into its WPF web view, which is exposed as webViewOuter. Closing only hides it until Exit runs.
 * The title bar is bound on first activation, and the frame can be used to drag the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using EO.WinForm;
using EO.WebBrowser;
using EO.WebBrowser.DOM;
using EO.Wpf;
using System.Windows.Forms;
using System.Windows.Forms.Integration;

namespace FenneNex.live
{
    /// <summary>
    /// Interaction logic for SignWindow.xaml
    /// </summary>
    public partial class SignWindow : Window
    {
        private Boolean setFlag = false;
        private Boolean exitFlag = false;
        /// <summary>
        /// Same object as this.webView, public so other classes can run scripts in the page.
        /// </summary>
        public EO.Wpf.WebView webViewOuter;
        public SignWindow()
        {
            InitializeComponent();

            Window main = System.Windows.Application.Current.MainWindow;
            this.Owner = main;
       
            String path = System.AppDomain.CurrentDomain.BaseDirectory;
            // The page path is built from the program folder.
            this.webView.Url = "file://" + path + "//view//main_sign.html";
            webViewOuter = this.webView;
            this.Tag = 6;
        }
        /// <summary>
        /// Hides the window instead of closing it until Exit has set exitFlag.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (exitFlag == false)
            {
                e.Cancel = true; // cancels closing of window 
                this.Hide();
            }
        }
        /// <summary>
        /// exitFlag is set before Close so OnClosing lets the close through; the web view is closed
        /// afterwards.
        /// </summary>
        public void Exit()
        {
            exitFlag = true;
            this.Close();
            this.webView.Close(true);
        }
        /// <summary>
        /// Binds the title bar once, retrying on later activations while frame.Content is null.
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
        private void frame_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                DragMove();
        }
    }
}
