/*
 * Extends LiveClass with layout and page-function steps shared by teachers and students. Each step
 * runs after the base step, through a delegate chosen by serviceType.
 */
namespace FenneNex.live
{
    /// <summary>
    /// 老师和学生共用的布局和页面函数，由 commonDelegate（Tc / Zj）完成
    /// </summary>
    public class CommonLiveClass : LiveClass
    {
        private CommonLiveDelegateClass commonDelegate;

        public CommonLiveClass(int serviceType)
            : base(serviceType)
        {
            // LiveClass.Init calls InitPanel and InitWebJs after construction, so the delegate is
            // set by the time they run.
            commonDelegate = LiveClassFactory.createCommonLiveClass(this, serviceType);
        }

        public override void InitPanel()
        {
            base.InitPanel();
            commonDelegate.initCommonPanelLayout();
        }

        public override void InitWebJs()
        {
            base.InitWebJs();
            commonDelegate.afterInitWebJs();
        }
    }
}
