namespace FenneNex.live
{
    /// <summary>
    /// serviceType 的取值：1 原生 sdk 直播
    /// </summary>
    public class LiveType
    {
        public const int NativeService = 1;
    }

    /// <summary>
    /// 浏览器页面的用途（InitLiveEvent 的 type）
    /// </summary>
    public class BrowserType
    {
        public const int CLASSROOM = 1;
    }

    /// <summary>
    /// 举手（mikeService.mikestatusInit）的状态
    /// </summary>
    public class MikeHostStatus
    {
        public class ClassModule
        {
            public const int Student = 0;
        }
    }
}
