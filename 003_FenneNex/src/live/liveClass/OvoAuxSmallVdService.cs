/*
 * Exchanges camera images between the two sides of a one-to-one class through OssUtil object
 * storage. initWebJs registers openCamera and closeCamera for the embedded page and creates the
 * receive timer. openCamera starts the local camera and a 60 ms timer whose sendImage takes each
 * frame on the UI thread, re-encodes it as JPEG and uploads it under a name built from the room
 * number and role. updateImage, driven by the receive timer between onOpenAuxVd and onCloseAuxVd,
 * downloads the other role's image into ovoRemotePictureBox. Two bool flags make each timer skip a
 * tick while its previous run is still busy.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
using FenneNex.live.liveClass;
using AForge.Video.DirectShow;
using EO.WebBrowser;
using System.Windows.Forms;

namespace FenneNex.live.liveClass
{
    public class OvoAuxSmallVdService
    {
        private LiveClass liveClass = null;
        public System.Timers.Timer sentImgTimer;
        public System.Timers.Timer remoteImgUpdateTimer;
        /// <summary>
        /// Set while sendImage runs so that an overlapping tick returns without work. System.Timers
        /// callbacks run on pool threads and can overlap when one takes longer than the interval.
        /// </summary>
        private bool mutex = false;
        /// <summary>
        /// Same guard for updateImage.
        /// </summary>
        private bool mutexUpdate = false;
        public OvoAuxSmallVdService(LiveClass _liveClass)
        {
            liveClass = _liveClass;

            // OssUtil.endpoint is static, so constructing this service sets the storage endpoint
            // for every OssUtil caller.
            OssUtil.endpoint = liveClass.appConfig.OssUrl;
        }

        /// <summary>
        /// Only disables timers that exist. The null checks let it run before initWebJs or
        /// openCamera have created them. The timers are not disposed and can be enabled again.
        /// </summary>
        public void destroy()
        {
            if (sentImgTimer != null)
            {
                sentImgTimer.Enabled = false;
            }

            if (remoteImgUpdateTimer != null)
            {
                remoteImgUpdateTimer.Enabled = false;
            }
        }

        /// <summary>
        /// initWebJs must run first, because remoteImgUpdateTimer is created there. A one-to-one
        /// teacher shows the student's aux panel and every other role shows the teacher's. The
        /// receive timer then runs at 60 ms rather than the 40 ms it was created with.
        /// </summary>
        public void onOpenAuxVd()
        {
            Panel vdPanel = null;
            if (liveClass.roleType == RoleType.otoTeacher)
            {
                vdPanel = liveClass.panelUserIdDic["student_auxVd"];    
            }
            else
            {
                vdPanel = liveClass.panelUserIdDic["teacher_auxVd"];
            }
         
            vdPanel.Visible = true;
            ((VdPanelContainer)vdPanel.Parent).modifyNormalStatus();
            remoteImgUpdateTimer.Enabled = true;
            remoteImgUpdateTimer.Interval = 60;
            liveClass.ovoRemotePictureBox.Visible = true;
        }

        public void onCloseAuxVd()
        {
            // Fetching stops before the panel is hidden. ovoRemotePictureBox stays visible with
            // its last image.
            remoteImgUpdateTimer.Enabled = false;

            Panel vdPanel = null;
            if (liveClass.roleType == RoleType.otoTeacher)
            {
                vdPanel = liveClass.panelUserIdDic["student_auxVd"];
            }
            else
            {
                vdPanel = liveClass.panelUserIdDic["teacher_auxVd"];
            }
            vdPanel.Visible = false;
            ((VdPanelContainer)vdPanel.Parent).modifyCloseStatus();
        }


        /// <summary>
        /// Must run once before onOpenAuxVd or onCloseAuxVd. The two functions it registers become
        /// callable from script in baseWebControl's page.
        /// </summary>
        public void initWebJs()
        {

            liveClass.baseWebControl.WebView.RegisterJSExtensionFunction(
             "openCamera",
            (object sender, JSExtInvokeArgs e) =>
            {

                #region 调用摄像头
                liveClass.cam = new VideoCaptureDevice(liveClass.deviceService.aimCameraId);

                VideoCapabilities[] videoCapabilities = liveClass.cam.VideoCapabilities;

                //获取分辨率
                int size = 3686400;
                // The loop keeps the capability with the largest area above the starting size. If
                // none exceeds it, capabilityIndex stays 0 and the first listed capability is
                // used; an empty list makes the indexing below throw.
                int capabilityIndex = 0;
                for (int i = 0; i < videoCapabilities.Length; i++)
                {
                    VideoCapabilities videoCapability = videoCapabilities[i];
                    if (videoCapability.FrameSize.Width * videoCapability.FrameSize.Height > size)
                    {
                        size = videoCapability.FrameSize.Width * videoCapability.FrameSize.Height;
                        capabilityIndex = i;
                    }
                }
                double frameWidth = videoCapabilities[capabilityIndex].FrameSize.Width;
                double frameHeight = videoCapabilities[capabilityIndex].FrameSize.Height;
                // Fits the frame's aspect ratio inside the panel. Example: a 400×300 panel and a
                // 1280×720 frame give ratio 1.777; 300 × 1.777 = 533 > 400, so height becomes 400
                // / 1.777 = 225. A 640×480 frame gives 300 × 1.333 = 400, so neither branch
                // changes 400×300.
                double ratio = frameWidth / frameHeight;
                int width = liveClass.vdPanelWidth;
                int height = liveClass.vdPanelHeight;
                if (liveClass.vdPanelHeight * ratio > liveClass.vdPanelWidth)
                {
                    height = (int)(liveClass.vdPanelWidth / ratio);
                }
                if (liveClass.vdPanelHeight * ratio < liveClass.vdPanelWidth)
                {
                    width = (int)(liveClass.vdPanelHeight * ratio);
                }

                liveClass.localSmallVideoPlayer.Size = new System.Drawing.Size(width, height);

                // The fitted size is scaled by LiveClass.WidthRatio and HeightRatio, but the
                // centring below uses the unscaled width and height. In the 400×225 example the
                // location is ((400−400)/2, (300−225)/2) = (0, 37).
                liveClass.localSmallVideoPlayer.Size = new System.Drawing.Size((int)(liveClass.localSmallVideoPlayer.Size.Width / LiveClass.WidthRatio), (int)(liveClass.localSmallVideoPlayer.Size.Height / LiveClass.HeightRatio));
                liveClass.localSmallVideoPlayer.Location = new System.Drawing.Point((liveClass.vdPanelWidth - width) / 2, (liveClass.vdPanelHeight - height) / 2);

                liveClass.localSmallVideoPlayer.VideoSource = liveClass.cam;

                // The send timer is created on the first openCamera and reused afterwards.
                // closeCamera uses it without a null check, so openCamera must have run first.
                if (sentImgTimer == null)
                {
                    sentImgTimer = new System.Timers.Timer(60);
                    sentImgTimer.Elapsed += new ElapsedEventHandler(sendImage);
                    sentImgTimer.AutoReset = true;
                }

                liveClass.localSmallVideoPlayer.Start();
                liveClass.localSmallVideoPlayer.BackColor = System.Drawing.Color.FromArgb(0, 0, 0);
                liveClass.localSmallVideoPlayer.Parent.BackColor = System.Drawing.Color.FromArgb(0, 0, 0);

                sentImgTimer.Enabled = true;
 
                // Tells the remote user that images are being sent; closeCamera sends closeAim
                // when it stops.
                liveClass.iLiveSendMsg(liveClass.ovoRemoteUserId, "openAim", "", "");
                #endregion
            });

            liveClass.baseWebControl.WebView.RegisterJSExtensionFunction(
             "closeCamera",
            (object sender, JSExtInvokeArgs e) =>
            {

                #region 调用摄像头
                liveClass.localSmallVideoPlayer.Stop();
                // Restores the grey background that openCamera replaced with black.
                liveClass.localSmallVideoPlayer.Parent.BackColor = System.Drawing.Color.FromArgb(204, 204, 204);
                liveClass.localSmallVideoPlayer.BackColor = liveClass.localSmallVideoPlayer.Parent.BackColor;
 
                sentImgTimer.Enabled = false;

                liveClass.iLiveSendMsg(liveClass.ovoRemoteUserId, "closeAim", "", "");
                #endregion
            });

   
            remoteImgUpdateTimer = new System.Timers.Timer(40);
            remoteImgUpdateTimer.Elapsed += new ElapsedEventHandler(updateImage);
            remoteImgUpdateTimer.AutoReset = true;
        }


        /// <summary>
        /// Searches the installed GDI+ encoders for an exact MIME type match and returns null when
        /// none matches.
        /// </summary>
        private static ImageCodecInfo GetEncoderInfo(String mimeType)
        {
            int j;
            ImageCodecInfo[] encoders;
            encoders = ImageCodecInfo.GetImageEncoders();
            for (j = 0; j < encoders.Length; ++j)
            {
                if (encoders[j].MimeType == mimeType)
                    return encoders[j];
            }
            return null;
        }


        /// <summary>
        /// Runs on a timer thread every 60 ms. The frame is fetched with a synchronous
        /// Dispatcher.Invoke because the player belongs to the UI thread. A null frame, as when the
        /// player is not running, clears the guard and returns early.
        /// </summary>
        public void sendImage(object source, ElapsedEventArgs e)
        {
            if (mutex == false)
            {
                try
                {
                    

                    mutex = true;
                    Image img = null;
                    System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(delegate
                    {
                        if (liveClass.localSmallVideoPlayer.IsRunning)
                        {
                            img = liveClass.localSmallVideoPlayer.GetCurrentVideoFrame();
                        }

                    }));

                    if (img == null)
                    {
                        mutex = false;
                        return;
                    }


                    if (img != null)
                    {
                        MemoryStream ms = new MemoryStream();

                        img.Save(ms, ImageFormat.Jpeg);

                        // The uploaded JPEG is ms2, encoded with two parameters: colour depth 16
                        // and quality 50.
                        EncoderParameters myEncoderParameters = new EncoderParameters(2);

                        long[] quality = new long[1];
                        quality[0] = 50;
                        EncoderParameter myEncoderParameter = new EncoderParameter(System.Drawing.Imaging.Encoder.ColorDepth, (byte)16);
                        myEncoderParameters.Param[0] = myEncoderParameter;
                        EncoderParameter myEncoderParameter2 = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, quality);
                        myEncoderParameters.Param[1] = myEncoderParameter2;

                        ImageCodecInfo myImageCodecInfo;



                        myImageCodecInfo = GetEncoderInfo("image/jpeg");


                        MemoryStream ms2 = new MemoryStream();
                        img.Save(ms2, myImageCodecInfo, myEncoderParameters);

                        // Rewinds ms2 so that the upload reads from the start, not from the end
                        // where Save left the position.
                        ms2.Seek(0, SeekOrigin.Begin);

                        // A one-to-one teacher writes roomNumber_Tech.jpg and a one-to-one student
                        // writes roomNumber_Stu.jpg; other roles upload nothing. Example: the
                        // teacher in room 1234 writes 1234_Tech.jpg.
                        if (liveClass.roleType == RoleType.otoTeacher)
                        {
                            OssUtil.PutObject(string.Format("{0}_Tech.jpg", liveClass.currentRoomNum), ms2);
                        }
                        else if (liveClass.roleType == RoleType.otoStudent)
                        {
                            OssUtil.PutObject(string.Format("{0}_Stu.jpg", liveClass.currentRoomNum), ms2);
                        }

                        // The copied frame, the encoder parameters and both streams are released
                        // each tick.
                        img.Dispose();
                        myEncoderParameters.Dispose();
                        ms.Dispose();
                        ms2.Dispose();
                    }
                }
                catch (Exception ssd)
                {

                }
                // Any exception from capture, encoding or upload is swallowed and the guard is
                // cleared here, so the next tick tries again.
                mutex = false;

            }
        }

        /// <summary>
        /// Each side reads the object the other side writes: the teacher fetches _Stu.jpg and the
        /// student fetches _Tech.jpg. A null stream leaves the picture box with its previous image.
        /// </summary>
        public void updateImage(object source, ElapsedEventArgs e)
        {
            if (mutexUpdate == false)
            {
                mutexUpdate = true;
                try
                {
                    Stream myStream;

                    if (liveClass.roleType == RoleType.otoTeacher)
                    {
                        myStream = OssUtil.GetObject(string.Format("{0}_Stu.jpg", liveClass.currentRoomNum));
                        if (myStream != null)
                        {
                            // Image.FromStream throws on an undecodable stream; the finally below
                            // still clears mutexUpdate, so later updates go on. The decoded image
                            // is copied so the fetched stream can be closed now.
                            Image img;
                            using (myStream)
                            using (Image fetched = Image.FromStream(myStream))
                            {
                                img = new Bitmap(fetched);
                            }
                            if (img != null)
                            {

                                // The swap is queued to the UI thread with BeginInvoke. The
                                // replaced image is disposed there, only after it is no longer
                                // displayed.
                                System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate
                                {
                                    Image previous = liveClass.ovoRemotePictureBox.Image;
                                    liveClass.ovoRemotePictureBox.Image = img;
                                    if (previous != null) previous.Dispose();
                                }));

                            }

                        }
                    }
                    if (liveClass.roleType == RoleType.otoStudent)
                    {

                        myStream = OssUtil.GetObject(string.Format("{0}_Tech.jpg", liveClass.currentRoomNum));
                        if (myStream != null)
                        {
                            Image img;
                            // The decoded image is copied so the fetched stream can be closed now.
                            using (myStream)
                            using (Image fetched = Image.FromStream(myStream))
                            {
                                img = new Bitmap(fetched);
                            }
                            if (img != null)
                            {

                                System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate
                                {
                                    Image previous = liveClass.ovoRemotePictureBox.Image;
                                    liveClass.ovoRemotePictureBox.Image = img;
                                    if (previous != null) previous.Dispose();
                                }));

                            }

                        }
                    }
                }
                finally
                {
                    mutexUpdate = false;
                }
            }
        }
    }
}
