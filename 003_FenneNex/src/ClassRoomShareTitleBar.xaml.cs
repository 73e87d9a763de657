/*
 * Code-behind for the screen-share title bar page. After MEF injection its buttons call
 * MainService: both the stop-share and close buttons end screen sharing, settings opens the
 * settings view, and minimize acts on the application main window.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;


namespace FenneNex
{
    /// <summary>
    /// Interaction logic for ClassRoomShareTitleBar.xaml
    /// </summary>
    public partial class ClassRoomShareTitleBar : Page
    {
        [Import]
        private MainService mainService { get; set; }

        public ClassRoomShareTitleBar()
        {
            InitializeComponent();

            MEFContainer.Inject(this);
        }
        private void btnCloseScreenShare_Click(object sender, RoutedEventArgs e)
        {
            mainService.CloseScreenShare();
        }
        /// <summary>
        /// Close ends the share rather than the window, the same as the stop-share button.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            mainService.CloseScreenShare();
        }
        private void btnMin_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.MainWindow.WindowState = WindowState.Minimized;
        }
        private void btnSetting_Click(object sender, RoutedEventArgs e)
        {
            mainService.OpenSetting();
        }
    }
}
