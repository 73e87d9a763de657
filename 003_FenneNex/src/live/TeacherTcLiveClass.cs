/*
 * Teacher hooks of the live class. Only afterInitWebJs does work: it binds the page functions
 * addAimCamera and openScreenShare to vdSwitchService and registers the whiteboard functions. Init
 * and the panel hooks are empty.
 */
using System.Windows; 
using System.Windows.Controls;
using System.Windows.Controls.Primitives; 
using System.Windows.Threading;
using AForge.Controls;
using AForge.Video.DirectShow;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;  

namespace FenneNex.live
{
    public class TeacherTcLiveClass : TeacherDelegateLiveClass
    {
        private TeacherLiveClass baseLiveClass;

        public TeacherTcLiveClass(TeacherLiveClass baseLiveClass) { this.baseLiveClass = baseLiveClass; }

        public TeacherTcLiveClass() {

        }
        public override void Init()
        {
        }

        //初始化panel之前需要做的工作
        public override void preInitPanel(){
            
        }

        public override void afterInitPanel()
        {

        }


        //注册 js 消息回调
        public override void afterInitWebJs()
        {
            #region 辅助视频画面,老师打开

            // The call is ignored while localSmallVideoPlayer is already running, so repeated
            // clicks open the aux camera once.
            baseLiveClass.baseWebControl.WebView.RegisterJSExtensionFunction("addAimCamera", (object sender, EO.WebBrowser.JSExtInvokeArgs e) =>
            {
                //已经开启了该画面，防止 用户
                if (baseLiveClass.localSmallVideoPlayer.IsRunning)
                {
                    return;
                }
                else
                    this.baseLiveClass.vdSwitchService.openAuxCamera();
            });

            baseLiveClass.baseWebControl.WebView.RegisterJSExtensionFunction("openScreenShare", (object sender, EO.WebBrowser.JSExtInvokeArgs e) =>
            {
                if (baseLiveClass.shareFlag == 0)
                {
                    // shareFlag is set to 1 before sharing opens, so calls while it is 1 do
                    // nothing. preRetryAsync's forced endings close the share when the flag is 1.
                    baseLiveClass.shareFlag = 1;
                    this.baseLiveClass.vdSwitchService.openScreenShare();

                }
            });
            //注册js对上课白板的操作
            this.baseLiveClass.vdSwitchService.initPptWebJs();
            #endregion
        }

    }

}
