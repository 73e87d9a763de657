/*
 * Tests the UDP exchange between VstoStarter on the launcher side and UdpClientHelper in the
 * add-in, against a local PlatformServer. Each test points VstoStarter's static addresses at the
 * server and writes the saved-login file. It then starts both receivers and polls the shared
 * udpInfoVO until the launcher's answer lands. Page calls of batchImportQuestions trigger the
 * later imports and logins. Both sides keep static sockets, so every test tears them down with
 * distroy and destroy in finally.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using EO.WebBrowser;
using FenneNex.main;
using import_questions_c.http;
using import_questions_c.util;
using Xunit;

namespace Tests.addin
{
    // The add-in asks the client (the launcher) over UDP for the logged-in user and the platform's
    // addresses, then logs in to the platform itself; its later uploads ride on that session.
    [Collection("addin")]
    public class LauncherTests
    {
        /// <summary>The platform stand-in on a free port; its users come from its users.txt.</summary>
        public static PlatformServer.Platform StartPlatform(out string url)
        {
            // VstoStarter hands these addresses to the add-in, which is why uploadFileUrl is later
            // expected to equal url/upload.
            var platform = Platform.Start(out url);
            VstoStarter.AuthUrl = url + "/auth/login?";
            VstoStarter.TkstglUrl = url + "/upload";
            VstoStarter.OssDownloadDomain = url + "/download";
            return platform;
        }

        /// <summary>What the client's login saves for the launcher.</summary>
        static void SaveUser(string password)
        {
            // The password is protected with DPAPI for the current Windows user and
            // base64-encoded. The file is rewritten whole on each call, so a second SaveUser
            // replaces the first password.
            File.WriteAllText(Path.GetTempPath() + "MstLiveTeacherUser.json",
                "{\"username\":\"wanglaoshi\",\"password\":\"" + Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(password), null, DataProtectionScope.CurrentUser)) + "\",\"isIxretorYonghu\":false,\"isSyberioYonghu\":false}");
        }

        /// <summary>
        /// Polls every 50 ms up to 100 times, about five seconds. It then asserts once more, so a
        /// condition that is still false fails the test instead of passing silently.
        /// </summary>
        static void WaitFor(Func<bool> done)
        {
            for (int i = 0; i < 100 && !done(); i++) Thread.Sleep(50);
            Assert.True(done());
        }

        [Fact]
        public void AddInLogsInWithTheUserTheClientSavedAndIsRefusedWithAWrongPassword()
        {
            string url;
            var platform = StartPlatform(out url);
            // An empty temp file: only whether the server accepts the upload under the session
            // matters, not its content.
            string file = Path.GetTempFileName();
            var page = new WebView();
            VstoStarter.registerJSExtension(page);
            SaveUser("wrong");
            // Clearing the shared info lets WaitFor tell when the launcher's answer arrives,
            // rather than seeing a previous test's value.
            UdpClientHelper.udpInfoVO = null;
            VstoStarter.initRecv();
            UdpClientHelper.initRecv();
            try
            {
                WaitFor(() => UdpClientHelper.udpInfoVO != null);
                Assert.Equal(url + "/upload", UdpClientHelper.udpInfoVO.uploadFileUrl);
                Thread.Sleep(500); // the add-in's heartbeat: the launcher sends a new import to the running add-in
                page.CallPageFunction("batchImportQuestions", 1);
                WaitFor(() => UdpClientHelper.udpInfoVO.batchQuestionBankQuestionCmdId == "1"); // the first login is over
                // After the login with the wrong password there is no session, so the upload's
                // answer carries no url.
                Assert.DoesNotContain("url", UploadFile.uploadMultipart(url + "/upload", file));

                SaveUser("123456");
                page.CallPageFunction("batchImportQuestions", 2);
                // The upload is retried inside WaitFor because the second login is not finished
                // when CallPageFunction returns. Success shows as a url under vsto/.
                WaitFor(() => UploadFile.uploadMultipart(url + "/upload", file).Contains("\"url\":\"vsto/"));
            }
            finally
            {
                // Freeing the static UDP sockets lets the next test bind the same fixed ports.
                UdpClientHelper.distroy();
                VstoStarter.destroy();
                platform.Stop();
            }
        }

        [Fact]
        public void AddInStillHearsTheLauncherAfterALoginThatFailed()
        {
            string url;
            var platform = StartPlatform(out url);
            var page = new WebView();
            VstoStarter.registerJSExtension(page);
            SaveUser("123456");
            // Nothing listens on loopback port 1, so the login made on the first exchange fails.
            VstoStarter.AuthUrl = "http://127.0.0.1:1/auth/login?"; // the platform cannot be reached
            UdpClientHelper.udpInfoVO = null;
            VstoStarter.initRecv();
            UdpClientHelper.initRecv();
            try
            {
                WaitFor(() => UdpClientHelper.udpInfoVO != null);
                Thread.Sleep(500);
                // The address is restored before the next import, so handling command 1 shows the
                // receiver survived the failed login.
                VstoStarter.AuthUrl = url + "/auth/login?";
                page.CallPageFunction("batchImportQuestions", 1);
                WaitFor(() => UdpClientHelper.udpInfoVO.batchQuestionBankQuestionCmdId == "1");
            }
            finally
            {
                UdpClientHelper.distroy();
                VstoStarter.destroy();
                platform.Stop();
            }
        }

        [Fact]
        public void LauncherRefusesASecondClient()
        {
            // Destroyed first in case an earlier test left the socket bound; the second initRecv
            // must then fail to bind the same port.
            VstoStarter.destroy();
            VstoStarter.initRecv();
            try
            {
                Assert.Throws<SocketException>(() => VstoStarter.initRecv());
            }
            finally
            {
                VstoStarter.destroy();
            }
        }
    }
}
