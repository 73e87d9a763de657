namespace FenneNex.live
{
    /// <summary>
    /// 退出课堂回到课次列表的方式（GotoClassListPage 的参数）
    /// </summary>
    public enum OpLiveType
    {
        NORMAL = 0, CLASSLIST = 1
    }
}
