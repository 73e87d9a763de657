/*
 * Teacher class for the small-class role, which orders Init and InitPanel around its factory-made
 * delegate like the other role classes. After base.InitWebJs it calls the delegate's
 * afterInitWebJs hook rather than an InitWebJs of it.
 */
using FenneNex.live;

namespace FenneNex.live {
    public class SmallTeacherLiveClass : MultiTeacherLiveClass {
        SmallTeacherDelegateLiveClass delegateClass;
        public SmallTeacherLiveClass(int serviceType) :base(serviceType) {
            this.delegateClass = LiveClassFactory.createSmallTeacherDelegateClass(this, serviceType);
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
            base.InitWebJs();

            this.delegateClass.afterInitWebJs();
        }
    }
}
