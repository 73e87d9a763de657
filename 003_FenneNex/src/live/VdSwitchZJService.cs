/*
 * Holds one flag, otoAuxStatus, which the page sets through the JS function that initWebJs
 * registers and which restoreVd clears; initWebJs needs liveClass.baseWebControl and its WebView
 * to exist when it is called.
 */
namespace FenneNex.live
{
    /// <summary>
    /// 紫晶云视频的画面切换：一对一课堂的辅助画面是否打开，页面重新加载时据此恢复（reloadFlag）
    /// </summary>
    public class VdSwitchZJService
    {
        private LiveClass liveClass;
        public bool otoAuxStatus = false;

        public VdSwitchZJService(LiveClass liveClass)
        {
            this.liveClass = liveClass;
        }

        /// <summary>
        /// 页面打开（1）或关闭（0）一对一辅助画面时通知
        /// </summary>
        public void initWebJs()
        {
            liveClass.baseWebControl.WebView.RegisterJSExtensionFunction("otoAuxStatus", (sender, e) =>
            {
                // Only an argument equal to 1 gives true; a value that Convert cannot turn into an
                // int throws inside the callback.
                otoAuxStatus = System.Convert.ToInt32(e.Arguments[0]) == 1;
            });
        }

        /// <summary>
        /// 老师切换主画面（课件、辅助摄像头、屏幕共享）前，辅助画面回到原处
        /// </summary>
        public void restoreVd()
        {
            otoAuxStatus = false;
        }
    }
}
