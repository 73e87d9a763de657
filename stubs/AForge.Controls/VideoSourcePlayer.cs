// Stand-in for AForge.Controls (AForge.NET's WinForms video player), which no package registry
// serves. The player starts and stops its video source, keeps the last frame the source hands
// it and paints it inside a border.
using System.Drawing;
using System.Windows.Forms;
using AForge.Video;

namespace AForge.Controls
{
    public class VideoSourcePlayer : Control
    {
        IVideoSource videoSource;
        Bitmap currentFrame;
        Color borderColor = Color.Black;

        public VideoSourcePlayer()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
        }

        public Color BorderColor
        {
            get { return borderColor; }
            set { borderColor = value; Invalidate(); }
        }

        public IVideoSource VideoSource
        {
            get { return videoSource; }
            set
            {
                // This stub hooks only NewFrame; AForge's player also subscribes to the source's
                // VideoSourceError and PlayingFinished.
                if (videoSource != null)
                    videoSource.NewFrame -= videoSource_NewFrame;
                videoSource = value;
                if (videoSource != null)
                    videoSource.NewFrame += videoSource_NewFrame;
                lock (this) currentFrame = null;
                Invalidate();
            }
        }

        public bool IsRunning
        {
            get { return videoSource != null && videoSource.IsRunning; }
        }

        public void Start()
        {
            if (videoSource != null)
                videoSource.Start();
        }

        public void Stop()
        {
            if (videoSource != null)
                videoSource.Stop();
        }

        public void SignalToStop()
        {
            if (videoSource != null)
                videoSource.SignalToStop();
        }

        public void WaitForStop()
        {
            if (videoSource != null)
                videoSource.WaitForStop();
        }

        /// <summary>A copy of the last frame shown, or null before the first one.</summary>
        public Bitmap GetCurrentVideoFrame()
        {
            lock (this) return currentFrame == null ? null : (Bitmap)currentFrame.Clone();
        }

        void videoSource_NewFrame(object sender, NewFrameEventArgs eventArgs)
        {
            lock (this) currentFrame = (Bitmap)eventArgs.Frame.Clone();
            Invalidate();
        }

        /// <summary>
        /// This stub paints only the border until a frame arrives, unlike AForge's player, which
        /// writes Not connected or Connecting text in that case.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            using (Pen pen = new Pen(borderColor))
                e.Graphics.DrawRectangle(pen, 0, 0, ClientRectangle.Width - 1, ClientRectangle.Height - 1);
            lock (this)
            {
                if (currentFrame != null)
                    e.Graphics.DrawImage(currentFrame, 1, 1, ClientRectangle.Width - 2, ClientRectangle.Height - 2);
            }
            base.OnPaint(e);
        }
    }
}
