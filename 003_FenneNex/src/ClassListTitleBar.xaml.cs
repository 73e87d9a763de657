/*
 * Code-behind for the class list title bar page. The constructor fills its MEF imports, starts
 * ClassListService.Init and binds the page to ClassListModel, so the shown user name updates when
 * the background fetch replaces it. Close and minimize act on the application main window, help
 * opens a modal dialog, and the class-type buttons have empty handlers.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace FenneNex
{
    /// <summary>
    /// Interaction logic for ClassListTitleBar.xaml
    /// </summary>
    public partial class ClassListTitleBar : Page
    {
        [Import]
        private ClassListModel classListModel { get; set; }

        [Import]
        private ClassListService classListService { get; set; }

        public ClassListTitleBar()
        {
            InitializeComponent();

            // Imports stay null until Inject fills them, so this must come before the Init call
            // and the DataContext assignment.
            MEFContainer.Inject(this);

            // Init returns at once after its first run, so creating this page again does not fetch
            // the user info again.
            classListService.Init();

            this.DataContext = classListModel;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            MainWindow window = (MainWindow)Application.Current.MainWindow;
            // Closes the whole main window, not just this page.
            Application.Current.MainWindow.Close();
        }
        private void btnMin_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.MainWindow.WindowState = WindowState.Minimized;
        }
        private void Button_1v1Teacher_Click(object sender, RoutedEventArgs e)
        {
        }
        private void Button_1v1Student_Click(object sender, RoutedEventArgs e)
        {
        }
        private void Button_smallTeacher_Click(object sender, RoutedEventArgs e)
        {
        }
        private void Button_smallStudent_Click(object sender, RoutedEventArgs e)
        {
        }
        private void Button_smallAssistant_Click(object sender, RoutedEventArgs e)
        {
        }
        private void Button_largeAssistant_Click(object sender, RoutedEventArgs e)
        {
        }
        private void Button_largeTeacher_Click(object sender, RoutedEventArgs e)
        {
        }
        private void Button_largeStudent_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            HelpMessageWindow messageWindow = new HelpMessageWindow("帮助");
            // Both outcomes of the help dialog fall into empty branches, so closing it has no
            // further effect.
            bool dr = messageWindow.ShowDialog().Value;
            if (dr)
            {
            }
            else
            {
            }
        }
    }
}
