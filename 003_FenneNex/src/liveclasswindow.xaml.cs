/*
 * A WPF page forwards class actions to a LiveClass object that LiveClassFactory builds from the
 * service type and role. The constructor fills the imported config and browser through
 * MEFContainer. Start, CloseClass, OpenSetting, destroy and CloseScreenShare all call
 * currentLiveClass, which is null until Init runs, so Init must come first. Each Init call builds
 * a new LiveClass and replaces the previous one.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using FenneNex.live;
using EO.WebBrowser;
using EO.WebBrowser.Protocol;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using EO.WebBrowser.DOM;

namespace FenneNex
{
    /// <summary>
    /// LiveClassWindow.xaml 的交互逻辑 
    /// </summary>
    public partial class LiveClassWindow : Page
    {
        [Import]
        private AppConfig appConfig { get; set; }

        [Import]
        public EOBrowser eoBrowser { get; set; }

        public LiveClass currentLiveClass;

        public LiveClassWindow()
        {
            InitializeComponent();
            // Imports are filled only after InitializeComponent returns, so appConfig and
            // eoBrowser are unset while the XAML loads.
            MEFContainer.Inject(this);
        }

        /// 开始上课
        public void Start(int level)
        {
            currentLiveClass.StartClass(level);
        }

        public void CloseClass()
        {
            currentLiveClass.CloseClass();
        }

        public void OpenSetting()
        {
            currentLiveClass.OpenSetting();
        }

        public void Init(int serviceType,RoleType roleType, string roomNum, string userId, int schoolId, int classtime, int type, int identity, String zijingRoomId,String hostPin, String guestPin,int schoolLiveFlag,String orgUserName)
        {
                currentLiveClass = LiveClassFactory.createLiveClass(serviceType, roleType);
                // The page's imported config is copied onto the new object before its Init call,
                // which also receives this page.
                currentLiveClass.appConfig = this.appConfig;
                currentLiveClass.Init(this, roleType, roomNum, userId, schoolId, classtime, type, identity, zijingRoomId, hostPin, guestPin, schoolLiveFlag, orgUserName);
        }



        /// <summary>
        /// 直播退出清除
        /// </summary>
        /// <param name="type">0:退出界面 1:真实退出</param>
        public void destroy(int type = 0)
        {
            currentLiveClass.destroy(type);

        }

        public void CloseScreenShare()
        {
            // Always passes 0.
            currentLiveClass.CloseScreenShare(0);
        }






    }
}
