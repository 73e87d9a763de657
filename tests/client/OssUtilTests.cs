using FenneNex.live;
using System;
using System.IO;
using Xunit;

namespace Tests.client
{
    // OssUtil keeps the small-class and one-to-one frames in OSS (stubs/Aliyun.OSS keeps them as
    // files); a caller must learn when a frame was not stored.
    public class OssUtilTests
    {
        [Fact]
        public void FailedUploadReachesTheCaller()
        {
            OssUtil.initClinet(null, "id", "secret", "standin-" + Guid.NewGuid().ToString("N"), 0, "lessonplayback-out");

            var frame = new MemoryStream(new byte[] { 1, 2, 3 });
            OssUtil.PutObject("1_Tech.jpg", frame);
            using (var stored = OssUtil.GetObject("1_Tech.jpg"))
            {
                Assert.Equal(3, stored.Length);
            }

            var closed = new MemoryStream(new byte[] { 1, 2, 3 });
            closed.Close();
            Assert.ThrowsAny<Exception>(() => OssUtil.PutObject("1_Stu.jpg", closed));
            Assert.ThrowsAny<Exception>(() => OssUtil.PutObject("1_Stu.jpg", Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".jpg")));
        }
    }
}
