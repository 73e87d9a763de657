/*
 * Shows a topmost help dialog whose window title and bound message are both the given text; its
 * button closes it with a true dialog result.
 */
using System.Windows;

namespace FenneNex
{
    /// <summary>
    /// HelpMessageWindow.xaml 的交互逻辑：帮助对话框，点确定关闭
    /// </summary>
    public partial class HelpMessageWindow : Window
    {
        private MessageModel messageModel { get; set; }

        public HelpMessageWindow(string title)
        {
            messageModel = new MessageModel();
            InitializeComponent();
            this.Title = title;
            this.DataContext = messageModel;
            messageModel.message = title;
            this.Topmost = true;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult is only valid for a window opened with ShowDialog.
            this.DialogResult = true;
            this.Close();
        }
    }
}
