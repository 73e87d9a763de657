/*
 * Code-behind for the playback title bar page. After MEF injection the page binds to
 * ClassPlayBackModel and forwards its buttons to MainService: close returns to the class list,
 * settings opens the settings view, and ending the class waits for the user to confirm a query
 * dialog; minimize acts on the main window.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace FenneNex
{
    /// <summary>
    /// Interaction logic for ClassPlayBackTitleBar.xaml
    /// </summary>
    public partial class ClassPlayBackTitleBar : Page
    {
        [Import]
        private MainService mainService { get; set; }

        [Import]
        private ClassPlayBackModel classPlayBackModel { get; set; }

        [Import]
        private ClassPlayBackService classPlayBackService { get; set; }

        public ClassPlayBackTitleBar()
        {
            InitializeComponent();

            // Must precede the DataContext line, which would otherwise bind to a null model.
            MEFContainer.Inject(this);
            this.DataContext = classPlayBackModel;

        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            mainService.GotoClassListPage(3);
        }
        private void btnMin_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.MainWindow.WindowState = WindowState.Minimized;
        }

        private void btnCloseClass_Click(object sender, RoutedEventArgs e)
        {
            MessageWindowQuery messageWindow = new MessageWindowQuery("点击下课后，所有的老师和学生都会被退出课堂，您确定要下课吗？");
            // Only a true dialog result calls CloseClass; cancelling leaves the class running.
            bool dr = messageWindow.ShowDialog().Value;
            if (dr)
            {
                mainService.CloseClass();
            }
            else
            {
            }
        }

        private void btnStartClass_Click(object sender, RoutedEventArgs e)
        {
        }
        private void btnSetting_Click(object sender, RoutedEventArgs e)
        {
            mainService.OpenSetting();
        }
    }
}
