/*
 * Abstract base declaring the hooks that a delegate for a LiveClass must implement: Constructor,
 * Init, studentExitRoom, destroy and preRetryAsync. It keeps the LiveClass passed to its
 * constructor.
 */
using EO.WebBrowser;
using EO.WebBrowser.DOM;
using System.Windows;

namespace FenneNex.live
{
    public abstract class BaseDelegateLiveClass
    {
        /// <summary>
        /// Stays null when the parameterless constructor is used.
        /// </summary>
        private LiveClass baseLiveClass;

        public abstract void Constructor();
        /// <summary>
        /// 初始化webJs,sdk,数据等
        /// </summary>
        public abstract void Init();

        public abstract void studentExitRoom();

        public abstract void destroy(int type = 0);
        public abstract void preRetryAsync(int step);

        public BaseDelegateLiveClass(LiveClass baseLiveClass)
        {
            this.baseLiveClass = baseLiveClass;
        }

        public BaseDelegateLiveClass()
        {
        }
    }
}
