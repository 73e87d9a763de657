/*
 * Shows a topmost dialog with a caller-supplied message that closes itself after about a minute if
 * nobody answers. The constructor binds a new MessageModel as DataContext and sets its text, then
 * starts a repeating 10-second System.Timers.Timer. Each tick counts up, and the sixth tick stops
 * the timer and closes the window through the application dispatcher, since ticks run on a
 * thread-pool thread. OnClosed stops the timer when the user closes the window first.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel.Composition;
using System.Timers;

namespace FenneNex
{
    /// <summary>
    /// MessageWindowOK.xaml 的交互逻辑
    /// </summary>
    public partial class MessageWindowOK : Window
    {
        private System.Timers.Timer timeoutCloseTimer;
        /// <summary>
        /// Tick counter: at 10 s per tick, reaching 6 means 60 s have passed.
        /// </summary>
        private int timecnt = 0;
        private MessageModel messageModel { get; set; }

        public MessageWindowOK(string message)
        {
            messageModel = new MessageModel();
            InitializeComponent();
            ResizeWindow();
            this.DataContext = messageModel;
            messageModel.message = message;
            this.Topmost = true;
            timeoutCloseTimer = new Timer(10000);
            timeoutCloseTimer.Elapsed += new ElapsedEventHandler(timeoutCloseTimerFunc);
            // AutoReset makes the timer fire every 10 s until it is stopped, rather than once.
            timeoutCloseTimer.AutoReset = true;
            timeoutCloseTimer.Start();
        }

        public void timeoutCloseTimerFunc(Object source, ElapsedEventArgs e)
        {
            timecnt++;
            if (timecnt == 6)
            {
                timeoutCloseTimer.Stop();
                // Close must run on the UI thread, so it is marshalled with Dispatcher.Invoke
                // instead of being called from the timer thread.
                if (Application.Current.Dispatcher != null)
                    Application.Current.Dispatcher.Invoke(() => this.Close());
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            // Stops further ticks once the window is gone, whether it closed by a button or by the
            // timeout.
            timeoutCloseTimer.Stop();
            base.OnClosed(e);
        }

        private void ResizeWindow()
        {

        }

        private void frame_MouseMove(object sender, MouseEventArgs e)
        {

            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }

        private void frame_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ResizeWindow();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }

}
