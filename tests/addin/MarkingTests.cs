/*
 * Checks how questions are marked in the Word paper that Paper builds: by automatic
 * identification, and by global and single stamping driven with simulated clicks. Marked reads a
 * region's text by the part prefix q_, a_ or e_, and gives null for an unmarked part. Pictures
 * lists the alternative texts of the marking pictures, such as stem_start_1.png, in document
 * order. Results gives back the messages sent to the page, in the order they were sent.
 */
using System.Linq;
using System.Windows.Forms;
using import_questions_c.stamp;
using Xunit;

namespace Tests.addin
{
    [Collection("addin")]
    public class MarkingTests
    {
        [Fact]
        public void AutoIdentificationMarksQuestionsSubQuestionsAnswersAndExplanations()
        {
            var paper = new Paper();

            paper.pane.autoIdentification.identification();

            var q = paper.root.children;
            // fullIndexName joins parent and child numbers with a dot, so question 2's
            // sub-questions are 2.1 and 2.2.
            Assert.Equal(new[] { "1", "2", "3" }, q.Select(c => c.fullIndexName));
            Assert.Equal(new[] { "2.1", "2.2" }, q[1].children.Select(c => c.fullIndexName));
            Assert.Equal("1. 计算 1+1=？", paper.Marked("q_", q[0]));
            Assert.Equal("【答案】2", paper.Marked("a_", q[0]));
            Assert.Equal("【解析】一加一等于二", paper.Marked("e_", q[0]));
            Assert.Equal("2. 阅读材料，回答问题。\r（1）第一问\r（2）第二问", paper.Marked("q_", q[1]));
            Assert.Equal("（2）第二问", paper.Marked("q_", q[1].children[1]));
            // One answer region can hold several sub-answers, each matched to the sub-question of
            // the same order: （1）甲 belongs to 2.1.
            Assert.Equal("【答案】\r（1）甲\r（2）乙", paper.Marked("a_", q[1]));
            Assert.Equal("（1）甲", paper.Marked("a_", q[1].children[0]));
            Assert.Equal("【解析】略", paper.Marked("e_", q[1]));
            Assert.Equal("【答案】2，4，6", paper.Marked("a_", q[2]));
            // Question 3 has no explanation and sub-question 2.1 has none of its own, so both stay
            // unmarked.
            Assert.Null(paper.Marked("e_", q[2]));
            Assert.Null(paper.Marked("e_", q[1].children[0]));
            // a start and an end picture at each region's edges; the typed text is untouched
            Assert.Equal(24, paper.Pictures().Length);
            // The first bookmark's text starts with '/', the start picture placed ahead of
            // question 1's stem.
            Assert.StartsWith("/1. 计算", paper.document.Bookmarks.Cast<Microsoft.Office.Interop.Word.Bookmark>().First().Range.Text);
            Assert.Contains("answer_end_2.2.png", paper.Pictures());
            // With each picture's '/' removed, the text equals the typed paper exactly, so marking
            // only inserts pictures.
            Assert.Equal(Paper.Typed, paper.document.Content.Text.Replace("/", ""));

            var results = paper.Results();
            // Identification reports its start first, then one stem addition per question and
            // sub-question, each parent before its children.
            Assert.Equal("Auto_Identification_Start", (string)results[0]["type"]);
            Assert.Equal(new[] { "1", "2", "2.1", "2.2", "3" },
                results.Where(r => (string)r["type"] == "Global_Question_Stem_Add").Select(r => (string)r["_params"]["fullIndexName"]));
        }

        [Fact]
        public void AutoIdentificationOfAnEnglishPaperGivesEachNumberedQuestionItsNumberedAnswer()
        {
            var paper = new Paper();
            // Replaces the paper with a heading line, a section line, two numbered questions and a
            // block of numbered answers below them.
            paper.application.ActiveDocument.Content.Text = "英语测试卷\r第一节 阅读理解\r1. Who is he?\r2. Where is he?\r【答案】\r1. Tom\r2. Home\r";
            // As asserted below, with English as the subject the root gets a single section
            // holding the questions, and answers are paired with questions by number.
            paper.pane.PARAMS.subjectType = SubjectType.English;

            paper.pane.autoIdentification.identification();

            var section = paper.root.children.Single();
            Assert.Equal("2. Where is he?", paper.Marked("q_", section.children[1]));
            Assert.Equal("1. Tom", paper.Marked("a_", section.children[0]));
            Assert.Equal("2. Home", paper.Marked("a_", section.children[1]));
        }

