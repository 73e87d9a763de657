/*
 * Code-behind for the classroom title bar. It gets its services and model by MEF injection in the
 * constructor and binds the page to the model. Button handlers forward navigation, class start and
 * close, and settings to MainService, and the minimize button minimizes the application's main
 * window.
 */
using System.Windows;
using System.Windows.Controls;

namespace FenneNex
{
    /// <summary>
    /// ClassRoomTitleBar.xaml 的交互逻辑
    /// </summary>
    public partial class ClassRoomTitleBar : System.Windows.Controls.Page
    {
        [System.ComponentModel.Composition.Import]
        private MainService mainService { get; set; }

        [System.ComponentModel.Composition.Import]
        private ClassRoomModel classRoomModel { get; set; }

        [System.ComponentModel.Composition.Import]
        private ClassRoomService classRoomService { get; set; }
        public ClassRoomTitleBar()
        {
            InitializeComponent();

            // Imports stay null until injection runs, so this must come before DataContext is
            // assigned.
            MEFContainer.Inject(this);

            this.DataContext = this.classRoomModel;

        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // The enum value is cast because GotoClassListPage takes an int.
            this.mainService.GotoClassListPage((int)live.OpLiveType.NORMAL);
        }

        private void btnMin_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.MainWindow.WindowState = WindowState.Minimized;
        }

        private void btnCloseClass_Click(object sender, RoutedEventArgs e)
        {
           
            this.mainService.CloseClass();
        }

        private void btnStartClass_Click(object sender, RoutedEventArgs e)
        {
            // After starting, the buttons are flipped locally, matching what setClassStatus(1)
            // would set.
            this.mainService.StartClass(0);
            this.classRoomModel.startClassVisib = "Hidden";
            this.classRoomModel.endClassVisib = "Visible";
        }

        private void btnSetting_Click(object sender, RoutedEventArgs e)
        {
            this.mainService.OpenSetting();
        }

       
    }
}
