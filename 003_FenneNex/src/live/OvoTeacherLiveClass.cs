/*
 * Teacher counterpart of OvoStudentLiveClass, with the same Init and InitPanel order around its
 * delegate. Its InitWebJs leaves the delegate out and instead calls initWebJs on
 * ovoAuxSmallVdService, when that is set, before the base step.
 */
namespace FenneNex.live
{
   public class OvoTeacherLiveClass : TeacherLiveClass {
        OvoTeacherDelegateLiveClass delegateClass;
        public OvoTeacherLiveClass(int serviceType) :base(serviceType) {
            this.delegateClass = LiveClassFactory.createOvoTeacherDelegateClass(this, serviceType);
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
            if (this.ovoAuxSmallVdService != null)
            {
                this.ovoAuxSmallVdService.initWebJs();
            }
            base.InitWebJs();
        }
    }
}
