/*
 * Captures the screen area under the main web control as a JPEG about ten times a second and
 * pushes it into the base web page as a base64 data URL. A 100 ms timer fires sendImage on a
 * thread-pool thread, which queues exec on the WPF dispatcher; exec copies the pixels, encodes
 * them and calls the page's zjShareImage. start and stop switch the timer and stopFlag and tell
 * the page to begin or end. The mutex flag is set by sendImage and cleared by exec, so no new
 * capture is queued while one is pending. A failed screen copy slows the timer to one tick per
 * second until a copy succeeds again.
 */
using System;
using System.Text;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
using AForge.Video.DirectShow;
using System.Linq.Expressions;
using EO.WebBrowser;

namespace FenneNex.live
{
    public class CaptureScreenService {


        LiveClass liveClass = null;
        int x = 0;
        int y = 0;
        int width = 0;
        int height = 0;

        /// <summary>
        ///1 ppt类型，2 直播屏幕类型 
        /// </summary>
        int type = 1;

        /// <summary>
        /// Normally ticks every 100 ms and every 1000 ms after a failed copy; exec changes the
        /// interval from the dispatcher thread while the timer runs.
        /// </summary>
        public Timer sentImgTimer;

        /// <summary>
        /// True until start clears it, and init sets it, so a new service sends nothing. The
        /// notifyRemote handlers read it to decide whether sharing is on.
        /// </summary>
        public bool stopFlag = false;

        /// <summary>
        /// Static, so it is shared by every instance. It is 1 after a failed screen copy and goes
        /// back to 0 when the next copy succeeds, which also restores the 100 ms interval.
        /// </summary>
        private static int exceptionFlag = 0;

        /// <summary>
        /// Set when sendImage queues a capture and cleared by exec before it returns normally.
        /// While it is set, each new tick returns at once, so captures never pile up on the
        /// dispatcher.
        /// </summary>
        private bool mutex = false;
        private bool mutexUpdate = false;
        int idx = 0;
        System.Drawing.Point screenLocation;

        public CaptureScreenService(LiveClass _liveClass)
        {

            this.liveClass = _liveClass;
            init();
        }

        public void destroy() {
            if (sentImgTimer != null) {
                sentImgTimer.Enabled = false;
            }

        }
        public void init() {

            // The timer is created disabled because Enabled defaults to false, so nothing is sent
            // until start enables it. Elapsed runs on a thread-pool thread.
            sentImgTimer = new System.Timers.Timer(100.0);
            sentImgTimer.Elapsed += sendImage;
            sentImgTimer.AutoReset = true;

            stopFlag = true;


     

        }
        /// <summary>
        /// Only stores the type. For any type other than 1 it also sets width to 85% of the
        /// work-area width and height to the full work-area height; for example, a 1920x1040 work
        /// area gives 1632x1040. sendImage captures only when the type is 1.
        /// </summary>
        public void updateType(int type)
        {
            LogUtil.LogOut(" updateType " + type);
            this.type = type;
            if (type == 1)
            {
            }
            else
            {
                width = (int)(SystemParameters.WorkArea.Width * 0.85);
                height = (int)(SystemParameters.WorkArea.Height);

            }

        }

        /// <summary>
        /// Only teacher roles can start sharing. This clears stopFlag, enables the timer that
        /// pushes the images, and asks the page to begin.
        /// </summary>
        public void start(int type) {
            // The argument is only logged; capture still follows the type field that updateType
            // last set. For any other role the call does nothing.
            if (liveClass.roleType == RoleType.largeTeacher || liveClass.roleType == RoleType.smallTeacher || liveClass.roleType == RoleType.otoTeacher)
            {
                stopFlag = false;
                sentImgTimer.Enabled = true;
                LogUtil.LogOut(" start type " + type);
                EOBrowser.wrapEvalScript(liveClass.baseWebControl.WebView, "window.zjShareImageStart()");

             
            }
           
           

        }

        /// <summary>
        /// Works for any role. A capture that is already queued can still run, but exec checks
        /// stopFlag before pushing, so it drops the image.
        /// </summary>
        public void stop() {

            stopFlag = true;
            sentImgTimer.Enabled = false;
            EOBrowser.wrapEvalScript(liveClass.baseWebControl.WebView, "window.zjShareImageStop()");
            // Tells the page to stop first and only then, after a short pause, sends closescreen
            // to the remote side.
            System.Threading.Thread.Sleep(30);
            liveClass.iLiveSendMsg("closescreen", "", "");


        }

        public void update(System.Drawing.Point screenLocation) {

            this.screenLocation = screenLocation;
        }

