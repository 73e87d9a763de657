/*
 * Student class for the small-class roles, built the same way as OvoStudentLiveClass around a
 * delegate from the factory. Its InitWebJs first hands the lesson summary window's web view to
 * lessonSummaryService and makes the IM window's view current, then runs the base and delegate
 * steps.
 */
using EO.WebBrowser;

namespace FenneNex.live {
    public class SmallStudentLiveClass : MultiStudentLiveClass {
        private SmallStudentDelegateLiveClass delegateClass;
        public SmallStudentLiveClass(int serviceType) : base(serviceType) {
            base.serviceType = serviceType;
            this.delegateClass = LiveClassFactory.createSmallStudentDelegateClass(this, serviceType);

        }
        public override void Init() {
            base.Init();
            this.delegateClass.Init();

        }
        public override void InitPanel() {
            this.delegateClass.preInitPanel();
            base.InitPanel();
            this.delegateClass.afterInitPanel();

        }

        public override void InitWebJs() {
            lessonSummaryService.setLessonSummaryWebView(lessonSummaryWindow.webViewOuter);
            this.currentImWebView = imWindow.webViewOuter;

            base.InitWebJs();
            this.delegateClass.InitWebJs();
        }
    }

    /// <summary>
    /// The factory returns this for smallAssistant. Every override only calls base, so it acts as
    /// SmallStudentLiveClass, delegate included.
    /// </summary>
    class SmallAssistantLiveClass : SmallStudentLiveClass {
        public SmallAssistantLiveClass(int serviceType) : base(serviceType) {
        }
        public override void Init() {
            base.Init();

        }
        public override void InitPanel() {
            base.InitPanel();
        }

        public override void InitWebJs() {
            base.InitWebJs();
        }
    }
}
