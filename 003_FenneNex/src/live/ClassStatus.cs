namespace FenneNex.live
{
    /// <summary>
    /// classStatus 的取值：0 未上课，1 上课中，2 开始拉流，7 断线重连（页面重新加载后恢复通话）
    /// </summary>
    public class ClassStatus
    {
        public const int reload = 7;
    }
}
