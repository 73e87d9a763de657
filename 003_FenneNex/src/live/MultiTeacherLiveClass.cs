/*
 * Multi-teacher level that keeps the teacher base's setup and adds the sign-in handlers to the
 * sign window's page, after the base page functions are registered.
 */
using FenneNex.live.liveClass;
using EO.WebBrowser;
using System.Windows.Forms;
using System.Windows.Forms.Integration;

namespace FenneNex.live
{
    public class MultiTeacherLiveClass:TeacherLiveClass
    {

        public MultiTeacherLiveClass(int serviceType)
            : base(serviceType)
        {
           
        }

        public override void Init()
        {
            base.Init();
        }

        public override void InitPanel()
        {
            base.InitPanel();
        }

        public override void InitWebJs()
        {
             base.InitWebJs();           

            //签到：开始时清空上次的结果并请学生签到（学生回答 studentSign，见 ImService），结束时没签到的记为未签到并保存
            signWindow.webViewOuter.RegisterJSExtensionFunction("startSign", delegate(object sender, JSExtInvokeArgs e)
            {
                // Clearing comes before the list refresh and before the request to students, so
                // results from an earlier round do not appear in the new one.
                memberService.clearSignDic();
                memberService.updateSignList();
                iLiveSendMsg("askStudentSign", "", "");
            });
            signWindow.webViewOuter.RegisterJSExtensionFunction("endSign", delegate(object sender, JSExtInvokeArgs e)
            {
                memberService.timeoutSign();
            });
        }


    }
}
