/*
 * Abstract base for delegates of a CommonLiveClass, declaring initCommonPanelLayout and
 * afterInitWebJs; it keeps the CommonLiveClass passed to its constructor, or null when the
 * parameterless constructor is used.
 */
using EO.WebBrowser;
using Newtonsoft.Json.Linq;
using System.Windows;

namespace FenneNex.live
{
    public abstract class CommonLiveDelegateClass
    {
        private CommonLiveClass commonLiveClass;
        /// <summary>
        /// 初始化面板，根据应用场景调整的面板布局
        /// </summary>
        public abstract void initCommonPanelLayout();
        public abstract void afterInitWebJs();

        public CommonLiveDelegateClass(CommonLiveClass commonLiveClass)
        {
            this.commonLiveClass = commonLiveClass;
        }

        public CommonLiveDelegateClass()
        {
        }
    }
}
