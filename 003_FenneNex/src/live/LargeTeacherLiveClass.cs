/*
 * Large-class teacher classroom built on the multi-teacher base, plus a delegate object created
 * after the base constructor has run. Init runs the base and then the delegate. InitPanel places
 * the base panel setup between the delegate's pre and after hooks. InitWebJs registers handlers on
 * the microphone window's page; these send mic control messages to the room and record the open or
 * disabled state in mikeStatus.
 */
using FenneNex.live.liveClass;
using EO.WebBrowser;
using EO.WinForm;
using System;
using System.Windows.Forms;


namespace FenneNex.live
{
    public class LargeTeacherLiveClass:MultiTeacherLiveClass
    {
        private LargeTeacherDelegateLiveClass delegateClass;

        public LargeTeacherLiveClass(int serviceType)
            : base(serviceType)
        {
            this.serviceType = serviceType;
            delegateClass = LiveClassFactory.createLargeTeacherDelegateClass(this, serviceType);
        }

        public override void Init()
        {            
            base.Init();
            delegateClass.Init();
        }

        public override void InitPanel()
        {           
            delegateClass.preInitPanel();

            base.InitPanel();

            delegateClass.afterInitPanel();
        }

        public override void InitWebJs()
        {
            base.InitWebJs();

            //开启麦克
            mikeWindow.webViewOuter.RegisterJSExtensionFunction("openMike", delegate(object sender, JSExtInvokeArgs e)
            {
                // The message is sent first and mikeStatus is then set to 0; disableMike below
                // sets it to 1 in the same order.
                iLiveSendMsg("openMike", "", "");
                this.mikeStatus = 0;
            });   
            #region 举手的返回
            mikeWindow.webViewOuter.RegisterJSExtensionFunction("clearAllMike", delegate(object sender, JSExtInvokeArgs e)
            {
                iLiveSendMsg("clearAllMike", "", "");
                
            });   
            mikeWindow.webViewOuter.RegisterJSExtensionFunction("disableMike", delegate(object sender, JSExtInvokeArgs e)
            {
                iLiveSendMsg("disableMike", "", "");
                mikeStatus = 1;
            });   
            //清除个人的举手状态
            mikeWindow.webViewOuter.RegisterJSExtensionFunction("clearMike", delegate(object sender, JSExtInvokeArgs e)
            {
                // The nickname comes from the page's first argument; if that argument is not a
                // string, the as cast gives null and null is passed on as the target.
                String nickName = (e.Arguments[0] as string);
                // This four-argument form sends to one user, unlike the three-argument room
                // messages above; selectMike below works the same way.
                iLiveSendMsg(nickName,"clearMike", "", "");
            });
            mikeWindow.webViewOuter.RegisterJSExtensionFunction("selectMike", delegate(object sender, JSExtInvokeArgs e)
            {
                String nickName = (e.Arguments[0] as string);
                iLiveSendMsg(nickName, "selectMike", "", "");
            });
            #endregion
        }
    }
}
