/*
 * Exercises the task pane's page interface. Paper.Page and CallPageFunction send actions as the
 * web page would, and the tests read the pane's replies through Results and EvaluatedScripts.
 * Besides the stamping actions, they cover cleaning, removing and deleting marks, rebuilding marks
 * from a tree, and the multi-setting window. They also cover the Word handlers for closing a
 * document and for selections, and the add-in's own start and shutdown. Dialogs are answered
 * through Paper.Answering, which returns the text they showed.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using import_questions_c;
using Microsoft.Office.Tools.Word;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using Word = Microsoft.Office.Interop.Word;

namespace Tests.addin
{
    /// <summary>The add-in's start, and the task pane's page functions and Word handlers.</summary>
    [Collection("addin")]
    public class PageTests
    {
        [Fact]
        public void StartStopsAtTheLicenceAndShutdownFreesTheUdpChannel()
        {
            var word = new Word.Application();
            word.Documents.Add();
            var addIn = new ThisAddIn(new ApplicationFactory(), word);

            // FinishInitialization throws InvalidOperationException, and OnShutdown must still run
            // afterwards.
            Assert.Throws<InvalidOperationException>(() => addIn.FinishInitialization());
            addIn.OnShutdown();

            // Binding loopback port 2222 would throw SocketException if shutdown had left the UDP
            // socket open, so reaching the end is the pass.
            new UdpClient(new IPEndPoint(IPAddress.Loopback, 2222)).Close();
        }

        [Fact]
        public void StampAddFunctionsStartGlobalAndSingleMarking()
        {
            var paper = new Paper();
            paper.Page("Global_Question_Stem_Add");
            paper.Click(paper.At("2. 阅读")); // a start given up leaves no question
            paper.Page("Global_Question_Stem_Add");
            // A fresh start and end click then mark question 1.
            paper.Click(paper.At("1. 计算"));
            paper.Click(paper.At("\r【答案】2"));
            var q1 = paper.root.children.Single();
            // The second argument to Page names the question the single action targets.
            paper.Page("Single_Explanations_Add", q1.questionId);
            paper.Click(paper.At("【解析】一"));
            paper.Click(paper.At("\r2. 阅读"));

            Assert.Equal("1. 计算 1+1=？", paper.Marked("q_", q1));
            Assert.Equal("【解析】一加一等于二", paper.Marked("e_", q1));
            Assert.Equal(new[] { "Global_Question_Stem_Add", "Single_Explanations_Add" }, paper.Results().Select(r => (string)r["type"]));
        }

        [Fact]
        public void CustomQuestionAddMarksANewQuestionAndIdentificationFindsItsSubQuestions()
        {
            var paper = new Paper();
            // Custom_Question_Add marks one new question from the start click to the end click.
            paper.Page("Custom_Question_Add");
            paper.Click(paper.At("2. 阅读"));
            paper.Click(paper.At("\r【答案】\r"));
            var q = paper.root.children.Single();
            // Identification started with a questionId runs inside that question only and finds
            // its sub-questions.
            paper.Page("Auto_Identification_Start", q.questionId);

            Assert.Equal("2. 阅读材料，回答问题。\r（1）第一问\r（2）第二问", paper.Marked("q_", q));
            Assert.Equal("（2）第二问", paper.Marked("q_", q.children[1]));
            var results = paper.Results();
            Assert.Equal(new[] { "Custom_Question_Add", "Single_Question_Stem_Add" }, results.Take(2).Select(r => (string)r["type"]));
            Assert.Equal("Auto_Identification_Finish", (string)results.Last()["type"]);
            // The finish result carries the tree. The second sub-question of the only question is
            // numbered 1.2 by its place in the tree, not by the 2 typed in the paper.
            Assert.Equal("1.2", (string)results.Last()["_params"]["children"][0]["children"][1]["fullIndexName"]);
        }

        [Fact]
        public void IdentificationOfThePaperThenCleanRemoveAndDeleteTheResult()
        {
            var paper = new Paper();
            paper.Page("Auto_Identification_Start");
            // Copied to an array before the changes, so each question's id stays reachable after
            // removal.
            var q = paper.root.children.ToArray();
            Assert.Equal(3, (int)paper.Results().Last()["_params"]["children"].Count());

            // Clean drops question 1's answer marks, Remove drops question 2 with its
            // sub-questions, and Obtain_Questions_Parmas asks for the current tree.
            paper.Page("Single_Answer_Clean", q[0].questionId);
            paper.Page("Single_Question_Remove", q[1].questionId);
            paper.Page("Obtain_Questions_Parmas");

            Assert.Null(paper.Marked("a_", q[0]));
            // Question 3 keeps its index after question 2 is removed.
            Assert.Equal(new[] { "1", "3" }, paper.root.children.Select(c => c.fullIndexName));
            Assert.DoesNotContain(paper.Pictures(), p => p.Contains("_2"));
            // The 8 pictures are two each for question 1's stem and explanation and for question
            // 3's stem and answer.
            Assert.Equal(8, paper.Pictures().Length);
            Assert.Equal(new[] { "Single_Answer_Clean", "Single_Question_Remove", "Obtain_Questions_Parmas" },
                paper.Results().Skip(paper.Results().Length - 3).Select(r => (string)r["type"]));
            Assert.Equal(2, (int)paper.Results().Last()["_params"]["children"].Count());

            // Deleting the result removes every question, picture and bookmark.
            paper.Page("Delete_Auto_Identification_Reulst");

            Assert.Empty(paper.root.children);
            Assert.Empty(paper.Pictures());
            Assert.Equal(0, paper.document.Bookmarks.Count);
            Assert.Equal(Paper.Typed, paper.document.Content.Text);
        }

        [Fact]
        public void AFailingCallIsReportedToThePage()
        {
            var paper = new Paper();

            // Neither an unknown question id nor a body that is not JSON throws into the caller.
            // Each comes back to the page as Exception_Event_Notify, and the first carries the id
            // in its message.
            paper.Page("Single_Answer_Clean", "nosuchquestion");
            paper.pane.webView1.CallPageFunction("ActionEvent", "not json");

            Assert.Equal(new[] { "Exception_Event_Notify", "Exception_Event_Notify" }, paper.Results().Select(r => (string)r["type"]));
            Assert.Contains("nosuchquestion", (string)paper.Results()[0]["_params"]);
        }

        [Fact]
        public void DrawTreeRebuildsTheMarksOfATreeFromThePage()
        {
            var paper = new Paper();
            string t = Paper.Typed;
            // Offsets are taken in the typed text, which matches document positions while the
            // paper has no pictures yet.
            Func<string, int> at = s => t.IndexOf(s);
            var tree = new
            {
                children = new[]
                {
                    new { questionId = "q1000000000000000000000000000000", rangeStart = at("1. 计算"), rangeEnd = at("\r【答案】2"),
                        answer = new { rangeStart = at("【答案】2"), rangeEnd = at("\r【解析】一") },
                        explanations = new { rangeStart = 0, rangeEnd = 0 },
                        children = new object[] { new { questionId = "q1100000000000000000000000000000", rangeStart = at("1+1"), rangeEnd = at("=") } } }
                }
            };

            // DrawTreeEvent takes the tree as JSON, keeps the given questionIds and lays down
            // bookmarks and pictures for each region it holds.
            paper.pane.webView1.CallPageFunction("DrawTreeEvent", JsonConvert.SerializeObject(tree));

            var q1 = paper.root.children.Single();
            Assert.Equal("q1000000000000000000000000000000", q1.questionId);
            Assert.Equal("1. 计算 1+1=？", paper.Marked("q_", q1));
            Assert.Equal("【答案】2", paper.Marked("a_", q1));
            Assert.Null(paper.Marked("e_", q1));
            Assert.Equal("1+1", paper.Marked("q_", q1.children.Single()));
            // Pictures follow document order, so the child's pair sits inside its parent's stem
            // pair.
            Assert.Equal(new[] { "stem_start_1.png", "stem_start_1.1.png", "stem_end_1.1.png", "stem_end_1.png", "answer_start_1.png", "answer_end_1.png" },
                paper.Pictures());
        }

        [Fact]
        public void MultiSettingWindowGetsThePageDataAndSavesToTheTaskPane()
        {
            var paper = new Paper();
            // external is an arbitrary value; the test only checks that the whole request reaches
            // the settings window unchanged.
            string data = JsonConvert.SerializeObject(new { action = "Obtain_Multi_Setting_Data", external = "x" });
            paper.pane.webView1.CallPageFunction("ActionEvent", data);
            var form = paper.pane.multiSettingWindowForm;
            Assert.True(form.Visible);
            // The window loads the multi-setting start page from a local server on port 8080.
            Assert.Equal("http://127.0.0.1:8080/index.html?startIndex=multiSetting", form.multiSettingWebView.Url);

            form.multiSettingWebView.CallPageFunction("ObtainMultiSettingDataEvent");
            form.multiSettingWebView.CallPageFunction("SaveMultiSettingEvent", "{\"amount\":3}");

            var obtained = JObject.Parse(form.multiSettingWebView.EvaluatedScripts.Single().Substring(30).TrimEnd(')', ';'));
            Assert.Equal(data, (string)obtained["_params"]);
            var saved = JObject.Parse(paper.pane.webView1.EvaluatedScripts.Last().Substring(30).TrimEnd(')', ';'));
            Assert.Equal("Save_Multi_Setting_Data", (string)saved["type"]);
            Assert.Equal("{\"amount\":3}", (string)saved["_params"]);
            // Saving hands the data to the task pane page as Save_Multi_Setting_Data and hides the
            // window.
            Assert.False(form.Visible);
        }

        [Fact]
        public void ClosingTheDocumentAsksThenRemovesTheMarksAndQuitsWord()
        {
            var paper = new Paper();
            paper.Page("Auto_Identification_Start");
            // wdPromptToSaveChanges lets the add-in's close handler ask before Word closes the
            // document.
            Action close = () => paper.document.Close(Word.WdSaveOptions.wdPromptToSaveChanges, Type.Missing, Type.Missing);

            // Cancel keeps the document open with all 24 pictures.
            Assert.Equal("您正在标记试题，是否关闭Word，确定后，将失去标记的结果", Paper.Answering(DialogResult.Cancel, close));
            Assert.Equal(1, paper.application.Documents.Count);
            Assert.Equal(24, paper.Pictures().Length);

            Paper.Answering(DialogResult.OK, close);

            // After OK no document remains, and the marks were gone from the text before it
            // closed.
            Assert.Equal(0, paper.application.Documents.Count);
            Assert.Equal(0, paper.document.Bookmarks.Count);
            Assert.Equal(Paper.Typed, paper.document.Content.Text);
        }

        [Fact]
        public void ClosingRemovesAdjacentMarksThatNoQuestionHolds()
        {
            // the marks of an earlier marking, saved with the paper
            var paper = new Paper();
            string picture = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "stem_end_back.png");
            // Both pictures go in at the same position, and no question in paper.root holds them.
            foreach (string mark in new[] { "stem_end_1.png", "stem_start_1.png" })
            {
                paper.document.Range(paper.At("1. 计算"), paper.At("1. 计算")).InlineShapes.AddPicture(picture).AlternativeText = mark;
            }

            Paper.Answering(DialogResult.OK, () => paper.document.Close(Word.WdSaveOptions.wdPromptToSaveChanges, Type.Missing, Type.Missing));

            Assert.Empty(paper.Pictures());
            Assert.Equal(Paper.Typed, paper.document.Content.Text);
        }

        [Fact]
        public void ASelectionHoldingAStampPictureIsCollapsedUnlessThePageHighlightsAPart()
        {
            var paper = new Paper();
            paper.Page("Auto_Identification_Start");
            // One before the stem is where the start picture sits, so a range of four covers it.
            int start = paper.At("1. 计算") - 1;

            // Selecting that range shows the warning and collapses the selection to its start.
            string message = Paper.Answering(DialogResult.OK, () => paper.document.Range(start, start + 4).Select());

            Assert.Equal("选中区域包含特殊标记", message);
            Assert.Equal(start, paper.application.Selection.Start);
            Assert.Equal(start, paper.application.Selection.End);

            string answer = JsonConvert.SerializeObject(new { paper.root.children[0].questionId, targetType = "Answer" });
            // Highlighting question 1's answer from the page shows no dialog, and the selection
            // keeps the pictures at its edges.
            Assert.Null(Paper.Answering(DialogResult.OK, () => paper.pane.webView1.CallPageFunction("HightLightEvent", answer)));
            Assert.Equal("/【答案】2/", paper.application.Selection.Text);
        }
    }
}
