/*
 * Shows a topmost message that closes itself once, two seconds after construction, without any
 * user input.
 */
using System;
using System.Windows;
using System.Timers;

namespace FenneNex
{
    /// <summary>
    /// MessageWindowToast.xaml 的交互逻辑：短提示，不用点按钮，2 秒后自己关闭
    /// </summary>
    public partial class MessageWindowToast : Window
    {
        private System.Timers.Timer timeoutCloseTimer;
        private MessageModel messageModel { get; set; }

        public MessageWindowToast(string message)
        {
            messageModel = new MessageModel();
            InitializeComponent();
            this.DataContext = messageModel;
            messageModel.message = message;
            this.Topmost = true;
            timeoutCloseTimer = new Timer(2000);
            timeoutCloseTimer.Elapsed += new ElapsedEventHandler(timeoutCloseTimerFunc);
            // With AutoReset false, the timer fires a single time.
            timeoutCloseTimer.AutoReset = false;
            timeoutCloseTimer.Start();
        }

        public void timeoutCloseTimerFunc(Object source, ElapsedEventArgs e)
        {
            // Elapsed is raised on a thread-pool thread, so Close is marshalled to the
            // application's dispatcher thread.
            if (Application.Current.Dispatcher != null)
                Application.Current.Dispatcher.Invoke(() => this.Close());
        }
    }
}