        /// <summary>
        /// Searches the installed GDI+ encoders for an exact MIME type match and returns null if
        /// none matches.
        /// </summary>
        private static System.Drawing.Imaging.ImageCodecInfo GetEncoderInfo(string mimeType)
        {
            int j;
            System.Drawing.Imaging.ImageCodecInfo[] encoders;
            encoders = System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders();
            for (j = 0; j < encoders.Length; ++j)
            {
                if (encoders[j].MimeType == mimeType)
                    return encoders[j];
            }
            return null;
        }
        public async void sendImage(object source, System.Timers.ElapsedEventArgs e)
        {

            // The check and the set are separate steps on plain fields; a tick returns here while
            // the previous capture still holds the flag.
            if (mutex == true)
            {
                return;
            }
            mutex = true;

            DateTime now = DateTime.Now;
            long currentTimestamp = now.ToFileTime();

            System.Drawing.Bitmap map = null;
            System.Drawing.Graphics g = null;
        
            // This check comes after the flag is taken, so the flag must be released before
            // returning.
            if (stopFlag) {
                mutex = false;
                return;
            }
            System.IO.MemoryStream memoryStream = new MemoryStream();
          
            if (type == 1)
            {

                // exec works on the web control, which belongs to the UI thread, so it runs
                // through the dispatcher. The flag stays set until exec clears it, so later ticks
                // are skipped while the capture waits in the queue.
                if (System.Windows.Application.Current != null && Application.Current.Dispatcher != null)
                {


                    await Application.Current.Dispatcher.BeginInvoke(new Action(exec), null);


                }
                else
                {
                    // No dispatcher to capture on: nothing runs exec, so mutex is cleared here.
                    mutex = false;
                }
              

            }
            else
            {

                // Only type 1 is captured; mutex is cleared so that a later type 1 is sent again.
                mutex = false;
            }
           
            
        }

        private void exec()
        {
            System.Drawing.Bitmap map = null;
            System.Drawing.Graphics g = null;
            // Copies from the control's top-left corner on screen, using its current width and
            // height, so a moved or resized control is followed on each tick.
            System.Drawing.Point p = liveClass.webMainControl.PointToScreen(new System.Drawing.Point(0, 0));

            map = new System.Drawing.Bitmap(liveClass.webMainControl.Width, liveClass.webMainControl.Height);
            g = System.Drawing.Graphics.FromImage(map);
            try
            {
                g.CopyFromScreen(p, new System.Drawing.Point(0, 0), new System.Drawing.Size(liveClass.webMainControl.Width, liveClass.webMainControl.Height));
                if (exceptionFlag == 1)
                {
                    exceptionFlag = 0;
                    sentImgTimer.Interval = 100.0;
                }
            }
            catch (System.Exception ee)
            {
                // On a failed copy the timer drops to one tick per second and the bitmap is freed.
                // The next successful copy restores 100 ms.
                exceptionFlag = 1;
                sentImgTimer.Interval = 1000.0;
                g.Dispose();
                map.Dispose();
                mutex = false;
                return;
            }
            // Encodes as JPEG at quality 50 with a 16-bit colour depth parameter to keep each
            // frame small.
            EncoderParameters myEncoderParameters = new EncoderParameters(2);
            long[] qualityVector = new long[1];
            qualityVector[0] = 50;
            System.Drawing.Imaging.EncoderParameter myEncoderParameter1 = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.ColorDepth, (byte)16);
            myEncoderParameters.Param[0] = myEncoderParameter1;
            System.Drawing.Imaging.EncoderParameter myEncoderParameter2 = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Quality, qualityVector);
            myEncoderParameters.Param[1] = myEncoderParameter2;
            System.Drawing.Imaging.ImageCodecInfo myImageCodecInfo = GetEncoderInfo("image/jpeg");

            System.IO.MemoryStream memoryStream = new MemoryStream();
            map.Save(memoryStream, myImageCodecInfo, myEncoderParameters);
            g.Dispose();
            map.Dispose();
            // Rewinds the stream before reading, because Save leaves the position at the end.
            memoryStream.Seek(0, SeekOrigin.Begin);
            byte[] imgBytes = new byte[memoryStream.Length];
            memoryStream.Read(imgBytes, 0, imgBytes.Length);
       
            string base64Str = System.Convert.ToBase64String(imgBytes);

            string pngImg = "data:image/jpeg;base64," + base64Str;



            // stop can run on another thread while the frame is being encoded. This check drops
            // the frame so that nothing reaches the page after zjShareImageStop.
            if (stopFlag) {
                mutex = false;
                return;
            }
            if (liveClass.baseWebControl.WebView.IsCreated) {
                if (stopFlag)
                {
                    mutex = false;
                    return;
                }
                // The data URL is placed between double quotes without escaping; the base64
                // alphabet and the prefix contain no quote or backslash.
                EOBrowser.wrapEvalScript(liveClass.baseWebControl.WebView, "window.zjShareImage(\"" + pngImg + "\")");

            }

            mutex = false;
        }


        


        }
    
}
