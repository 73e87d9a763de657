/*
 * Abstract base for delegates of a TeacherLiveClass, declaring Init, preInitPanel, afterInitPanel
 * and afterInitWebJs; it stores the instance passed to its constructor, or leaves it null when the
 * parameterless one is used.
 */
using EO.WebBrowser;
using Newtonsoft.Json.Linq;
using System.Windows;

namespace FenneNex.live
{
    public abstract class TeacherDelegateLiveClass
    {
        private TeacherLiveClass baseLiveClass;
        /// <summary>
        /// 初始化webJs,sdk,数据等
        /// </summary>
        public abstract void Init();

        public abstract void preInitPanel();
        public abstract void afterInitPanel();
        public abstract void afterInitWebJs();

        public TeacherDelegateLiveClass(TeacherLiveClass baseLiveClass)
        {
            this.baseLiveClass = baseLiveClass;
        }

        public TeacherDelegateLiveClass()
        {
        }
    }
}
