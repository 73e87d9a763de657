/*
 * Wraps the student live class with a delegate that the constructor picks from serviceType. Init
 * and InitWebJs run the base step before the delegate's step. InitPanel places the base panel
 * setup between the delegate's preInitPanel and afterInitPanel hooks.
 */
namespace FenneNex.live {
    public class OvoStudentLiveClass : StudentLiveClass {
        private OvoStudentDelegateLiveClass delegateClass;
        public OvoStudentLiveClass(int serviceType) : base(serviceType) {
            base.serviceType = serviceType;           
            this.delegateClass = LiveClassFactory.createOvoStudentDelegateClass(this, serviceType);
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
            this.delegateClass.InitWebJs();
        }
    }
}
