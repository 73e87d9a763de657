/*
 * Manages the small-student camera path in both directions: it uploads this client's camera frames
 * as JPEGs to object storage and polls other users' JPEGs into their picture boxes. initWebJs
 * registers the page's openCamera and closeCamera calls, which size and start the local preview
 * and switch on sentImgTimer, whose ticks run sendImage. For each remote user, addTimer pairs an
 * UpdateImgTimer with a PictureBox under that userId, and onOpenAuxVd and onCloseAuxVd enable or
 * disable that timer. Its ticks run updateImage. Timer handlers run off the UI thread, so frame
 * capture and image swaps go through the WPF dispatcher.
 */
using AForge.Video.DirectShow;
using ManageILiveSdk;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Forms;

namespace FenneNex.live
{
    public class SmallStudentVdService {

        /// <summary>
        /// Owner of the panels, the local player, the camera, the room number and the messaging
        /// calls that every method here reads.
        /// </summary>
        private LiveClass liveClass = null;
        /// <summary>
        /// Created once by the openCamera handler at 60 ms with AutoReset, and only toggled after
        /// that, so null means the camera was never opened.
        /// </summary>
        public System.Timers.Timer sentImgTimer;//用于产生获取当前远程图片的线程

        /// <summary>
        /// Filled by addTimer and rekeyed by reAddTimer, and its keys are kept in step with
        /// pictureBoxUserIdDic. Both use Dictionary.Add, so a duplicate userId throws.
        /// </summary>
        public Dictionary<string, UpdateImgTimer> updateImgTimerUserIdDic = new Dictionary<string, UpdateImgTimer>();//键是远程图片的userId ，值是 updateImageTimer
        public Dictionary<string, PictureBox> pictureBoxUserIdDic = new Dictionary<string, PictureBox>();

        public List<UpdateImgTimer> remoteImgUpdateTimers = new List<UpdateImgTimer>();

        /// <summary>
        /// Counts uploads since the last destroy, and each 100th upload triggers an online notice
        /// to the teacher.
        /// </summary>
        private int sendCnt = 0;

        /// <summary>
        /// Busy flag that makes an overlapping sendImage tick return at once, so a second upload
        /// cannot start before the first one ends.
        /// </summary>
        private bool mutex = false;

        public SmallStudentVdService(LiveClass _liveClass)
        {
            liveClass = _liveClass;
            // Points the shared storage endpoint at the configured URL before any upload or
            // download runs.
            OssUtil.endpoint = liveClass.appConfig.OssUrl;
        }


        /// <summary>
        /// Hides every remote panel and stops the upload and download timers, but keeps both
        /// dictionaries, so onOpenAuxVd can later turn the same timers back on. Each key in
        /// updateImgTimerUserIdDic must also be a key in liveClass.panelUserIdDic, or the lookup
        /// throws.
        /// </summary>
        public void destroy() {
            if (sentImgTimer != null) {
                sentImgTimer.Enabled = false;
            }

            sendCnt = 0;

            foreach (string userId in updateImgTimerUserIdDic.Keys) {
                Panel panel = liveClass.panelUserIdDic[userId];
                panel.Visible = false;
                ((VdPanelContainer)panel.Parent).modifyCloseStatus();
                if (updateImgTimerUserIdDic.ContainsKey(userId)) {  //清除timer ,然后 关掉打开 不用清除集合
                    updateImgTimerUserIdDic[userId].Enabled = false;
                }
            }
        }

        public void onOpenAuxVd(string userId)
        {
            // The user's own video is never shown through these remote panels.
            if (userId == this.liveClass.selfUserId) {
                return;
            }

            if (this.liveClass.panelUserIdDic.ContainsKey(userId))
            {
                Panel panel = this.liveClass.panelUserIdDic[userId];
                panel.Visible = true;
                ((VdPanelContainer)panel.Parent).modifyNormalStatus();
                //设置图片
                if (this.updateImgTimerUserIdDic.ContainsKey(userId))
                {
                    this.updateImgTimerUserIdDic[userId].Enabled = true;
                    // Changes the 40 ms interval set in addTimer to 60 ms, the same rate at which
                    // frames are uploaded.
                    this.updateImgTimerUserIdDic[userId].Interval = 60; //救急后的解决方案
                }
                if (this.pictureBoxUserIdDic.ContainsKey(userId))
                {
                    this.pictureBoxUserIdDic[userId].Visible = true;
                }
            }
        }

