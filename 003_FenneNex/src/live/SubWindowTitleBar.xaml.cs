/*
 * Shows a sub-window's title and minimizes or closes that window; initwindows must run before
 * either button is clicked, since both handlers act on the window it stores.
 */
using System.Windows;
using System.Windows.Controls;

namespace FenneNex.live
{
    /// <summary>
    /// 课堂子窗口（消息、课堂总结、举手、成员、设置、签到）的标题栏
    /// </summary>
    public partial class SubWindowTitleBar : Page
    {
        private static readonly string[] titles = { "", "消息", "课堂总结", "举手", "成员", "设置", "签到" };
        private Window window;

        public SubWindowTitleBar()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 标题由窗口的 Tag 决定
        /// </summary>
        public void initwindows(Window w)
        {
            this.window = w;
            // A Tag that is not a boxed int counts as 0, whose title is empty; Tag 2 picks the
            // third entry of titles, and a tag past the end also gives an empty title.
            int tag = w.Tag is int ? (int)w.Tag : 0;
            this.title.Content = tag < titles.Length ? titles[tag] : "";
        }

        private void btnMin_Click(object sender, RoutedEventArgs e)
        {
            this.window.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// 子窗口关闭时只是隐藏
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.window.Close();
        }
    }
}
