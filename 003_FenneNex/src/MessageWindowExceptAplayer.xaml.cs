/*
 * Code-behind for a dialog window that is moved by dragging while the left button is held. Its
 * close and cancel buttons end it with DialogResult true and false respectively, so a ShowDialog
 * caller can branch on the answer.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel.Composition;

namespace FenneNex
{
    /// <summary>
    /// MessageWindowExceptAplayer.xaml 的交互逻辑
    /// </summary>
    public partial class MessageWindowExceptAplayer : Window
    {
        public MessageWindowExceptAplayer()
        {
            InitializeComponent();
            ResizeWindow();
        }

        private void ResizeWindow()
        {

        }

        private void frame_MouseMove(object sender, MouseEventArgs e)
        {

            // DragMove throws if the left button is not pressed, so it is called only when it is.
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }

        private void frame_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ResizeWindow();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Valid only for a window shown with ShowDialog; ShowDialog then returns this true
            // value.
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
