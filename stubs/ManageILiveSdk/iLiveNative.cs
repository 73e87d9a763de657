// Stand-in for the managed half of ManageILiveSdk, the C++/CLI wrapper of the native live video
// SDK (not served by any package registry); its native half, ManageILiveSdk.dll, is built from
// ManageILiveSdk.c. It plays a live service with no devices and no video: it keeps who is logged in
// and which room is joined, and a message goes out only from inside a room. It answers the login,
// room and role calls and each message that went out as the SDK does: with (0, type) to the
// callback the client set in the native half, after the call has returned, on the thread that
// called initSDK. It has no other members: no member-status or IM callback comes from it.
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace ManageILiveSdk
{
    public class iLiveNative
    {
        [DllImport("ManageILiveSdk.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void callSdkPFun(int code, int type);

        /// <summary>The SDK's thread, one a process: initSDK's, where every answer arrives.</summary>
        static SynchronizationContext sdkContext;

        string userId;
        int roomNum;

        public iLiveNative(int mode)
        {
        }

        public void initSDK(int appId, int accountType)
        {
            sdkContext = SynchronizationContext.Current ?? new SynchronizationContext();
        }

        /// <summary>The SDK's answer (0, type): success of the call that has just returned.</summary>
        static void Answer(int type)
        {
            sdkContext.Post(state => callSdkPFun(0, type), null);
        }

        public void release()
        {
            userId = null;
            roomNum = 0;
        }

        public void login(string userId, string userSig, string imUserSig)
        {
            this.userId = userId;
            Answer(23);
        }

        public void loginEx(string userId, string userSig, string imUserSig)
        {
            this.userId = userId;
            Answer(23);
        }

        public void logout()
        {
            userId = null;
        }

        public void createRoom(int roomNum, int definition)
        {
            if (userId != null)
            {
                this.roomNum = roomNum;
                Answer(1);
            }
        }

        public void joinRoom(int roomNum, int type, int definition)
        {
            if (userId != null)
            {
                this.roomNum = roomNum;
                Answer(2);
            }
        }

        public void closeRoom(int type)
        {
            roomNum = 0;
        }

        public void closeLiveClass()
        {
            roomNum = 0;
        }

        /// <summary>0 when the message went out (answered with type 25), 1 when it could not (not in a room).</summary>
        public int SendMsg(string type, string nickName, string msg, string seqIdx, string seqNo, int flag)
        {
            return Sent();
        }

        public int SendMsg(string dstUser, string type, string nickName, string msg, string seqIdx, string seqNo, int flag)
        {
            return Sent();
        }

        int Sent()
        {
            if (roomNum == 0)
                return 1;
            Answer(25);
            return 0;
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
            Answer(3);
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