        [Fact]
        public void GlobalMarkingTakesAStartAndAnEndClickPerRegionAndStopsWhenEveryQuestionHasOne()
        {
            var paper = new Paper();
            // A global stem stamp on the root: each pair of clicks marks one new question, the
            // first click its start and the second its end.
            var stem = paper.root.getCurrentStamp();
            stem.setStampType(StampType.Global);
            stem.start();
            paper.Click(paper.At("1. 计算"));
            paper.Click(paper.At("\r【答案】2"));
            paper.Click(paper.At("2. 阅读"));
            paper.Click(paper.At("\r（1）第一问"));
            // end() stops stem stamping after two regions, so the paper's third question is never
            // marked.
            stem.end();

            // The global answer stamp fills the questions in order, one start and end pair each.
            var answer = paper.root.answer.getCurrentStamp();
            answer.setStampType(StampType.Global);
            answer.start();
            paper.Click(paper.At("【答案】2"));
            paper.Click(paper.At("\r【解析】一加一"));
            paper.Click(paper.At("【答案】\r"));
            paper.Click(paper.At("\r（1）甲"));
            // Every question already has an answer here, so stamping has stopped and these clicks
            // on the title and on question 3 add nothing.
            paper.Click(paper.At("数学"));
            paper.Click(paper.At("3. 写出"));

            var q = paper.root.children;
            Assert.Equal(new[] { "1", "2" }, q.Select(c => c.fullIndexName));
            Assert.Equal("1. 计算 1+1=？", paper.Marked("q_", q[0]));
            Assert.Equal("2. 阅读材料，回答问题。", paper.Marked("q_", q[1]));
            Assert.Equal("【答案】2", paper.Marked("a_", q[0]));
            // The second answer region ends before （1）甲, so only its heading line is marked.
            Assert.Equal("【答案】", paper.Marked("a_", q[1]));
            Assert.Equal(new[] { "stem_start_1.png", "stem_end_1.png", "answer_start_1.png", "answer_end_1.png",
                "stem_start_2.png", "stem_end_2.png", "answer_start_2.png", "answer_end_2.png" }, paper.Pictures());
            Assert.Equal(new[] { "Global_Question_Stem_Add", "Global_Question_Stem_Add", "Global_Answer_Add", "Global_Answer_Add" },
                paper.Results().Select(r => (string)r["type"]));
        }

        [Fact]
        public void SingleMarkingMarksTheOneQuestionAndEnds()
        {
            var paper = new Paper();
            paper.pane.autoIdentification.identification();
            var q3 = paper.root.children[2];
            // Question 3's identified answer is removed first, so the single stamp has a region to
            // fill.
            q3.answer.deleteBookmark();
            var answer = q3.answer.getCurrentStamp();
            answer.setStampType(StampType.Single);
            answer.start();

            paper.Click(paper.At("【答案】2，4"));
            // The end click falls on the document's last character. The following click on the
            // title comes after single marking ended and changes nothing.
            paper.Click(paper.document.Content.End - 1);
            paper.Click(paper.At("数学"));

            Assert.Equal("【答案】2，4，6", paper.Marked("a_", q3));
            Assert.Equal("Single_Answer_Add", (string)paper.Results().Last()["type"]);
            // Skip(22) passes the 22 pictures left from identification after question 3's answer
            // pair was deleted, leaving the two new ones last.
            Assert.Equal(new[] { "answer_start_3.png", "answer_end_3.png" }, paper.Pictures().Skip(22));
        }

        [Fact]
        public void MarkingInsideAnotherQuestionIsRefusedWithTheWrongPlaceMessage()
        {
            var paper = new Paper();
            paper.pane.autoIdentification.identification();
            var stem = paper.root.getCurrentStamp();
            stem.setStampType(StampType.Global);
            stem.start();

            // The click lands inside question 1's already marked stem. Answering presses OK on the
            // dialog and returns the message it showed.
            string message = Paper.Answering(DialogResult.OK, () => paper.Click(paper.At("计算")));

            Assert.Equal(stem.getValidMessage(), message);
            // Nothing was added: there are still three questions and the 24 identification
            // pictures.
            Assert.Equal(3, paper.root.children.Count);
            Assert.Equal(24, paper.Pictures().Length);
        }
    }
}
