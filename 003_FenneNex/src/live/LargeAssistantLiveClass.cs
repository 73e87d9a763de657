/*
 * Assistant version of the large-class student classroom. It adds no behaviour of its own: each
 * lifecycle override calls LargeStudentLiveClass, so the assistant gets the same page, mic
 * handling and role flag as a student.
 */
using FenneNex.live.liveClass;
using EO.WebBrowser;
using EO.WinForm;

namespace FenneNex.live
{
    public class LargeAssistantLiveClass:LargeStudentLiveClass
    {
       
        
        public LargeAssistantLiveClass(int serviceType)
            : base(serviceType)
        {
            this.serviceType = serviceType;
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
