/*
 * Abstract base for delegates of a LargeStudentLiveClass, declaring Init, preInitPanel and
 * afterInitPanel; it stores the instance passed to its constructor, or null when the parameterless
 * one is used.
 */
using Newtonsoft.Json.Linq;
using System.Windows;

namespace FenneNex.live
{
    public abstract class LargeStudentDelegateLiveClass
    {
        private LargeStudentLiveClass baseLiveClass;
        /// <summary>
        /// 初始化webJs,sdk,数据等
        /// </summary>
        public abstract void Init();
        public abstract void preInitPanel();

        public abstract void afterInitPanel();

        public LargeStudentDelegateLiveClass(LargeStudentLiveClass baseLiveClass)
        {
            this.baseLiveClass = baseLiveClass;
        }

        public LargeStudentDelegateLiveClass()
        {
        }
    }
}