        public void onCloseAuxVd(string userId)
        {
            if (userId == this.liveClass.selfUserId) {
                return;
            }
            if (this.liveClass.panelUserIdDic.ContainsKey(userId))
            {
                Panel  panel = this.liveClass.panelUserIdDic[userId];
                panel.Visible = false;
                ((VdPanelContainer)panel.Parent).modifyCloseStatus();
                if (updateImgTimerUserIdDic.ContainsKey(userId)) {  //清除timer ,然后 关掉打开 不用清除集合
                    updateImgTimerUserIdDic[userId].Enabled = false;
                }
                
            }
        }

        /// <summary>
        /// Empty; nothing here calls it.
        /// </summary>
        private void addSmallStudent(string userId) {
          
        }

        public void initWebJs() {
            // The page calls this extension function to start the local camera, using the main
            // camera id chosen in deviceService.
            this.liveClass.baseWebControl.WebView.RegisterJSExtensionFunction("openCamera", delegate (object sender, EO.WebBrowser.JSExtInvokeArgs e) {
                //判断是否有摄像头，如果没有打开camera 会提示无摄像头
                this.liveClass.cam = new VideoCaptureDevice("@device:pnp:" + this.liveClass.deviceService.mainCameraId);
                AForge.Video.DirectShow.VideoCapabilities[] caps = this.liveClass.cam.VideoCapabilities;

                // A device that reports no capabilities is treated as absent, and the handler
                // returns before touching the player or the timer.
                if (caps.Length == 0) {
                    return;
                }
                // The camera is stopped and given 100 ms to settle before the player gets it as
                // its source again.
                this.liveClass.cam.Stop();
                System.Threading.Thread.Sleep(100);
                Console.WriteLine(" liveClass.cam.WaitForStop " + System.DateTime.Now);
                //根据摄像头的参数计算出 显示视频内容的大小
                int maxPixel = 480 * 640 * 12;
                int maxIndex = 0;
                for (int i = 0; i < caps.Length; i++) {
                    VideoCapabilities v = caps[i];
                    if (v.FrameSize.Width * v.FrameSize.Height > maxPixel) {
                        maxPixel = v.FrameSize.Width * v.FrameSize.Height;
                        maxIndex = i;
                    }
                };
                VideoCapabilities maxVdCaps = caps[maxIndex];
                double videoActualWidth = maxVdCaps.FrameSize.Width;
                double videoActualHeight = maxVdCaps.FrameSize.Height;
                double videoRatio = videoActualWidth / videoActualHeight;
                int videoShowWidth = this.liveClass.vdPanelWidth;
                int videoShowHeight = this.liveClass.vdPanelHeight;

                // Letterboxes the frame inside the panel. For a 800x600 panel and a 16:9 camera,
                // 600 × 1.78 ≈ 1067 > 800, so the height becomes 800 / 1.78 = 450 and the width
                // stays 800.
                if (this.liveClass.vdPanelHeight * videoRatio > this.liveClass.vdPanelWidth) {
                    videoShowHeight = (int)(this.liveClass.vdPanelWidth / videoRatio);
                }

                if (this.liveClass.vdPanelHeight * videoRatio < this.liveClass.vdPanelWidth) {
                    videoShowWidth = (int)(this.liveClass.vdPanelHeight * videoRatio);
                }

                //播放本地视频小视图  
                this.liveClass.localSmallVideoPlayer.Size = new System.Drawing.Size(videoShowWidth, videoShowHeight); ;
                // The size is then divided by the window scale ratios. The location on the next
                // line uses the unscaled size for centering.
                this.liveClass.localSmallVideoPlayer.Size = new System.Drawing.Size((int)(this.liveClass.localSmallVideoPlayer.Size.Width / LiveClass.WidthRatio), (int)(this.liveClass.localSmallVideoPlayer.Size.Height / LiveClass.HeightRatio)); ;
                this.liveClass.localSmallVideoPlayer.Location = new System.Drawing.Point((this.liveClass.vdPanelWidth - videoShowWidth) / 2, (this.liveClass.vdPanelHeight - videoShowHeight) / 2);
                this.liveClass.localSmallVideoPlayer.VideoSource = this.liveClass.cam;
                // The timer is created and its handler attached only once, so reopening the camera
                // does not add a second sendImage subscription.
                if (sentImgTimer == null) {
                    sentImgTimer = new System.Timers.Timer(60);
                    this.sentImgTimer.Elapsed += new System.Timers.ElapsedEventHandler(sendImage);
                    this.sentImgTimer.AutoReset = true;
                }

            
                this.liveClass.localSmallVideoPlayer.Start();
                this.liveClass.localSmallVideoPlayer.BackColor = System.Drawing.Color.FromArgb(0, 0, 0);
                this.liveClass.localSmallVideoPlayer.Parent.BackColor = System.Drawing.Color.FromArgb(0, 0, 0);
                sentImgTimer.Enabled = true;
                // Tells the room that this student's camera is on, and closeCamera sends the
                // matching close notice.
                this.liveClass.iLiveSendMsg("openSmallStudentCamera", "", "");
             
            });

            this.liveClass.baseWebControl.WebView.RegisterJSExtensionFunction("closeCamera", delegate (object sender, EO.WebBrowser.JSExtInvokeArgs e) {
                this.liveClass.localSmallVideoPlayer.Stop();

                this.liveClass.localSmallVideoPlayer.Parent.BackColor = System.Drawing.Color.FromArgb(204, 204, 204);
                this.liveClass.localSmallVideoPlayer.BackColor = this.liveClass.localSmallVideoPlayer.Parent.BackColor;

                if (sentImgTimer != null) {
                    sentImgTimer.Enabled = false;
                }
                this.liveClass.iLiveSendMsg("closeSmallStudentCamera", "", "");

            });
        }

