namespace FenneNex.live
{
    /// <summary>
    /// preRetry 的步骤：0-3 重新登录、sdk 重新初始化、重新进入房间；100 以后为网络和设备故障
    /// </summary>
    public enum RetryStatus
    {
        retryLogin = 0, retryLiveLogin = 1, retryCreate = 2, retryLiveError = 3,
        retryNetError = 100, push30 = 104, pushCDN = 105
    }
}
