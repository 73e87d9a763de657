/*
 * Declares the video-service contract as an abstract class whose virtual members all default to
 * doing nothing, with each string getter returning "", so a subclass overrides only what its
 * backend supports and callers may invoke any member on any implementation. The one non-virtual
 * member, initVideo with IntPtr handles, copies them into a ValueType array and passes them to the
 * virtual initVideo, so subclasses implement only that form and never receive a null id list.
 */
using System;

namespace FenneNex.live
{
    /// <summary>
    /// 视频服务接口：Tc 由原生 sdk 实现（TecentLiveService），Zj 的视频在页面里（ZjLiveService），
    /// 未实现的操作什么也不做
    /// </summary>
    public abstract class LiveService
    {
        public virtual void initSDK(int appid, int accountType) { }
        public virtual void release() { }
        public virtual void login(string userId, string userSig, string imuserSig) { }
        public virtual void loginEx(string userId, string userSig, string imuserSig) { }
        public virtual void logout() { }
        public virtual void createRoom(int roomNum) { }
        public virtual void joinRoom(int roomNum, int type) { }
        public virtual void closeRoom(int type) { }
        public virtual void closeLiveClass() { }
        public virtual void iLiveChangeRole(string szControlRole) { }
        public virtual void setTeacherUserId(string TeacherUserId) { }
        public virtual void initVideo(int type, ValueType[] hwnds, string[] userIds) { }
        public virtual void modifyVideoUserId(string oldUserId, string newUserId) { }
        public virtual void refreshAuxView(IntPtr hwnd) { }
        public virtual void mixStream(int zbappId, int bizId) { }
        /// <summary>
        /// When a backend does not override them, the device and version getters give an empty
        /// string rather than null.
        /// </summary>
        public virtual string getCameraList() { return ""; }
        public virtual string getMicList() { return ""; }
        public virtual string getPlayerList() { return ""; }
        public virtual string getVesion() { return ""; }
        public virtual void openCamera(string name) { }
        public virtual void closeCamera() { }
        public virtual void openMic(string name) { }
        public virtual void closeMic() { }
        public virtual void openPlayer(string name) { }
        public virtual void closePlayer() { }
        public virtual void startDeviceTest() { }
        public virtual void stopDeviceTest() { }
        public virtual void openScreenShare(IntPtr hwnd) { }
        public virtual void openScreenShare(int x, int y, int top, int bottom) { }
        public virtual void closeScreenShare(int exitRoom = 0) { }
        /// <summary>
        /// This overload has no recipient; ZjLiveService forwards it to the five-argument overload
        /// with "ALL" as the recipient.
        /// </summary>
        public virtual void SendMsg(string type, string nickName, string msg, string seqIdx) { }
        public virtual void SendMsg(string dstUser, string type, string nickName, string msg, string seqIdx) { }

        /// <summary>
        /// 画面句柄按顺序对应 userIds（没有时为空）
        /// </summary>
        public void initVideo(int type, IntPtr[] hwnds, string[] userIds = null)
        {
            // The copy is needed because IntPtr is a value type, so an IntPtr[] does not convert
            // to ValueType[] by array covariance; each element is boxed here. A null hwnds throws
            // at its Length.
            ValueType[] handles = new ValueType[hwnds.Length];
            for (int i = 0; i < hwnds.Length; i++)
            {
                handles[i] = hwnds[i];
            }
            // Because handles is typed ValueType[], this call binds to the virtual overload, not
            // back to this method; e.g. two handles and no ids arrive there as a two-element array
            // and an empty id array.
            initVideo(type, handles, userIds ?? new string[0]);
        }
    }
}