        /// <summary>
        /// Sends the room the camera state again, based on whether uploads are running. Nothing is
        /// sent if the camera was never opened.
        /// </summary>
        public void refreshSmallStudentCamera() {
            if (sentImgTimer != null) {
                if (this.sentImgTimer.Enabled) {
                    this.liveClass.iLiveSendMsg("openSmallStudentCamera", "", "");
                }

                if (!this.sentImgTimer.Enabled) {
                    this.liveClass.iLiveSendMsg("closeSmallStudentCamera", "", "");
                }
            }
        }




        /// <summary>
        /// Returns the first installed encoder whose MIME type matches exactly, or null if none
        /// does.
        /// </summary>
        private static ImageCodecInfo GetEncoderInfo(String mimeType) {
            int j;
            ImageCodecInfo[] encoders;
            encoders = ImageCodecInfo.GetImageEncoders();
            for (j = 0; j < encoders.Length; ++j) {
                if (encoders[j].MimeType == mimeType)
                    return encoders[j];
            }
            return null;
        }

        public void sendImage(Object source, System.Timers.ElapsedEventArgs e) {
            // Frames are uploaded only while classStatus is 1, and every other status skips the
            // tick.
            if (liveClass.classStatus != 1) {
                return;
            }

            if (!mutex) {
                try {
                    mutex = true; //防止 一个未处理完会有第二个jpg 上传
                    Image img = null;
                    // Invoke blocks until the frame has been taken on the UI thread, so img is set
                    // before the check below. No frame is taken when the player is stopped.
                    System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Threading.ThreadStart(() => {
                        if (liveClass.localSmallVideoPlayer.IsRunning) {
                            img = liveClass.localSmallVideoPlayer.GetCurrentVideoFrame();
                        }
                    })); //解决线程冲突

                    if (img == null) {
                        // The flag is cleared here too, because this early return skips the reset
                        // at the end of the method.
                        mutex = false;
                        return;
                    }

                    if (img != null )
                    {
                        MemoryStream ms = new MemoryStream();
                        img.Save(ms, ImageFormat.Jpeg);//将图像以指定的格式并使用指定的编码器参数保存到指定的流中
                        EncoderParameters myEncoderParameters = new EncoderParameters(2);
                        long[] myValue1 = new long[1] { 50 };
                        // JPEG settings: 16-bit colour depth and quality 50, which keeps each
                        // upload small at one frame every 60 ms.
                        EncoderParameter myEncoderParameter = new EncoderParameter(System.Drawing.Imaging.Encoder.ColorDepth, (byte)16);
                        myEncoderParameters.Param[0] = myEncoderParameter;
                        EncoderParameter myEncoderParameter1 = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality,
                                                                                    myValue1);
                        myEncoderParameters.Param[1] = myEncoderParameter1;
                        ImageCodecInfo myImageCodecInfo = GetEncoderInfo("image/jpeg");
                        MemoryStream stream = new MemoryStream();
                        img.Save(stream, myImageCodecInfo, myEncoderParameters);
                        stream.Seek(0, SeekOrigin.Begin);
                        if (this.liveClass.roleType == RoleType.smallStudent)
                        {
                            
                            // The key is built from the room number and the sender's id, and
                            // updateImage builds the same key from the remote userId. Each upload
                            // overwrites the previous frame.
                            OssUtil.PutObject(string.Format("{0}_{1}_SmallStuent.jpg", this.liveClass.currentRoomNum, this.liveClass.selfUserId), stream);
                            sendCnt++;
                            if (sendCnt % 100 == 0) {//每发送100次通知一次
                                this.liveClass.iLiveSendMsg(this.liveClass.roomTeacherUserId, "SmallStudentOnline", "", "IAmOnline");
                            }
                        }
                        // The copied frame, the encoder parameters and both streams are released
                        // each tick.
                        img.Dispose();
                        myEncoderParameters.Dispose();
                        ms.Dispose();
                        stream.Dispose();
                    }
                }
                catch (Exception) {
                }
                // Exceptions are swallowed, so a failed frame or upload only loses that tick, and
                // the flag is cleared for the next one.
                mutex = false;
            }
        }

        //根据图片刷新显示
        public void updateImage(Object source, System.Timers.ElapsedEventArgs e) {
            // Each remote user has its own timer, and this handler learns which user to fetch from
            // the timer that fired it, through the source argument.
            UpdateImgTimer updateImgTimer = (UpdateImgTimer)source;

            // The flag is kept per timer, so one slow download skips only that user's next ticks.
            // The finally block clears the flag even when the fetch throws.
            if (!updateImgTimer.mutexUpdate) {
                updateImgTimer.mutexUpdate = true;
                try {
                    System.IO.Stream stream = OssUtil.GetObject(string.Format("{0}_{1}_SmallStuent.jpg", this.liveClass.currentRoomNum, updateImgTimer.userId));
                    if (stream != null) {
                        ThreadStart operation = null;
                        Image img;
                        // The decoded image is copied so the fetched stream can be closed now.
                        using (stream)
                        using (Image fetched = System.Drawing.Image.FromStream(stream)) {
                            img = new Bitmap(fetched);
                        }

                        if (img != null) {
                            // The swap runs on the UI thread. It looks up the box at the moment it
                            // runs, and disposes the image it replaces so that bitmaps do not pile
                            // up.
                            if (operation == null) operation = delegate {
                                PictureBox pictureBox = this.pictureBoxUserIdDic[updateImgTimer.userId];
                                Image previous = pictureBox.Image;
                                pictureBox.Image = img;
                                if (previous != null) previous.Dispose();
                            };
                            System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, operation);
                        }
                    }
                }
                finally {
                    updateImgTimer.mutexUpdate = false;
                }
            }
        }

        public void addTimer(string userId, PictureBox pictureBox) {
            // The timer is made with a 40 ms interval and left disabled until onOpenAuxVd turns it
            // on.
            UpdateImgTimer remote = new UpdateImgTimer(40, userId);
            remote.Elapsed += new System.Timers.ElapsedEventHandler(updateImage);
            remote.AutoReset = true;
            remoteImgUpdateTimers.Add(remote);
            updateImgTimerUserIdDic.Add(userId, remote);
            pictureBoxUserIdDic.Add(userId, pictureBox);
        }

        /// <summary>
        /// Moves a remote user's timer and picture box to a new id. preUserId must exist and userId
        /// must not, or the Add or indexer throws. Passing the same id for both also throws.
        /// </summary>
        public void reAddTimer(string preUserId, string userId) {  //只能执行一次 如果发生两次 就没有了
            updateImgTimerUserIdDic.Add(userId, updateImgTimerUserIdDic[preUserId]);
            updateImgTimerUserIdDic.Remove(preUserId);
            // The timer's own userId must change too, because updateImage uses it to build the
            // download key and to find the picture box.
            updateImgTimerUserIdDic[userId].userId = userId;

            pictureBoxUserIdDic.Add(userId, pictureBoxUserIdDic[preUserId]);
            pictureBoxUserIdDic.Remove(preUserId);
        }

        /// <summary>
        /// 自定义计时器继承自 Timer
        /// 注意 Timer 直接赋值不行 假设 t1 赋值给 t2 那么 t1 也会跟着计时器的time出发事件, 尽量避免  它们有同一个切入点
        /// </summary>
        public class UpdateImgTimer : System.Timers.Timer {
            /// <summary>
            /// Per-timer busy flag used by updateImage to skip ticks while a download is still
            /// running.
            /// </summary>
            public bool mutexUpdate;
            public string userId;

            public UpdateImgTimer(double interval ,string userId) {
               this.Interval = interval;
                this.userId = userId;
            }
        }





    }



}
