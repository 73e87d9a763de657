/*
 * Receives a question tree from a browser page as JSON and rebuilds it in a Word document. The
 * explicit conversion deserializes the first argument of a JS extension call into the tree.
 * drawTree then walks the children depth-first: it adds a matching child PaperQuestion for each
 * node and bookmarks that node's stem, answer and explanation character ranges. After the whole
 * tree is built, QuestionRange.generateTags tags it. The constructor creates the answer and
 * explanation holders, so a newly built node never has them null.
 */
using System;
using System.Collections.Generic;
using Microsoft.Office.Interop.Word;

namespace import_questions_c.question.Vo
{
    public partial class PaperQuestionVO
    {
        private String _questionId;
        private int _rangeStart;
        private int _rangeEnd;
        /// <summary>
        /// Nested questions. Null means a leaf, and generateTree returns at once for it.
        /// </summary>
        private List<PaperQuestionVO> _children;
        private QuestionAnswerVO _answer;
        private QuestionExplanationsVO _explanations;

        public String questionId
        {
            get { return _questionId; }
            set { this._questionId = value; }
        }

        public int rangeStart
        {
            get { return _rangeStart; }
            set { this._rangeStart = value; }
        }

        public int rangeEnd
        {
            get { return _rangeEnd; }
            set { this._rangeEnd = value; }
        }

        public List<PaperQuestionVO> children
        {
            get { return _children; }
            set { this._children = value; }
        }

        public QuestionAnswerVO answer
        {
            get { return _answer; }
            set { this._answer = value; }
        }

        public QuestionExplanationsVO explanations
        {
            get { return _explanations; }
            set { this._explanations = value; }
        }

        /// <summary>
        /// Creating both holders here lets generateTree read child.answer and child.explanations
        /// without null checks. Until positions are set, both ranges are 0..0.
        /// </summary>
        public PaperQuestionVO()
        {
            this.answer = new QuestionAnswerVO();
            this.explanations = new QuestionExplanationsVO();
        }

        /// <summary>
        /// Arguments[0] must be the JSON text of the whole tree. A non-string argument fails the
        /// cast with InvalidCastException before any parsing.
        /// </summary>
        public static explicit operator PaperQuestionVO(EO.WebBrowser.JSExtInvokeArgs _event)
        {
            String _pqstr = (String)_event.Arguments[0];
            return util.JsonHelper.DeserializeJsonToObject<PaperQuestionVO>(_pqstr);
        }

        /// <summary>
        /// The tree and its bookmarks are built first, so the tagging pass sees every bookmark that
        /// generateTree added.
        /// </summary>
        public void drawTree(question.PaperQuestion paperQuestion, Microsoft.Office.Tools.Word.Document document)
        {
            this.generateTree(paperQuestion, document);
            auto_identification.question.QuestionRange questionRange = new auto_identification.question.QuestionRange();
            questionRange.generateTags(paperQuestion, document);
        }

        /// <summary>
        /// 按子节点依次新建试题（沿用页面的 questionId），在各自的范围加上题干、答案、解析的书签；
        /// 空范围的书签由 generateTags 删除
        /// </summary>
        public void generateTree(question.PaperQuestion paperQuestion, Microsoft.Office.Tools.Word.Document document)
        {
            if (this.children == null)
            {
                return;
            }
            foreach (PaperQuestionVO child in this.children)
            {
                // Each VO child becomes a new node under the given PaperQuestion, so the built
                // tree mirrors the VO tree level for level.
                question.PaperQuestion childQuestion = paperQuestion.addChild();
                childQuestion.questionId = child.questionId;
                // Bookmark names are a one-letter prefix plus the page's questionId.
                // StampOperate.findOptimalBookmark only recognizes a_, q_ or e_ followed by
                // exactly 32 word characters, so the stamps only see ids of that form.
                childQuestion.setBookmark(document.Controls.AddBookmark(document.Range(child.rangeStart, child.rangeEnd), "q_" + child.questionId));
                childQuestion.answer.setBookmark(document.Controls.AddBookmark(document.Range(child.answer.rangeStart, child.answer.rangeEnd), "a_" + child.questionId));
                childQuestion.explanations.setBookmark(document.Controls.AddBookmark(document.Range(child.explanations.rangeStart, child.explanations.rangeEnd), "e_" + child.questionId));
                // Recursing here attaches grandchildren beneath the node just created, before
                // moving on to the next sibling.
                child.generateTree(childQuestion, document);
            }
        }

        /// <summary>
        /// True for a collapsed range such as an insertion point, for example Start 120 and End
        /// 120.
        /// </summary>
        public bool isPointRange(Range range)
        {
            return range.Start == range.End;
        }
    }

    /// <summary>
    /// Holds the character offsets of a question's answer. generateTree bookmarks the span as a_
    /// plus the id.
    /// </summary>
    public class QuestionAnswerVO
    {
        private int _rangeStart;
        private int _rangeEnd;
        public int rangeStart
        {
            get { return _rangeStart; }
            set { this._rangeStart = value; }
        }
        public int rangeEnd
        {
            get { return _rangeEnd; }
            set { this._rangeEnd = value; }
        }
        public QuestionAnswerVO()
        {

        }
    }

    /// <summary>
    /// Holds the character offsets of a question's explanation. generateTree bookmarks the span as
    /// e_ plus the id.
    /// </summary>
    public class QuestionExplanationsVO
    {
        private int _rangeStart;
        private int _rangeEnd;
        public int rangeStart
        {
            get { return _rangeStart; }
            set { this._rangeStart = value; }
        }
        public int rangeEnd
        {
            get { return _rangeEnd; }
            set { this._rangeEnd = value; }
        }
        public QuestionExplanationsVO()
        {

        }
    }
}
