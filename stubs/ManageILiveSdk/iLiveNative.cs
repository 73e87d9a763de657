// Stand-in for ManageILiveSdk, the C++/CLI wrapper of the native live video SDK (not served by
// any package registry). It plays a live service with no devices and no video: it keeps who is
// logged in and which room is joined, and a message goes out only from inside a room. The native
// callbacks (setSdkCallPFun, setmemStatusCallPFun) are not part of it.
using System;

namespace ManageILiveSdk
{
    public class iLiveNative
    {
        string userId;
        int roomNum;

        public iLiveNative(int mode)
        {
        }

        public void initSDK(int appId, int accountType)
        {
        }

        public void release()
        {
            userId = null;
            roomNum = 0;
        }

        public void login(string userId, string userSig, string imUserSig)
        {
            this.userId = userId;
        }

        public void loginEx(string userId, string userSig, string imUserSig)
        {
            this.userId = userId;
        }

        public void logout()
        {
            userId = null;
        }

        public void createRoom(int roomNum, int definition)
        {
            if (userId != null)
                this.roomNum = roomNum;
        }

        public void joinRoom(int roomNum, int type, int definition)
        {
            if (userId != null)
                this.roomNum = roomNum;
        }

        public void closeRoom(int type)
        {
            roomNum = 0;
        }

        public void closeLiveClass()
        {
            roomNum = 0;
        }

        /// <summary>0 when the message went out, 1 when it could not (not in a room).</summary>
        public int SendMsg(string type, string nickName, string msg, string seqIdx, string seqNo, int flag)
        {
            return roomNum != 0 ? 0 : 1;
        }

        public int SendMsg(string dstUser, string type, string nickName, string msg, string seqIdx, string seqNo, int flag)
        {
            return roomNum != 0 ? 0 : 1;
        }

        /// <summary>The device lists, "id,name#id,name": this machine has none.</summary>
        public string getCameraList()
        {
            return "";
        }

        public string getMicList()
        {
            return "";
        }

        public string getPlayerList()
        {
            return "";
        }

        public string getVesion()
        {
            return typeof(iLiveNative).Assembly.GetName().Version.ToString();
        }

        public void iLiveChangeRole(string role)
        {
        }

        public void initVideo(int type, ValueType[] hwnds, string[] userIds)
        {
        }

        public void modifyVideoUserId(string oldUserId, string newUserId)
        {
        }

        public void setTeacherUserId(string teacherUserId)
        {
        }

        public void openCamera(string name)
        {
        }

        public void closeCamera()
        {
        }

        public void openMic(string name)
        {
        }

        public void closeMic()
        {
        }

        public void openPlayer(string name)
        {
        }

        public void closePlayer()
        {
        }

        public void openScreenShare(IntPtr hwnd)
        {
        }

        public void openScreenShare(int x, int y, int width, int height)
        {
        }

        public void closeScreenShare()
        {
        }

        public void refreshAuxView(IntPtr hwnd)
        {
        }

        public void startDeviceTest()
        {
        }

        public void stopDeviceTest()
        {
        }

        public void mixStream(int appId, int bizId)
        {
        }
    }
}

namespace ManageILiveSDK.Mode
{
    public static class VideoQuality
    {
        public const int Standard = 1;
    }
}
