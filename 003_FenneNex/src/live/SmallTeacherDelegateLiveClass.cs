/*
 * Abstract base for delegates of a SmallTeacherLiveClass, declaring Init, preInitPanel,
 * afterInitPanel and afterInitWebJs as hooks; it stores the instance passed to its constructor, or
 * leaves it null when the parameterless constructor is used.
 */
namespace FenneNex.live
{
    public abstract class SmallTeacherDelegateLiveClass
    {
        private SmallTeacherLiveClass baseLiveClass;
        /// <summary>
        /// 初始化webJs,sdk,数据等
        /// </summary>
        public abstract void Init();

        /// <summary>
        /// 初始化界面（显示老师、显示课件、获取白板数据、举手状态、进入房间、播放，等）
        /// 文档、白板layout
        /// </summary>
        public abstract void preInitPanel();
        public abstract void afterInitPanel();
        public abstract void afterInitWebJs();

        public SmallTeacherDelegateLiveClass(SmallTeacherLiveClass baseLiveClass)
        {
            this.baseLiveClass = baseLiveClass;
        }

        public SmallTeacherDelegateLiveClass()
        {
        }
    }
}
