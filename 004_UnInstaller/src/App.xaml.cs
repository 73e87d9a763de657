/*
 * Lets MEF fill the shared UpdateModel, then at startup copies the mode flag and the install
 * folder from the command line into it.
 */
using System.Windows;
using System.ComponentModel.Composition;

namespace UnInstaller
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        [Import]
        UpdateModel updateModel;

        public App()
        {
            MEFContainer.Inject(this);
        }


        private void Application_Startup(object sender, StartupEventArgs e)
        {

            // The temp copy is launched with "ExeDel" and the install folder, which arrive as
            // args[0] and args[1]; a launch without arguments leaves the model as it is.
            if (e.Args.Length > 0)
            {
                updateModel.exeDel = e.Args[0];
                updateModel.installPath = e.Args[1];
                updateModel.InitVisibility = Visibility.Visible;    //初始化下载过程的视图是否显示
                updateModel.ProcessVisibility = System.Windows.Visibility.Hidden;
                updateModel.CompleteVisibility = System.Windows.Visibility.Hidden;
            }
        }
    }
}
