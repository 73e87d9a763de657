using EO.WebBrowser;
using FenneNex;
using FenneNex.live;
using System.Linq;
using System.Threading;
using Xunit;

namespace Tests.client
{
    // A large file goes to OSS under a grant of the platform (DpMstUrl + /vod/sts) while a timer
    // shows estimated progress; the page learns the end through closeUploadLargeFile and a toast.
    // The tests' host has no DpMstUrl, so the grant is never had here.
    public class LargeFileOssUtilTests
    {
        const string Failed = "window.closeUploadLargeFile(\"\");|window.clientFailToast();";

        [Fact]
        public void UploadWithoutGrantFailsOnThePageAndShowsNoProgress()
        {
            var webview = new WebView();
            try
            {
                LargeFileOssUtil.PutObject(new EOBrowser(), webview, "video.mp4", "video.mp4", 1);
                Thread.Sleep(1500);

                Assert.Equal(Failed, string.Join("|", webview.EvaluatedScripts));
            }
            finally
            {
                LargeFileOssUtil.restore();
            }
        }

        // One tick a second: after three hours of ticks the upload is closed as failed.
        [Fact]
        public void ThreeHoursOfProgressEndTheUploadAsFailed()
        {
            var webview = new WebView();
            try
            {
                LargeFileOssUtil.PutObject(new EOBrowser(), webview, "video.mp4", "video.mp4", 1);
                int sent = webview.EvaluatedScripts.Length;
                for (int i = 0; i <= 10800; i++)
                {
                    LargeFileOssUtil.processTimerFunc(null, null);
                }

                var scripts = webview.EvaluatedScripts.Skip(sent).ToArray();
                Assert.Equal(10803, scripts.Length);
                Assert.Equal("window.updateProgressPercentage(99);", scripts[10800]);
                Assert.Equal(Failed, string.Join("|", scripts.Skip(10801)));
            }
            finally
            {
                LargeFileOssUtil.restore();
            }
        }
    }
}
