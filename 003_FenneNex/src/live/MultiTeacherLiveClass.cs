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
        }


    }
}
