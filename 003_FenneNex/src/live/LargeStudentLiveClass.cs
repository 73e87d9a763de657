/*
 * Large-class student classroom that adds a delegate object and three page functions on top of the
 * multi-student base. The constructor creates the delegate once the base constructor has finished.
 * Init runs the base and then the delegate. InitPanel places the base panel setup between the
 * delegate's pre and after hooks. InitWebJs first registers the base handlers, then adds page
 * functions to request the microphone, to cancel that request, and to tell the page whether the
 * user is an assistant.
 */
using FenneNex.live.liveClass;
using EO.WebBrowser;
using EO.WinForm;

namespace FenneNex.live
{
    public class LargeStudentLiveClass:MultiStudentLiveClass
    {
        private LargeStudentDelegateLiveClass delegateClass;
        
        public LargeStudentLiveClass(int serviceType)
            : base(serviceType)
        {
            this.serviceType = serviceType;
            // The delegate is created after the base constructor has run, so anything the base
            // constructor calls cannot use it yet.
            delegateClass = LiveClassFactory.createLargeStudentDelegateClass(this, serviceType);
        }

        public override void Init()
        {           
            base.Init();
            this.delegateClass.Init();
        }

        public override void InitPanel()
        {
            this.delegateClass.preInitPanel();
            base.InitPanel();
            this.delegateClass.afterInitPanel();
        }

        public override void InitWebJs()
        {
            base.InitWebJs();

            
            this.baseWebControl.WebView.RegisterJSExtensionFunction("grabMike", delegate(object sender, JSExtInvokeArgs e)
            {
                // mikestatusInit is set to 1 on every grab request, including in playback, where
                // the request itself is then dropped.
                this.mikeService.mikestatusInit = 1;
                if (classStatus ==0)//回看时无效
                {
                    return;
                }
                // The request goes only to the room teacher and carries this user's nickname as
                // its third argument.
                this.iLiveSendMsg(roomTeacherUserId, "grabMike", selfNickName, "");
            });

            this.baseWebControl.WebView.RegisterJSExtensionFunction("closeMike", delegate(object sender, JSExtInvokeArgs e)
            {
                //回看时无效
                if (classStatus == 0)
                {
                    return;
                }
                this.iLiveSendMsg(roomTeacherUserId,"closeMike", selfNickName, "");
                //取消 如果已上麦 需要下麦  userType 0 ： Guest; 1： User; 2: Admin
                if (userType == LiveClass.UserType.Joiner)
                {
                    // Only a Joiner is demoted to Watcher, with the mic closed and the live role
                    // set to Guest; a Watcher only sends the cancel message.
                    userType = LiveClass.UserType.Watcher;

                    liveService.closeMic();
                    liveService.iLiveChangeRole("Guest");
                    
                }

               
                // The page controls are disabled with 0 for every user who cancels, whether or not
                // that user had been on the mic.
                string js = "window.controlEnableDisable(0);";
               
                EOBrowser.wrapEvalScript(this.baseWebControl.WebView, js);

            });
            #region 大班课角色 助教、学生标识
            this.baseWebControl.WebView.RegisterJSExtensionFunction("initAssistantRole", delegate(object sender, JSExtInvokeArgs e)
            {
                // Only the two large-class roles get an answer; any other roleType leaves the page
                // without a call.
                if(this.roleType==RoleType.largeAssistant)
                {
                    string js = "window.isAssistant(1);";                      
                    EOBrowser.wrapEvalScript(this.baseWebControl.WebView, js);   
                }
                if (this.roleType == RoleType.largeStudent)
                {
                    string js = "window.isAssistant(0);";
                    EOBrowser.wrapEvalScript(this.baseWebControl.WebView, js); 
                }

            });
            #endregion

        }


    }
}
