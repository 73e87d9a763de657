namespace FenneNex.live
{
    /// <summary>
    /// 关闭屏幕共享的方式（CloseScreenShare 的参数）
    /// </summary>
    public enum OpScreenShareType
    {
        STUDENTACTIVECLOSE = 0
    }
}
