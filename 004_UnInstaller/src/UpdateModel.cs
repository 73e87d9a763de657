/*
 * Holds the uninstaller's shared state: the launch mode and install folder that App parses from
 * the command line, and the view properties UninstallWindow binds to through its DataContext. App
 * shows the initial view and hides the other two; UpdateService later makes the process view and
 * then the complete view visible. Every view property setter raises PropertyChanged with its own
 * name on each assignment, even when the value is unchanged.
 */
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows;


namespace UnInstaller
{
    /// <summary>
    /// [Export] lets MEFContainer supply this class to the [Import] fields in App, UninstallWindow
    /// and UpdateService. Under MEF's default creation policy they all share one instance from the
    /// static container, which is how values set in App reach the window and the service.
    /// </summary>
    [Export]
    public class UpdateModel : INotifyPropertyChanged
    {

        /// <summary>
        /// 当前版本
        /// </summary>
        public string currentVersion { get; set; }

        /// <summary>
        /// 新安装的版本
        /// </summary>
        public string newVersion { get; set; }

        /// <summary>
        /// 下载地址
        /// </summary>
        public string DownloadUrl { get; set; }

        /// <summary>
        /// 卸载程序（在第二步会判断卸载的启动程序和正常的安装程序）
        /// </summary>
        public string exeDel { get; set; }

        /// <summary>
        /// 安装位置
        /// </summary>
        public string installPath { get; set; }

        /// <summary>
        /// 提醒描述
        /// </summary>
        private string _desc;
        /// <summary>
        /// The event carries the literal name "Desc", which must match the property name or
        /// bindings on it won't refresh.
        /// </summary>
        public string Desc
        {
            get
            {
                return _desc;
            }
            set
            {
                _desc = value;
                // The null test means an assignment made while nothing is subscribed only stores
                // the value.
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("Desc"));
            }
        }


        /// <summary>
        /// 初始化过程可见性
        /// </summary>
        private Visibility _initVisibility;
        /// <summary>
        /// With no command-line arguments App never sets this property, so it keeps the default
        /// Visible, because Visible is the zero value of the Visibility enum.
        /// </summary>
        public Visibility InitVisibility {
            get
            {
                return _initVisibility;
            }
            set {
                _initVisibility = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("InitVisibility"));
            }
        }
        /// <summary>
        /// ProcessVisibility is set on the UI thread in StartUninstall.
        /// </summary>
        public Visibility ProcessVisibility
        {
            get
            {
                return _processVisibility;
            }
            set 
            {
                _processVisibility = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("ProcessVisibility"));
            }
        }
        /// <summary>
        /// Like _completeVisibility, this field starts as Visible (enum value 0) until App hides it
        /// when arguments are given.
        /// </summary>
        private Visibility _processVisibility;

        /// <summary>
        /// CompleteVisibility is set from the worker task in UpdateService.StartUninstall, so
        /// PropertyChanged handlers for it run off the UI thread.
        /// </summary>
        public Visibility CompleteVisibility {
            get { 
                return _completeVisibility;
            }
            set                 
            {
                _completeVisibility = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("CompleteVisibility"));
            }
        }

        private Visibility _completeVisibility;

        /// <summary>
        ///  下载完成百分比
        /// </summary>
        private string _downloadPercent;
        /// <summary>
        /// The value is held as a string, so any formatting such as a percent sign is up to whoever
        /// assigns it.
        /// </summary>
        public string DownloadPercent {
            get {
                return _downloadPercent;
            }
            set {
                _downloadPercent = value;
                if (PropertyChanged != null)
                    PropertyChanged(this,new PropertyChangedEventArgs("DownloadPercent"));
            }
        }
        /// <summary>
        /// 下载速度
        /// </summary>
        private string _downloadSpeed;
        /// <summary>
        /// This is also preformatted text; no unit or range is enforced here.
        /// </summary>
        public string DownloadSpeed {
             get {
                return _downloadSpeed;
            }
            set {
                _downloadSpeed = value;
                if (PropertyChanged != null)
                    PropertyChanged(this,new PropertyChangedEventArgs("DownloadSpeed"));
            }
        }

        /// <summary>
        /// 下载进度
        /// </summary>
        private int _downloadProgressValue;
        /// <summary>
        /// There is no range check, so the setter stores whatever is assigned, and a bound progress
        /// bar's own Minimum and Maximum decide how the value is drawn.
        /// </summary>
        public int DownloadProgressValue {
            get {
                return _downloadProgressValue;
            }
            set
            {
                _downloadProgressValue = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("DownloadProgressValue"));
            }
        }


        /// <summary>
        /// A single event serves every property; subscribers tell changes apart by
        /// PropertyChangedEventArgs.PropertyName.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
