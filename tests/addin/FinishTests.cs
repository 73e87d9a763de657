/*
 * Drives the add-in's finish step end to end against a local PlatformServer. A paper is marked by
 * automatic identification, with an extra picture inside question 1's stem. The account and the
 * server's login, upload and download addresses are set on the shared UDP info, and a login is
 * made before the page's Cutting_Word_Finish call. Each part's files in the temp folder are then
 * compared byte for byte with what the server returns for the addresses kept on the question tree.
 * The saved .docx files are also opened in Word to check their text.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using import_questions_c.http;
using import_questions_c.question;
using import_questions_c.util;
using Xunit;
using Word = Microsoft.Office.Interop.Word;

namespace Tests.addin
{
    // The finish (Cutting_Word_Finish): each question's stem, answer and explanation is cut into its
    // own .docx, turned into HTML (its pictures uploaded on the way) and uploaded with the whole
    // question, and the addresses are kept in the tree that goes back to the page.
    [Collection("addin")]
    public class FinishTests
    {
        /// <summary>
        /// Folder under the temp path where the test reads each question's files, named from
        /// getName() plus a part suffix such as _q, _a, _e or _qa.
        /// </summary>
        static readonly string target = Path.Combine(Path.GetTempPath(), "import_questions_liveclass");

        /// <summary>
        /// Turns a stored address of the form appname/date/filename into a query on the download
        /// domain: "vsto/d/f" becomes domain?appname=vsto&amp;date=d&amp;filename=f. An address
        /// with fewer than three segments throws IndexOutOfRangeException.
        /// </summary>
        static byte[] Download(string url)
        {
            string[] dfs = url.Split('/');
            return new WebClient().DownloadData(UdpClientHelper.udpInfoVO.ossDownloadDomain + "?appname=" + dfs[0] + "&date=" + dfs[1] + "&filename=" + dfs[2]);
        }

        /// <summary>
        /// Opens the .docx in a new Word instance and returns its whole text, where each paragraph
        /// ends with \r.
        /// </summary>
        static string Text(string docx)
        {
            object name = docx, missing = Type.Missing;
            // The interop Open takes sixteen arguments by reference: the file name, then fifteen
            // Type.Missing values.
            return new Word.Application().Documents.Open(ref name, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing,
                ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing).Content.Text;
        }

        [Fact]
        public void FinishUploadsEachPartAsDocxAndHtmlThatDownloadAsTheyWereMade()
        {
            string url;
            var platform = LauncherTests.StartPlatform(out url);
            try
            {
                var paper = new Paper();
                string picture = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "answer_end_back.png");
                // The picture goes in at the start of "1+1", inside question 1's stem, so its
                // upload is what the background url checked at the end points to.
                paper.document.Range(paper.At("1+1"), paper.At("1+1")).InlineShapes.AddPicture(picture);
                // Identification must run first, since it builds paper.root's questions and the
                // bookmarks that the finish cuts into parts.
                paper.pane.autoIdentification.identification();
                // The finish and the login read the account and addresses from this shared static
                // info, so all of it is set before UploadFile.login(). wanglaoshi:123456 must be
                // one of the accounts the server loaded.
                var info = UdpClientHelper.udpInfoVO;
                info.username = "wanglaoshi";
                info.password = "123456";
                info.rzPTDomain = url + "/auth/login?";
                info.uploadFileUrl = url + "/upload";
                info.ossDownloadDomain = url + "/download";
                UploadFile.login();

                paper.Page("Cutting_Word_Finish");
                Assert.Contains("\"Cutting_Word_Finish\"", paper.pane.webView1.EvaluatedScripts.Last());
                Assert.True(paper.pane.isFinish);

                foreach (PaperQuestion q in paper.root.children)
                {
                    // Each tuple holds the file suffix, the .docx address, the HTML address and
                    // whether that part has a bookmark. Unmarked parts are left out of the byte
                    // checks.
                    var parts = new[] { Tuple.Create("_q", q.docUrl, q.htmlDocUrl, q.bookmarkExists()),
                        Tuple.Create("_a", q.answer.docUrl, q.answer.htmlDocUrl, q.answer.bookmarkExists()),
                        Tuple.Create("_e", q.explanations.docUrl, q.explanations.htmlDocUrl, q.explanations.bookmarkExists()) };
                    foreach (var part in parts.Where(p => p.Item4))
                    {
                        string file = Path.Combine(target, q.getName() + part.Item1);
                        Assert.Equal(File.ReadAllBytes(file + ".docx"), Download(part.Item2));
                        Assert.Equal(File.ReadAllBytes(file + ".html"), Download(part.Item3));
                    }
                    // Each question also has a combined _qa.docx, reached through wholeDocUrl,
                    // whether or not its parts are all marked.
                    Assert.Equal(File.ReadAllBytes(Path.Combine(target, q.getName() + "_qa.docx")), Download(q.wholeDocUrl));
                }
                // Question 3 has no explanation in the paper, so its explanation part keeps a null
                // address.
                Assert.Null(paper.root.children[2].explanations.docUrl);

                // the parts hold their own text, without the marking pictures; the page gets the picture as the background
                string q1 = Path.Combine(target, paper.root.children[0].getName());
                // The '/' is how Word's text shows an inline picture, here the one added at "1+1".
                Assert.Equal("1. 计算 /1+1=？\r", Text(q1 + "_q.docx"));
                Assert.Equal("2. 阅读材料，回答问题。\r（1）第一问\r（2）第二问\r", Text(Path.Combine(target, paper.root.children[1].getName() + "_q.docx")));
                // The combined file opens with an empty paragraph, then holds stem, answer and
                // explanation in document order.
                Assert.Equal("\r1. 计算 /1+1=？\r【答案】2\r【解析】一加一等于二\r", Text(q1 + "_qa.docx"));
                string html = WebUtility.HtmlDecode(File.ReadAllText(q1 + "_q.html"));
                Assert.Contains(">1. 计算 ", html);
                Assert.Contains(">1+1=？<", html);
                // Takes the first url("...") in the decoded HTML, which is the CSS background
                // holding the uploaded picture's address.
                string background = Regex.Match(html, "url\\(\"([^\"]+)\"\\)").Groups[1].Value;
                Assert.StartsWith(info.ossDownloadDomain + "?appname=vsto&", background);
                // 0x89 is the first byte of the PNG signature, so the download returned the
                // picture itself rather than an error text.
                Assert.Equal(0x89, new WebClient().DownloadData(background)[0]);
                Assert.Contains(">【答案】2<", WebUtility.HtmlDecode(File.ReadAllText(q1 + "_a.html")));
            }
            finally
            {
                // Stop closes the HttpListener, which ends its accept thread even when an assert
                // failed.
                platform.Stop();
            }
        }
    }
}
