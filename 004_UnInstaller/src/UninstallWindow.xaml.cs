/*
 * Hosts the uninstaller window. After MEF injects the shared UpdateModel and UpdateService, the
 * model becomes the binding source. Loading the window runs the service's relaunch step, and the
 * start button runs its deletion step; the other handlers close, minimise or drag the window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition;

namespace UnInstaller
{
    /// <summary>
    /// Interaction logic for UninstallWindow.xaml
    /// </summary>
    public partial class UninstallWindow : Window
    {
        [Import]
        UpdateService updateService;

        [Import]
        UpdateModel updateModel;

        public UninstallWindow()
        {
            InitializeComponent();
            MEFContainer.Inject(this);
            // DataContext is set after Inject because updateModel is still null before it.
            DataContext = updateModel;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnMin_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != System.Windows.Input.MouseButtonState.Pressed) return;
            UIElement focusedElement = Keyboard.FocusedElement as UIElement;
            // Dragging happens only while the left button is held and not while a TextBox or
            // PasswordBox has focus, so selecting text doesn't move the window.
            if (focusedElement is TextBox || focusedElement is PasswordBox) return;
            System.Windows.Application.Current.MainWindow.DragMove();
        }


        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        //开始卸载
        private void btnStart_Click(object sender, RoutedEventArgs e)
        {
            updateService.StartUninstall();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // On a plain launch this closes the window and starts the temp copy. In ExeDel mode it
            // does nothing, and the user must press start.
            updateService.InitUninstall();

        }
    }
}
