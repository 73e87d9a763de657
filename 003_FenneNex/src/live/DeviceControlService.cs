namespace FenneNex.live
{
    /// <summary>
    /// 视频语音控制服务：设备的打开关闭由 DeviceService 和 liveService 完成，这里只保存课堂
    /// </summary>
    public class DeviceControlService
    {
        private LiveClass liveClass;

        public DeviceControlService(LiveClass liveClass)
        {
            this.liveClass = liveClass;
        }
    }
}
