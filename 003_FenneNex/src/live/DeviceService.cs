/*
 * Enumerates the machine's cameras, microphones and players, fills the setting window's device
 * lists and records which device of each kind is selected. Cameras come from DirectShow's video
 * input category. Microphones and players come from liveService as '#'-separated 'id,name'
 * strings. The main camera is chosen first. The auxiliary camera is then chosen from the other
 * plug-and-play devices, so the second camera loop depends on the mainCameraId set by the first.
 * reInit runs the whole pass after clearing the window, initDevice runs only the camera part, and
 * initSdkDevice runs only the audio part and can end a device test.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using AForge.Video.DirectShow;
using AForge.Controls;
using AForge.Video;

namespace FenneNex.live
{
    public class DeviceService
    {
        /// <summary>
        /// Owning live session; it supplies the role, the setting window and the liveService that
        /// the methods here read from.
        /// </summary>
        private LiveClass liveClass;

        /// <summary>
        /// The main camera id is stored without its moniker prefix, while aimCameraId holds the
        /// full trimmed moniker, so the two ids are not in the same format.
        /// </summary>
        public String mainCameraId;
        public String aimCameraId;
        /// <summary>
        /// These ids come from the first field of a liveService list entry. An empty value means
        /// nothing is chosen yet, and that is what lets the first listed entry become the selected
        /// one.
        /// </summary>
        public String micId;
        public String playerId;

        // 设备启用状态 0 -未启动 1- 启动ing
        public int status = 0;

        /// <summary>
        /// Result of the last DirectShow enumeration: null until the first reInit or initDevice
        /// call, and replaced on each later one.
        /// </summary>
        public FilterInfoCollection useWebcams = null;

        public DeviceService(LiveClass _liveClass)
        {
            this.liveClass = _liveClass;
            this.mainCameraId = "";
            this.aimCameraId = "";
            this.micId = "";
            this.playerId = "";
            this.status = 0;
            // With the native service type the devices count as already started, so status begins
            // at 1. initSdkDevice also sets it to 1.
            if (this.liveClass.serviceType == LiveType.NativeService)
            {
                this.status = 1;
            }
        }

        //重新初始化设备
        public void reInit()
        {
            // The window is cleared first so that repeated calls do not add the same devices on
            // top of the old ones. initDevice skips this step.
            this.liveClass.settingWindow.clear();
            useWebcams = new FilterInfoCollection(FilterCategory.VideoInputDevice);
            if (useWebcams.Count > 0)
            {
                bool isSelect = false;
                bool isFindMain = false;
                for (int i = 0; i < useWebcams.Count; i++)
                {
                    // The id shown in the window drops the '@device:pnp:' or '@device:sw:' prefix.
                    // The check below still tests the full moniker for the pnp prefix.
                    string tmpVideoInput = useWebcams[i].MonikerString.Replace("@device:pnp:", "");
                    tmpVideoInput = tmpVideoInput.Replace("@device:sw:", "").Trim();

                    // Once the main camera is found, later devices are listed unselected, so only
                    // one entry is marked. Software devices that come before the first pnp device
                    // are also listed unselected.
                    if (isFindMain)
                    {
                        isSelect = false;
                    }
                    if (useWebcams[i].MonikerString.StartsWith("@device:pnp:") && !isFindMain)
                    {
                        isSelect = true;
                        this.mainCameraId = tmpVideoInput;
                        isFindMain = true;
                    }
                    // For these student roles this branch runs on every device. Each entry is
                    // passed as selected, and mainCameraId is overwritten on each pass, so it ends
                    // as the id of the last device in the list.
                    if (this.liveClass.roleType == RoleType.smallStudent || this.liveClass.roleType == RoleType.otoStudent)
                    {
                        this.mainCameraId = tmpVideoInput;
                        isSelect = true;
                    }
                    this.liveClass.settingWindow.addMainDeviceItem(useWebcams[i].Name, tmpVideoInput, isSelect);

                }

                //辅路摄像头
                isFindMain = false;
                // The second pass picks the first pnp device whose moniker does not contain the
                // main camera id. For example, with pnp cameras A then B and A as main, B becomes
                // aimCameraId and is the only selected aux entry.
                isSelect = false;
                for (int i = 0; i < useWebcams.Count; i++)
                {
                    string tmpVideoInput = useWebcams[i].MonikerString.Trim();
                    if (isFindMain)
                    {
                        isSelect = false;
                    }

                    if (!useWebcams[i].MonikerString.Contains(this.mainCameraId) && useWebcams[i].MonikerString.StartsWith("@device:pnp:") && !isFindMain)
                    {
                        this.aimCameraId = tmpVideoInput;
                        isSelect = true;
                        isFindMain = true;
                    }
                    this.liveClass.settingWindow.addAuxDeviceItem(useWebcams[i].Name, tmpVideoInput, isSelect);

                }

            }
            //mic
            string micRetString = this.liveClass.liveService.getMicList();
            // Each '#' chunk must split into exactly two comma parts, the id and then the display
            // name. Empty chunks, and names that themselves contain a comma, are skipped.
            string[] micArr = micRetString.Split('#');
            for (int i = 0; i < micArr.Length; i++)
            {
                string micItem = micArr[i];
                string[] micInfo = micItem.Split(',');
                if (micInfo.Length == 2)
                {
                    // Only the first valid entry is selected, and only while micId is still empty.
                    // On a later call with micId already set, every entry is listed unselected and
                    // the stored id stays as it is.
                    if (this.liveClass.deviceService.micId == "")
                    {
                        this.liveClass.deviceService.micId = micInfo[0];
                        this.liveClass.settingWindow.addMicItem(micInfo[1], micInfo[0], true);
                    }
                    else
                    {
                        this.liveClass.settingWindow.addMicItem(micInfo[1], micInfo[0], false);
                    }
                }
            }

            // player list
            string playerRetString = this.liveClass.liveService.getPlayerList();
            string[] playerArr = playerRetString.Split('#');
            for (int i = 0; i < playerArr.Length; i++)
            {
                string playerItem = playerArr[i];
                string[] playerInfo = playerItem.Split(',');
                if (playerInfo.Length == 2)
                {
                    // Same first-entry rule as for microphones, keyed on playerId.
                    if (this.liveClass.deviceService.playerId == "")
                    {
                        this.liveClass.deviceService.playerId = playerInfo[0];
                        this.liveClass.settingWindow.addPlayerItem(playerInfo[1], playerInfo[0], true);
                    }
                    else
                    {
                        this.liveClass.settingWindow.addPlayerItem(playerInfo[1], playerInfo[0], false);
                    }
                }
            }
        }

        //获取本地设备列表
        public void initDevice() {
            // Uses the same camera selection as reInit, but does not clear the window first and
            // does not touch the audio lists.
            useWebcams = new FilterInfoCollection(FilterCategory.VideoInputDevice);
            if (useWebcams.Count > 0)
            {
                bool isSelect = false;
                bool isFindMain = false;
                for (int i = 0; i < useWebcams.Count; i++)
                {
                    string tmpVideoInput = useWebcams[i].MonikerString.Replace("@device:pnp:", "");
                    tmpVideoInput = tmpVideoInput.Replace("@device:sw:", "").Trim();

                    if (isFindMain)
                    {
                        isSelect = false;
                    }
                    if (useWebcams[i].MonikerString.StartsWith("@device:pnp:") && !isFindMain)
                    {
                        isSelect = true;
                        this.mainCameraId = tmpVideoInput;
                        isFindMain = true;
                    }
                    if (this.liveClass.roleType == RoleType.smallStudent || this.liveClass.roleType == RoleType.otoStudent)
                    {
                        this.mainCameraId = tmpVideoInput;
                        isSelect = true;
                    }
                    this.liveClass.settingWindow.addMainDeviceItem(useWebcams[i].Name, tmpVideoInput, isSelect);

                }

                //辅路摄像头
                isFindMain = false;
                isSelect = false;
                for (int i = 0; i < useWebcams.Count; i++)
                {
                    string tmpVideoInput = useWebcams[i].MonikerString.Trim();
                    if (isFindMain)
                    {
                        isSelect = false;
                    }

                    if (!useWebcams[i].MonikerString.Contains(this.mainCameraId) && useWebcams[i].MonikerString.StartsWith("@device:pnp:") && !isFindMain)
                    {
                        this.aimCameraId = tmpVideoInput;
                        isSelect = true;
                        isFindMain = true;
                    }
                    this.liveClass.settingWindow.addAuxDeviceItem(useWebcams[i].Name, tmpVideoInput, isSelect);

                }

            }
        }
    
        // 通过sdk来初始化信息
        //type=1 sdk调用阶段主播检查画面和音频
        //type=2 sdk调用准备开课阶段
        public void initSdkDevice(int type=1)
        {
            // Devices are marked as started before listing. Cameras are not enumerated here, so
            // mainCameraId and aimCameraId keep whatever earlier calls set. With type 1 the method
            // ends by calling liveService.stopDeviceTest; with any other value no test is stopped
            // here.
            this.status = 1;
            // 获取麦克风列表
            string micRetString = this.liveClass.liveService.getMicList();
            string[] micArr = micRetString.Split('#');
            for (int i = 0; i < micArr.Length; i++)
            {
                string micItem = micArr[i];
                string[] micInfo = micItem.Split(',');
                // Entries that do not split into exactly an id and a name are ignored, as in
                // reInit.
                if (micInfo.Length==2)
                {
                    if(this.liveClass.deviceService.micId==""){
                        this.liveClass.deviceService.micId = micInfo[0];
                        this.liveClass.settingWindow.addMicItem(micInfo[1],micInfo[0],true);
                    }else{
                        this.liveClass.settingWindow.addMicItem(micInfo[1], micInfo[0], false);
                    }
                }
            }

            // player list
            string playerRetString = this.liveClass.liveService.getPlayerList();
            string[] playerArr = playerRetString.Split('#');
            for (int i = 0; i < playerArr.Length; i++)
            {
                string playerItem = playerArr[i];
                string[] playerInfo = playerItem.Split(',');
                if (playerInfo.Length == 2)
                {
                    if (this.liveClass.deviceService.playerId == "")
                    {
                        this.liveClass.deviceService.playerId = playerInfo[0];
                        this.liveClass.settingWindow.addPlayerItem(playerInfo[1], playerInfo[0], true);
                    }
                    else
                    {
                        this.liveClass.settingWindow.addPlayerItem(playerInfo[1], playerInfo[0], false);
                    }
                }
            }

            //退出设备前的检查
            if (type == 1)
            {
                //退出设备检查
                this.liveClass.liveService.stopDeviceTest();
            }

        }
    }
}
